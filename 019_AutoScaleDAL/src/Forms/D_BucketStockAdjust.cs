/*
 * Reads the stock of this machine's buckets and replaces it with adjusted quantities. A bucket's
 * stock is the sum of SignedQty over its t_BAS_BucketStock rows with Validflag=1; an adjustment
 * invalidates those rows, adds one row holding the new quantity and logs the old and new values.
 * The machine comes from Common.Mtd.MachineID, and every query goes through Prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using AutoScale.Model;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Bucket stock of this machine (t_BAS_BucketStock, valid rows) and its adjustments (t_BAS_BucketStockAdjustment).
    /// </summary>
    public class D_BucketStockAdjust
    {
        /// <summary>
        /// In integrated mode, table names are qualified with the LineInventory database's dbo
        /// schema; otherwise the connection's own database is used.
        /// </summary>
        private static string Prefix
        {
            get { return Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty; }
        }

        /// <summary>
        /// 获取料罐的物料库存: per line-side bucket its material and valid stock.
        /// </summary>
        public DataTable GetBucketStock()
        {
            // Excludes the manual-scale buckets, which GetBuckStockMS returns.
            return Stock("t1.BucketGroup<>'MT'");
        }

        /// <summary>
        /// 获取机台料罐料库位库存物料信息: the same for the manual-scale buckets (BucketGroup MT).
        /// </summary>
        public DataTable GetBuckStockMS()
        {
            return Stock("t1.BucketGroup='MT'");
        }

        /// <summary>
        /// Per bucket of this machine the whole stock of its material: valid bucket stock and unused barcodes.
        /// </summary>
        public DataTable GetMaterialStock()
        {
            // Stock is summed per material rather than per bucket, so two buckets holding the same
            // material each show the same total. A material with no valid stock and no unused
            // barcode gets Qty 0.
            return new DB().ExecuteDataTable(string.Format(@"select t1.BucketNo,t1.PartNo MaterialNo,ISNULL(t2.Qty,0) Qty from {0}t_BAS_Buckets t1
left join (select MaterialNo,SUM(Qty) Qty from (select MaterialNo,SignedQty Qty from {0}t_BAS_BucketStock where Validflag=1
 union all select MaterialNo,UnitBarcodeWeight from {0}t_BAS_MaterialBarcode where BeUsed=0) t group by MaterialNo) t2 on t2.MaterialNo=t1.PartNo
where t1.MachineID=@MachineID order by t1.BucketNo", Prefix), CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", Common.Mtd.MachineID) });
        }

        /// <summary>
        /// The where text is pasted into the SQL and is only given the two constant filters above.
        /// </summary>
        private DataTable Stock(string where)
        {
            // Validflag=1 is in the join, not the where clause, so a bucket with no valid rows is
            // still listed, with Qty 0.
            return new DB().ExecuteDataTable(string.Format(@"select t1.BucketNo,t1.PartNo MaterialNo,t3.PartName MaterialName,ISNULL(SUM(t2.SignedQty),0) Qty from {0}t_BAS_Buckets t1
left join {0}t_BAS_BucketStock t2 on t2.BucketNo=t1.BucketNo and t2.Validflag=1
left join {0}t_BAS_Parts t3 on t3.PartNo=t1.PartNo
where t1.MachineID=@MachineID and {1} group by t1.BucketNo,t1.PartNo,t3.PartName order by t1.BucketNo", Prefix, where),
                CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", Common.Mtd.MachineID) });
        }

        /// <summary>
        /// 保存料罐库存调整: in one transaction, each bucket's stock is set to AdjustQty, and the old and
        /// new quantities are recorded.
        /// </summary>
        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            // A null or empty list sends nothing.
            if (lt == null || lt.Count == 0) return;
            // With xact_abort on, any failing statement rolls back the whole batch, so no bucket
            // is left half adjusted.
            StringBuilder sb = new StringBuilder("set xact_abort on; begin tran;");
            List<SqlParameter> ps = new List<SqlParameter>();
            for (int i = 0; i < lt.Count; i++)
            {
                // The log row must read the old sum before the update invalidates it. Example:
                // valid rows 30 and -5 with AdjustQty 40 log OriginalQty 25, then leave one valid
                // row of 40.
                sb.AppendFormat(@"
insert into {0}t_BAS_BucketStockAdjustment(BucketNo,MaterialNo,OriginalQty,AdjustQty,op1,CreateTime)
select @BucketNo{1},@MaterialNo{1},ISNULL(SUM(SignedQty),0),@AdjustQty{1},@op1{1},getdate() from {0}t_BAS_BucketStock where BucketNo=@BucketNo{1} and Validflag=1;
update {0}t_BAS_BucketStock set Validflag=0 where BucketNo=@BucketNo{1} and Validflag=1;
insert into {0}t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty) values(@MaterialNo{1},@BucketNo{1},@AdjustQty{1},@AdjustQty{1});", Prefix, i);
                // The suffix i keeps each bucket's values apart within the one batch, and null
                // strings are sent as DBNull.
                ps.Add(new SqlParameter("@BucketNo" + i, (object)lt[i].BucketNo ?? DBNull.Value));
                ps.Add(new SqlParameter("@MaterialNo" + i, (object)lt[i].MaterialNo ?? DBNull.Value));
                ps.Add(new SqlParameter("@AdjustQty" + i, lt[i].AdjustQty));
                ps.Add(new SqlParameter("@op1" + i, (object)lt[i].op1 ?? DBNull.Value));
            }
            sb.Append(" commit tran;");
            new DB().ExecuteNonQuery(sb.ToString(), CommandType.Text, ps.ToArray());
        }

        /// <summary>
        /// 获取料罐库存调整记录 of a period.
        /// </summary>
        public DataTable GetAdjustmentRecord(DateTime dtFrom, DateTime dtTo)
        {
            // Both bounds are inclusive.
            return new DB().ExecuteDataTable(string.Format(@"select t1.BucketNo,t1.MaterialNo,t2.PartName MaterialName,t1.OriginalQty,t1.AdjustQty,t1.op1,t1.CreateTime from {0}t_BAS_BucketStockAdjustment t1
left join {0}t_BAS_Parts t2 on t2.PartNo=t1.MaterialNo where t1.CreateTime>=@From and t1.CreateTime<=@To order by t1.CreateTime", Prefix),
                CommandType.Text, new SqlParameter[] { new SqlParameter("@From", dtFrom), new SqlParameter("@To", dtTo) });
        }
    }
}
