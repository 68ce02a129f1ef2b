/*
 * Keeps the bucket list in t_BAS_Buckets and the weighing channels in t_BAS_MachineChannels, which
 * point at buckets through BucketID. Common.Mtd.IntegratedDbMode decides whether these tables are
 * read from the current database or from LineInventory.dbo; in integrated mode most channel
 * statements also filter on Corp. Buckets may only be deleted while no channel references them. A
 * machine's channels are copied from t_BAS_MachineChannelsTemp the first time they are read,
 * edited through a DataGridView, and saved with SaveChannels, which then recomputes which channels
 * are enabled. Other reads join channels to buckets, parts and live stock.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace AutoScale.DAL.BELLATIA
{
    public class D_TanksConfig
    {
        /// <summary>
        /// Doubles each single quote so the text fits inside a quoted SQL literal; a null value
        /// returns null and renders as an empty literal.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 查询料桶列表
        /// </summary>
        public System.Data.DataTable GetTanks()
        {
            try
            {
                // Both branches run the same query, and integrated mode only adds the
                // LineInventory.dbo prefix. Rows are ordered by area and then bucket number.
                if (!Common.Mtd.IntegratedDbMode)
                    return new dbHelper.DB().ExecuteDataTable("select id,AreaNo,BucketGroup,BucketNo,PlcBucketNo,EditTime from t_BAS_Buckets order by AreaNo,BucketNo");
                else
                    return new dbHelper.DB().ExecuteDataTable("select id,AreaNo,BucketGroup,BucketNo,PlcBucketNo,EditTime from LineInventory.dbo.t_BAS_Buckets order by AreaNo,BucketNo");
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 判断料桶分量组内料号是否相同
        /// </summary>
        public bool IsBucketGroupExist(string s_id, string sBucketGroup, string s_PartNo)
        {
            try
            {
                string sql;

                // Counts other buckets, those whose id differs from s_id, in the same group whose
                // label MaterialNo + '-' + PartName differs from s_PartNo; true means the group
                // would hold mixed parts. s_PartNo must use that same combined form to compare
                // equal. A bucket with no matching part has a null label, which never satisfies
                // !=, so it is not counted.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sql = string.Format("select COUNT(id) from (select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo " +
                        " from t_BAS_Buckets t1 " +
                        " left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo) tt" +
                        " where tt.id != '{0}' and BucketGroup='{1}' and PartNo != '{2}'", EscapeSql(s_id), EscapeSql(sBucketGroup), EscapeSql(s_PartNo));
                    return int.Parse(new dbHelper.DB().ExecuteScalar(sql).ToString()) > 0;
                }
                else
                {
                    StringBuilder sbSql = new StringBuilder();
                    sbSql.AppendLine(" select COUNT(id) from ");
                    sbSql.AppendLine(" (select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo");
                    sbSql.AppendLine(" from LineInventory.dbo.t_BAS_Buckets t1");
                    sbSql.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2  on t1.MaterialNo=t2.PartNo) tt");
                    sbSql.AppendLine(string.Format(" where tt.id != '{0}' and BucketGroup='{1}' and PartNo != '{2}'", EscapeSql(s_id), EscapeSql(sBucketGroup), EscapeSql(s_PartNo)));

                    return int.Parse(new dbHelper.DB().ExecuteScalar(sbSql.ToString()).ToString()) > 0;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 判断料桶号是否存在
        /// </summary>
        public bool IsBucketNoExist(AutoScale.Model.BELLATIA.BucketsModel bm)
        {
            try
            {
                // AreaNo is inserted unquoted as a number, and the same BucketNo in another area
                // does not count as existing.
                if (!Common.Mtd.IntegratedDbMode)
                    return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from t_BAS_Buckets where AreaNo=" + bm.AreaNo + " and BucketNo='" + EscapeSql(bm.BucketNo) + "'").ToString()) > 0;
                else
                    return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_Buckets where AreaNo=" + bm.AreaNo + " and BucketNo='" + EscapeSql(bm.BucketNo) + "'").ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 添加数据
        /// </summary>
        public void AddBucketNo(AutoScale.Model.BELLATIA.BucketsModel bm)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Writes only area, group, bucket number and PLC bucket number; MaterialNo,
                    // which other queries join on, is not set here.
                    sbSql.AppendFormat("insert into t_BAS_Buckets(AreaNo,BucketGroup,BucketNo,PlcBucketNo) values({0},'{1}','{2}',{3})", bm.AreaNo, EscapeSql(bm.BucketGroup), EscapeSql(bm.BucketNo), bm.PlcBucketNo);

                }
                else
                {
                    sbSql.AppendFormat("insert into LineInventory.dbo.t_BAS_Buckets(AreaNo,BucketGroup,BucketNo,PlcBucketNo) values({0},'{1}','{2}',{3})", bm.AreaNo, EscapeSql(bm.BucketGroup), EscapeSql(bm.BucketNo), bm.PlcBucketNo);
                }

                new dbHelper.DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 料桶设置是否已经使用
        /// </summary>
        public bool BucketNoCanBeDelete(string sid)
        {
            try
            {
                // Counts channels on any machine, and in any Corp, that reference this bucket id;
                // true means none do.
                if (!Common.Mtd.IntegratedDbMode)
                    return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from t_BAS_MachineChannels where BucketID='" + EscapeSql(sid) + "'").ToString()) <= 0;
                else
                    return int.Parse(new dbHelper.DB().ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_MachineChannels where BucketID='" + EscapeSql(sid) + "'").ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 删除料桶
        /// </summary>
        public void DeleteBucketNo(string sid)
        {
            try
            {
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Deletes by id alone; references from channels are checked separately by
                    // BucketNoCanBeDelete.
                    new dbHelper.DB().ExecuteNonQuery("DELETE FROM t_BAS_Buckets WHERE id='" + EscapeSql(sid) + "'");
                }
                else
                {
                    new dbHelper.DB().ExecuteNonQuery("DELETE FROM LineInventory.dbo.t_BAS_Buckets WHERE id='" + EscapeSql(sid) + "'");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询配比通道
        /// </summary>
        public System.Data.DataTable GetChannels()
        {
            try
            {
                dbHelper.DB db = new dbHelper.DB();
                StringBuilder sbSql = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The ordering casts ChannelNo to int so that channel 10 follows channel 9.
                    // The same query text is rerun after seeding.
                    sbSql.AppendFormat("select id,ChannelType,ChannelNo,BucketID,EditTime from t_BAS_MachineChannels where MachineID='{0}' order by ChannelType,CAST(ChannelNo AS int)", Common.Mtd.MachineID);
                    System.Data.DataTable dt = db.ExecuteDataTable(sbSql.ToString());
                    // A machine with no channel rows yet gets the template channels copied in with
                    // an empty BucketID, and the second read returns them. The first call for a
                    // machine therefore writes to the database.
                    if (dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                    else
                    {
                        db.ExecuteNonQuery("insert into t_BAS_MachineChannels(MachineID,ChannelType,ChannelNo,BucketID) select '" + Common.Mtd.MachineID + "',ChannelType,ChannelNo,'' from t_BAS_MachineChannelsTemp");
                        return db.ExecuteDataTable(sbSql.ToString());
                    }
                }
                else
                {
                    sbSql.AppendLine(" select id,ChannelType,ChannelNo,BucketID,EditTime from LineInventory.dbo.t_BAS_MachineChannels");
                    sbSql.AppendFormat(" where Corp='{0}' and MachineID='{1}' order by ChannelType,CAST(ChannelNo AS int)", Common.Mtd.BU_Code, Common.Mtd.MachineID);

                    System.Data.DataTable dt = db.ExecuteDataTable(sbSql.ToString());
                    if (dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                    else
                    {
                        StringBuilder sbSql2 = new StringBuilder();
                        sbSql2.AppendLine(" insert into LineInventory.dbo.t_BAS_MachineChannels(Corp,MachineID,ChannelType,ChannelNo,BucketID)");
                        // In integrated mode the copied rows also carry Corp; the template table
                        // is read whole, with no Corp filter.
                        sbSql2.AppendLine(" select '" + Common.Mtd.BU_Code + "','" + Common.Mtd.MachineID + "',ChannelType,ChannelNo,'' from LineInventory.dbo.t_BAS_MachineChannelsTemp");

                        db.ExecuteNonQuery(sbSql2.ToString());

                        return db.ExecuteDataTable(sbSql.ToString());
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        ///获取天平通道的信息dataset   
        /// </summary>
        /// <param name="MachineID">天平ID</param>
        /// <returns></returns>
        public System.Data.DataSet GetMachineChannels(int MachineID)
        {
            try
            {
                // Lists every channel of the given machine with its bound bucket. Thanks to the
                // LEFT JOIN, unbound channels still appear with 0, 0, '' and '' in the bucket
                // columns. This method takes the machine id as an argument instead of reading
                // Common.Mtd, and returns a DataSet from Query.
                System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {

                    sbSql.AppendLine(" SELECT    ");
                    sbSql.AppendLine("        l.[MachineID] ");
                    sbSql.AppendLine("       ,l.[ChannelType] ");
                    sbSql.AppendLine("       ,l.[ChannelNo]  ");
                    sbSql.AppendLine("       ,l.[IsEnabled] ");
                    // AreaNo is shifted to zero-based, so area 1 becomes 0 and area 3 becomes 2.
                    // An unbound channel also reports 0, the same as area 1.
                    sbSql.AppendLine("       ,ISNULL((r.AreaNo-1),0) AreaNo");
                    sbSql.AppendLine(" \t  ,ISNULL(r.PlcBucketNo,0) PlcBucketNo ");
                    sbSql.AppendLine(" \t  ,ISNULL(r.BucketNo,'') BucketNo ");
                    sbSql.AppendLine(" \t  ,ISNULL(r.MaterialNo,'') MaterialNo ");
                    sbSql.AppendLine("   FROM [t_BAS_MachineChannels] l ");
                    sbSql.AppendLine("   left join [t_BAS_Buckets] r ");
                    sbSql.AppendLine("   on l.BucketID=r.id ");
                    sbSql.AppendLine(string.Format("   where l.MachineID={0} ", MachineID));
                }
                else
                {
                    sbSql.AppendLine(" SELECT    ");
                    sbSql.AppendLine("        l.[MachineID] ");
                    sbSql.AppendLine("       ,l.[ChannelType] ");
                    sbSql.AppendLine("       ,l.[ChannelNo]  ");
                    sbSql.AppendLine("       ,l.[IsEnabled] ");
                    sbSql.AppendLine("       ,ISNULL((r.AreaNo-1),0) AreaNo");
                    sbSql.AppendLine(" \t  ,ISNULL(r.PlcBucketNo,0) PlcBucketNo ");
                    sbSql.AppendLine(" \t  ,ISNULL(r.BucketNo,'') BucketNo ");
                    sbSql.AppendLine(" \t  ,ISNULL(r.MaterialNo,'') MaterialNo ");
                    sbSql.AppendLine("   FROM [LineInventory].[dbo].[t_BAS_MachineChannels] l ");
                    sbSql.AppendLine("   left join [LineInventory].[dbo].[t_BAS_Buckets] r ");
                    sbSql.AppendLine("   on l.BucketID=r.id ");
                    sbSql.AppendLine(string.Format("   where l.MachineID={0} ", MachineID));
                    // Only the integrated branch also filters on Corp.
                    sbSql.AppendLine(string.Format("   and l.[Corp]='{0}' ", Common.Mtd.BU_Code));
                }

                return new dbHelper.DB().Query(sbSql.ToString());
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// 保存配比通道数据
        /// </summary>
        public void SaveChannels(System.Data.DataTable dt, DataGridView dgv)
        {
            try
            {
                // In standalone mode this prefix is empty, so each {0} below names the table in
                // the current database.
                string TableName = Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty;
                dbHelper.DB db = new dbHelper.DB();
                // The helper saves the grid's changes to dt, given the select text for the channel
                // table; the IsEnabled recomputation below runs only after this call returns.
                db.SaveDgvChg(string.Format("select id,ChannelType,ChannelNo,BucketID,EditTime from {0}t_BAS_MachineChannels", TableName), dt, dgv);

                StringBuilder sbSql = new StringBuilder();
                // Step one clears IsEnabled on every channel of the current machine, and of the
                // current Corp in integrated mode.
                sbSql.AppendFormat("update {0}t_BAS_MachineChannels set IsEnabled=0 where MachineID={1}", TableName, Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and Corp='{0}'", Common.Mtd.BU_Code));
                db.ExecuteNonQuery(sbSql.ToString());

                sbSql.Clear();
                // Step two groups this machine's channels by channel type and material, taking
                // only channels whose bucket has a non-empty MaterialNo, and enables the
                // MIN(ChannelNo) channel of each group. If channels 2 and 5 of type 1 both hold
                // material M, only channel 2 is enabled, and unbound channels stay at 0.
                sbSql.AppendFormat("update {0}t_BAS_MachineChannels set IsEnabled=1 from ", TableName);
                sbSql.AppendLine(string.Format("(select ChannelType ct,MIN(ChannelNo) cn from {0}t_BAS_MachineChannels t1 left join {0}t_BAS_Buckets t2 on t1.BucketID=t2.id ", TableName));
                sbSql.AppendFormat("where MachineID={0} and ISNULL(MaterialNo,'')<>'' ", Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and t1.Corp='{0}'", Common.Mtd.BU_Code));
                sbSql.AppendLine(" group by ChannelType,MaterialNo) t ");
                // The outer WHERE ties each updated row back to its group through ct and cn, again
                // for this machine only.
                sbSql.AppendLine(string.Format(" where MachineID={0} and ChannelType=ct and ChannelNo=cn", Common.Mtd.MachineID));
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and Corp='{0}'", Common.Mtd.BU_Code));

                db.ExecuteNonQuery(sbSql.ToString());

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询料桶数据用于绑定DataGridView
        /// </summary>
        public System.Data.DataTable GetTanksForChannels()
        {
            try
            {
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The first row, id 0 with a blank BucketNo, gives the grid an empty choice.
                    // The other rows show area and number, such as 2-A1 for bucket A1 in area 2,
                    // and ORDER BY BucketNo sorts the whole union by this displayed text.
                    return new dbHelper.DB().ExecuteDataTable("select 0 id,'' BucketNo union all select id,CAST(AreaNo AS varchar)+'-'+BucketNo from t_BAS_Buckets order by BucketNo");
                }
                else
                {
                    return new dbHelper.DB().ExecuteDataTable("select 0 id,'' BucketNo union all select id,CAST(AreaNo AS varchar)+'-'+BucketNo from LineInventory.dbo.t_BAS_Buckets order by BucketNo");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询通道与料桶的绑定关系
        /// </summary>
        public System.Data.DataTable GetChannelsTanks()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Returns only channels of the current machine whose bucket has a non-empty
                    // material. MaterialName comes from t_BAS_Parts and is '' when no part
                    // matches.
                    sbSql.AppendLine(" select[MachineID],[ChannelType],[ChannelNo],[AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],isnull([MaterialNo],'') MaterialNo,isnull(PartName,'') MaterialName ");
                    sbSql.AppendLine(" FROM [t_BAS_MachineChannels] t1 left join [t_BAS_Buckets] t2 on t1.BucketID=t2.id ");
                    sbSql.AppendLine(" left join [t_BAS_Parts] t3 on t2.MaterialNo=t3.PartNo ");
                    sbSql.AppendLine(string.Format(" where [MachineID]={0} and ISNULL(t2.MaterialNo,'')<>'' ", Common.Mtd.MachineID));
                }
                else
                {
                    sbSql.AppendLine(" select[MachineID],[ChannelType],[ChannelNo],[AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],isnull([MaterialNo],'') MaterialNo,isnull(PartName,'') MaterialName ");
                    sbSql.AppendLine(" FROM [LineInventory].[dbo].[t_BAS_MachineChannels] t1 left join [LineInventory].[dbo].[t_BAS_Buckets] t2 on t1.BucketID=t2.id ");
                    sbSql.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Parts] t3 on t2.MaterialNo=t3.PartNo ");
                    sbSql.AppendLine(string.Format(" where [MachineID]={0} and ISNULL(t2.MaterialNo,'')<>'' ", Common.Mtd.MachineID));
                    if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and t1.Corp='{0}'", Common.Mtd.BU_Code));
                }

                return new dbHelper.DB().ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 查询配比通道绑定的料桶和实际库存数量
        /// </summary>
        public System.Data.DataTable GetTanksAndQty()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                string TableName = Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty;
                // The TableName prefix applies only to the channel and bucket tables.
                sbSql.AppendLine(" select  ChannelType,ChannelNo,BucketID ,t2.BucketNo,(Cast(t2.AreaNo as nvarchar) + '-' + t2.BucketNo) AreaNoBucketNo,t2.PlcBucketNo ");
                sbSql.AppendLine(" ,t2.MaterialNo, ISNULL(t3.Qty,0) Qty ");
                sbSql.AppendLine(string.Format(" from {0}t_BAS_MachineChannels  t1 ", TableName));
                sbSql.AppendLine(string.Format(" left join {0}t_BAS_Buckets t2 on t2.id = t1.BucketID ", TableName));
                // Stock is always read through the four-part name Tanks.LineInventory.dbo, in both
                // modes. It is the sum of SignedQty over rows with Validflag = 1 for each area and
                // bucket, so valid rows of +50 and -20 give 30, and a bucket with no such rows
                // gets Qty 0 through ISNULL.
                sbSql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from Tanks.LineInventory.dbo.t_BAS_BucketStock where Validflag=1 group by AreaNo,BucketNo) t3 ");
                sbSql.AppendLine(" on t3.AreaNo=t2.AreaNo and t3.BucketNo=t2.BucketNo");
                // Keeps channels whose type is at most the length of Common.Mtd.ScaleType, so with
                // a length of 2 any type above 2 is dropped. Only channels bound to a bucket with
                // a material are kept.
                sbSql.AppendLine(string.Format(" where MachineID='{0}' and (t2.MaterialNo is not null and t2.MaterialNo<>'') and t1.ChannelType <={1} ", Common.Mtd.MachineID, Common.Mtd.ScaleType.Length));
                if (Common.Mtd.IntegratedDbMode) sbSql.AppendLine(string.Format(" and t1.Corp='{0}' ", Common.Mtd.BU_Code));
                sbSql.AppendLine(" order by ChannelType,CAST(ChannelNo AS int) ");
                return new dbHelper.DB().ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
