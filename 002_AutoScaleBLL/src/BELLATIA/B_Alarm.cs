/*
 * Serves an alarm-log query for one machine and returns the matching rows as a JSON string.
 * GetAlarmLog first runs the shared corp/machine check, then the alarm-parameter check for the
 * BELLATIA equipment type, then points the data-access object at the database address stored for
 * that machine before querying. Each rejection returns an empty string and leaves its reason in
 * Msg, so callers must read Msg and isDBCon after the call to tell a rejected request from an
 * empty result. A progress entry goes to the communication log under the alarm-log interface code
 * at each stage.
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
    /// 异常记录查询
    /// </summary>
    public class B_Alarm
    {
        #region 变量定义

        /// <summary>
        /// Data-access object whose DBIP is reassigned by each call that passes validation, so one
        /// instance keeps the address of the last machine it queried.
        /// </summary>
        private D_Alarm dm = new D_Alarm();
        /// <summary>
        /// Rebuilt before each log write, so each log entry holds a single message.
        /// </summary>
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

        #region 异常记录查询

        /// <summary>
        /// 查询异常记录
        /// </summary>
        /// <returns>检索结果</returns>
        public string GetAlarmLog(AlarmLogSearchModel SearchModel)
        {
            try
            {
                this.Msg = string.Empty;

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询异常记录接口-判断检查");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetAlarmLog);

                // Reset here so a failure from an earlier call on the same instance does not carry
                // over; it goes false only when the machine check below fails.
                isDBCon = true;
                // 设备公用检查
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    isDBCon = false;
                    return string.Empty;
                }

                // 检查参数并转换成合法的参数数组
                Msg = B_SearchParamsMsg.CheckSearchAlarmParams(SearchModel, EquipType.BELLATIA);
                // Passing EquipType.BELLATIA makes the validator accept only E1, E2 or E3 as the
                // alarm group, and it requires both alarm-time bounds.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询异常记录接口-栏位检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetAlarmLog);

                    return string.Empty;
                }

                // 获取被扫描的设备信息，得到IP（供连接数据库）
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), Common.MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询异常记录接口-业务检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetAlarmLog);

                    return string.Empty;
                }

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询异常记录接口-判断检查通过，准备查询数据");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetAlarmLog);

                // An empty table is answered with an empty string and a failure log entry rather
                // than an empty JSON array, and Msg stays empty, so callers see no error text for
                // a zero-row result.
                DataTable dt = dm.GetAlarmLog(SearchModel);
                // 返回结果
                if (dt.Rows.Count > 0)
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询异常记录接口-查询异常记录成功");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetAlarmLog);

                    return JsonConvert.SerializeObject(dt);
                }
                else
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询异常记录接口-查询异常记录失败");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetAlarmLog);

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
