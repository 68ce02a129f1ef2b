/*
 * Reads and writes the weighing parameters of one channel of a work order. GetWorkOrderParameters
 * returns that channel's work-order formula rows with the weight, speed, tolerance, drop and
 * inching values multiplied by 1000. UpdateParameters runs in two steps. It first looks up the id
 * of the matching formula-parameter row by joining from the work order. It then hands two updates,
 * one for the work-order formula row and one for that formula-parameter row, to ExecuteSqlTran
 * together. When Common.Mtd.IntegratedDbMode is on, the lookups and the work-order formula update
 * are also narrowed to the current Corp (BU_Code) and MachineID.
 */
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace AutoScale.DAL.Forms
{
    public class D_ModifyParameter
    {
        /// <summary>
        /// 根据工单号、通道号查询工单的配方参数（单位转换成g）
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <param name="ChannelNo">通道号</param>
        /// <returns></returns>
        public DataTable GetWorkOrderParameters(string WorkOrderNo, int ChannelNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Each stored value is multiplied by 1000, and the aliases keep the original
                // column names, so callers read the same names. For example, a MaterialWeight of
                // 1.25 comes back as 1250.
                sbSql.Append("select WorkOrderNo,ChannelNo,MaterialNo,MaterialWeight*1000 MaterialWeight,Speed2*1000 Speed2,Speed3*1000 Speed3,Tolerance*1000 Tolerance,DropDiff*1000 DropDiff,Inching*1000 Inching");
                // The channel is matched on the last two characters of the stored ChannelNo, cast
                // to int, so a stored value ending in "03" matches ChannelNo 3. Those two
                // characters must be digits for the CAST to succeed.
                sbSql.AppendFormat(" from t_MFG_WorkOrderFormula where WorkOrderNo='{0}' and CAST(RIGHT(ChannelNo,2) AS int)={1}", SqlText(WorkOrderNo), ChannelNo);
                if (Common.Mtd.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                dbHelper.DB db = new dbHelper.DB();
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                // Rethrows with the original stack trace; no error is handled here.
                throw;
            }
        }

        /// <summary>
        /// The fepm values are written as given, with no division by 1000, so they must already be
        /// in the stored unit rather than in the scaled values returned by GetWorkOrderParameters.
        /// </summary>
        public void UpdateParameters( string WorkOrderNo, int ChannelNo, FormulaEntryParamModel fepm)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The joins run from the work order to its formula through FormulaGUID, then
                    // to the channel's formula row, then to the parameter row that matches the
                    // formula code, version, material and this MachineID.
                    sbSql.AppendLine("select t4.id from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] ");
                    sbSql.AppendFormat(" left join t_MFG_WorkOrderFormula t3 on t1.WorkOrderNo=t3.WorkOrderNo and CAST(RIGHT(t3.ChannelNo,2) AS int)={0}", ChannelNo);
                    sbSql.AppendFormat(" left join t_MFG_FormulaParameter t4 on t2.FormulaCode=t4.FormulaCode and t2.FormulaVersion=t4.FormulaVersion and t3.MaterialNo=t4.MaterialNo and t4.MachineID={0}", Common.Mtd.MachineID);
                    sbSql.AppendFormat(" where t1.WorkOrderNo='{0}'", SqlText(WorkOrderNo));
                }
                else
                {
                    // This is the same join chain, but the formula and parameter rows must carry
                    // the work order's own Corp and MachineID, and the work order itself is
                    // limited to the current BU_Code and MachineID.
                    sbSql.AppendLine("select t4.id from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] ");
                    sbSql.AppendFormat(" left join t_MFG_WorkOrderFormula t3 on t1.WorkOrderNo=t3.WorkOrderNo and CAST(RIGHT(t3.ChannelNo,2) AS int)={0}", ChannelNo);
                    sbSql.AppendLine(" and t3.Corp=t1.BU_Code and t3.MachineID=t1.MachineID");
                    sbSql.AppendLine(" left join t_MFG_FormulaParameter t4 on t2.FormulaCode=t4.FormulaCode and t2.FormulaVersion=t4.FormulaVersion and t3.MaterialNo=t4.MaterialNo ");
                    sbSql.AppendLine(" and t4.Corp=t1.BU_Code and t4.MachineID=t1.MachineID");
                    sbSql.AppendFormat(" where t1.WorkOrderNo='{0}'", SqlText(WorkOrderNo));
                    sbSql.AppendLine(string.Format(" and t1.BU_Code='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }

                int tId = 0;
                dbHelper.DB db = new dbHelper.DB();
                DataTable dt = db.ExecuteDataTable(sbSql.ToString());
                // If no row is found, tId stays 0, and the second update then targets id 0. A NULL
                // id from the left joins is treated the same way and also leaves tId at 0.
                if (dt.Rows.Count > 0 && dt.Rows[0]["id"] != DBNull.Value)
                    tId = int.Parse(dt.Rows[0]["id"].ToString());

                // The builder is reused, so the lookup text must be cleared before the update
                // statements are built.
                sbSql.Clear();
                List<string> sqlList = new List<string>();

                // This updates every row of the work order whose channel suffix matches, and
                // stamps it with the server time.
                sbSql.AppendLine(string.Format(" update t_MFG_WorkOrderFormula set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4},UpdateTime=getdate()"
                    , fepm.Speed2, fepm.Speed3, fepm.Inching, fepm.DropDiff, fepm.Tolerance));
                sbSql.AppendLine(string.Format(" where WorkOrderNo='{0}' and CAST(RIGHT(ChannelNo,2) AS int)={1}", SqlText(WorkOrderNo), ChannelNo));
                if (Common.Mtd.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sqlList.Add(sbSql.ToString());

                sbSql.Clear();
                // This targets only the single id found by the lookup, so other parameter rows of
                // the same formula are left unchanged.
                sbSql.AppendFormat("update t_MFG_FormulaParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4},UpdateTime=getdate() where id={5}"
                    , fepm.Speed2, fepm.Speed3, fepm.Inching, fepm.DropDiff, fepm.Tolerance, tId);
                sqlList.Add(sbSql.ToString());
                sbSql.Clear();
                // Both statements go to ExecuteSqlTran in the order added: the work-order formula
                // first, then the formula parameter.
                db.ExecuteSqlTran(sqlList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// A'B becomes A''B. A null value stays null, and string.Format then writes it as empty
        /// text.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

    }
}
