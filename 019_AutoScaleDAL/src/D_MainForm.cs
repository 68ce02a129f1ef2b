using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AutoScale.Model;
using dbHelper;

namespace AutoScale.DAL
{
    /// <summary>
    /// Main-screen data access: connection test, alarms and material barcodes fed into buckets.
    /// </summary>
    public class D_MainForm
    {
        /// <summary>
        /// In integrated mode the material tables live in the shared LineInventory database.
        /// </summary>
        private static string Prefix
        {
            get { return Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty; }
        }

        /// <summary>
        /// Throws when the database cannot be opened; Mtd.DatabaseConnectionOK tells the windows the result.
        /// </summary>
        public void TestDBConn()
        {
            Common.Mtd.DatabaseConnectionOK = false;
            new DB().TestDBConn();
            Common.Mtd.DatabaseConnectionOK = true;
        }

        public void AddAlarmLog(AlarmModel am)
        {
            new Forms.D_Rpt_ErrorLog().AddAlarmLog(am);
        }

        /// <summary>
        /// The buckets of this machine that hold the barcode's material. ErrorNo: 91 unknown barcode,
        /// 92 barcode already used, 93 barcode expired, 94 no bucket holds its material, else 0.
        /// </summary>
        public List<BarcodeScanningModel> IsValidBarcode(string BarcodeNO, ref int ErrorNo)
        {
            List<BarcodeScanningModel> lt = new List<BarcodeScanningModel>();
            SqlParameter[] ps = { new SqlParameter("@Barcode", BarcodeNO ?? string.Empty), new SqlParameter("@MachineID", Common.Mtd.MachineID) };
            DataTable dtBarcode = new DB().ExecuteDataTable(string.Format("select MaterialNo,BeUsed,case when ExpirationDate<getdate() then 1 else 0 end Expired from {0}t_BAS_MaterialBarcode where Barcode=@Barcode", Prefix), CommandType.Text, ps);
            if (dtBarcode.Rows.Count == 0) { ErrorNo = 91; return lt; }
            if (Convert.ToBoolean(dtBarcode.Rows[0]["BeUsed"])) { ErrorNo = 92; return lt; }
            if (Convert.ToInt32(dtBarcode.Rows[0]["Expired"]) == 1) { ErrorNo = 93; return lt; }
            ps = new SqlParameter[] { new SqlParameter("@MaterialNo", dtBarcode.Rows[0]["MaterialNo"].ToString()), new SqlParameter("@MachineID", Common.Mtd.MachineID) };
            DataTable dtBuckets = new DB().ExecuteDataTable(string.Format("select ISNULL(t2.ChannelType,0) ChannelType,CAST(RIGHT(t1.BucketNo,2) AS INT) BucketNo from {0}t_BAS_Buckets t1 left join {0}t_BAS_MachineChannels t2 on t1.id=t2.BucketID and t2.MachineID=@MachineID where t1.PartNo=@MaterialNo and t1.MachineID=@MachineID order by t1.BucketNo", Prefix), CommandType.Text, ps);
            foreach (DataRow dr in dtBuckets.Rows)
            {
                lt.Add(new BarcodeScanningModel() { ChannelType = Convert.ToInt32(dr["ChannelType"]), BucketNo = Convert.ToInt32(dr["BucketNo"]) });
            }
            ErrorNo = lt.Count == 0 ? 94 : 0;
            return lt;
        }

        /// <summary>
        /// Books the barcode's weight into the stock of the bucket that holds its material and marks the barcode used.
        /// </summary>
        public void AddBarcodeToBucket(MaterialBarcodeModel mbm)
        {
            SqlParameter[] ps = { new SqlParameter("@Barcode", mbm.Barcode ?? string.Empty), new SqlParameter("@MachineID", Common.Mtd.MachineID) };
            string sql = string.Format(@"set xact_abort on; begin tran;
insert into {0}t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo)
select top 1 t1.MaterialNo,t2.BucketNo,ISNULL(t1.UnitBarcodeWeight,0),ISNULL(t1.UnitBarcodeWeight,0),t1.Barcode,t1.LotNo
from {0}t_BAS_MaterialBarcode t1 join {0}t_BAS_Buckets t2 on t2.PartNo=t1.MaterialNo and t2.MachineID=@MachineID
where t1.Barcode=@Barcode and t1.BeUsed=0 order by t2.BucketNo;
update {0}t_BAS_MaterialBarcode set BeUsed=1 where Barcode=@Barcode;
commit tran;", Prefix);
            new DB().ExecuteNonQuery(sql, CommandType.Text, ps);
        }

        /// <summary>
        /// Data and log file sizes (MB) of the AMMWS database.
        /// </summary>
        public DataTable getAMMWSSize()
        {
            return new DB().ExecuteDataTable("select name,type_desc,CAST(size*8/1024.0 AS decimal(18,2)) SizeMB from sys.master_files where database_id=DB_ID('AMMWS')");
        }

        /// <summary>
        /// Replaces this machine's rows of a table with dt: the whole table in a local database, the
        /// rows of this Corp and machine in the shared one. selectSql names the columns to write.
        /// </summary>
        public void SaveDataTableToDB(string TableName, DataTable dt, string selectSql)
        {
            DB db = new DB();
            if (!Common.Mtd.IntegratedDbMode)
            {
                db.ExecuteNonQuery(string.Format("truncate table {0}", TableName));
            }
            else
            {
                db.ExecuteNonQuery(string.Format("delete from {0} where Corp=@Corp and MachineID=@MachineID", TableName), CommandType.Text,
                    new SqlParameter[] { new SqlParameter("@Corp", Common.Mtd.BU_Code), new SqlParameter("@MachineID", Common.Mtd.MachineID) });
            }
            db.SaveDataTableToDB(selectSql, dt);
        }

        /// <summary>
        /// A barcode read by the customer's label rule (it need not be in t_BAS_MaterialBarcode): 91 (unreadable
        /// label) when barcode or material is missing, 92 when the barcode was already fed, 99 when no bucket of this
        /// machine holds the material, else the bucket number (BucketNo gets the bucket's code).
        /// </summary>
        public int IsValidBarcode2(string BarcodeNO, string MaterialNo, ref string BucketNo)
        {
            if (string.IsNullOrWhiteSpace(BarcodeNO) || string.IsNullOrWhiteSpace(MaterialNo))
                return 91;
            DB db = new DB();
            if (Convert.ToInt32(db.ExecuteScalar(string.Format("select COUNT(1) from {0}t_BAS_BucketStock where Barcode=@Barcode", Prefix), CommandType.Text,
                new SqlParameter[] { new SqlParameter("@Barcode", BarcodeNO) })) > 0)
                return 92;
            object bucket = db.ExecuteScalar(string.Format("select top 1 BucketNo from {0}t_BAS_Buckets where PartNo=@MaterialNo and MachineID=@MachineID order by BucketNo", Prefix), CommandType.Text,
                new SqlParameter[] { new SqlParameter("@MaterialNo", MaterialNo), new SqlParameter("@MachineID", Common.Mtd.MachineID) });
            if (bucket == null || bucket == DBNull.Value)
                return 99;
            BucketNo = bucket.ToString();
            return Convert.ToInt32(BucketNo.Substring(Math.Max(0, BucketNo.Length - 2)));
        }

        /// <summary>
        /// The same check for a label already split into material and expiry date, with the codes of
        /// IsValidBarcode: 91 no material, 92 already fed, 93 expired, 94 no bucket holds the material, else the bucket number.
        /// </summary>
        public int IsValidBarcode2(string MaterialNo, string BarcodeNO, DateTime ExpDate)
        {
            if (ExpDate != DateTime.MinValue && ExpDate.Date < DateTime.Today)
                return 93;
            string bucketNo = string.Empty;
            int r = IsValidBarcode2(BarcodeNO, MaterialNo, ref bucketNo);
            return r == 99 ? 94 : r;
        }

        /// <summary>
        /// The weight field (Mtd.SubWgIndex, 0 for none) of a label read by the customer's rule; 0 when it has none.
        /// </summary>
        private static decimal LabelWeight(string barcode)
        {
            string[] fields = (barcode ?? string.Empty).Split(Common.Mtd.SubSplit);
            decimal weight;
            return Common.Mtd.SubWgIndex > 0 && fields.Length > Common.Mtd.SubWgIndex && decimal.TryParse(fields[Common.Mtd.SubWgIndex], out weight) ? weight : 0;
        }

        /// <summary>
        /// Books a label barcode into the stock of the bucket that holds its material, with the label's weight
        /// (the one the scanner parsed, else the label's weight field).
        /// </summary>
        public void AddBarcodeToBucket2(MaterialBarcodeModel mbm)
        {
            new DB().ExecuteNonQuery(string.Format(@"insert into {0}t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo)
select top 1 @MaterialNo,BucketNo,@Qty,@Qty,@Barcode,@LotNo from {0}t_BAS_Buckets where PartNo=@MaterialNo and MachineID=@MachineID order by BucketNo", Prefix), CommandType.Text,
                new SqlParameter[] { new SqlParameter("@MaterialNo", mbm.MaterialNo ?? string.Empty), new SqlParameter("@Qty", mbm.UnitBarcodeWeight ?? LabelWeight(mbm.Barcode)),
                new SqlParameter("@Barcode", mbm.Barcode ?? string.Empty), new SqlParameter("@LotNo", (object)mbm.LotNo ?? DBNull.Value), new SqlParameter("@MachineID", Common.Mtd.MachineID) });
        }

        /// <summary>
        /// Clears the bucket paired with a connector once it is unplugged.
        /// </summary>
        public void DeleteConnectorBucketNo(int ConnectorNo)
        {
            new DB().ExecuteNonQuery(string.Format("update {0}t_BAS_Buckets set ConnectorNo=NULL where ConnectorNo=@ConnectorNo and MachineID=@MachineID", Prefix), CommandType.Text,
                new SqlParameter[] { new SqlParameter("@ConnectorNo", ConnectorNo), new SqlParameter("@MachineID", Common.Mtd.MachineID) });
        }

        /// <summary>
        /// The running order may give way only when a not yet started order waits in the queue.
        /// </summary>
        public bool CanJumpOrderQueue()
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select COUNT(1) from t_MFG_WorkOrder where OrderState=@OrderState", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@OrderState", Common.WorkOrderState.UnProd) })) > 0;
        }

        /// <summary>
        /// Moves the order to the end of the queue and flags it jumped, as UpdateSortIDForChaDan does.
        /// </summary>
        public void UpdateJumpState(string WorkOrderNo)
        {
            new DB().ExecuteNonQuery("update t_MFG_WorkOrder set SortID=(select ISNULL(MAX(SortID),0)+1 from t_MFG_WorkOrder),IsJump=1,UpdateTime=getdate() where WorkOrderNo=@WorkOrderNo", CommandType.Text,
                new SqlParameter[] { new SqlParameter("@WorkOrderNo", WorkOrderNo ?? string.Empty) });
        }
    }
}
