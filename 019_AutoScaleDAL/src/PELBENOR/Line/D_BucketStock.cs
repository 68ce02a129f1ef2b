/*
 * Reports current weighing-bucket stock summed per material and bucket through one aggregate query
 * run on a fresh DB helper. Only rows with Validflag=1 count, so stock that the weighing and
 * feed-in code zeroes and invalidates drops out of the totals.
 */
using dbHelper;
using System;
using System.Text;

namespace AutoScale.DAL.PELBENOR.Line
{
    public class D_BucketStock
    {
        /// <summary>
        /// 获取称量料斗的库存，按照物料汇总
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetBucketStock()
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" SELECT  ");
                sb.AppendLine("  MaterialNo ");
                sb.AppendLine(" ,BucketNo ");
                sb.AppendLine(" ,MaterialType ");
                sb.AppendLine(" ,MaterialName ");
                // Null SignedQty counts as 0: two valid rows of one material in bucket 'CM'
                // holding 10 and null report 10.
                sb.AppendLine(" ,SUM(ISNULL(SignedQty,0)) as SignedQty ");
                sb.AppendLine("  FROM ");
                sb.AppendLine(" (SELECT l.[id] ");
                sb.AppendLine("       ,l.[MaterialNo] ");
                sb.AppendLine("       ,l.[BucketNo] ");
                sb.AppendLine("       ,l.[Qty] ");
                sb.AppendLine("       ,l.[SignedQty] ");
                sb.AppendLine("       ,l.[Barcode] ");
                sb.AppendLine("       ,l.[CreateTime] ");
                sb.AppendLine("       ,l.[Validflag] ");
                // Bucket codes map to a material type as written: 'CB' to 'AF', 'CM' to 'CM', 'VM'
                // to 'AE', any other to 'AD'. For 'CB' the name comes from the formula, otherwise
                // from the part.
                sb.AppendLine(" 	  ,(CASE l.[BucketNo] when 'CB' then 'AF' when 'CM' then 'CM' when 'VM' then 'AE' ELSE 'AD' END ) as MaterialType ");
                sb.AppendLine(" 	  ,(CASE l.[BucketNo] when 'CB' then r4.FormulaName else r3.PartName end) as MaterialName ");
                sb.AppendLine(" 	  ,r4.FormulaName ");
                sb.AppendLine("   FROM [dbo].[t_BAS_BucketStock] l ");
                sb.AppendLine("   left join  ");
                // rr is grouped by bucket and material, so it joins at most one row per stock row
                // and leaves the sums unchanged.
                sb.AppendLine("   (SELECT distinct ");
                sb.AppendLine("        l.[BucketNo]      ");
                sb.AppendLine("       ,l.[MaterialNo]         ");
                sb.AppendLine(" 	  ,MAX(r.ChannelType) as ChannelType ");
                sb.AppendLine("   FROM [PY_SFIS_KSTY].[dbo].[t_BAS_Buckets] l ");
                sb.AppendLine("   left join [dbo].[t_BAS_MachineChannels] r ");
                sb.AppendLine("   on (l.BucketNo=r.BucketID) ");
                sb.AppendLine("   GROUP BY l.[BucketNo],l.[MaterialNo]) rr ");
                sb.AppendLine("   on l.BucketNo=rr.BucketNo and l.MaterialNo=rr.MaterialNo ");
                sb.AppendLine("   left join [dbo].[t_BAS_Parts] r3 ");
                sb.AppendLine("   on (l.MaterialNo =r3.PartNo and r3.PartClass=5) ");     
                sb.AppendLine("   left join [dbo].[t_MFG_Formula] r4 ");
                // The formula join also requires BucketNo='CB', so rows in other buckets get a
                // null formula name.
                sb.AppendLine("   on (l.MaterialNo=r4.FormulaCode and l.BucketNo='CB') ");
                sb.AppendLine("   where l.Validflag=1) t ");
                sb.AppendLine("   GROUP BY MaterialNo,BucketNo,MaterialType,MaterialName ");
                sb.AppendLine("   order by BucketNo ");

                DB dbTmp = new DB();
                return dbTmp.Query(sb.ToString());
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
 

      
    }
}
