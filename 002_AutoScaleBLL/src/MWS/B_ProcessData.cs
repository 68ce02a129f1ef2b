/*
 * Answers a process-data query for one corporation and machine. The request first passes the
 * common corporation/machine check, then the process search-parameter check. The machine's
 * database address is then looked up and given to the data-access object, which runs the query.
 * Callers read Msg for the text of the first failing check and isDBCon, which turns false only
 * when the common check fails. Matching rows come back as a JSON string, while every rejection or
 * empty result gives an empty string.
 */
using System.Collections;
using System.Data;
using Newtonsoft.Json;
using Common;
using AutoScale.Model;
using AutoScale.DAL.MWS;
using AutoScale.BLL.MSG;

namespace AutoScale.BLL.MWS
{
    /// <summary>
    /// 工艺信息查询业务类
    /// </summary>
    public class B_ProcessData
    {
        /// <summary>
        /// Replaced with a new one-entry list before every log write.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// 工艺信息查询业务类
        /// </summary>
        D_ProcessData dm = new D_ProcessData();
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg = string.Empty;
        /// <summary>
        /// 是否连接数据库
        /// </summary>
        public bool isDBCon = true;

        /// <summary>
        /// 查询工艺信息
        /// </summary>
        /// <param name="SearchModel">料件查询条件实体</param>
        /// <returns>查询结果</returns>
        public string GetProcessData(ProcessDataSearchModel SearchModel)
        {
            try
            {
                // Cleared so that text from an earlier call on the same instance cannot be read as
                // this call's failure.
                Msg = string.Empty;

                arrLog = new ArrayList();
                arrLog.Add("查询工艺信息-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetProcessData);
                isDBCon = true;
                // The assignment stores the check's text in Msg. This rejection writes no log
                // entry and is signalled through isDBCon instead.
                if (!string.IsNullOrWhiteSpace(Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString())))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                if (!string.IsNullOrWhiteSpace(Msg = B_SearchParamsMsg.CheckSearchProcessParams(SearchModel)))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询工艺信息-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetProcessData);
                    return string.Empty;
                }

                // The address has to be on dm before dm.GetProcessData runs, so the order of these
                // two steps matters.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询工艺信息-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetProcessData);
                    return string.Empty;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询工艺信息-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetProcessData);
                DataTable dtMaterial = dm.GetProcessData(SearchModel);
                // Zero rows give an empty string with Msg blank, which is how callers tell
                // "nothing found" apart from a rejected request.
                if (dtMaterial.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询工艺信息-查询称量记录成功"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetProcessData);
                    // Json.NET turns the DataTable into an array with one object per row, keyed by
                    // column name.
                    return JsonConvert.SerializeObject(dtMaterial);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询工艺信息-查询称量记录失败"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetProcessData);
                    return string.Empty;
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace; exceptions are neither logged nor
                // copied into Msg.
                throw;
            }
        }
    }
}
