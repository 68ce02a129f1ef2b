/*
 * Maintains scale-machine formulas: a header row in t_MFG_Formula and its material entries in
 * t_MFG_FormulaEntry, plus related process and blowdown routing rows. Write methods build SQL text
 * with string formatting, collect the statements in an ArrayList and pass the whole list to one
 * ExecuteSqlTran_1 call; AddFormulaEntry and UptFormulaEntry only append to a caller's list.
 * UpdateFormula reads the stored entries once and compares them with the model on material number
 * and step number, using GetAddFormulaEntry, GetUptFormulaEntry and GetDelFormulaEntry, then
 * applies each set. DBIP must be set before any call, because every method opens its own DB with
 * it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using Common;
using AutoScale.Model;
using System.Data.SqlClient;
using AutoScale.dbHelper;

namespace AutoScale.DAL.MWS
{
    /// <summary>
    /// Holds no state besides DBIP, so one instance can serve many calls as long as the address
    /// stays the same.
    /// </summary>
    public class D_Formula
    {


        /// <summary>
        /// 获取或设置数据库IP地址
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string Esc(object value)
        {
            // Doubling each single quote lets the value sit inside a quoted SQL literal, so a'b
            // becomes a''b. A null value returns null, which string.Format renders as an empty
            // string.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 新增所有配方
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public bool AddFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                ArrayList arr = new ArrayList();

                // The key is created here, not by the database, so the header insert, the entry
                // inserts and the total update can all refer to it within one list. Format N gives
                // 32 hex digits with no hyphens.
                fm.GUID = Guid.NewGuid().ToString("N");

                sb.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode)");
                // MachineID is written as given, inside quotes, while the text fields go through
                // Esc.
                sb.AppendLine(string.Format(" VALUES('{0}','{1}','{2}','{3}','{4}','{5}')", fm.GUID, Esc(fm.FormulaCode), Esc(fm.FormulaCode), Esc(fm.FormulaName), Esc(fm.FormulaVersion), fm.MachineID));
                arr.Add(sb.ToString());

                // AddFormulaEntry runs its channel lookups immediately but only appends its writes
                // to arr, so nothing is stored until the final ExecuteSqlTran_1.
                foreach (var entity in fm.FormulaEntryList)
                {
                    AddFormulaEntry(fm, entity, arr);
                }

                // The total comes after the entry inserts in the same list, so SUM sees them. With
                // no entries SUM yields NULL, and the total is stored as NULL.
                sb.Clear();
                sb.AppendLine(" update [t_MFG_Formula] set");
                sb.AppendLine(string.Format(" MaterialTotalWeight=wt from (select SUM(MaterialWeight) wt from t_MFG_FormulaEntry where MFormulaGUID='{0}') t", fm.GUID));
                sb.AppendLine(string.Format(" where [GUID]='{0}'", fm.GUID));
                arr.Add(sb.ToString());

                return db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 修改所有配方
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public bool UpdateFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                // GetFormula only finds a header with ValidFlag=1. If none exists, Rows[0] throws,
                // so the formula must already exist.
                DataTable dtFormula = GetFormula(fm);
                fm.GUID = dtFormula.Rows[0]["GUID"].ToString();

                // The stored entries are read once, so the add, update and delete lists below are
                // all computed from this one snapshot before any change is made.
                DataTable dt_fe = GetFormulaEntryParam(fm);
                ArrayList arr = new ArrayList();

                //新增需要维护的配方原料
                List<FormulaEntryModel> fe_add_list = GetAddFormulaEntry(fm, dt_fe);
                if (fe_add_list.Count > 0)
                {
                    foreach (FormulaEntryModel entity in fe_add_list)
                    {
                        AddFormulaEntry(fm, entity, arr);
                    }
                }
                //修改需要维护的配方原料
                List<FormulaEntryModel> fe_upt_list = GetUptFormulaEntry(fm, dt_fe);
                if (fe_upt_list.Count > 0)
                {

                    foreach (FormulaEntryModel entity in fe_upt_list)
                    {
                        UptFormulaEntry(entity, arr);
                    }
                }

                // Additions and weight changes are submitted before any deletion runs. When a
                // material is swapped at a step, the new entry already exists by the time
                // DelFormulaEntry counts that step, so the later steps are not renumbered.
                db.ExecuteSqlTran_1(arr);
                // The list is emptied so that at the end it carries only the header update.
                arr.Clear();


                #region 删除需要维护的配方原料
                List<FormulaEntryModel> fe_del_list = GetDelFormulaEntry(fm, dt_fe);

                if (fe_del_list.Count > 0)
                {

                    foreach (FormulaEntryModel entity in fe_del_list)
                    {
                        // Each deletion does its own reads and its own ExecuteSqlTran_1 call, so
                        // each one sees what the earlier ones left. If two entries share a step,
                        // the first sees a count of 2 and shifts nothing; the second sees 1 and
                        // closes the gap.
                        DelFormulaEntry(entity);
                    }
                }
                #endregion

                sb.Clear();
                sb.AppendLine(" update [t_MFG_Formula] set");
                sb.AppendLine(string.Format(" FormulaName='{0}'", Esc(fm.FormulaName)));
                sb.AppendLine(" ,[UpdateTime]=getdate() ");

                // ReviewState goes back to 0 only when an entry was added, changed or removed. A
                // change to the name alone keeps the current review state.
                if (fe_del_list.Count > 0 || fe_add_list.Count > 0 || fe_upt_list.Count > 0)
                    sb.AppendLine("  ,[ReviewState]=0");

                // The total weight is recomputed from the entries left after all the batches
                // above.
                sb.AppendLine(string.Format(" ,MaterialTotalWeight=wt from (select SUM(MaterialWeight) wt from t_MFG_FormulaEntry where MFormulaGUID='{0}') t", fm.GUID));
                sb.AppendLine(string.Format(" where [GUID]='{0}'", fm.GUID));

                arr.Add(sb.ToString());

                return db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除配方信息
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public bool DeleteFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sbdelete = new StringBuilder();
                ArrayList arr = new ArrayList();
                DataTable dtFormula = GetFormula(fm);
                // Same precondition as in UpdateFormula: a valid header with this code must exist,
                // or Rows[0] throws.
                fm.GUID = dtFormula.Rows[0]["GUID"].ToString();

                //删除排废路线
                sbdelete.Clear();
                // Child rows keyed by MFormulaGUID are removed before the header row, and all four
                // statements go in one list.
                sbdelete.AppendFormat("DELETE FROM t_MFG_FormulaBlowdownRouting WHERE MFormulaGUID='{0}'", fm.GUID);
                arr.Add(sbdelete.ToString());

                //删除配方工艺
                sbdelete.Clear();
                sbdelete.AppendFormat("DELETE FROM t_MFG_FormulaProcess WHERE MFormulaGUID='{0}'", fm.GUID);
                arr.Add(sbdelete.ToString());

                //删除配方原料
                sbdelete.Clear();
                sbdelete.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE MFormulaGUID='{0}'", fm.GUID);
                arr.Add(sbdelete.ToString());

                sbdelete.Clear();
                sbdelete.AppendFormat("DELETE FROM t_MFG_Formula WHERE [GUID]='{0}'", fm.GUID);
                arr.Add(sbdelete.ToString());

                return db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断配方是否存在
        /// </summary>
        /// <param name="fm"></param>
        /// <returns>true 存在</returns>
        public bool IsFormulExsiting(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                // Counts rows with this code whatever their ValidFlag or ReviewState.
                sb.AppendLine("select COUNT(id) from t_MFG_Formula where FormulaCode='" + Esc(fm.FormulaCode) + "'");

                // COUNT always returns one row, so an unknown code gives 0 and false.
                return int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断配方是否已验证
        /// </summary>
        /// <param name="fm"></param>
        /// <returns>true 已验证</returns>
        public bool IsFormulaVerify(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();

                // Verified means ReviewState=1. UpdateFormula sets it back to 0 whenever the
                // entries change.
                sb.AppendLine("select COUNT(id) from t_MFG_Formula where FormulaCode='" + Esc(fm.FormulaCode) + "' and ReviewState=1");

                return int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取配方原料料仓信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterialBuckets()
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,[AreaNo],[BucketGroup],[BucketNo],MaterialNo ");
                sb.AppendLine(" from t_BAS_Buckets");
                // Only buckets that have a material assigned are returned.
                sb.AppendLine(" where [MaterialNo] is not null and [MaterialNo]!='' ");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取配方信息
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public DataTable GetFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select [GUID],FormulaCode,FormulaName,FormulaVersion,MaterialTotalWeight,MachineCode,CreateTime,UpdateTime ");
                sb.AppendLine(" from t_MFG_Formula");
                // Unlike GetFormulaEntryParam, only rows with ValidFlag=1 match.
                sb.AppendLine(string.Format(" where FormulaCode='{0}' and ValidFlag=1", Esc(fm.FormulaCode)));

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取配方原料参数信息
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public DataTable GetFormulaEntryParam(FormulaModel fm)
        {
            DataTable dt = null;
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                // The left joins keep the header even when it has no entries. Such a formula
                // yields one row with null entry columns, including StepNo, and -1 weights from
                // ISNULL; the diff methods below skip rows with a null StepNo.
                sb.AppendLine(" select t2.id,MFormulaGUID,MaterialNo,PartName,ScaleNo");
                sb.AppendLine(" ,ISNULL(t1.MaterialTotalWeight,-1) MaterialTotalWeight, ISNULL(MaterialWeight,-1) MaterialWeight");
                sb.AppendLine(" ,StepNo,Speed1,DropDiff,Tolerance,Inch,WeighingSequenceNo");
                sb.AppendLine(" from t_MFG_Formula t1");
                sb.AppendLine(" left join  t_MFG_FormulaEntry t2 on t2.MFormulaGUID=t1.[GUID]");
                sb.AppendLine(" left join t_BAS_Parts t3  on t2.MaterialNo=t3.PartNo");
                sb.AppendLine(string.Format(" where t1.FormulaCode='{0}'", Esc(fm.FormulaCode)));

                dt = db.ExecuteDataTable(sb.ToString());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        #region 配方原料参数方法

        public void DelFormulaEntry(FormulaEntryModel fem)
        {
            try
            {
                DB db = new DB(DBIP);
                ArrayList arr = new ArrayList();
                // Scale, step and formula key are read from the stored row by id rather than from
                // the model.
                DataTable dt = db.ExecuteDataTable("select MFormulaGUID,ScaleNo,StepNo from t_MFG_FormulaEntry where id=" + fem.id);

                int iScaleNo = dt.Rows.Count > 0 ? int.Parse(dt.Rows[0]["ScaleNo"].ToString()) : -1;
                int iStepNo = dt.Rows.Count > 0 ? int.Parse(dt.Rows[0]["StepNo"].ToString()) : 0;
                string MFormulaGUID = dt.Rows.Count > 0 ? dt.Rows[0]["MFormulaGUID"].ToString() : "";

                // Each formula's entries form two step sequences: scale 0, and all scales above 0
                // together. sStep selects the sequence the deleted row belongs to.
                string sStep = iScaleNo == 0 ? "ScaleNo=0" : "ScaleNo>0";

                //一个斗步序号包含的原料数
                int iStepNoCount = int.Parse(db.ExecuteScalar("select count(id) from t_MFG_FormulaEntry where MFormulaGUID='" + MFormulaGUID + "' and " + sStep + " and StepNo=" + iStepNo).ToString());

                StringBuilder sb = new StringBuilder();


                //删除原料
                sb.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE id={0}", fem.id);
                arr.Add(sb.ToString());

                // Example: deleting the only above-0 entry at step 3 turns steps 4 and 5 into 3
                // and 4, both in the entries and in the IN1 process rows, which closes the gap.
                if (iStepNoCount == 1)
                {
                    // IN0 process rows pair with the scale 0 sequence and IN1 rows with the
                    // above-0 sequence.
                    string sConfigCode = iScaleNo == 0 ? "IN0" : "IN1";

                    //更新步骤序号
                    sb.Clear();
                    sb.AppendFormat("update t_MFG_FormulaEntry set StepNo=StepNo-1 where MFormulaGUID='{0}' and {1} and StepNo>{2}", MFormulaGUID, sStep, iStepNo);
                    arr.Add(sb.ToString());

                    sb.Clear();
                    sb.AppendFormat("update t_MFG_FormulaProcess set StepNo=StepNo-1 where MFormulaGUID='{0}' and ConfigCode='{1}' and StepNo>{2}", MFormulaGUID, sConfigCode, iStepNo);
                    arr.Add(sb.ToString());

                    //更新工艺
                    sb.Clear();
                    // After renumbering, entries at or beyond the removed step are linked again to
                    // the process row that now has the same step number in the same sequence.
                    if (iScaleNo == 0)
                    {
                        sb.AppendLine(string.Format(" update t_MFG_FormulaEntry set ProcessID=t1.id from (select id,StepNo from t_MFG_FormulaProcess where MFormulaGUID='{0}' and ConfigCode='IN0') t1 ", MFormulaGUID));
                        sb.AppendLine(string.Format(" where MFormulaGUID='{0}' and ScaleNo=0 and t_MFG_FormulaEntry.StepNo>={1} and t_MFG_FormulaEntry.StepNo=t1.StepNo", MFormulaGUID, iStepNo));
                    }
                    else
                    {
                        sb.AppendLine(string.Format(" update t_MFG_FormulaEntry set ProcessID=t1.id from (select id,StepNo from t_MFG_FormulaProcess where MFormulaGUID='{0}' and ConfigCode='IN1') t1 ", MFormulaGUID));
                        sb.AppendLine(string.Format(" where MFormulaGUID='{0}' and ScaleNo>0 and t_MFG_FormulaEntry.StepNo>={1} and t_MFG_FormulaEntry.StepNo=t1.StepNo", MFormulaGUID, iStepNo));
                    }
                    arr.Add(sb.ToString());

                }

                sb.Clear();
                // The blowdown routing for fem's formula is rebuilt as the last statement, after
                // the delete and any renumbering.
                sb.AppendFormat("exec p_CreateFormulaBlowdownRouting '{0}'", fem.MFormulaGUID);
                arr.Add(sb.ToString());

                db.ExecuteSqlTran_1(arr);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Appends the statements that add one entry to arr without running them, while the two
        /// channel lookups below run at once. fm.GUID and fm.MachineID must already be set.
        /// </summary>
        public void AddFormulaEntry(FormulaModel fm, FormulaEntryModel fepm, ArrayList arr)
        {
            try
            {
                DB db = new DB(DBIP);

                StringBuilder sb = new StringBuilder();

                int iScaleNo = 0;

                sb.Clear();
                // The ChannelType of the first channel on this machine whose bucket holds the
                // material becomes the entry's ScaleNo. With no match or a blank value, ScaleNo
                // stays 0.
                sb.AppendLine(" select top(1) ChannelType from t_BAS_Buckets t1");
                sb.AppendLine(" left join t_BAS_MachineChannels t2 on t1.id=t2.BucketID");
                sb.AppendFormat("  where t1.MaterialNo='{0}' and t2.MachineID={1}", Esc(fepm.MaterialNo), fm.MachineID);

                object oChannelType = db.ExecuteScalar(sb.ToString());

                if (oChannelType != null && !string.IsNullOrWhiteSpace(oChannelType.ToString()))
                {
                    iScaleNo = Convert.ToInt32(oChannelType.ToString());
                }

                string strChannelNo = string.Empty;
                // Only scales above 0 look up a channel number, taken from an enabled channel of
                // that type on this machine.
                if (iScaleNo > 0)
                {
                    sb.Clear();
                    sb.Append("select t2.ChannelNo from t_BAS_Buckets t1 left join t_BAS_MachineChannels t2 on t1.id=t2.BucketID and t2.IsEnabled=1 ");
                    sb.AppendFormat(" where t2.MachineID={0} and t2.ChannelType={1} and t1.MaterialNo='{2}'", fm.MachineID, iScaleNo, Esc(fepm.MaterialNo));
                    oChannelType = db.ExecuteScalar(sb.ToString());
                    if (oChannelType != null)
                    {
                        strChannelNo = oChannelType.ToString();
                    }
                }

                #region 写入原料
                sb.Clear();
                // Weight and step are written without quotes, as numbers.
                sb.AppendFormat("insert into t_MFG_FormulaEntry(MFormulaGUID,ScaleNo,MaterialNo,MaterialWeight,StepNo) values('{0}',{1},'{2}',{3},{4})", fm.GUID, iScaleNo, Esc(fepm.MaterialNo), fepm.MaterialWeight, fepm.StepNo);
                arr.Add(sb.ToString());
                #endregion


                //补充配方原料参数
                sb.Clear();
                // Parameters are copied from the t_BAS_MachineParameter row whose ScaleNo text is
                // the entry's ScaleNo plus -ChannelNo when a channel was found. ScaleNo 2 with
                // channel 5 matches '2-5'; with no channel it matches '2'. Only entries whose
                // Speed1 is still null are changed, so entries filled earlier keep their values.
                sb.AppendLine(" update t_MFG_FormulaEntry set Speed1=t1.Speed1,Speed2=t1.Speed2,DropDiff=t1.DropDiff,Tolerance=t1.Tolerance,Inch=t1.Inch from t_BAS_MachineParameter t1");
                sb.AppendFormat(" where t1.ScaleNo=CAST(t_MFG_FormulaEntry.ScaleNo as varchar)+'{1}' and MFormulaGUID='{0}' and t_MFG_FormulaEntry.Speed1 is null", fm.GUID, string.IsNullOrEmpty(strChannelNo) ? strChannelNo : string.Format("-{0}", strChannelNo));
                arr.Add(sb.ToString());


                sb.Clear();
                // Routing is rebuilt after each added entry, so it covers every entry inserted
                // earlier in the same list.
                sb.AppendFormat("exec p_CreateFormulaBlowdownRouting '{0}'", fm.GUID);
                arr.Add(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Appends one statement without touching the database. It sets the new weight and stamps
        /// UpdateTime with the local clock of the machine running this code.
        /// </summary>
        public void UptFormulaEntry(FormulaEntryModel fepm, ArrayList arr)
        {
            try
            {

                StringBuilder sb = new StringBuilder();

                sb.AppendLine(" update t_MFG_FormulaEntry");
                sb.AppendLine(string.Format(" set MaterialWeight={0}", fepm.MaterialWeight));
                sb.AppendLine(string.Format(" , UpdateTime='{0}'", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                sb.AppendLine(string.Format(" where id={0}", fepm.id));

                arr.Add(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns stored entries whose material and step pair appears nowhere in the model; these
        /// are the rows to delete. Example: stored (A,1),(B,2) against model (A,1),(C,2) returns B
        /// at step 2.
        /// </summary>
        public List<FormulaEntryModel> GetDelFormulaEntry(FormulaModel fm, DataTable dtFormulaEntry)
        {
            try
            {
                FormulaEntryModel fepm = new FormulaEntryModel();

                List<FormulaEntryModel> list_fem = new List<FormulaEntryModel>();

                var query =
                from L in dtFormulaEntry.AsEnumerable()
                where !L.IsNull("StepNo")
                let R = fm.FormulaEntryList
                join RStep in fm.FormulaEntryList on new { sMaterialNo = L.Field<string>("MaterialNo"), iStepNo = L.Field<int>("StepNo") } equals new { sMaterialNo = RStep.MaterialNo, iStepNo = RStep.StepNo } into g
                from res in g.DefaultIfEmpty()
                where res == null
                select L;

                // ToList runs the query again on each call, so the result is built twice here.
                if (query != null && query.ToList().Count() > 0)
                {
                    foreach (DataRow row in query.ToList())
                    {
                        fepm = new FormulaEntryModel();
                        fepm.id = int.Parse(row["id"].ToString());
                        fepm.MFormulaGUID = row["MFormulaGUID"].ToString();
                        fepm.MaterialNo = row["MaterialNo"].ToString();
                        fepm.MaterialWeight = row["MaterialWeight"] == DBNull.Value ? 0 : decimal.Parse(row["MaterialWeight"].ToString());
                        fepm.StepNo = Convert.ToInt32(row["StepNo"].ToString());

                        list_fem.Add(fepm);
                    }
                }
                return list_fem;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns model entries whose material and step pair has no stored row; with the example
        /// above, that is C at step 2. StepNo is compared as int? because the left join can return
        /// rows with a null step.
        /// </summary>
        public List<FormulaEntryModel> GetAddFormulaEntry(FormulaModel fm, DataTable dtFormulaEntry)
        {
            try
            {
                FormulaEntryModel fepm = new FormulaEntryModel();
                List<FormulaEntryModel> list_fem = new List<FormulaEntryModel>();

                var query =
                from L in fm.FormulaEntryList
                let R = dtFormulaEntry.AsEnumerable()
                join RStep in dtFormulaEntry.AsEnumerable() on new { sMaterialNo = L.MaterialNo, iStepNo = (int?)L.StepNo } equals new { sMaterialNo = RStep.Field<string>("MaterialNo"), iStepNo = RStep.Field<int?>("StepNo") } into g
                from res in g.DefaultIfEmpty()
                where res == null
                select L;

                if (query != null && query.ToList().Count() > 0)
                {
                    foreach (FormulaEntryModel entity in query.ToList())
                    {
                        fepm = new FormulaEntryModel();
                        fepm.MaterialNo = entity.MaterialNo;
                        fepm.MaterialWeight = entity.MaterialWeight;
                        fepm.StepNo = entity.StepNo;

                        list_fem.Add(fepm);
                    }
                }

                return list_fem;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Finds entries that still exist in the model by material and step but whose weight
        /// differs, and gives them the model's weight. The first query keeps stored rows with no
        /// exact match on all three values; the second keeps only those that match on material and
        /// step. Example: stored (A,1,10) against model (A,1,12) returns A's row with weight 12.
        /// </summary>
        public List<FormulaEntryModel> GetUptFormulaEntry(FormulaModel fm, DataTable dtFormulaEntry)
        {
            try
            {
                FormulaEntryModel fepm = new FormulaEntryModel();
                List<FormulaEntryModel> list_fem = new List<FormulaEntryModel>();

                var query =
                from L in dtFormulaEntry.AsEnumerable()
                where !L.IsNull("StepNo")
                let R = fm.FormulaEntryList
                join RStep in fm.FormulaEntryList on new { sMaterialNo = L.Field<string>("MaterialNo"), decMaterialWeight = L.Field<decimal>("MaterialWeight"), iStepNo = L.Field<int>("StepNo") } equals new { sMaterialNo = RStep.MaterialNo, decMaterialWeight = RStep.MaterialWeight, iStepNo = RStep.StepNo } into g
                from res in g.DefaultIfEmpty()
                where res == null
                select L;

                if (query != null && query.ToList().Count() > 0)
                {

                    // A row dropped by the first query only because its pair is missing from the
                    // model is left to GetDelFormulaEntry. If the model repeats a material and
                    // step pair, one result is produced for each repeat.
                    var query_r =
                    from L in query.ToList()
                    let R = fm.FormulaEntryList
                    join RStep in fm.FormulaEntryList on new { sMaterialNo = L.Field<string>("MaterialNo"), iStepNo = L.Field<int>("StepNo") } equals new { sMaterialNo = RStep.MaterialNo, iStepNo = RStep.StepNo } into g
                    from res in g.DefaultIfEmpty()
                    where res != null
                    select new
                    {
                        // The id comes from the stored row, so UptFormulaEntry updates the
                        // existing entry instead of adding one.
                        ID = L.Field<int>("id"),
                        MFormulaGUID = L.Field<string>("MFormulaGUID"),
                        MaterialNo = L.Field<string>("MaterialNo"),
                        StepNo = L.Field<int>("StepNo"),
                        MaterialWeight = res.MaterialWeight
                    };

                    if (query_r != null && query_r.ToList().Count > 0)
                    {
                        foreach (var entity in query_r.ToList())
                        {
                            fepm = new FormulaEntryModel();
                            fepm.id = entity.ID;
                            fepm.MFormulaGUID = entity.MFormulaGUID;
                            fepm.MaterialNo = entity.MaterialNo;
                            fepm.MaterialWeight = entity.MaterialWeight;
                            fepm.StepNo = entity.StepNo;

                            list_fem.Add(fepm);
                        }
                    }
                }
                return list_fem;
            }
            catch
            {
                throw;
            }
        }

        #endregion


        /// <summary>
        /// 判断配方是否可删除
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public bool CanBeDeleteFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB(DBIP);
                DataTable dtFormula = GetFormula(fm);
                // Sets fm.GUID on the caller's model as a side effect, and throws if no valid
                // header exists.
                fm.GUID = dtFormula.Rows[0]["GUID"].ToString();

                int i = int.Parse(db.ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder where FormulaGUID='" + fm.GUID + "'").ToString());

                // Returns true only when no work order refers to the formula's GUID.
                return i <= 0;
            }
            catch
            {
                throw;
            }

        }
    }
}
