/*
 * Reads and writes shift definitions in SQL Server through the DB helper. The data lives in a main
 * table, t_BAS_Shifts, keyed by a Guid string, and an entry table, t_BAS_ShiftsEntry, linked to it
 * by ShiftGuid; there are also history copies of both. Every statement is built as text, with
 * caller strings passed through EscapeSql. When Common.Mtd.IntegratedDbMode is on, most queries on
 * the main table are narrowed to the current Corp and MachineID. Multi-statement changes are
 * collected in an ArrayList and handed to the helper in one call. Activating a shift copies it
 * into t_BAS_ShiftsHistory, and CanBeDeleteShifts counts that table, so a shift once made
 * effective reports as not deletable.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;

using System.Data;

using dbHelper;
using AutoScale.Model;

namespace AutoScale.DAL.Forms
{
    public class D_Shifts
    {
        /// <summary>
        /// Shared helper instance; only GetShifts and GetShiftEntry use it, while the other methods
        /// declare a local DB that hides this field.
        /// </summary>
        DB db = new DB();

        /// <summary>
        /// 获取班次处理主表
        /// </summary>
        public DataTable GetShifts()
        {
            try
            {
                // Style 120 in Convert renders the timestamps as yyyy-mm-dd hh:mi:ss text, so
                // callers get strings rather than DateTime columns.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,[Guid],ShiftNo,IsDefault,Notes,IsEffect ");
                sb.AppendLine(" ,Convert(nvarchar(50),CreateTime,120) CreateTime ,Convert(nvarchar(50),UpdateTime,120) UpdateTime");
                sb.AppendLine(" from t_BAS_Shifts");
                // In integrated mode several companies and machines share the table, so only rows
                // of the current BU_Code and MachineID are listed; otherwise all rows are
                // returned.
                if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sb.AppendLine(" order by id ");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack intact; the same
                // pattern closes every method here.
                throw;
            }
        }

        /// <summary>
        /// 获取班次子表
        /// </summary>
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select [id],[ShiftGuid],[ShiftName]");
                // ISNULL turns missing minute counts into 0, so readers of these columns never see
                // DBNull.
                sb.AppendLine(" ,StartTime,EndTime,ISNULL(StartTimeMinutes,0) StartTimeMinutes, ISNULL(EndTimeMinutes,0) EndTimeMinutes");
                sb.AppendLine(" ,IsMorrow,[GroupNo]");
                sb.AppendLine(" from [t_BAS_ShiftsEntry]");
                // Entries are matched only by ShiftGuid, with no Corp or MachineID filter, because
                // the Guid already identifies one main row.
                sb.AppendLine(string.Format(" where ShiftGuid='{0}'", EscapeSql(ShiftGuid)));
                sb.AppendLine(" order by id ");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断是否已存在此班次编号
        /// </summary>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // COUNT always returns one row, 0 when nothing matches, so the int.Parse below
                // gets a number even for an unknown ShiftNo.
                sb.AppendLine(" select COUNT(id) from t_BAS_Shifts ");
                sb.AppendLine(string.Format(" where ShiftNo='{0}'", EscapeSql(ShiftNo)));
                if (Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB db = new DB();
                // The scalar is turned into text and parsed; any count above zero means the number
                // is already taken.
                return (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) > 0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加班次
        /// </summary>
        public void AddShifts(ShiftsModel sm)
        {
            try
            {
                // Format "N" gives 32 hex digits without hyphens; this value becomes the key that
                // entries later reference as ShiftGuid.
                string guid = System.Guid.NewGuid().ToString("N");
                StringBuilder sb = new StringBuilder();
                // IsDefault, IsEffect and CreateTime are not supplied here, so a new row gets
                // whatever the table assigns them.
                if (!Common.Mtd.IntegratedDbMode)
                    sb.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('{0}','{1}','{2}') ", guid, EscapeSql(sm.ShiftNo), EscapeSql(sm.Notes));
                else
                    sb.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}','{3}',{4}) ", guid, EscapeSql(sm.ShiftNo), EscapeSql(sm.Notes), Common.Mtd.BU_Code, Common.Mtd.MachineID);
                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除前-判断是否能被删除
        /// </summary>
        /// <param name="ShiftNo"></param>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The check counts history rows by ShiftNo rather than by Guid, because
                // SetShiftEffect replaces the Guid each time a shift is activated.
                sb.AppendLine("select COUNT(id) from t_BAS_ShiftsHistory where ShiftNo='" + EscapeSql(ShiftNo) + "'");
                if (Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB db = new DB();
                // Returns true only when the count is 0 or less, so a single history row blocks
                // deletion.
                return (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) <= 0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次（不可恢复）
        /// </summary>
        /// <param name="ShiftGuid"></param>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Only the main row is removed by this statement; t_BAS_ShiftsEntry rows with this
                // ShiftGuid are left in place.
                sb.AppendFormat(" delete from t_BAS_Shifts where [GUID]= '{0}'", EscapeSql(ShiftGuid));
                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置默认班次
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="isDefault"></param>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                ArrayList al = new ArrayList();
                StringBuilder sb = new StringBuilder();
                // A true argument clears IsDefault on this one shift with a single statement.
                if (isDefault)
                {
                    sb.AppendLine(" update t_BAS_Shifts  ");
                    sb.AppendLine(" set IsDefault=0");
                    sb.AppendLine(string.Format(" where [GUID]= '{0}'", EscapeSql(ShiftGuid)));
                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
                else
                {
                    // When isDefault is false this shift is made the default: first it is set to
                    // 1, then every other row with a different Guid (in integrated mode, only of
                    // the current company and machine) is set to 0.
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_Shifts  ");
                    sb.AppendLine(" set IsDefault=1");
                    sb.AppendLine(string.Format(" where [GUID] = '{0}'", EscapeSql(ShiftGuid)));
                    al.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_Shifts  ");
                    sb.AppendLine(" set IsDefault= 0 ");
                    sb.AppendLine(string.Format(" where [GUID] != '{0}'", EscapeSql(ShiftGuid)));
                    if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    al.Add(sb.ToString());
                    DB db = new DB();
                    // Both updates go to the helper in one list, in the order built: set this row
                    // to 1 first, then clear every other row.
                    db.ExecuteSqlTran_1(al);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次生效状态
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="isEffect"></param>
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // A true argument sets IsEffect to 0 on this shift and stamps UpdateTime; the Guid
                // is kept.
                if (isEffect)
                {
                    sb.AppendLine(" update t_BAS_Shifts  ");
                    sb.AppendLine(" set IsEffect=0");
                    sb.AppendLine(" ,UpdateTime=getdate()");
                    sb.AppendLine(string.Format(" where [GUID]= '{0}'", EscapeSql(ShiftGuid)));
                    DB db = new DB();
                    db.ExecuteNonQuery(sb.ToString());
                }
                else
                {
                    ArrayList al = new ArrayList();
                    // Activation gives the shift a fresh Guid, so each activation produces history
                    // rows under a key of their own. For example, a shift with Guid A is renamed
                    // to B, its entries move from A to B, and history is copied from B.
                    string guidNew = System.Guid.NewGuid().ToString("N");
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_Shifts  ");
                    sb.AppendLine(string.Format(" set [Guid]='{0}'", guidNew));
                    sb.AppendLine(" ,IsEffect=1");
                    sb.AppendLine(" ,UpdateTime=getdate()");
                    sb.AppendLine(string.Format(" where [GUID]= '{0}'", EscapeSql(ShiftGuid)));
                    // The main row must be renamed before the history copy, since the two insert
                    // statements below select rows by guidNew.
                    al.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendLine(" update t_BAS_ShiftsEntry  ");
                    sb.AppendLine(string.Format(" set [ShiftGuid]='{0}'", guidNew));
                    // Entries are moved to the new Guid in the same batch, so they stay linked to
                    // the main row.
                    sb.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", EscapeSql(ShiftGuid)));
                    al.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendLine(" insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime)");
                    // IsEffect is written as a literal 1 and CreateTime as the current time, and
                    // Corp and MachineID are copied from the row whatever the mode.
                    sb.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts");
                    sb.AppendLine(string.Format(" where [GUID]= '{0}'", guidNew));
                    al.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendLine(" insert t_BAS_ShiftsEntryHistory(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                    sb.AppendLine(" select ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry");
                    sb.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", guidNew));
                    al.Add(sb.ToString());
                    DB db = new DB();
                    // All four statements are passed together in the order above; the history
                    // inserts depend on the two updates having already run.
                    db.ExecuteSqlTran_1(al);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断是否存在该班次名称
        /// </summary>
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select COUNT(id) from t_BAS_ShiftsEntry ");
                // Name uniqueness is checked within one shift only; the same ShiftName may exist
                // under a different ShiftGuid.
                sb.AppendLine(string.Format(" where ShiftGuid='{0}' and ShiftName='{1}'", EscapeSql(ShiftGuid), EscapeSql(ShiftName)));
                DB db = new DB();
                return (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) > 0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加班次子表
        /// </summary>
        public void AddShiftEntry(ShiftsEntryModel sem)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" insert into t_BAS_ShiftsEntry");
                sb.AppendLine(" ([ShiftGuid],[ShiftName],StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                // Minutes go in unquoted as numbers, and IsMorrow is written as 1 or 0.
                sb.AppendFormat(" values ('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}') ", EscapeSql(sem.ShiftGuid), EscapeSql(sem.ShiftName), EscapeSql(sem.StartTime), EscapeSql(sem.EndTime), sem.StartTimeMinutes, sem.EndTimeMinutes, sem.IsMorrow ? 1 : 0, EscapeSql(sem.GroupNo));
                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次子表
        /// </summary>
        /// <param name="ShiftEntryID"></param>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The id is compared against a quoted string, so SQL Server has to convert it to
                // match the id column.
                sb.AppendFormat(" delete from t_BAS_ShiftsEntry where [id]= '{0}'", EscapeSql(ShiftEntryID));
                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 批量修改保存
        /// </summary>
        /// <param name="ShiftEntryList"></param>
        public void SaveShiftEntry(List<ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                ArrayList al = new ArrayList();
                // One UPDATE is built per entry, keyed by sem.ID; an empty list sends an empty
                // batch to the helper.
                foreach (ShiftsEntryModel sem in ShiftEntryList)
                {
                    sb.Clear();
                    sb.AppendLine(" UPDATE t_BAS_ShiftsEntry");
                    sb.AppendLine(string.Format(" SET ShiftName='{0}' ", EscapeSql(sem.ShiftName)));
                    sb.AppendLine(string.Format(" , StartTime='{0}' ", EscapeSql(sem.StartTime)));
                    sb.AppendLine(string.Format(" , EndTime='{0}' ", EscapeSql(sem.EndTime)));
                    sb.AppendLine(string.Format(" , StartTimeMinutes='{0}' ", sem.StartTimeMinutes));
                    sb.AppendLine(string.Format(" , EndTimeMinutes='{0}' ", sem.EndTimeMinutes));
                    // A bool formats as True or False inside quotes here, unlike AddShiftEntry,
                    // which writes 1 or 0.
                    sb.AppendLine(string.Format(" , IsMorrow='{0}' ", sem.IsMorrow));
                    sb.AppendLine(string.Format(" , GroupNo='{0}' ", EscapeSql(sem.GroupNo)));
                    // ID is inserted without quotes or escaping, so the entry's numeric id decides
                    // which row each statement changes.
                    sb.AppendLine(string.Format(" WHERE id={0}", sem.ID));
                    al.Add(sb.ToString());
                }
                DB db = new DB();
                db.ExecuteSqlTran(al);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取生效中的班次明细
        /// </summary>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select * from ");
                sb.AppendLine(" (");
                // A blank row with ShiftID 0 and id 0 is added in front of the real rows; the
                // order by puts it before positive ids, so it can serve as an empty first choice.
                sb.AppendLine("	 select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
                sb.AppendLine("	 union");
                sb.AppendLine("	 select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
                sb.AppendLine("	 from t_BAS_Shifts t1");
                // A left join keeps effective shifts that have no entries; their entry columns
                // come back null.
                sb.AppendLine("	 left join t_BAS_ShiftsEntry t2");
                sb.AppendLine("	 on t2.ShiftGuid=t1.[Guid]");
                sb.AppendLine("	 where t1.IsEffect=1");
                if (Common.Mtd.IntegratedDbMode)
                {
                    // The Corp and MachineID filter sits inside the second select, so it narrows
                    // the real rows but never removes the blank row.
                    sb.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                sb.AppendLine(" ) a");
                sb.AppendLine(" order by ShiftID, id");
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // A null value stays null; string.Format then renders it as empty, so the quoted
            // literal becomes ''.
            if (value == null)
            {
                return null;
            }
            // Each single quote is doubled, for example a'b becomes a''b, so the value stays
            // inside its quoted SQL literal.
            return value.ToString().Replace("'", "''");
        }
    }
}
