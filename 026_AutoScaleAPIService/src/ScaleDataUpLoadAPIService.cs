/*
 * Runs a Windows service that, at start and then every five minutes, reads the work orders due for
 * upload through DAL and reports each one to an MES HTTP endpoint. Each pass with rows loads the
 * MES address settings. When the local address is selected, the pass splits it into host and port
 * and tests the connection before uploading; the remote address is used without a test. Each
 * order's GET reply is parsed as JSON, and its success flag decides whether DAL records success or
 * stores the returned message. XMLHelper reads and updates XML files in an XML folder beside the
 * executable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using System.Net;
using AutoScale.APIService;
using System.IO;
using System.Xml;
using Newtonsoft.Json;

namespace AutoScale.APIService
{
    public class ScaleDataAutoUpload : ServiceBase
    {
        /// <summary>
        /// Holds the URL built for the row currently being uploaded; it is rebuilt from the
        /// MesApiAddrModel template for every row.
        /// </summary>
        private string UploadWoMesApi = "";
        private DAL dal = new DAL();

        /// <summary>
        /// Every log write in this class clears this list and adds one entry first, so each
        /// WriteReadmeLog call carries exactly one message.
        /// </summary>
        private ArrayList arrLog = new ArrayList();
        /// <summary>
        /// Replaced on each pass by the rows DAL returns; UploadWoData iterates whatever table this
        /// field holds at that moment.
        /// </summary>
        private DataTable dtWorkOrders = new DataTable();

        /// <summary>
        /// Never assigned here, so Dispose only reaches the base class call.
        /// </summary>
        private IContainer components = null;

        private System.Timers.Timer timer;

        public ScaleDataAutoUpload()
        {
            InitializeComponent();           
        }

        protected override void OnStart(string[] args)
        {
            try
            {                
                EventLog.WriteEntry("AutoScale.DataUploadAPI.Service Start");
                arrLog.Clear();
                arrLog.Add("服务启动");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);

                //先执行一次测试连接
                System.Threading.ThreadPool.QueueUserWorkItem(state => ScaleDataAutoUploadStart(null, null));

                // 300 * 1000 ms is five minutes. The timer is held in a field, and Elapsed
                // runs on pool threads, so a slow tick can overlap the next one. Both share arrLog
                // and dtWorkOrders.
                timer = new System.Timers.Timer { Interval = 300 * 1000 }; // 5分钟
                timer.Elapsed += ScaleDataAutoUploadStart;
                timer.AutoReset = true;
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 服务停止时
        /// </summary>
        protected override void OnStop()
        {
            EventLog.WriteEntry("AutoScale.DataUploadAPI.Service Stop");

            // OnStop can run after a failed OnStart that left the timer unset, hence the null
            // check.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            arrLog.Clear();
            arrLog.Add("服务停止");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
        }

        /// <summary>
        /// 重量数据上传
        /// </summary>
        public void ScaleDataAutoUploadStart(object source, ElapsedEventArgs e)
        {
            try
            {
                //读取上传数据的工单号
                try
                {
                    // If this throws, the field keeps its previous table, which is an empty
                    // DataTable before the first successful read, so the row count below still has
                    // a table to check.
                    dtWorkOrders = dal.GetUploadWorkOrder();
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                }

                //开启工单数大于0  即开启工单
                if (dtWorkOrders.Rows.Count > 0)
                {
                    //读取MES配置数据
                    MesApiAddrModel.GetMESApiParam();
                    //校验连接情况 true 内网 false 外网
                    if (MesApiAddrModel.isMesLocalAddr)
                    {
                        arrLog.Clear();
                        arrLog.Add(string.Format("MES内网地址或端口({0})", MesApiAddrModel.MesLocalAddr));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);

                        //解析断开MES连接
                        string[] arrConns = MesApiAddrModel.MesLocalAddr.Split(new char[] { ':' });
                        string ip = arrConns[0];//IP  
                        string port = (arrConns.Count() > 1) ? (string.IsNullOrEmpty(arrConns[1])) ? "" : arrConns[1] : "";//Port  

                        if (string.IsNullOrWhiteSpace(ip) || string.IsNullOrWhiteSpace(port))
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("MES内网地址或端口({0})不正确", MesApiAddrModel.MesLocalAddr));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                            return;
                        }

                        // int.Parse throws on a non-numeric port, such as "80a"; the outer catch
                        // logs that as Error and nothing is uploaded on this pass.
                        Mtd.MESConnectionOK = Mtd.TestConnection(ip, int.Parse(port), 500);
                        if (!Mtd.MESConnectionOK)
                        {
                            arrLog.Clear();
                            arrLog.Add("MES内网地址连接异常");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                            return;
                        }
                    }
                    else
                    {
                        arrLog.Clear();
                        arrLog.Add(string.Format("MES外网地址或端口({0})", MesApiAddrModel.MesRemoteAddr));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                    }

                    //开启上传
                    UploadWoData();
                }
                else
                {
                    arrLog.Clear();
                    arrLog.Add("无上传数据");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        ///  工单上传
        /// </summary>
        private void UploadWoData()
        {
            try
            {
                MesApiModel mesMsg = new MesApiModel();
                string MesApiMsg = "";
                string WoNo = "";
                string ProductNo = "";
                string pWorkOrderNo = "";
                bool Flag = false;

                // The try around the whole loop means an exception on one row, such as a reply
                // that is not valid JSON, ends the pass, and any later rows wait for the next
                // tick.
                foreach (DataRow dr in dtWorkOrders.Rows)
                {
                    WoNo = dr["WorkOrderNo"].ToString();
                    ProductNo = dr["ProductNo"].ToString();
                    pWorkOrderNo = dr["pWorkOrderNo"].ToString();

                    arrLog.Clear();
                    arrLog.Add(string.Format("工单:{0}，总工单号:{1}，开始上报", WoNo, pWorkOrderNo));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);

                    //执行单个工单上传
                    //分别替换APIpath的参数
                    if (MesApiAddrModel.isMesLocalAddr)
                        UploadWoMesApi = string.Format(MesApiAddrModel.UploadWoMesApi, MesApiAddrModel.MesLocalAddr, WoNo, pWorkOrderNo);
                    else
                        UploadWoMesApi = string.Format(MesApiAddrModel.UploadWoMesApi, MesApiAddrModel.MesRemoteAddr, WoNo, pWorkOrderNo);

                    arrLog.Clear();
                    arrLog.Add(string.Format("MES接口访问地址:{0}", UploadWoMesApi));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);

                    // Returns an empty string on any request failure, so a network error takes the
                    // empty-reply branch below.
                    MesApiMsg = CallApiUploadData(UploadWoMesApi);

                    arrLog.Clear();
                    arrLog.Add(string.Format("MES接口回复:{0}", MesApiMsg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);

                    //处理回复信息
                    if (!string.IsNullOrWhiteSpace(MesApiMsg))
                    {
                        // Only the success and MsgContent fields of the reply are read afterwards.
                        mesMsg = JsonConvert.DeserializeObject<MesApiModel>(MesApiMsg);

                        //成功 ，更新数据库中的工单上报成功标识符
                        if (mesMsg.success)
                        {
                            arrLog.Clear();
                            arrLog.Add("上传成功");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);

                            try
                            {
                                // Database errors here are logged as SqlError and do not stop the
                                // loop.
                                Flag = dal.UpdateWorkOrderSucFlag(WoNo);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                            }

                            arrLog.Clear();
                            arrLog.Add(string.Format("工单:{0}，更新上传标识:{1}", WoNo, Flag));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                        }
                        else //失败, 返回异常信息
                        {
                            arrLog.Clear();
                            arrLog.Add(string.Format("工单:{0}，上传失败，MES系统错误提示:{1}", WoNo, mesMsg.MsgContent));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                            try
                            {
                                // The message text returned by MES is passed to DAL together with
                                // the work order number.
                                Flag = dal.UpdateWorkOrderErrorMsg(WoNo, mesMsg.MsgContent);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.SqlError);
                            }

                        }
                    }
                    else
                    {
                        // With an empty reply neither DAL update method is called for this row.
                        arrLog.Clear();
                        arrLog.Add(string.Format("上传失败,MES接口回复信息为空", MesApiMsg));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.MESLog);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private string CallApiUploadData(string MesApiPath)
        {
            string str = "";
            try
            {
                // Plain GET with a ten-second timeout; any exception, including a timeout or a
                // non-success status, is logged and leaves str empty.
                WebRequest webRequest = WebRequest.Create(MesApiPath);
                webRequest.Method = "GET";
                webRequest.Timeout = 10 * 1000;

                WebResponse webReponse = webRequest.GetResponse();

                Stream sr = webReponse.GetResponseStream();

                Encoding utf8 = Encoding.UTF8;
                // The body is decoded as UTF-8 whatever charset the response declares.
                StreamReader reader = new StreamReader(sr, utf8);
                str = reader.ReadToEnd();
                reader.Close();
                webReponse.Close();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }

            return str;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the service name to "Service1".
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "Service1";
        }
    }

    public class XMLHelper
    {
        /// <summary>
        /// 读取Xml数据
        /// </summary>
        /// <param name="xmlName">xml文件名</param>
        /// <returns>DataTable</returns>
        public static DataTable GetXmlToDataTable(string xmlName)
        {
            try
            {
                // Example: a base directory of "C:\svc\" and xmlName "Config" give
                // "C:\svc\XML\Config.xml"; the trim keeps the backslash from doubling.
                string xmlPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');  //获取程序所在目录                
                xmlPath += string.Format(@"\XML\{0}.xml", xmlName); //拼装XML完整路径
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                doc.XmlResolver = null;
                doc.Load(xmlPath);
                // Tables[0] is the first table that DataSet.ReadXml infers from the document.
                return ConvertXmlToDataSet(doc.InnerXml).Tables[0];
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 使用DataSet将XML字符串数据转换为Dataset
        /// </summary>
        /// <param name="xmlData">string xmlData:XML字符串</param>
        /// <returns>Dataset</returns>
        public static DataSet ConvertXmlToDataSet(string xmlData)
        {
            StringReader stream = null;
            XmlTextReader reader = null;
            try
            {
                DataSet xmlDS = new DataSet();
                stream = new StringReader(xmlData);
                //从stream装载到XmlTextReader
                reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                xmlDS.ReadXml(reader);
                return xmlDS;
            }
            catch (Exception ex)
            {
                string strTest = ex.Message;
                // Any parse error ends in null; the message is kept only in a local variable.
                return null;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// 保存Xml测试数据节点的值
        /// </summary>
        /// <param name="xmlName"></param>
        /// <param name="dicXmlNodesValue"></param>        
        public static void SaveXMLNodesValue(string xmlName, Dictionary<string, string> dicXmlNodesValue)
        {
            try
            {
                string xmlPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');//获取程序所在目录
                xmlPath += string.Format(@"\XML\{0}.xml", xmlName); //拼装XML完整路径
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlPath);
                XmlNode root = doc.DocumentElement;
                string nodeName = string.Empty;
                string nodeValue = string.Empty;
                foreach (KeyValuePair<string, string> item in dicXmlNodesValue)
                {
                    nodeName = item.Key;
                    nodeValue = item.Value;
                    // Each key is an XPath evaluated relative to the root element; keys that match
                    // no node are skipped without error.
                    XmlNode node = root.SelectSingleNode(nodeName);
                    if (node != null)
                    {
                        node.InnerText = nodeValue;
                        // The file is saved once for each matched key, so a partial set of changes
                        // is already on disk if a later key fails.
                        doc.Save(xmlPath);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新XML单个节点的值
        /// </summary>
        /// <param name="xmlName"></param>
        /// <param name="xmlNode"></param>
        /// <param name="nodeValue"></param>
        public static void SaveXmlNodeValue(string xmlName, string xmlNode, string nodeValue)
        {
            try
            {
                string xmlPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');//获取程序所在目录
                xmlPath += string.Format(@"\XML\{0}.xml", xmlName); //拼装XML完整路径
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlPath);
                XmlNode root = doc.DocumentElement;
                // The search starts at the root's first child rather than at the root, unlike
                // SaveXMLNodesValue; a root with no child nodes makes this throw, and the catch
                // rethrows it.
                XmlNode node = root.FirstChild.SelectSingleNode(xmlNode);
                if (node != null)
                {
                    node.InnerText = nodeValue;
                    doc.Save(xmlPath);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
