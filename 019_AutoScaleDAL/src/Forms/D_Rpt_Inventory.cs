/*
 * Builds a per-bucket material balance for a date span: for each bucket in t_BAS_Buckets it
 * returns incoming barcode weight (iwt), weighed-out weight (owt) and current stock (wt) of its
 * PartNo. Each figure comes from a grouped subquery left-joined on PartNo = MaterialNo, so a
 * material without matching rows gets null rather than 0. In integrated mode the query reads
 * LineInventory.dbo and PMS.dbo tables and narrows buckets, bucket stock and weighing records to
 * Mtd.BU_Code and Mtd.MachineID.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Common;

namespace AutoScale.DAL.Forms
{
    public class D_Rpt_Inventory
    {
        public DataTable GetInventory(DateTime DateFrom, DateTime DateTo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.Append("select t1.BucketNo,PartNo,tb1.wt iwt,tb2.wt owt,tb3.wt from t_BAS_Buckets t1 ");
                    // Dates use the sortable 's' format yyyy-MM-ddTHH:mm:ss, which SQL Server
                    // reads the same under any language setting; both ends are inclusive.
                    sb.AppendFormat(" left join (select MaterialNo,SUM(UnitBarcodeWeight) wt from t_BAS_MaterialBarcode where CreateTime>='{0}' and CreateTime<='{1}' group by MaterialNo) tb1 on t1.PartNo=tb1.MaterialNo", DateFrom.ToString("s"), DateTo.ToString("s"));
                    // Weighed-out weight reaches a material through the work order formula,
                    // matched on WorkOrderNo and ChannelNo; only IsValid=1 records count.
                    sb.AppendFormat(" left join (select t2.MaterialNo,SUM(t1.WeighingValue) wt from t_MFG_WeighingRecordBarcode t1 left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.ChannelNo=t2.ChannelNo where t1.CreateTime>='{0}' and t1.CreateTime<='{1}' and t1.IsValid=1 group by t2.MaterialNo) tb2 on t1.PartNo=tb2.MaterialNo", DateFrom.ToString("s"), DateTo.ToString("s"));
                    // Stock has no date filter: valid bucket stock plus the weight of every
                    // material barcode with BeUsed=0.
                    sb.Append(" left join (select MaterialNo,SUM(SignedQty) wt from (select MaterialNo,SignedQty from t_BAS_BucketStock where Validflag=1 union all select MaterialNo,UnitBarcodeWeight from t_BAS_MaterialBarcode where BeUsed=0) t group by MaterialNo) tb3 on t1.PartNo=tb3.MaterialNo");
                    // Keeps buckets whose last two characters, read as an integer, do not exceed
                    // Mtd.MachineType: a BucketNo ending in '07' passes when MachineType is 7 or
                    // more; a BucketNo not ending in digits makes the CAST raise an error.
                    sb.AppendFormat(" where CAST(RIGHT(BucketNo,2) AS int)<={0}", Mtd.MachineType);
                }
                else
                {
                    sb.AppendLine(" select t1.BucketNo,PartNo,tb1.wt iwt,tb2.wt owt,tb3.wt  ");
                    sb.AppendLine(" from t_BAS_Buckets t1 ");
                    sb.AppendLine(" left join ");
                    sb.AppendLine(" (select MaterialNo,SUM(UnitBarcodeWeight) wt from LineInventory.dbo.t_BAS_MaterialBarcode");
                    sb.AppendLine("  where CreateTime>='" + DateFrom.ToString("s") + "' and CreateTime<='" + DateTo.ToString("s") + "' group by MaterialNo ");
                    sb.AppendLine(" ) tb1 on t1.PartNo=tb1.MaterialNo");
                    sb.AppendLine(" left join ");
                    sb.AppendLine(" (select t2.MaterialNo,SUM(t1.WeighingValue) wt from PMS.dbo.t_MFG_WeighingRecordBarcode t1");
                    sb.AppendLine(" left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.ChannelNo=t2.ChannelNo");
                    sb.AppendLine(" and t2.Corp=t1.Corp and t2.MachineID=t1.MachineID");
                    sb.AppendLine(" where t1.CreateTime>='" + DateFrom.ToString("s") + "' and t1.CreateTime<='" + DateTo.ToString("s") + "' and t1.IsValid=1 ");
                    sb.AppendLine(" and t1.Corp='" + Mtd.BU_Code + "' and t1.MachineID=" + Mtd.MachineID + "");
                    sb.AppendLine(" group by t2.MaterialNo ");
                    sb.AppendLine(" ) tb2 on t1.PartNo=tb2.MaterialNo");
                    sb.AppendLine(" left join ");
                    sb.AppendLine(" (select MaterialNo,SUM(SignedQty) wt from ");
                    sb.AppendLine(" 	(select MaterialNo,SignedQty from LineInventory.dbo.t_BAS_BucketStock");
                    sb.AppendLine(" 	where Validflag=1 ");
                    sb.AppendLine(" and Corp='" + Mtd.BU_Code + "' and MachineID=" + Mtd.MachineID + "");
                    sb.AppendLine(" 	union all ");
                    sb.AppendLine(" 	select MaterialNo,UnitBarcodeWeight from LineInventory.dbo.t_BAS_MaterialBarcode where BeUsed=0");
                    sb.AppendLine(" 	) t group by MaterialNo");
                    sb.AppendLine(" ) tb3 on t1.PartNo=tb3.MaterialNo");
                    // AppendFormat adds no line break, so the next clause joins the WHERE
                    // condition through its leading space.
                    sb.AppendFormat(" where CAST(RIGHT(BucketNo,2) AS int)<={0}", Mtd.MachineType);
                    sb.AppendLine(" and t1.Corp='" + Mtd.BU_Code + "' and t1.MachineID=" + Mtd.MachineID + "");
                }
                return new dbHelper.DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
