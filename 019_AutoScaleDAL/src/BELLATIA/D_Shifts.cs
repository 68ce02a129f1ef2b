/*
 * Reads and maintains shift definitions in t_BAS_Shifts and their time slots in t_BAS_ShiftsEntry
 * by building SQL text and passing it to dbHelper.DB. When Common.Mtd.IntegratedDbMode is on,
 * queries that list shifts or look them up by number are narrowed to the current Corp (BU_Code)
 * and MachineID; statements keyed by a GUID or row id are not narrowed. A shift is added first,
 * then given slots, then activated through SetShiftEffect. Activation moves the shift and its
 * slots to a fresh GUID and snapshots both into the history tables. Those history rows then make
 * CanBeDeleteShifts report false, and GetShiftNameByCurTime resolves the current slot from them
 * using the server clock.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AutoScale.DAL.BELLATIA
{
    public class D_Shifts
    {
        /// <summary>
        /// Shared helper used by GetShifts and GetShiftEntry; every other method creates its own
        /// dbHelper.DB.
        /// </summary>
        dbHelper.DB db = new dbHelper.DB();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil. A null value returns null, which concatenation and string.Format render
        /// as nothing, giving the literal ''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        public System.Data.DataTable GetShifts()
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                sbsql.AppendLine(" select id,[Guid],ShiftNo,IsDefault,Notes,IsEffect ");
                // Style 120 renders the timestamps as yyyy-mm-dd hh:mi:ss text, so these columns
                // arrive as strings rather than DateTime values.
                sbsql.AppendLine(" ,Convert(nvarchar(50),CreateTime,120) CreateTime ,Convert(nvarchar(50),UpdateTime,120) UpdateTime");
                sbsql.AppendLine(" from t_BAS_Shifts");
                // In integrated mode this appends the WHERE clause that limits the list to the
                // current site and machine; in standalone mode every row is returned.
                if (Common.Mtd.IntegratedDbMode) sbsql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sbsql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public System.Data.DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                sbsql.AppendLine(" select [id],[ShiftGuid],[ShiftName]");
                // Null minute columns come back as 0, so the result can be read as numbers without
                // DBNull checks.
                sbsql.AppendLine(" ,StartTime,EndTime,ISNULL(StartTimeMinutes,0) StartTimeMinutes, ISNULL(EndTimeMinutes,0) EndTimeMinutes");
                sbsql.AppendLine(" ,IsMorrow,[GroupNo]");
                sbsql.AppendLine(" from [t_BAS_ShiftsEntry]");
                // Slots are matched by shift GUID only, with no Corp or MachineID filter.
                sbsql.AppendLine(" where ShiftGuid='" + EscapeSql(ShiftGuid) + "'");
                sbsql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                // Counts shifts with this number, scoped to Corp and MachineID in integrated mode;
                // any count above zero means the number is taken.
                sbsql.AppendLine(" select COUNT(id) from t_BAS_Shifts ");
                sbsql.AppendLine(" where ShiftNo='" + EscapeSql(ShiftNo) + "'");
                if (Common.Mtd.IntegratedDbMode) sbsql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                return int.Parse(new dbHelper.DB().ExecuteScalar(sbsql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        public void AddShifts(AutoScale.Model.ShiftsModel sm)
        {
            try
            {
                // Format N gives 32 hex digits without hyphens. This GUID is the key that slots,
                // the default flag and activation refer to.
                string sGUID = Guid.NewGuid().ToString("N");
                StringBuilder sb = new StringBuilder();
                // Only integrated mode writes Corp and MachineID; the standalone queries in this
                // class apply no such filter.
                if (!Common.Mtd.IntegratedDbMode)
                    sb.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('{0}','{1}','{2}') ", sGUID, EscapeSql(sm.ShiftNo), EscapeSql(sm.Notes));
                else
                    sb.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}','{3}',{4}) ", sGUID, EscapeSql(sm.ShiftNo), EscapeSql(sm.Notes), Common.Mtd.BU_Code, Common.Mtd.MachineID);
                dbHelper.DB dbhelper = new dbHelper.DB();
                dbhelper.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                // Counts history rows for this shift number. SetShiftEffect writes such a row
                // whenever it activates a shift, so once a shift has been activated this method
                // reports false.
                sbsql.AppendLine("select COUNT(id) from t_BAS_ShiftsHistory where ShiftNo='" + EscapeSql(ShiftNo) + "'");
                if (Common.Mtd.IntegratedDbMode) sbsql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                return int.Parse(new dbHelper.DB().ExecuteScalar(sbsql.ToString()).ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                // Removes only the t_BAS_Shifts row for this GUID; slot rows pointing at it stay
                // in t_BAS_ShiftsEntry.
                sbsql.AppendFormat(" delete from t_BAS_Shifts where [GUID]= '{0}'", EscapeSql(ShiftGuid));
                dbHelper.DB dbhelper = new dbHelper.DB();
                dbhelper.ExecuteNonQuery(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                // Holds statement text for the false branch, which passes both updates to
                // ExecuteSqlTran_1 in one call.
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                StringBuilder sbsql = new StringBuilder();
                // A true argument clears IsDefault on this shift alone. A false argument sets the
                // flag on this shift and clears it on the rest, leaving this the only default
                // shift in scope.
                if (isDefault == true)
                {
                    sbsql.AppendLine(" update t_BAS_Shifts  ");
                    sbsql.AppendLine(" set IsDefault=0");
                    sbsql.AppendLine(" where [GUID]= '" + EscapeSql(ShiftGuid) + "'");
                    dbHelper.DB dbhelper = new dbHelper.DB();
                    dbhelper.ExecuteNonQuery(sbsql.ToString());
                }
                else
                {
                    sbsql.Clear();
                    sbsql.AppendLine(" update t_BAS_Shifts  ");
                    sbsql.AppendLine(" set IsDefault=1");
                    sbsql.AppendLine(" where [GUID] = '" + EscapeSql(ShiftGuid) + "'");
                    al.Add(sbsql.ToString());
                    sbsql.Clear();
                    sbsql.AppendLine(" update t_BAS_Shifts  ");
                    sbsql.AppendLine(" set IsDefault= 0 ");
                    // Every other shift's flag is cleared; in integrated mode only for this site's
                    // Corp and this MachineID.
                    sbsql.AppendLine(" where [GUID] != '" + EscapeSql(ShiftGuid) + "'");
                    if (Common.Mtd.IntegratedDbMode) sbsql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    al.Add(sbsql.ToString());

                    dbHelper.DB dbhelper = new dbHelper.DB();
                    // Both updates go in one call, in the order set-then-clear.
                    dbhelper.ExecuteSqlTran_1(al);
                }
            }
            catch
            {
                throw;
            }
        }
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                // A true argument clears IsEffect and stamps UpdateTime on this shift, leaving its
                // GUID and slots unchanged. A false argument activates the shift through the
                // re-key and history steps below.
                if (isEffect == true)
                {
                    sbsql.AppendLine(" update t_BAS_Shifts  ");
                    sbsql.AppendLine(" set IsEffect=0");
                    sbsql.AppendLine(" ,UpdateTime=getdate()");
                    sbsql.AppendLine(" where [GUID]= '" + EscapeSql(ShiftGuid) + "'");
                    dbHelper.DB dbhelper = new dbHelper.DB();
                    dbhelper.ExecuteNonQuery(sbsql.ToString());
                }
                else
                {
                    System.Collections.ArrayList al = new System.Collections.ArrayList();
                    // The shift and its slots are re-keyed to this new GUID. After the batch runs,
                    // the GUID the caller passed matches no row.
                    string newShiftGuid = Guid.NewGuid().ToString("N");

                    sbsql.Clear();
                    sbsql.AppendLine(" update t_BAS_Shifts  ");
                    sbsql.AppendLine(" set [Guid]='" + newShiftGuid + "'");
                    sbsql.AppendLine(" ,IsEffect=1");
                    sbsql.AppendLine(" ,UpdateTime=getdate()");
                    sbsql.AppendLine(" where [GUID]= '" + EscapeSql(ShiftGuid) + "'");
                    al.Add(sbsql.ToString());

                    sbsql.Clear();
                    sbsql.AppendLine(" update t_BAS_ShiftsEntry  ");
                    sbsql.AppendLine(" set [ShiftGuid]='" + newShiftGuid + "'");
                    // Must use the same new GUID as the shift update, or the slots would stay
                    // under the old GUID and no longer belong to any shift.
                    sbsql.AppendLine(" where [ShiftGuid]= '" + EscapeSql(ShiftGuid) + "'");
                    al.Add(sbsql.ToString());

                    sbsql.Clear();
                    // Snapshots the shift with IsEffect forced to 1. It selects by newShiftGuid,
                    // so it only finds the row because it runs after the re-key statements earlier
                    // in this list.
                    sbsql.AppendLine(" insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime)");
                    sbsql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts");
                    sbsql.AppendLine(" where [GUID]= '" + newShiftGuid + "'");
                    al.Add(sbsql.ToString());

                    sbsql.Clear();
                    // Copies the re-keyed slots to t_BAS_ShiftsEntryHistory. GetShiftNameByCurTime
                    // reads these history rows, not the live slots, so slot edits made after
                    // activation take effect there only after the shift is activated again.
                    sbsql.AppendLine(" insert t_BAS_ShiftsEntryHistory(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                    sbsql.AppendLine(" select ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry");
                    sbsql.AppendLine(" where [ShiftGuid]= '" + newShiftGuid + "'");
                    al.Add(sbsql.ToString());

                    dbHelper.DB dbhelper = new dbHelper.DB();
                    dbhelper.ExecuteSqlTran_1(al);
                }
            }
            catch
            {
                throw;
            }
        }
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                // Counts slots with this name under the given shift GUID; true means the name is
                // already used in that shift.
                sbsql.AppendLine(" select COUNT(id) from t_BAS_ShiftsEntry ");
                sbsql.AppendLine(" where ShiftGuid='" + EscapeSql(ShiftGuid) + "' and ShiftName='" + EscapeSql(ShiftName) + "'");
                return int.Parse(new dbHelper.DB().ExecuteScalar(sbsql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        public void AddShiftEntry(AutoScale.Model.ShiftsEntryModel sem)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                sbsql.AppendLine(" insert into t_BAS_ShiftsEntry");
                sbsql.AppendLine(" ([ShiftGuid],[ShiftName],StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                // Text fields are quoted and escaped, the minute values are written as bare
                // numbers, and IsMorrow is mapped to 1 or 0.
                sbsql.AppendFormat(" values ('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}') ", EscapeSql(sem.ShiftGuid), EscapeSql(sem.ShiftName), EscapeSql(sem.StartTime),
                    EscapeSql(sem.EndTime), sem.StartTimeMinutes, sem.EndTimeMinutes, sem.IsMorrow == true ? 1 : 0, EscapeSql(sem.GroupNo));
                dbHelper.DB dbhelper = new dbHelper.DB();
                dbhelper.ExecuteNonQuery(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                // Deletes a single slot by its row id, given as a quoted literal.
                sbsql.AppendFormat(" delete from t_BAS_ShiftsEntry where [id]= '{0}'", EscapeSql(ShiftEntryID));
                dbHelper.DB dbhelper = new dbHelper.DB();
                dbhelper.ExecuteNonQuery(sbsql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public void SaveShiftEntry(List<AutoScale.Model.ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                // Builds one UPDATE per model, keyed by its ID, and passes the whole list to
                // ExecuteSqlTran in one call. Rows are only updated here; new slots are added
                // through AddShiftEntry.
                StringBuilder sbsql = new StringBuilder();
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                foreach (AutoScale.Model.ShiftsEntryModel sem in ShiftEntryList)
                {
                    sbsql.Clear();
                    sbsql.AppendLine(" UPDATE t_BAS_ShiftsEntry");
                    sbsql.AppendLine(string.Format(" SET ShiftName='{0}' ", EscapeSql(sem.ShiftName)));
                    sbsql.AppendLine(string.Format(" , StartTime='{0}' ", EscapeSql(sem.StartTime)));
                    sbsql.AppendLine(string.Format(" , EndTime='{0}' ", EscapeSql(sem.EndTime)));
                    sbsql.AppendLine(string.Format(" , StartTimeMinutes='{0}' ", sem.StartTimeMinutes));
                    sbsql.AppendLine(string.Format(" , EndTimeMinutes='{0}' ", sem.EndTimeMinutes));
                    // IsMorrow is written with its own ToString here, rather than mapped to 1 or 0
                    // as in AddShiftEntry.
                    sbsql.AppendLine(string.Format(" , IsMorrow='{0}' ", sem.IsMorrow));
                    sbsql.AppendLine(string.Format(" , GroupNo='{0}' ", EscapeSql(sem.GroupNo)));
                    sbsql.AppendLine(string.Format(" WHERE id={0}", sem.ID));
                    al.Add(sbsql.ToString());
                }
                dbHelper.DB dbhelper = new dbHelper.DB();
                dbhelper.ExecuteSqlTran(al);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 交接班时间段
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetShiftEntryByDate()
        {
            try
            {
                StringBuilder sbsql = new StringBuilder();
                sbsql.AppendLine(" select * from ");
                sbsql.AppendLine(" (");
                // The result starts with a placeholder row of empty text and zero ids. UNION also
                // drops any exact duplicate rows.
                sbsql.AppendLine("\t select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
                sbsql.AppendLine("\t union");
                sbsql.AppendLine("\t select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
                sbsql.AppendLine("\t from t_BAS_Shifts t1");
                // The LEFT JOIN keeps an active shift that has no slots, as a row whose slot
                // columns are null.
                sbsql.AppendLine("\t left join t_BAS_ShiftsEntry t2");
                sbsql.AppendLine("\t on t2.ShiftGuid=t1.[Guid]");
                // Only shifts whose IsEffect is 1 contribute slots.
                sbsql.AppendLine("\t where t1.IsEffect=1");
                if (Common.Mtd.IntegratedDbMode) sbsql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sbsql.AppendLine(" ) a");
                // Sorted by shift id and then slot id, so each shift's slots appear together.
                sbsql.AppendLine(" order by ShiftID, id");
                return new dbHelper.DB().ExecuteDataTable(sbsql.ToString());

            }
            catch
            {
                throw;
            }
        }
        //查询当前班次名称
        public string GetShiftNameByCurTime()
        {
            try
            {
                // Returns the name of the slot that covers the current server time, taken from the
                // history snapshots of active shifts. ExecuteScalar yields only the first row's
                // value, and Convert.ToString turns a null or DBNull result into an empty string.
                StringBuilder sbsql = new StringBuilder();
                sbsql.AppendLine(" select ISNULL(t2.ShiftName,t3.ShiftName)  ShiftName ");
                sbsql.AppendLine(" from");
                sbsql.AppendLine(" (");
                sbsql.AppendLine("\t  select [Guid] ,IsEffect");
                // Style 24 gives hh:mi:ss. The hour is the text before the first colon, and the
                // minute is the text before the colon in the last five characters. At 14:35:20,
                // ShiftTime is 14*60+35 = 875 minutes since midnight.
                sbsql.AppendLine("\t  ,(cast(substring(convert(varchar(20),getdate(),24),0,charindex(':',left(convert(varchar(20),getdate(),24),3))) as int)*60");
                sbsql.AppendLine("\t  +cast(substring(right(convert(varchar(20),getdate(),24),5),0,charindex(':',right(convert(varchar(20),getdate(),24),5))) as int) ) ShiftTime ");
                sbsql.AppendLine("\t  from [t_BAS_Shifts] t1 ");
                sbsql.AppendLine("\t  where t1.IsEffect=1");
                if (Common.Mtd.IntegratedDbMode) sbsql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sbsql.AppendLine("\t) t1");
                sbsql.AppendLine("\tleft join [t_BAS_ShiftsEntryHistory] t2");
                // The t2 join matches a slot whose minute range strictly contains ShiftTime, so a
                // time exactly on a slot's start or end does not match here.
                sbsql.AppendLine("\ton t2.ShiftGuid =t1.[Guid] and    t2.StartTimeMinutes < t1.ShiftTime and t1.ShiftTime < t2.EndTimeMinutes");
                sbsql.AppendLine(" left join [t_BAS_ShiftsEntryHistory] t3");
                // Adding 1440 lets slots stored past midnight match. A slot from 1320 to 1800
                // covers 01:00 through t3, because 60+1440 = 1500. When both joins match, ISNULL
                // prefers t2.
                sbsql.AppendLine(" on t3.ShiftGuid =t1.[Guid] and t3.StartTimeMinutes < t1.ShiftTime+1440 and t1.ShiftTime+1440 < t3.EndTimeMinutes");

                return Convert.ToString(new dbHelper.DB().ExecuteScalar(sbsql.ToString()));
            }
            catch
            {
                throw;
            }
        }
    }
}
