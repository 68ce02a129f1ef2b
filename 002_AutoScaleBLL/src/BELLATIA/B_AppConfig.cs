/*
 * Loads application configuration rows from the database into the static Mtd.AppConfigList, and
 * passes operation-log writes and the operation-type lookup on to the data layer. One D_AppConfig
 * instance, created with each B_AppConfig object, serves every method. GetAppConfigList clears
 * that shared static list and refills it from the query result. Every catch block rethrows, so
 * database errors reach the caller.
 */
using System;
using System.Collections.Generic;

using System.Data;
using AutoScale.DAL.BELLATIA;
using AutoScale.Model;
using Common;

namespace AutoScale.BLL.BELLATIA
{
    public class B_AppConfig
    {
        /// <summary>
        /// Shared by all methods of this instance, so one B_AppConfig reuses a single data-access
        /// object instead of creating one per call.
        /// </summary>
        D_AppConfig dAppConfig = new D_AppConfig();

        //获得设置信息，存放到静态集合变量中
        public void GetAppConfigList()
        {
            try
            {
                // GetAppConfig is called with an empty string argument, and every row of the table
                // it returns is copied into the list below.
                DataTable dt = dAppConfig.GetAppConfig("");
                // The clear comes after the query, so if the query throws, the list keeps its old
                // contents. A repeated call replaces the entries instead of appending duplicates.
                Mtd.AppConfigList.Clear();
                AppConfigModel dm;
                foreach (DataRow item in dt.Rows)
                {
                    dm = new AppConfigModel();
                    // int.Parse on the text of the id column throws FormatException for a DBNull
                    // (which becomes an empty string) or a non-numeric value. Rows added before
                    // that row stay in the list, because it was already cleared.
                    dm.id = int.Parse(item["id"].ToString());
                    // The remaining columns are copied as text, and a DBNull value becomes an
                    // empty string through ToString.
                    dm.GroupCode = item["GroupCode"].ToString();
                    dm.ConfigItem = item["ConfigItem"].ToString();
                    dm.ConfigTitle = item["ConfigTitle"].ToString();
                    dm.ConfigValue = item["ConfigValue"].ToString();
                    dm.SerialNumber = item["SerialNumber"].ToString();
                    dm.LanguageWordCode = item["LanguageWordCode"].ToString();

                    // Each row becomes its own model, so the list ends with one entry per returned
                    // row, in the table's row order.
                    Mtd.AppConfigList.Add(dm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加操作日志
        /// </summary>
        /// <param name="olg"></param>
        public void AddOperationLog(OperationLog olg)
        {
            try
            {
                dAppConfig.AddOperationLog(olg);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 批量添加操作日志
        /// </summary>
        /// <param name="olg"></param>
        public void AddOperationLogs(List<OperationLog> listopear, OperationLog operationLog)
        {
            try
            {
                dAppConfig.AddOperationLogs(listopear, operationLog);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取系统操作类型
        /// </summary>
        public DataTable getOperationType()
        {
            try
            {
                return this.dAppConfig.getOperationType();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
