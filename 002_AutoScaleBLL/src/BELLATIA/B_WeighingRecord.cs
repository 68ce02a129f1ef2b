/*
 * Answers a weighing-record query for one machine and returns the matching rows as JSON text.
 * GetWeighingRecord clears Msg and isDBCon, runs the shared corp/machine check, validates the
 * search model with CheckSearchRecordParams, sets the machine's stored database address on the
 * data-access object, and only then queries. An empty string means either a rejected request,
 * explained in Msg, or no rows; isDBCon turns false only when the corp/machine check fails.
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
    /// 称量记录
    /// </summary>
    public class B_WeighingRecord
    {
        #region 变量定义

        /// <summary>
        /// DBIP must be assigned on this object before its GetWeighingRecord is called; the method
        /// below does that on each validated request.
        /// </summary>
        private D_WeighingRecord dm = new D_WeighingRecord();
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

        #region 称量记录查询

        /// <summary>
        /// 查询称量记录
        /// </summary>
        /// <returns>检索结果</returns>
        public string GetWeighingRecord(WeighingRecordSearchModel SearchModel)
        {
            try
            {
                // Msg is public and read by callers after the call, so it is cleared before any
                // check can write to it.
                this.Msg = string.Empty;
                this.isDBCon = true;

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询称量记录接口-判断检查");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                // 设备公用检查
                Msg = B_CommonMsg.CheckComInfo(SearchModel.Corp, SearchModel.MachineID.ToString());
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // No log entry is written for this rejection; the caller sees only the message
                    // and the false flag.
                    isDBCon = false;
                    return string.Empty;
                }

                // 检查参数并转换成合法的参数数组
                Msg = B_SearchParamsMsg.CheckSearchRecordParams(SearchModel);
                // WeighTimeFrom and WeighTimeTo must both be present and valid dates; the
                // validator reports the first problem, so a blank From is reported even when To is
                // also bad.
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询称量记录接口-栏位检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }

                // 获取被扫描的设备信息，得到IP（供连接数据库）
                dm.DBIP = ServiceHelper.GetMachineAttributeValue(SearchModel.Corp, SearchModel.MachineID.ToString(), Common.MachineAttribute.DBIP);
                if (!string.IsNullOrWhiteSpace(Msg))
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("查询称量记录接口-业务检查未通过，错误信息:{0}", Msg));
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return string.Empty;
                }

                // LOG
                arrLog = new ArrayList();
                arrLog.Add("查询称量记录接口-判断检查通过，准备查询数据");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                // The row count decides the result: one or more rows are serialized by Json.NET
                // into an array of row objects, and none gives an empty string.
                DataTable dt = dm.GetWeighingRecord(SearchModel);
                // 返回记录结果
                if (dt.Rows.Count > 0)
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询称量记录接口-查询称量记录成功");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.CommunicationLog, Common.SearchDataIFCode.GetWeighingRecord);

                    return JsonConvert.SerializeObject(dt);
                }
                else
                {
                    // LOG
                    arrLog = new ArrayList();
                    arrLog.Add("查询称量记录接口-查询称量记录失败");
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
