using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using AutoScale.Model;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Formulas of the station (t_MFG_Formula), their entries (t_MFG_FormulaEntry: material, set weight, Speed1),
    /// this machine's weighing parameters of each entry (t_MFG_FormulaParameter: Speed2, Speed3, Inching, DropDiff,
    /// Tolerance, by formula code, version and material) and the formula groups (t_SYS_FormulaGroup).
    /// In integrated mode formulas and groups are those of this company and machine.
    /// </summary>
    public class D_Formula
    {
        /// <summary>
        /// Recomputes the formula's total weight; a changed formula has to be verified again.
        /// </summary>
        private const string UpdateTotal = " update t_MFG_Formula set MaterialTotalWeight=(select ISNULL(SUM(MaterialWeight),0) from t_MFG_FormulaEntry where MFormulaGUID=@GUID),ReviewState=0,UpdateTime=getdate() where [GUID]=@GUID;";

        private static string Own
        {
            get { return Common.Mtd.IntegratedDbMode ? " and Corp=@Corp and MachineID=@MachineID" : string.Empty; }
        }

        /// <summary>
        /// The name/value pairs as parameters, with @Corp and @MachineID of this machine.
        /// </summary>
        private static SqlParameter[] Params(params object[] nameValues)
        {
            List<SqlParameter> ps = new List<SqlParameter> { new SqlParameter("@Corp", (object)Common.Mtd.BU_Code ?? DBNull.Value), new SqlParameter("@MachineID", Common.Mtd.MachineID) };
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                ps.Add(new SqlParameter((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value));
            return ps.ToArray();
        }

        private static object[] Parameters(FormulaEntryParamModel fepm, string n)
        {
            return new object[] { "@Speed2" + n, fepm.Speed2, "@Speed3" + n, fepm.Speed3, "@Inching" + n, fepm.Inching, "@DropDiff" + n, fepm.DropDiff, "@Tolerance" + n, fepm.Tolerance };
        }

        private static int Count(string sql, params object[] nameValues)
        {
            return Convert.ToInt32(new DB().ExecuteScalar(sql, CommandType.Text, Params(nameValues)));
        }

        private static void Run(string sql, params object[] nameValues)
        {
            new DB().ExecuteNonQuery("set xact_abort on; begin tran;" + sql + " commit tran;", CommandType.Text, Params(nameValues));
        }

        public DataTable GetFormula()
        {
            return new DB().ExecuteDataTable("select id,[GUID],FormulaCode,FormulaName,FormulaVersion,GroupNo,MaterialTotalWeight,ReviewState,CreateTime,UpdateTime from t_MFG_Formula where 1=1" + Own + " order by FormulaCode",
                CommandType.Text, Params());
        }

        public void SaveFormulaName(DataTable dt, DataGridView dgv)
        {
            new DB().SaveDgvChg("select id,FormulaName from t_MFG_Formula where 1=0", dt, dgv);
        }

        /// <summary>
        /// The valid formulas by group.
        /// </summary>
        public DataTable GetFormula2()
        {
            return new DB().ExecuteDataTable("select [GUID],FormulaCode,FormulaName,GroupNo from t_MFG_Formula where ValidFlag=1" + Own + " order by GroupNo,FormulaCode",
                CommandType.Text, Params());
        }

        public void VerifyFormula(FormulaModel fm)
        {
            new DB().ExecuteNonQuery("update t_MFG_Formula set ReviewState=1,UpdateTime=getdate() where [GUID]=@GUID", CommandType.Text, Params("@GUID", fm.GUID));
        }

        public bool isFormulaExisting(FormulaModel fm)
        {
            return Count("select COUNT(id) from t_MFG_Formula where FormulaCode=@FormulaCode" + Own, "@FormulaCode", fm.FormulaCode) > 0;
        }

        /// <summary>
        /// Adds the formula, not yet verified; fm.GUID is set to the new formula's.
        /// </summary>
        public void AddFormula(FormulaModel fm)
        {
            fm.GUID = Guid.NewGuid().ToString("N");
            new DB().ExecuteNonQuery(@"insert into t_MFG_Formula([GUID],FormulaCode,FormulaName,FormulaVersion,GroupNo,MaterialTotalWeight,ReviewState,ValidFlag,Corp,MachineID,CreateTime)
values(@GUID,@FormulaCode,@FormulaName,@FormulaVersion,@GroupNo,0,0,1,@Corp,@MachineID,getdate())", CommandType.Text,
                Params("@GUID", fm.GUID, "@FormulaCode", fm.FormulaCode, "@FormulaName", fm.FormulaName, "@FormulaVersion", fm.FormulaVersion, "@GroupNo", string.IsNullOrEmpty(fm.GroupNo) ? null : fm.GroupNo));
        }

        /// <summary>
        /// A formula that a work order uses cannot be deleted.
        /// </summary>
        public bool CanBeDeleteFormula(FormulaModel fm)
        {
            return Count("select COUNT(id) from t_MFG_WorkOrder where FormulaGUID=@GUID", "@GUID", fm.GUID) <= 0;
        }

        /// <summary>
        /// Deletes the formula with its entries and this machine's parameters of it.
        /// </summary>
        public void DeleteFormula(FormulaModel fm)
        {
            Run(@" delete t1 from t_MFG_FormulaParameter t1 join t_MFG_Formula t2 on t2.FormulaCode=t1.FormulaCode and ISNULL(t2.FormulaVersion,'')=ISNULL(t1.FormulaVersion,'')
 where t2.[GUID]=@GUID and t1.MachineID=@MachineID;
 delete from t_MFG_FormulaEntry where MFormulaGUID=@GUID;
 delete from t_MFG_Formula where [GUID]=@GUID;", "@GUID", fm.GUID);
        }

        public DataTable GetMachineInfo()
        {
            return new D_MaterialAndBucket().GetMachines();
        }

        /// <summary>
        /// The entries of the formula fepm.MFormulaGUID in step order, with this machine's parameters (ParamID the
        /// parameter row's id).
        /// </summary>
        public DataTable GetFormulaEntryParam(FormulaEntryParamModel fepm)
        {
            return new DB().ExecuteDataTable(string.Format(@"select t1.id,t1.MFormulaGUID,t1.StepNo,t1.MaterialNo,t3.PartName,t1.MaterialWeight,t1.IsManualMaterial,t1.Speed1
,t4.id ParamID,t4.Speed2,t4.Speed3,t4.Inching,t4.DropDiff,t4.Tolerance
from t_MFG_FormulaEntry t1 join t_MFG_Formula t2 on t2.[GUID]=t1.MFormulaGUID
left join {0}t_BAS_Parts t3 on t3.PartNo=t1.MaterialNo
left join t_MFG_FormulaParameter t4 on t4.FormulaCode=t2.FormulaCode and ISNULL(t4.FormulaVersion,'')=ISNULL(t2.FormulaVersion,'') and t4.MaterialNo=t1.MaterialNo and t4.MachineID=@MachineID
where t1.MFormulaGUID=@GUID order by t1.StepNo", Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty), CommandType.Text, Params("@GUID", fepm.MFormulaGUID));
        }

        /// <summary>
        /// Saves each entry's weight and Speed1 and its parameters on this machine (the row is added when missing),
        /// then the formula's total.
        /// </summary>
        public void SaveFormulaEntryParam(List<FormulaEntryParamModel> ltUpd, FormulaModel fm)
        {
            StringBuilder sb = new StringBuilder();
            List<object> values = new List<object> { "@GUID", fm.GUID, "@FormulaCode", fm.FormulaCode, "@FormulaVersion", fm.FormulaVersion };
            for (int i = 0; i < ltUpd.Count; i++)
            {
                sb.AppendFormat(@"
 update t_MFG_FormulaEntry set MaterialWeight=@MaterialWeight{0},Speed1=@Speed1{0},UpdateTime=getdate() where id=@id{0};
 update t_MFG_FormulaParameter set Speed2=@Speed2{0},Speed3=@Speed3{0},Inching=@Inching{0},DropDiff=@DropDiff{0},Tolerance=@Tolerance{0},UpdateTime=getdate()
 where FormulaCode=@FormulaCode and ISNULL(FormulaVersion,'')=ISNULL(@FormulaVersion,'') and MaterialNo=@MaterialNo{0} and MachineID=@MachineID;
 if @@ROWCOUNT=0 insert into t_MFG_FormulaParameter(Corp,MachineID,FormulaCode,FormulaVersion,MaterialNo,Speed2,Speed3,Inching,DropDiff,Tolerance)
 values(@Corp,@MachineID,@FormulaCode,@FormulaVersion,@MaterialNo{0},@Speed2{0},@Speed3{0},@Inching{0},@DropDiff{0},@Tolerance{0});", i);
                values.AddRange(new object[] { "@id" + i, ltUpd[i].id, "@MaterialNo" + i, ltUpd[i].MaterialNo, "@MaterialWeight" + i, ltUpd[i].MaterialWeight, "@Speed1" + i, ltUpd[i].Speed1 });
                values.AddRange(Parameters(ltUpd[i], i.ToString()));
            }
            Run(sb.Append(UpdateTotal).ToString(), values.ToArray());
        }

        /// <summary>
        /// Copies the formula fm.GUID, its entries and this machine's parameters to the new code and name of fm,
        /// not yet verified; fm.GUID is then the copy's.
        /// </summary>
        public void CopyFormula(FormulaModel fm)
        {
            string newGUID = Guid.NewGuid().ToString("N");
            Run(@"
 insert into t_MFG_Formula([GUID],FormulaCode,FormulaName,FormulaVersion,GroupNo,MaterialTotalWeight,ReviewState,ValidFlag,Corp,MachineID,CreateTime)
 select @NewGUID,@FormulaCode,@FormulaName,FormulaVersion,GroupNo,MaterialTotalWeight,0,1,Corp,MachineID,getdate() from t_MFG_Formula where [GUID]=@GUID;
 insert into t_MFG_FormulaEntry(MFormulaGUID,StepNo,MaterialNo,MaterialWeight,Speed1,IsManualMaterial)
 select @NewGUID,StepNo,MaterialNo,MaterialWeight,Speed1,IsManualMaterial from t_MFG_FormulaEntry where MFormulaGUID=@GUID;
 insert into t_MFG_FormulaParameter(Corp,MachineID,FormulaCode,FormulaVersion,MaterialNo,Speed2,Speed3,Inching,DropDiff,Tolerance)
 select t1.Corp,t1.MachineID,@FormulaCode,t1.FormulaVersion,t1.MaterialNo,t1.Speed2,t1.Speed3,t1.Inching,t1.DropDiff,t1.Tolerance from t_MFG_FormulaParameter t1
 join t_MFG_Formula t2 on t2.FormulaCode=t1.FormulaCode and ISNULL(t2.FormulaVersion,'')=ISNULL(t1.FormulaVersion,'') where t2.[GUID]=@GUID and t1.MachineID=@MachineID;",
                "@GUID", fm.GUID, "@NewGUID", newGUID, "@FormulaCode", fm.FormulaCode, "@FormulaName", fm.FormulaName);
            fm.GUID = newGUID;
        }

        /// <summary>
        /// The tanks of this machine with their materials (BucketNo, PartNo).
        /// </summary>
        public DataTable GetTankAndMaterials()
        {
            return new D_MaterialBarcode().GetTankAndMaterials();
        }

        /// <summary>
        /// The manual materials: valid class-5 materials in no tank (MaterialNo, MaterialName).
        /// </summary>
        public DataTable GetManualMaterials()
        {
            return new D_MaterialBarcode().GetMSMaterials();
        }

        public bool IsExistFormulaEntry(FormulaEntryParamModel fepm)
        {
            return Count("select COUNT(id) from t_MFG_FormulaEntry where MFormulaGUID=@GUID and MaterialNo=@MaterialNo", "@GUID", fepm.MFormulaGUID, "@MaterialNo", fepm.MaterialNo) > 0;
        }

        /// <summary>
        /// True when the formula already holds a tank material for every tank of this machine.
        /// </summary>
        public bool IsOverFormulaEntryCount(FormulaEntryParamModel fepm)
        {
            return Count("select COUNT(id) from t_MFG_FormulaEntry where MFormulaGUID=@GUID and ISNULL(IsManualMaterial,0)=0", "@GUID", fepm.MFormulaGUID) >= GetTankAndMaterials().Rows.Count;
        }

        /// <summary>
        /// Adds the material as the formula's last step, with its parameters on this machine.
        /// </summary>
        public void AddFormulaEntry(FormulaEntryParamModel fepm, bool IsManualMaterial)
        {
            List<object> values = new List<object> { "@GUID", fepm.MFormulaGUID, "@MaterialNo", fepm.MaterialNo, "@MaterialWeight", fepm.MaterialWeight, "@Speed1", fepm.Speed1, "@IsManualMaterial", IsManualMaterial ? 1 : 0 };
            values.AddRange(Parameters(fepm, ""));
            Run(@"
 insert into t_MFG_FormulaEntry(MFormulaGUID,StepNo,MaterialNo,MaterialWeight,Speed1,IsManualMaterial)
 select @GUID,ISNULL(MAX(StepNo),0)+1,@MaterialNo,@MaterialWeight,@Speed1,@IsManualMaterial from t_MFG_FormulaEntry where MFormulaGUID=@GUID;
 insert into t_MFG_FormulaParameter(Corp,MachineID,FormulaCode,FormulaVersion,MaterialNo,Speed2,Speed3,Inching,DropDiff,Tolerance)
 select @Corp,@MachineID,FormulaCode,FormulaVersion,@MaterialNo,@Speed2,@Speed3,@Inching,@DropDiff,@Tolerance from t_MFG_Formula where [GUID]=@GUID;" + UpdateTotal, values.ToArray());
        }

        /// <summary>
        /// Deletes the entry fepm.id of the formula fepm.MFormulaGUID with its parameters on this machine.
        /// </summary>
        public void DelFormulaEntry(FormulaEntryParamModel fepm)
        {
            Run(@"
 delete t1 from t_MFG_FormulaParameter t1 join t_MFG_Formula t2 on t2.FormulaCode=t1.FormulaCode and ISNULL(t2.FormulaVersion,'')=ISNULL(t1.FormulaVersion,'')
 join t_MFG_FormulaEntry t3 on t3.MFormulaGUID=t2.[GUID] and t3.MaterialNo=t1.MaterialNo where t3.id=@id and t1.MachineID=@MachineID;
 delete from t_MFG_FormulaEntry where id=@id;" + UpdateTotal, "@id", fepm.id, "@GUID", fepm.MFormulaGUID);
        }

        /// <summary>
        /// Imports rows of formula code, name, material and weight: a missing formula is added, a material it
        /// lacks is added to it. Rows without code or material, or without a weight, are skipped. Returns the
        /// entries added.
        /// </summary>
        public int ImportFormula(DataTable dt)
        {
            int count = 0;
            decimal weight;
            foreach (DataRow dr in dt.Rows)
            {
                if (string.IsNullOrWhiteSpace(dr[0].ToString()) || string.IsNullOrWhiteSpace(dr[2].ToString()) || !decimal.TryParse(dr[3].ToString(), out weight))
                    continue;
                FormulaModel fm = new FormulaModel { FormulaCode = dr[0].ToString().Trim(), FormulaName = dr[1].ToString().Trim() };
                object guid = new DB().ExecuteScalar("select [GUID] from t_MFG_Formula where FormulaCode=@FormulaCode" + Own, CommandType.Text, Params("@FormulaCode", fm.FormulaCode));
                if (guid == null || guid == DBNull.Value)
                    AddFormula(fm);
                else
                    fm.GUID = guid.ToString();
                FormulaEntryParamModel fepm = new FormulaEntryParamModel { MFormulaGUID = fm.GUID, MaterialNo = dr[2].ToString().Trim(), MaterialWeight = weight };
                if (IsExistFormulaEntry(fepm))
                    continue;
                AddFormulaEntry(fepm, false);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Saves the weighing parameters of the parameter row fe.id (a manually chosen formula entry).
        /// </summary>
        public void SaveFormulaParameterForManualMode(FormulaEntryParamModel fe)
        {
            List<object> values = new List<object> { "@id", fe.id };
            values.AddRange(Parameters(fe, ""));
            new DB().ExecuteNonQuery("update t_MFG_FormulaParameter set Speed2=@Speed2,Speed3=@Speed3,Inching=@Inching,DropDiff=@DropDiff,Tolerance=@Tolerance,UpdateTime=getdate() where id=@id",
                CommandType.Text, Params(values.ToArray()));
        }

        /// <summary>
        /// The formula groups (GroupNo), with an empty first row when HasNull.
        /// </summary>
        public DataTable GetFormulaGroup(bool HasNull)
        {
            DataTable dt = new DB().ExecuteDataTable("select GroupNo from t_SYS_FormulaGroup where 1=1" + Own + " order by GroupNo", CommandType.Text, Params());
            if (HasNull)
            {
                DataRow dr = dt.NewRow();
                dr["GroupNo"] = string.Empty;
                dt.Rows.InsertAt(dr, 0);
            }
            return dt;
        }

        /// <summary>
        /// A group that a formula belongs to cannot be deleted.
        /// </summary>
        public bool CanDeleteFormulaGroup(string GroupNo)
        {
            return Count("select COUNT(id) from t_MFG_Formula where GroupNo=@GroupNo" + Own, "@GroupNo", GroupNo) <= 0;
        }

        public void DeleteFormulaGroup(string GroupNo)
        {
            new DB().ExecuteNonQuery("delete from t_SYS_FormulaGroup where GroupNo=@GroupNo" + Own, CommandType.Text, Params("@GroupNo", GroupNo));
        }

        /// <summary>
        /// The next group number: the largest numeric one plus one.
        /// </summary>
        public string GetFormulaGroupNo()
        {
            return Count("select ISNULL(MAX(CAST(GroupNo as int)),0)+1 from t_SYS_FormulaGroup where ISNUMERIC(GroupNo)=1" + Own).ToString();
        }

        public bool isFormulaGroupExisting(string GroupNo)
        {
            return Count("select COUNT(GroupNo) from t_SYS_FormulaGroup where GroupNo=@GroupNo" + Own, "@GroupNo", GroupNo) > 0;
        }

        public void AddFormulaGroup(string GroupNo)
        {
            new DB().ExecuteNonQuery("insert into t_SYS_FormulaGroup(Corp,MachineID,GroupNo) values(@Corp,@MachineID,@GroupNo)", CommandType.Text, Params("@GroupNo", GroupNo));
        }

        /// <summary>
        /// Puts the formula fm.GUID into the group fm.GroupNo (none when empty).
        /// </summary>
        public void UpdataFormulaGroup(FormulaModel fm)
        {
            new DB().ExecuteNonQuery("update t_MFG_Formula set GroupNo=@GroupNo,UpdateTime=getdate() where [GUID]=@GUID", CommandType.Text,
                Params("@GroupNo", string.IsNullOrEmpty(fm.GroupNo) ? null : fm.GroupNo, "@GUID", fm.GUID));
        }
    }
}
