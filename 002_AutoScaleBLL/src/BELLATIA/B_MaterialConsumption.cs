/*
 * Answers a material-consumption query for one machine and returns the matching rows as a JSON
 * string. The shared corp/machine check runs first, then CheckSearchMaterialParams, which requires
 * both consumption-time bounds as valid dates, and only then is the machine's stored database
 * address set on the data-access object and the query run. Each rejection or zero-row result
 * returns an empty string, with the reason, when there is one, left in the public Msg field. Log
 * entries for this flow are filed under the SearchDataIFCode.GetWeighingRecord code.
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
    /// 原料耗用信息
    /// </summary>
    public class B_MaterialConsumption
    {
        #region 变量定义

        /// <summary>
        /// Holds the target database address between the lookup and the query below, so those two
        /// steps must run in that order on the same instance.
        /// </summary>
        private D_MaterialConsumption dm = new D_MaterialConsumption();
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

        #region 原料耗用信息查询

        /// <summary>
        /// 查询原料耗用信息
        /// </summary>
        /// <returns>检索结果</returns>
        public string GetMaterialConsumption(MaterialConsumptionSearchModel SearchModel)
        {
            try
            {
                // Cleared first so a message from a previous call on this instance is not mistaken
                // for this call's error.
                this.Msg = string.Empty;

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询原料耗用信息-判断检查");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                isDBCon = true;
                // 设备公用检查
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // isDBCon is set to false only when the machine or corp check fails.
                    isDBCon = false;
                    return string.Empty;
                }

                // 检查参数并转换成合法的参数数组
                Msg = B_SearchParamsMsg.CheckSearchMaterialParams(SearchModel);
                // A blank or non-date ConsTimeFrom or ConsTimeTo yields a message here; the check
                // stops at the first failing field, From before To.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用信息-栏位检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }

                // 获取被扫描的设备信息，得到IP（供连接数据库）
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), Common.MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询原料耗用信息-业务检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询原料耗用信息-判断检查通过，准备查询数据");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                // The search model passes through unchanged and the data layer reads its filters
                // directly; a table with at least one row is the only case that returns a
                // non-empty string.
                DataTable dt = dm.GetMaterialConsumption(SearchModel);
                // 返回记录结果
                if (dt.Rows.Count > 0)
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询原料耗用信息-查询称量记录成功");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return JsonConvert.SerializeObject(dt);
                }
                else
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询原料耗用信息-查询称量记录失败");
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
