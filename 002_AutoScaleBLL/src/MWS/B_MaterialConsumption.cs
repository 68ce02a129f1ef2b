/*
 * Answers a material-consumption query for one corporation and machine. The request first passes
 * the common corporation/machine check, then the search-parameter check. The machine's database
 * address is then looked up and given to the data-access object, which runs the query. Besides the
 * returned string, callers read two public fields: Msg holds the text of the first failing check,
 * and isDBCon turns false only when the common check fails. A non-empty table comes back as JSON,
 * while any rejection or empty result gives an empty string.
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
    /// 原料耗用信息查询业务类
    /// </summary>
    public class B_MaterialConsumption
    {
        /// <summary>
        /// Replaced with a new one-entry list before every log write, so each WriteReadmeLog call
        /// receives only the current message.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// 原料耗用信息查询业务类
        /// </summary>
        D_MaterialConsumption dm = new D_MaterialConsumption();
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg = string.Empty;
        /// <summary>
        /// 是否连接数据库
        /// </summary>
        public bool isDBCon = true;

        /// <summary>
        /// 查询原料耗用信息
        /// </summary>
        /// <param name="SearchModel">料件查询条件实体</param>
        /// <returns>查询结果</returns>
        public string GetMaterialConsumption(MaterialConsumptionSearchModel SearchModel)
        {
            try
            {
                // Cleared so that text left by an earlier call on the same instance cannot be
                // mistaken for this call's result.
                Msg = string.Empty;

                arrLog = new ArrayList();
                arrLog.Add("查询原料耗用信息-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                isDBCon = true;
                // The assignment inside the condition stores the check's text in Msg. Unlike the
                // later rejections, this path writes no log entry and signals the failure through
                // isDBCon instead.
                if (!string.IsNullOrWhiteSpace(Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString())))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                if (!string.IsNullOrWhiteSpace(Msg = B_SearchParamsMsg.CheckSearchMaterialParams(SearchModel)))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用信息-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    return string.Empty;
                }

                // dm has to know the machine's database address before it queries, so this
                // assignment must come before dm.GetMaterialConsumption.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用信息-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    return string.Empty;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询原料耗用信息-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                DataTable dtMaterial = dm.GetMaterialConsumption(SearchModel);
                // Zero rows also return an empty string, but Msg stays blank, which is how callers
                // tell "no data" apart from a rejected request.
                if (dtMaterial.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用信息-查询称量记录成功"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    // Json.NET writes a DataTable as an array of objects, one per row, keyed by
                    // column name.
                    return JsonConvert.SerializeObject(dtMaterial);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用信息-查询称量记录失败"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    return string.Empty;
                }
            }
            catch
            {
                // A bare throw passes the exception up with its original stack trace; nothing is
                // logged and Msg is left unchanged.
                throw;
            }
        }
    }
}
