/*
 * Answers a material-consumption trace query that takes a corp, a machine number and a barcode as
 * plain arguments instead of a search model. The flow matches the other per-machine queries: the
 * corp/machine check, then CheckSearchTraceParams, which only requires a non-blank barcode, then
 * the machine's database address is put on the data-access object before the lookup. A table with
 * rows is returned as a JSON string and anything else as an empty string, with Msg and isDBCon
 * telling the caller why.
 */
using System.Collections;
using System.Data;
using System.Dynamic;
using Common;
using Newtonsoft.Json;
using AutoScale.BLL.MSG;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model;

namespace AutoScale.BLL.BELLATIA
{
    /// <summary>
    /// 原料耗用追溯查询
    /// </summary>
    public class B_TraceBackData
    {
        #region 变量定义

        /// <summary>
        /// Data-access object whose DBIP is overwritten on each validated call, so concurrent calls
        /// on one instance would share it.
        /// </summary>
        private D_TraceBackData dm = new D_TraceBackData();
        private ArrayList arrLog;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Msg = string.Empty;
        /// <summary>
        /// 数据库连接状态
        /// </summary>
        public bool isDBCon = true;

        #endregion

        #region 原料耗用追溯查询

        /// <summary>
        /// 查询原料耗用追溯
        /// </summary>
        /// <returns>检索结果</returns>
        public string GetTraceBackData(string Corp, int MachineID, string Barcode)
        {
            try
            {
                // Both status fields are reset together so the instance can be reused for another
                // barcode without stale state.
                this.Msg = string.Empty;
                this.isDBCon = true;

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询原料耗用追溯信息-判断检查");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                // 设备公用检查
                Msg = B_CommonMsg.CheckComInfo(Corp, MachineID.ToString());
                // MachineID arrives as an int and is turned into text for the shared check, which
                // takes both values as strings.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                // 检查参数并转换成合法的参数数组
                Msg = B_SearchParamsMsg.CheckSearchTraceParams(Corp, MachineID, Barcode);
                // Corp and MachineID are passed to the validator as well, but only a blank or
                // whitespace-only barcode is rejected there.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用追溯信息-栏位检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }

                // 获取被扫描的设备信息，得到IP（供连接数据库）
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(Corp, MachineID.ToString(), Common.MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用追溯信息-业务检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询原料耗用追溯信息-判断检查通过，准备查询数据");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                // The barcode goes straight to the data layer; zero matching rows give an empty
                // string while Msg stays empty.
                DataTable dt = dm.GetTraceBackData(Corp, MachineID, Barcode);
                // 返回记录结果
                if (dt.Rows.Count > 0)
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询原料耗用追溯信息-查询称量记录成功");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return JsonConvert.SerializeObject(dt);
                }
                else
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询原料耗用追溯信息-查询称量记录失败");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
