/*
 * Reads and writes parts, hoppers (buckets) and machine-channel records by building SQL text and
 * running it through DB. Most methods check Common.Mtd.IntegratedDbMode and choose between
 * unqualified table names and names qualified with the LineInventory database. Where channel rows
 * are read or updated in integrated mode, a Corp filter from Common.Mtd.BU_Code is added. String
 * values pass through SqlText before being spliced into the SQL, while numbers and the machine ID
 * go in as formatted. Each method creates its own DB, keeps no state between calls and rethrows
 * any failure to its caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using AutoScale.Model;
using dbHelper;
using System.Windows.Forms;
using AutoScale.Model.BELLATIA;
using Common;
namespace AutoScale.DAL.BELLATIA
{
    public class D_MaterialAndTanks
    {
        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling each apostrophe, so O'Brien
        /// becomes O''Brien. A null value gives null, which concatenation or formatting then turns
        /// into the empty literal ''.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds the body of a SQL IN list: each value is escaped, wrapped in quotes and joined
        /// with commas, so {"1","2"} gives '1','2'. An empty sequence gives an empty string.
        /// </summary>
        private static string SqlTextList(IEnumerable<string> values)
        {
            List<string> quoted = new List<string>();
            foreach (string value in values)
            {
                quoted.Add("'" + SqlText(value) + "'");
            }
            return string.Join(",", quoted.ToArray());
        }

        /// <summary>
        /// 获取料品信息列表
        /// </summary>
        /// <param name="listPartClass">料品类型:1,原料;2,半成品;3,成品</param>
        /// <returns></returns>
        public DataTable GetMaterials(List<string> listPartClass)
        {
            try
            {
                // Returns one row per part whose PartClass is in the list, ordered by PartNo. Each
                // row carries a display label for its class and the highest channel type among the
                // part's hoppers on this machine.
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine("select t1.id,");
                    sb.AppendLine("t1.PartNo,");
                    sb.AppendLine("t1.PartName,");
                    sb.AppendLine("t1.PartClass,");
                    // Only class '2' gets the label 半成品; every other class value gets 原料.
                    sb.AppendLine("case when t1.PartClass='2' then '半成品' else '原料' end PartClassName,");
                    sb.AppendLine("t1.Units,");
                    sb.AppendLine("t1.UnitBagWeight,");
                    sb.AppendLine("t1.UnitBarcodeWeight,");
                    sb.AppendLine("t1.BarcodeFormat,");
                    sb.AppendLine("t1.UsefulLife,");
                    sb.AppendLine("t1.Notes,");
                    sb.AppendLine("t1.ValidFlag,");
                    // The outer ISNULL gives 0 for parts held in no hopper, because the left join
                    // then finds no row.
                    sb.AppendLine("ISNULL(t2.ChannelType,0) ChannelType");
                    // EditTime is returned only in this branch; the integrated-mode query does not
                    // select it.
                    sb.AppendLine(", EditTime"); 
                    sb.AppendLine("from t_BAS_Parts t1");
                    sb.AppendLine("left join (select t1.MaterialNo,");
                    // The subquery groups hoppers by material and keeps the largest channel type
                    // among this machine's channels. Hoppers with no channel on this machine count
                    // as 0. For example, a material in two hoppers whose channels have types 1 and
                    // 2 yields 2.
                    sb.AppendLine("MAX(ISNULL(t2.ChannelType,0)) ChannelType");
                    sb.AppendLine("from t_BAS_Buckets t1");
                    sb.AppendLine(string.Format("left join t_BAS_MachineChannels t2 on t1.id=t2.BucketID and t2.MachineID={0}",Common.Mtd.MachineID));
                    sb.AppendLine("group by t1.MaterialNo) t2 on t1.PartNo=t2.MaterialNo");
                    sb.AppendLine(string.Format("where PartClass in ({0}) order by PartNo",SqlTextList(listPartClass)));
                }
                else
                {
                    sb.AppendLine("select t1.id,");
                    sb.AppendLine("t1.PartNo,");
                    sb.AppendLine("t1.PartName,");
                    sb.AppendLine("t1.PartClass,");
                    sb.AppendLine("case when t1.PartClass='2' then '半成品' else '原料' end PartClassName,");
                    sb.AppendLine("t1.Units,");
                    sb.AppendLine("t1.UnitBagWeight,");
                    sb.AppendLine("t1.UnitBarcodeWeight,");
                    sb.AppendLine("t1.BarcodeFormat,");
                    sb.AppendLine("t1.UsefulLife,");
                    sb.AppendLine("t1.Notes,");
                    sb.AppendLine("t1.ValidFlag,");
                    sb.AppendLine("ISNULL(t2.ChannelType,0) ChannelType");
                    sb.AppendLine("from LineInventory.dbo.t_BAS_Parts t1");
                    sb.AppendLine("left join (select t1.MaterialNo,");
                    sb.AppendLine("MAX(ISNULL(t2.ChannelType,0)) ChannelType");
                    sb.AppendLine("from [LineInventory].[dbo].t_BAS_Buckets t1");
                    // In integrated mode the channels are also limited to the current Corp code,
                    // so channels of other units cannot raise the type.
                    sb.AppendLine(string.Format("left join [LineInventory].[dbo].t_BAS_MachineChannels t2 on t1.id=t2.BucketID and t2.MachineID={0} and t2.Corp='{1}'", Common.Mtd.MachineID, Common.Mtd.BU_Code));
                    sb.AppendLine("group by t1.MaterialNo) t2 on t1.PartNo=t2.MaterialNo");
                    sb.AppendLine(string.Format("where PartClass in ({0}) order by PartNo", SqlTextList(listPartClass)));
                }
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // Rethrows unchanged, so database and parse errors reach the caller with their
                // original stack.
                throw;
            }
        }

        /// <summary>
        /// 料号是否已存在
        /// </summary>
        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                DB db = new DB();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // COUNT over matching PartNo rows is parsed from the scalar's text; one or
                    // more matches means the part number exists.
                    return (int.Parse(db.ExecuteScalar("select COUNT(PartNo) from t_BAS_Parts where PartNo='" + SqlText(pm.PartNo) + "'").ToString()) > 0);
                }
                else
                {
                    return (int.Parse(db.ExecuteScalar("select COUNT(PartNo) from LineInventory.dbo.t_BAS_Parts where PartNo='" + SqlText(pm.PartNo) + "'").ToString()) > 0);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增料品信息
        /// </summary>
        /// <param name="pm"></param>
        public void AddParts(PartsModel pm)
        {
            try
            {
                // Text fields are quoted and escaped, while UnitBarcodeWeight, UnitBagWeight and
                // UsefulLife go in unquoted as formatted numbers. The id, ValidFlag and EditTime
                // columns are not listed, so the insert leaves them to the table.
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.Append("INSERT INTO t_BAS_Parts(PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) VALUES(");
                    sb.AppendFormat("'{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}',{8})", SqlText(pm.PartNo), SqlText(pm.PartName), SqlText(pm.PartClass), SqlText(pm.Units),
                        pm.UnitBarcodeWeight, SqlText(pm.Notes), pm.UnitBagWeight, SqlText(pm.BarcodeFormat), pm.UsefulLife);
                }
                else
                {
                    sb.Append("INSERT INTO LineInventory.dbo.t_BAS_Parts(PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) VALUES(");
                    sb.AppendFormat("'{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}',{8})", SqlText(pm.PartNo), SqlText(pm.PartName), SqlText(pm.PartClass), SqlText(pm.Units),
                        pm.UnitBarcodeWeight, SqlText(pm.Notes), pm.UnitBagWeight, SqlText(pm.BarcodeFormat), pm.UsefulLife);
                }

                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        //保存数据
        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            try
            {
                // The where 1=0 query returns no rows and only supplies the column layout. The
                // changed rows come from dt and the grid, and how they are written is decided
                // inside SaveDgvChg.
                DB db = new DB();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    db.SaveDgvChg("select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag,EditTime from t_BAS_Parts where 1=0", dt, dgv);
                }
                else
                {
                    db.SaveDgvChg("select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag,EditTime from LineInventory.dbo.t_BAS_Parts where 1=0", dt, dgv);
                }

            }
            catch 
            {
                throw;
            }
        }

        //料斗分组
        public void UpdateBucketGroup(string sID, string sBucketGroup)
        {
            try
            {
                // Sets a hopper's group by its id and stamps MaterialEditTime with the server
                // clock from getdate().
                if (!Common.Mtd.IntegratedDbMode)
                {
                    new DB().ExecuteNonQuery("update t_BAS_Buckets set BucketGroup='" + SqlText(sBucketGroup) + "',MaterialEditTime=getdate() where id='" + SqlText(sID) + "'");
                }
                else
                {
                    new DB().ExecuteNonQuery("update [LineInventory].[dbo].t_BAS_Buckets set BucketGroup='" + SqlText(sBucketGroup) + "',MaterialEditTime=getdate() where id='" + SqlText(sID) + "'");
                }
            }
            catch 
            {
                throw;
            }
        }

        //原料绑定料斗
        public void UpdateTanksMaterial(string TankID, string MaterialNo)
        {
            try
            {
                // Binds a material to a hopper and then rebuilds which channels of this machine
                // are enabled. The three statements run separately on the same DB, in this order.
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                string tableTank = Common.Mtd.IntegratedDbMode ? string.Empty : "Tanks.";
                // Step 1 writes the material number and the edit time on the hopper row.
                sb.AppendFormat("update t_BAS_Buckets set MaterialNo='{1}',MaterialEditTime=getdate() where id='{2}'",tableTank, SqlText(MaterialNo),SqlText(TankID));
                db.ExecuteNonQuery(sb.ToString());

                sb.Clear();
                // Step 2 disables every channel of the current machine, and in integrated mode
                // only those of the current Corp. Channels whose hopper lost its material
                // therefore stay off after step 3.
                sb.AppendFormat("update t_BAS_MachineChannels set IsEnabled=0 where MachineID={1}", tableTank, Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode)
                    sb.AppendLine(string.Format(" and Corp='{0}'", Common.Mtd.BU_Code));
                db.ExecuteNonQuery(sb.ToString());

                sb.Clear();
                // Step 3 re-enables one channel per channel type and material. The subquery groups
                // this machine's channels whose hopper has a non-empty material and takes the
                // lowest ChannelNo. Example: if channels 4 and 7, both type 1, feed hoppers
                // holding the same material, only channel 4 becomes enabled.
                sb.AppendFormat("update t_BAS_MachineChannels set IsEnabled=1 from ");
                sb.AppendLine(string.Format("(select ChannelType ct,MIN(ChannelNo) cn from t_BAS_MachineChannels t1 left join t_BAS_Buckets t2 on t1.BucketID=t2.id "));
                sb.AppendFormat(" where MachineID={0} and ISNULL(MaterialNo,'')<>'' ", Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode)
                    sb.AppendLine(string.Format(" and Corp='{0}'", Common.Mtd.BU_Code));
                sb.AppendLine(" group by ChannelType,MaterialNo) t ");
                // In the outer filter, ChannelType and ChannelNo are the updated table's columns,
                // and ct and cn are the subquery's aliases.
                sb.AppendLine(string.Format(" where MachineID={0} and ChannelType=ct and ChannelNo=cn",Common.Mtd.MachineID));
                if (Common.Mtd.IntegratedDbMode)
                    sb.AppendLine(string.Format(" and Corp='{0}'", Common.Mtd.BU_Code));
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        //判断料号是否正在使用，使用的话不让删除
        public bool CanBeDelete(string PartNo)
        {
            try
            {
                // Returns true only when the part appears in no formula entry and in no hopper.
                // These two counts use unqualified table names in both modes.
                bool bRtv;
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("select COUNT(MaterialNo) from t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                int iForumula = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());

                sb.Clear();
                sb.AppendFormat("select COUNT(id) from t_BAS_Buckets where MaterialNo='{0}'", SqlText(PartNo));
                int iTanks = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());

                sb.Clear();
                // For example, 0 formula rows and 1 hopper row give false.
                bRtv = (iForumula <= 0 && iTanks <= 0);
                // In shared-database mode, a second check runs only if the first one passed and a
                // database named BELLATIA_V5 exists. If that database is absent, the first result
                // stands.
                if (Common.Mtd.IntegratedDbMode && bRtv)
                {
                    // The database is looked up by name in master's sysdatabases.
                    if (int.Parse(db.ExecuteScalar("select COUNT(*) From master.dbo.sysdatabases where name='BELLATIA_V5'").ToString()) > 0)
                    {//3.1.0版本
                        sb.AppendFormat("select COUNT(MaterialNo) from BELLATIA_V5.dbo.t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                        int iOldFormula = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());

                        sb.Clear();
                        // In that database, hoppers hold the part under a PartNo column rather
                        // than MaterialNo.
                        sb.AppendFormat("select COUNT(*) from BELLATIA_V5.dbo.t_BAS_Buckets where PartNo='{0}'", SqlText(PartNo));
                        int iOldTanks = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());
                        sb.Clear();

                        // This overwrites bRtv, but it is reached only when bRtv was already true,
                        // so the final result is true only if both databases show no use.
                        bRtv = (iOldFormula <= 0 && iOldTanks <= 0);
                    }
                }

                return bRtv;
            }
            catch
            {
                throw;
            }
        }

        //获取机器列表
        public DataTable GetMachines()
        {
            try
            {
                // Returns every machine row with no filter and no integrated-mode qualification.
                return  new DB().ExecuteDataTable("select MachineID,MachineName from t_BAS_Machines");
            }
            catch 
            {
                throw;
            }
            
        }

        /// <summary>
        /// 获取料斗信息列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetBuckets()
        {
            try
            {
                // Lists all hoppers with area, group and material. PartNo here is a display
                // string: MaterialNo M01 with PartName Sugar gives M01-Sugar.
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo,t1.MaterialNo"));
                    sb.AppendLine(" from t_BAS_Buckets t1");
                    // With SQL Server's default null concatenation, a hopper with no material, or
                    // with a material missing from the parts table, gets NULL in that column.
                    sb.AppendLine(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo");
                    return new DB().ExecuteDataTable(sb.ToString());
                }
                else
                {
                    sb.AppendLine(string.Format(" select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo,t1.MaterialNo"));
                    sb.AppendLine("  from LineInventory.dbo.t_BAS_Buckets t1");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo");
                    return new DB().ExecuteDataTable(sb.ToString());
                }
            }
            catch 
            {
                throw;
            }
        }


        /// <summary>
        /// 获取原材料库存量
        /// </summary>
        /// <returns></returns>
        public DataSet GetMaterialQty(BucketsModel bucketModel)
        {
            try
            {
                // Builds one batch with two SELECTs, giving two result sets: first the total
                // quantity for the hopper group, then a single barcode.
                StringBuilder sb = new StringBuilder();               

                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" SELECT  ");
                    // The inner ISNULL treats null quantities as 0, and the outer one turns the
                    // NULL sum into 0 when no valid stock row matches.
                    sb.AppendLine("  ISNULL(sum(ISNULL(l.[SignedQty],0)),0) as MaterialQty");
                    // Outside integrated mode, the stock table is reached through the four-part
                    // name starting with Tanks, while hoppers come from the local t_BAS_Buckets.
                    sb.AppendLine(" FROM [Tanks].[LineInventory].[dbo].[t_BAS_BucketStock] l ");
                    sb.AppendLine(" left join [t_BAS_Buckets] r ");
                    sb.AppendLine(" on l.BucketNo=r.BucketNo ");
                    sb.AppendLine(" where l.Validflag=1  ");
                    // Because r.BucketGroup is filtered in the where clause, stock rows with no
                    // matching hopper drop out, so this left join behaves like an inner join.
                    sb.AppendLine(string.Format(" and r.BucketGroup='{0}' ",SqlText(bucketModel.BucketGroup)));
                    sb.AppendLine("  ");

                    sb.AppendLine(" SELECT  ");
                    // The second result set holds the barcode of the valid stock row with the
                    // lowest id in the group, or no row when none exists.
                    sb.AppendLine(" top 1 (Barcode) ");
                    sb.AppendLine(" FROM [Tanks].[LineInventory].[dbo].[t_BAS_BucketStock] l ");
                    sb.AppendLine(" left join [t_BAS_Buckets] r ");
                    sb.AppendLine(" on l.BucketNo=r.BucketNo ");
                    sb.AppendLine(" where l.Validflag=1  ");
                    sb.AppendLine(string.Format(" and r.BucketGroup='{0}' ", SqlText(bucketModel.BucketGroup)));
                    sb.AppendLine(" order by l.id ");
                
                }
                else
                {
                    sb.AppendLine(" SELECT  ");
                    sb.AppendLine("  ISNULL(sum(ISNULL(l.[SignedQty],0)),0) as MaterialQty");
                    sb.AppendLine(" FROM [LineInventory].[dbo].[t_BAS_BucketStock] l ");
                    sb.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Buckets] r ");
                    sb.AppendLine(" on l.BucketNo=r.BucketNo ");
                    sb.AppendLine(" where l.Validflag=1  ");
                    sb.AppendLine(string.Format(" and r.BucketGroup='{0}' ", SqlText(bucketModel.BucketGroup)));
                    sb.AppendLine("  ");

                    sb.AppendLine(" SELECT  ");
                    sb.AppendLine(" top 1 (Barcode) ");
                    sb.AppendLine(" FROM [LineInventory].[dbo].[t_BAS_BucketStock] l ");
                    sb.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Buckets] r ");
                    sb.AppendLine(" on l.BucketNo=r.BucketNo ");
                    sb.AppendLine(" where l.Validflag=1  ");
                    sb.AppendLine(string.Format(" and r.BucketGroup='{0}' ", SqlText(bucketModel.BucketGroup)));
                    sb.AppendLine(" order by l.id ");
                
                }

                return new DB().Query(sb.ToString());

            }
            catch (Exception ex)
            {                
                throw ex; ;
            }
            
        }


        /// <summary>
        /// 获取原材料库存量
        /// </summary>
        /// <returns></returns>
        public DataSet GetMaterialStock()
        {
            try
            {
                // Returns one row per hopper with a non-empty material and the sum of its valid
                // stock. Rows are ordered by ascending stock and then hopper number, so the
                // emptiest hoppers come first.
                StringBuilder sb = new StringBuilder();
                
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" SELECT  * FROM   ");
                    sb.AppendLine(" (SELECT    ");
                    sb.AppendLine(" l.AreaNo   ");
                    sb.AppendLine(" ,l.BucketNo   ");
                    sb.AppendLine(" ,l.MaterialNo   ");
                    sb.AppendLine(" ,SUM(ISNULL(r.SignedQty,0)) as MaterialStock   ");
                    sb.AppendLine(" FROM [t_BAS_Buckets] l   ");
                    // Here the valid-flag filter sits in a derived table, which still keeps
                    // hoppers with no valid stock in the result with stock 0.
                    sb.AppendLine(" left join (select * from Tanks.[LineInventory].[dbo].[t_BAS_BucketStock] where (Validflag=1  or Validflag is NULL) ) r   ");
                    // Stock rows match a hopper on both AreaNo and BucketNo, so the same BucketNo
                    // in another area is not counted.
                    sb.AppendLine(" on l.AreaNo=r.AreaNo   ");
                    sb.AppendLine(" and l.BucketNo=r.BucketNo   ");
                    sb.AppendLine(" where l.MaterialNo is not NULL and l.MaterialNo<>''  ");
                    sb.AppendLine(" group by l.AreaNo,l.BucketNo,l.MaterialNo) t   ");
                    // AppendLine ends this SQL line comment at the line break, so the order by
                    // that follows still runs. Without the newline, the order by would be
                    // commented out too.
                    sb.AppendLine(" --where MaterialStock<500   ");
                    sb.AppendLine(" order by MaterialStock,BucketNo ");
                }
                else
                {
                    sb.AppendLine(" SELECT  * FROM  ");
                    sb.AppendLine(" (SELECT   ");
                    sb.AppendLine(" l.AreaNo  ");
                    sb.AppendLine(" ,l.BucketNo  ");
                    sb.AppendLine(" ,l.MaterialNo  ");
                    sb.AppendLine(" ,SUM(ISNULL(r.SignedQty,0)) as MaterialStock  ");
                    sb.AppendLine(" FROM [LineInventory].[dbo].[t_BAS_Buckets] l  ");
                    sb.AppendLine(" left join [LineInventory].[dbo].[t_BAS_BucketStock] r  ");
                    sb.AppendLine(" on l.AreaNo=r.AreaNo  ");
                    sb.AppendLine(" and l.BucketNo=r.BucketNo  ");                
                    // The valid-flag filter is part of the join condition, so hoppers with no
                    // valid stock still appear with stock 0.
                    sb.AppendLine(" and (r.Validflag=1  or  r.Validflag is NULL) ");
                    sb.AppendLine(" where l.MaterialNo is not NULL and l.MaterialNo<>'' ");                
                    sb.AppendLine(" group by l.AreaNo,l.BucketNo,l.MaterialNo) t  ");
                    sb.AppendLine(" --where MaterialStock<500  ");                
                    sb.AppendLine(" order by MaterialStock,BucketNo  ");
                
                }

                return new DB().Query(sb.ToString());

            }
            catch (Exception ex)
            {
                throw ex; ;
            }

        }
    }
}
