/*
 * Answers alarm-record searches for MWS machines. It first checks the company and machine pair,
 * then the search fields. It then points the data-access object at the machine's database and
 * returns the matching rows as JSON. Progress and field-check failures go to the search-data log.
 * Callers read the public Msg and isDBCon fields after the call, because an empty return can mean
 * a failed check or no rows.
 */
using AutoScale.BLL.MSG;
using AutoScale.DAL.MWS;
using AutoScale.Model;
using AutoScale.Model.WebAPI;
using Common;
using Newtonsoft.Json;
using System.Collections;
using System.Data;

namespace AutoScale.BLL.MWS
{
    public class B_Alarm
    {
        /// <summary>
        /// Log buffer that is replaced with a new list before every log write.
        /// </summary>
        private ArrayList arrLog;
        D_Alarm dm = new D_Alarm();
        /// <summary>
        /// Last check error, or empty when the checks passed; it is cleared at the start of each
        /// search.
        /// </summary>
        public string Msg = string.Empty;
        /// <summary>
        /// Reset to true on each search and set false only when the company and machine check
        /// fails.
        /// </summary>
        public bool isDBCon = true;

        /// <summary>
        /// 查询异常记录
        /// </summary>
        /// <returns></returns>
        public string GetAlarmLog(AlarmLogSearchModel SearchModel)
        {
            try
            {
                Msg = string.Empty;
                arrLog = new ArrayList();
                arrLog.Add("查询异常记录接口-判断检查");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SearchData, SearchDataIFCode.GetAlarmLog);

                isDBCon = true;
                // A failure at this step returns without writing a log entry, unlike the field
                // check below.
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                Msg = B_SearchParamsMsg.CheckSearchAlarmParams(SearchModel, EquipType.MWS);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询异常记录接口-栏位检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SearchData, SearchDataIFCode.GetAlarmLog);
                    return string.Empty;
                }

                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), MachineAttribute.DBIP);

                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询异常记录接口-业务检查未通过，错误信息:{0}", Msg));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SearchData, SearchDataIFCode.GetAlarmLog);
                    return string.Empty;
                }

                arrLog = new ArrayList();
                arrLog.Add("查询异常记录接口-判断检查通过，准备查询数据");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SearchData, SearchDataIFCode.GetAlarmLog);
                DataTable dt = dm.GetAlarmLog(SearchModel);
                // No rows returns the same empty string as a failed check, but Msg stays empty,
                // and that is how the caller tells the two cases apart.
                if (dt.Rows.Count > 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询异常记录接口-查询异常记录成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SearchData, SearchDataIFCode.GetAlarmLog);
                    // Json.NET writes a DataTable as an array of objects keyed by column name.
                    return JsonConvert.SerializeObject(dt);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("查询异常记录接口-查询异常记录失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SearchData, SearchDataIFCode.GetAlarmLog);
                    return string.Empty;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
