/*
 * Lets one material be assigned to several buckets and, for each channel type on this machine,
 * sets which of the channels drawing that material is enabled. GetMultiTanks lists the candidate
 * buckets for a material and SaveMultiTankChoice rewrites the stored choice for it.
 * GetMultiTanksList and UpdateMultiTanks read and switch the enabled channel among channels that
 * share a material. Table names get the LineInventory.dbo. prefix only in integrated mode, where
 * the channel queries are also limited to the current Corp (Mtd.BU_Code).
 */
using AutoScale.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using dbHelper;
using System.Data;
using Common;

namespace AutoScale.DAL.BELLATIA
{
    /// <summary>
    /// 一种物料多配方罐选择
    /// </summary>
    public class D_MultiTankChoice
    {
        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted literal; null becomes an empty
        /// string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns bucket ids with a display label made of area and bucket joined by a dash; for
        /// example, area 3 and bucket A01 give 3-A01.
        /// </summary>
        public DataTable GetMultiTanks(string MaterialNo)
        {
            try
            { 
                if (!Mtd.IntegratedDbMode)
                {
                    return new DB().ExecuteDataTable("select id,CAST(AreaNo AS varchar)+'-'+BucketNo BucketNo from t_BAS_Buckets where MaterialNo='" + SqlText(MaterialNo) + "' order by BucketNo");
                }
                else
                {
                    return new DB().ExecuteDataTable("select id,CAST(AreaNo AS varchar)+'-'+BucketNo BucketNo from LineInventory.dbo.t_BAS_Buckets where MaterialNo='" + SqlText(MaterialNo) + "' order by BucketNo");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the stored choice for a material: the delete comes first in the list so the
        /// inserts rebuild the choice from scratch, and all statements are handed to ExecuteSqlTran
        /// together. Each id is parsed as int while the list is built, so a bad id throws before
        /// any statement runs. The inserts copy MaterialNo, AreaNo, BucketNo and PlcBucketNo from
        /// the bucket row by position, so the target table's column order must match.
        /// </summary>
        public void SaveMultiTankChoice(string MaterialNo, List<string> lt)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> sqlLt = new List<string>();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat("delete from t_BAS_MultiTankChoice where MaterialNo='{0}'", SqlText(MaterialNo));
                    sqlLt.Add(sb.ToString());
                    sb.Clear();
                    foreach (string id in lt)
                    {
                        sb.AppendFormat("insert into t_BAS_MultiTankChoice select MaterialNo,AreaNo,BucketNo,PlcBucketNo from t_BAS_Buckets where id={0}", int.Parse(id));
                        sqlLt.Add(sb.ToString());
                        sb.Clear();
                    }
                }
                else
                {
                    sb.AppendFormat("delete from t_BAS_MultiTankChoice where MaterialNo='{0}'", SqlText(MaterialNo));
                    sqlLt.Add(sb.ToString());
                    sb.Clear();
                    foreach (string id in lt)
                    {
                        sb.AppendFormat("insert into t_BAS_MultiTankChoice select MaterialNo,AreaNo,BucketNo,PlcBucketNo from LineInventory.dbo.t_BAS_Buckets where id={0}", int.Parse(id));
                        sqlLt.Add(sb.ToString());
                        sb.Clear();
                    }
                }
                DB dbs = new DB();
                dbs.ExecuteSqlTran(sqlLt);
            }
            catch
            {
                throw;
            }
        }
        //获取每台机器的一种物料多罐数据
        public DataTable GetMultiTanksList()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" select t1.id,t1.ChannelType,t2.MaterialNo,t3.PartName,t2.BucketNo,IsEnabled  ");
                    sb.AppendLine(" from t_BAS_MachineChannels t1");
                    sb.AppendLine(" left join t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                    sb.AppendLine(" left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo ");
                    // The inner join keeps only channels whose channel type and material occur on
                    // more than one channel of this machine; for example, two type-1 channels both
                    // on material M are both listed, while a material on a single channel is left
                    // out.
                    sb.AppendLine(" inner join (select t1.ChannelType,t2.MaterialNo from t_BAS_MachineChannels t1 ");
                    sb.AppendLine(" left join t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                    sb.AppendFormat(" where MachineID={0} group by ChannelType,MaterialNo having COUNT(MaterialNo)>1) tb on t1.ChannelType=tb.ChannelType and t2.MaterialNo=tb.MaterialNo ", Mtd.MachineID);
                    sb.AppendFormat(" where t1.MachineID={0}", Mtd.MachineID);
                }
                else
                {
                    sb.Append("select t1.id,t1.ChannelType,t2.MaterialNo,t3.PartName,t2.BucketNo,IsEnabled from LineInventory.dbo.t_BAS_MachineChannels t1 ");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo ");
                    sb.AppendLine(" inner join (select t1.ChannelType,t2.MaterialNo from LineInventory.dbo.t_BAS_MachineChannels t1 ");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                    // In integrated mode both the grouping subquery and the outer rows are limited
                    // to the current Corp.
                    sb.AppendFormat(" where MachineID={0} and t1.Corp='{1}' group by ChannelType,MaterialNo having COUNT(MaterialNo)>1) tb on t1.ChannelType=tb.ChannelType and t2.MaterialNo=tb.MaterialNo ", Mtd.MachineID, Mtd.BU_Code);
                    sb.AppendFormat(" where t1.MachineID={0}", Mtd.MachineID);
                    sb.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));
                }
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        public void UpdateMultiTanks(int id, int ChannelType, string MaterialNo)
        {
            try
            {
                DB dbs = new DB();
                StringBuilder sb = new StringBuilder();
                string dbPrefix = Mtd.IntegratedDbMode ? "LineInventory.dbo." : "";
                // Disables every channel of this machine with the given channel type whose bucket
                // holds the material; the later statement then enables the channel with the given
                // id. If that id belongs to the group, it ends up as the only enabled channel in
                // it.
                sb.AppendLine("update " + dbPrefix + "t_BAS_MachineChannels set IsEnabled=0 where id in( ");
                sb.AppendLine(" select t1.id from " + dbPrefix + "t_BAS_MachineChannels t1 left join " + dbPrefix + "t_BAS_Buckets t2 ");
                sb.AppendFormat(" on t1.BucketID=t2.id where t1.ChannelType={0} and t2.MaterialNo='{1}' and MachineID={2} {3} )", ChannelType, SqlText(MaterialNo), Mtd.MachineID, Mtd.IntegratedDbMode ? $" and t1.Corp='{Mtd.BU_Code}'" : "");
                dbs.ExecuteNonQuery(sb.ToString());
                sb.AppendFormat(" update " + dbPrefix + "t_BAS_MachineChannels set IsEnabled=1 where id={0}", id);
                dbs.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
