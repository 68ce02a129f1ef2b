/*
 * Forwards a list of operation-log entries, together with a separate single entry, to a new
 * D_OperationLog and rethrows any error; B_AppConfig.AddOperationLogs makes a call of the same
 * shape through D_AppConfig.
 */
using System.Collections.Generic;
//
using AutoScale.DAL.BELLATIA;
using AutoScale.Model.BELLATIA;
using AutoScale.Model;

namespace AutoScale.BLL.BELLATIA
{
    public class B_OperationLog
    {
        /// <summary>
        /// 批量添加操作日志
        /// </summary>
        /// <param name="listopear"></param>
        /// <param name="operationLog"></param>
        public void AddOperationLogs(List<OperationLog> listopear, OperationLog operationLog)
        {
            try
            {
                new D_OperationLog().AddOperationLogs(listopear, operationLog);
            }
            catch
            {
                throw;
            }
        }
    }
}
