/*
 * Answers a weighing-record query for one corporation and machine. The request passes the common
 * corporation/machine check, then the record search-parameter check. The machine's database
 * address is then looked up and given to the data-access object before the query runs. Callers
 * read Msg for the text of the first failing check and isDBCon, which turns false only when the
 * common check fails. Matching rows are returned as JSON, while rejections and empty results both
 * return an empty string and differ only in whether Msg is blank.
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
    /// 称量记录查询业务类
    /// </summary>
    public class B_WeighingRecord
    {
        /// <summary>
        /// Replaced with a new one-entry list before every log write, so each write carries only
        /// the current message.
        /// </summary>
        ArrayList arrLog;
        /// <summary>
        /// 称量记录查询业务类
        /// </summary>
        D_WeighingRecord dm = new D_WeighingRecord();
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg = string.Empty;
        /// <summary>
        /// 是否连接数据库
        /// </summary>
        public bool isDBCon = true;

        /// <summary>
        /// 查询称量记录
        /// </summary>
        /// <param name="SearchModel">料件查询条件实体</param>
        /// <returns>查询结果</returns>
        public string GetWeighingRecord(WeighingRecordSearchModel SearchModel)
        {
            try
            {
                // Cleared on entry so a message from a previous query on this instance does not
                // survive into this result.
                Msg = string.Empty;

                arrLog = new ArrayList();
                arrLog.Add("查询称量记录接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                isDBCon = true;
                // Msg takes the check's text through the assignment. This path writes no log
                // entry, unlike the parameter rejection that follows.
                if (!string.IsNullOrWhiteSpace(Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString())))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                if (!string.IsNullOrWhiteSpace(Msg = B_SearchParamsMsg.CheckSearchRecordParams(SearchModel)))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询称量记录接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    return string.Empty;
                }

                // dm needs the machine's database address before it can query, so this step must
                // precede dm.GetWeighingRecord.
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询称量记录接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    return string.Empty;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询称量记录接口-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                DataTable dtMaterial = dm.GetWeighingRecord(SearchModel);
                // An empty table gives an empty string with Msg blank, which separates "no
                // records" from a failed check.
                if (dtMaterial.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询称量记录接口-查询称量记录成功"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    // Json.NET writes the DataTable as an array of row objects keyed by column
                    // name.
                    return JsonConvert.SerializeObject(dtMaterial);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询称量记录接口-查询称量记录失败"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.WebServiceInfo, SearchDataIFCode.GetWeighingRecord);
                    return string.Empty;
                }
            }
            catch
            {
                // Rethrows with the original stack trace; nothing is logged for exceptions and Msg
                // is left as it was.
                throw;
            }
        }
    }
}
