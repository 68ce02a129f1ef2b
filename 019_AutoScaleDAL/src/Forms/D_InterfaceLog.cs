/*
 * Reads entries from t_SYS_InterfaceLog for one interface type, with optional filters for code and
 * creation-time range, and in integrated mode also for corp and machine. Newest entries come
 * first.
 */
using System;
using System.Data;
using System.Text;
using AutoScale.Model;
using dbHelper;


namespace AutoScale.DAL.Forms
{
    public class D_InterfaceLog
    {
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取LOG
        /// </summary>
        /// <param name="interfaceLogModel"></param>
        public DataTable GetInterfaceLog(InterfaceLogModel interfaceLogModel)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // An IFState of 1 shows as 'Succeed'; any other value, including null, shows as
                // 'Failed'.
                sbSql.AppendLine(" select  ID, IFType, IFCode, IFParams, case when IFState=1 then 'Succeed' else 'Failed' end IFState");
                // SQL Server style 20 turns CreateTime into yyyy-mm-dd hh:mi:ss text.
                sbSql.AppendLine(" , Notes,Convert(nvarchar(30), CreateTime ,20)  CreateTime");
                sbSql.AppendLine(" FROM t_SYS_InterfaceLog");
                // IFType is always filtered; a null type becomes IFType='' and matches only empty
                // types.
                sbSql.AppendLine(string.Format(" where IFType='{0}'", SqlText(interfaceLogModel.IFType)));
                if (!string.IsNullOrWhiteSpace(interfaceLogModel.IFCode))
                    sbSql.AppendLine(string.Format(" and IFCode='{0}'", SqlText(interfaceLogModel.IFCode)));
                // The range is added only when both bounds give non-blank text; if either bound is
                // empty, the whole range is dropped. Both ends are inclusive, and the bounds are
                // written with the current culture's date format.
                if (!string.IsNullOrWhiteSpace(interfaceLogModel.CreateTimeFrom.ToString())
                    && !string.IsNullOrWhiteSpace(interfaceLogModel.CreateTimeTo.ToString()))
                    sbSql.AppendLine(string.Format(" and (CreateTime >='{0}' and CreateTime <='{1}') "
                        ,interfaceLogModel.CreateTimeFrom,interfaceLogModel.CreateTimeTo));
                if (Common.Mtd.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}",Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sbSql.AppendLine(" order by CreateTime desc ");
                return new DB().ExecuteDataTable(sbSql.ToString());
            }
            catch { throw; }
        }
    }
}
