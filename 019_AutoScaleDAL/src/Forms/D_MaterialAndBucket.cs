using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using AutoScale.Model;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Materials (t_BAS_Parts), the buckets of each machine (t_BAS_Buckets) and their stock (t_BAS_BucketStock).
    /// In integrated mode the tables live in the shared LineInventory database.
    /// </summary>
    public class D_MaterialAndBucket
    {
        /// <summary>
        /// Prefix is placed in front of table names. t_MFG_FormulaEntry and t_BAS_Machines never
        /// take it, so they are always read from the connection's own database.
        /// </summary>
        private static string Prefix
        {
            get { return Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty; }
        }

        private static SqlParameter[] Params(params object[] nameValues)
        {
            SqlParameter[] ps = new SqlParameter[nameValues.Length / 2];
            for (int i = 0; i < ps.Length; i++)
                ps[i] = new SqlParameter((string)nameValues[2 * i], nameValues[2 * i + 1] ?? DBNull.Value);
            return ps;
        }

        /// <summary>
        /// 获取料品信息列表
        /// </summary>
        public DataTable GetMaterials()
        {
            return new DB().ExecuteDataTable(string.Format("select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag,EditTime from {0}t_BAS_Parts order by PartNo", Prefix));
        }

        /// <summary>
        /// 料号是否已存在
        /// </summary>
        public bool isPartNoExisting(PartsModel pm)
        {
            // Returns true for one or more matching rows.
            return Convert.ToInt32(new DB().ExecuteScalar(string.Format("select COUNT(PartNo) from {0}t_BAS_Parts where PartNo=@PartNo", Prefix), CommandType.Text, Params("@PartNo", pm.PartNo))) > 0;
        }

        /// <summary>
        /// 新增料品信息
        /// </summary>
        public void AddParts(PartsModel pm)
        {
            new DB().ExecuteNonQuery(string.Format("INSERT INTO {0}t_BAS_Parts(PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) VALUES(@PartNo,@PartName,@PartClass,@Units,@UnitBarcodeWeight,@Notes,@UnitBagWeight,@BarcodeFormat,@UsefulLife)", Prefix),
                CommandType.Text, Params("@PartNo", pm.PartNo, "@PartName", pm.PartName, "@PartClass", pm.PartClass, "@Units", pm.Units, "@UnitBarcodeWeight", pm.UnitBarcodeWeight,
                "@Notes", pm.Notes, "@UnitBagWeight", pm.UnitBagWeight, "@BarcodeFormat", pm.BarcodeFormat, "@UsefulLife", pm.UsefulLife));
        }

        //保存数据
        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            // "where 1=0" fetches the columns and no rows. Its column list must match what
            // GetMaterials fills dt with.
            new DB().SaveDgvChg(string.Format("select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag,EditTime from {0}t_BAS_Parts where 1=0", Prefix), dt, dgv);
        }

        //判断料号是否正在使用，使用的话不让删除
        public bool CanBeDelete(string PartNo)
        {
            DB db = new DB();
            // Any formula line, or any bucket on any machine, that uses the part blocks deletion.
            // Both counts must be zero.
            int iFormula = Convert.ToInt32(db.ExecuteScalar("select COUNT(MaterialNo) from t_MFG_FormulaEntry where MaterialNo=@PartNo", CommandType.Text, Params("@PartNo", PartNo)));
            int iBuckets = Convert.ToInt32(db.ExecuteScalar(string.Format("select COUNT(id) from {0}t_BAS_Buckets where PartNo=@PartNo", Prefix), CommandType.Text, Params("@PartNo", PartNo)));
            return iFormula <= 0 && iBuckets <= 0;
        }

        //获取机器列表
        public DataTable GetMachines()
        {
            return new DB().ExecuteDataTable("select MachineID,MachineName from t_BAS_Machines");
        }

        /// <summary>
        /// 获取机台的料桶列表
        /// </summary>
        public DataTable GetBuckets(string MachineID)
        {
            return new DB().ExecuteDataTable(string.Format("select id,MachineID,MachineCode,BucketGroup,BucketNo,PartNo from {0}t_BAS_Buckets where MachineID=@MachineID order by BucketNo", Prefix),
                CommandType.Text, Params("@MachineID", MachineID));
        }

        /// <summary>
        /// 有效料号列表, for the buckets' material choice
        /// </summary>
        public DataTable GetPartNoList()
        {
            // ISNULL keeps the label from becoming NULL when PartName is missing, so "P01" shows
            // as "P01-".
            return new DB().ExecuteDataTable(string.Format("select PartNo,PartNo+'-'+ISNULL(PartName,'') PartName from {0}t_BAS_Parts where ValidFlag=1 order by PartNo", Prefix));
        }

        public void SaveBuckets(DataTable dt, DataGridView dgv)
        {
            new DB().SaveDgvChg(string.Format("select id,MachineID,MachineCode,BucketGroup,BucketNo,PartNo from {0}t_BAS_Buckets where 1=0", Prefix), dt, dgv);
        }

        /// <summary>
        /// 料桶库存: per bucket of this machine its valid stock (Qty) and material.
        /// </summary>
        public DataSet GetBucketsQty()
        {
            DataSet ds = new DataSet();
            // The left join keeps buckets that have no stock rows, and ISNULL turns their empty
            // SUM into 0. Only rows with Validflag=1 for the material the bucket now holds are
            // counted. The machine is always Common.Mtd.MachineID.
            ds.Tables.Add(new DB().ExecuteDataTable(string.Format(@"select t1.BucketNo,t1.PartNo MaterialNo,ISNULL(SUM(t2.SignedQty),0) Qty from {0}t_BAS_Buckets t1
left join {0}t_BAS_BucketStock t2 on t2.BucketNo=t1.BucketNo and t2.MaterialNo=t1.PartNo and t2.Validflag=1
where t1.MachineID=@MachineID group by t1.BucketNo,t1.PartNo order by t1.BucketNo", Prefix), CommandType.Text, Params("@MachineID", Common.Mtd.MachineID)));
            return ds;
        }

        /// <summary>
        /// The buckets of a machine with their materials (first table) and the valid stock of those materials (second table).
        /// </summary>
        public DataSet GetMaterialBuckets(int machineID)
        {
            DataSet ds = new DataSet();
            // Buckets without a PartNo are left out. A part missing from t_BAS_Parts still shows,
            // with a null name.
            ds.Tables.Add(new DB().ExecuteDataTable(string.Format(@"select t1.BucketNo,t1.BucketGroup,t1.PartNo MaterialNo,t2.PartName MaterialName from {0}t_BAS_Buckets t1
left join {0}t_BAS_Parts t2 on t2.PartNo=t1.PartNo where t1.MachineID=@MachineID and ISNULL(t1.PartNo,'')<>'' order by t1.BucketNo", Prefix), CommandType.Text, Params("@MachineID", machineID)));
            // Stock is summed per material over every row in t_BAS_BucketStock, with no bucket or
            // machine filter. Buckets sharing a material therefore get one common total.
            ds.Tables.Add(new DB().ExecuteDataTable(string.Format(@"select MaterialNo,ISNULL(SUM(SignedQty),0) Qty from {0}t_BAS_BucketStock
where Validflag=1 and MaterialNo in (select PartNo from {0}t_BAS_Buckets where MachineID=@MachineID) group by MaterialNo", Prefix), CommandType.Text, Params("@MachineID", machineID)));
            return ds;
        }

        /// <summary>
        /// 材料位料号: the buckets of this machine with their material, station and door.
        /// </summary>
        public DataTable GetBucketParts()
        {
            // This is an inner join, so a bucket whose PartNo is empty or absent from t_BAS_Parts
            // is left out.
            return new DB().ExecuteDataTable(string.Format(@"select t1.BucketNo,t1.BucketStation,t1.BucketDoor,t1.PartNo,t2.PartName from {0}t_BAS_Buckets t1
join {0}t_BAS_Parts t2 on t2.PartNo=t1.PartNo where t1.MachineID=@MachineID order by t1.BucketNo", Prefix), CommandType.Text, Params("@MachineID", Common.Mtd.MachineID));
        }

        /// <summary>
        /// The valid stock rows of this machine's buckets, for adjusting.
        /// </summary>
        public DataTable getBucketStocks()
        {
            // Stock rows match on BucketNo alone. A row counts if any bucket of this machine has
            // that number.
            return new DB().ExecuteDataTable(string.Format(@"select t1.id,t1.BucketNo,t1.MaterialNo,t1.Qty,t1.SignedQty,t1.Barcode,t1.CreateTime,t1.Validflag from {0}t_BAS_BucketStock t1
where t1.Validflag=1 and t1.BucketNo in (select BucketNo from {0}t_BAS_Buckets where MachineID=@MachineID) order by t1.BucketNo,t1.id", Prefix), CommandType.Text, Params("@MachineID", Common.Mtd.MachineID));
        }

        /// <summary>
        /// Writes back the changed rows of getBucketStocks.
        /// </summary>
        public void uptBucketStocks(DataTable dtBucket)
        {
            // Only the listed columns are written back, so dtBucket must have the columns that
            // getBucketStocks returns.
            new DB().SaveDataTableToDB(string.Format("select id,BucketNo,MaterialNo,Qty,SignedQty,Barcode,CreateTime,Validflag from {0}t_BAS_BucketStock where 1=0", Prefix), dtBucket);
        }
    }
}
