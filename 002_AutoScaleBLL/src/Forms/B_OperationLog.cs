/*
 * Business-layer wrapper over operation-log data access: each method creates a fresh
 * D_OperationLog, calls the matching method with the same arguments and returns its result. No
 * state is kept between calls. Every catch rethrows with a bare throw, so data-layer errors reach
 * the caller with their stack trace intact.
 */
using System;
using System.Data;
using System.Collections.Generic;
using AutoScale.DAL.Forms;
using AutoScale.Model;

namespace AutoScale.BLL.Forms
{
    public class B_OperationLog
    {
        public DataTable getOperationForm()
        {
            try
            {
                return new D_OperationLog().getOperationForm();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public DataTable GetOperationLog(string Operator, DateTime From, DateTime To, string OperatingForm, string OperatingType)
        {
            try
            {
                // No check is made here on empty filters or on From later than To; they are passed
                // on as given.
                return new D_OperationLog().GetOperationLog(Operator,From,To,OperatingForm,OperatingType);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 记录一批操作日志
        /// </summary>
        /// <param name="operationLog">操作日志</param>
        public void AddOperationLogs(List<OperationLog> listopear,OperationLog operationLog)
        {
            try
            {
                // The list and the single log object go to the data layer together, and neither is
                // checked for null here.
                new D_OperationLog().AddOperationLogs(listopear, operationLog);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 记录一个操作日志
        /// </summary>
        public void AddOperationLog(OperationLog olg)
        {
            try
            {
                new D_OperationLog().AddOperationLog(olg);
            }
            catch
            {
                throw;
            }
        }
    }
}
