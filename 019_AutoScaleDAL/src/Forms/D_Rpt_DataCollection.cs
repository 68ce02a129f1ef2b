/*
 * Reads process-data collection records for report screens: work-order and batch lists, formula
 * names, curve points for one attribute of a batch, and the timing of the ProcessType 12 step.
 * Public methods with arguments pass text through SqlText and numbers through SqlNumber before
 * splicing them into SQL strings. Most methods then choose a source from the static flags
 * Mtd.IntegratedDbMode and Mtd.MESExist: [AMMWS] through DB, [PMS_DC] or [PMS] through DB, or
 * [AMMWS] through DBLocal. A caller typically lists orders with GetWorkOrder, picks a batch with
 * GetBatch, then asks GetCurveValues and the temperature queries for that order and batch. Every
 * catch block only rethrows, so errors reach the caller with their original stack.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using dbHelper;
using Common;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// The class has no fields. Each call builds its own StringBuilder and database object, so no
    /// state carries over between calls.
    /// </summary>
    public class D_Rpt_DataCollection
    {
        /// <summary>
        /// Returns a single WorkOrderNo column, with each order listed once in ascending order. In
        /// integrated mode with MES present, only rows for the current Mtd.BU_Code and
        /// Mtd.MachineID are listed.
        /// </summary>
        public DataTable GetWorkOrder()
        {
            try
            {
                // Non-integrated mode and integrated mode without MES run the same query text.
                // They differ only in running it through DB or through DBLocal.
                if (Mtd.IntegratedDbMode == false)
                {
                    DB d = new DB();
                    return (d.ExecuteDataTable("select distinct [WorkOrderNo] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] order by [WorkOrderNo]"));
                }
                else
                {
                    if (Mtd.MESExist == true)
                    {
                        DB d = new DB();
                        // BU_Code is quoted but MachineID is inserted without quotes, so
                        // MachineID's text must itself form a valid SQL value for LineID.
                        return (d.ExecuteDataTable(string.Format("select distinct [WorkOrderNo] from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] where Corp='{0}' and LineID={1} order by [WorkOrderNo]", Mtd.BU_Code, Mtd.MachineID)));
                    }
                    else
                    {
                        DBLocal d = new DBLocal();
                        return (d.ExecuteDataTable("select distinct [WorkOrderNo] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] order by [WorkOrderNo]"));
                    }
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace. Nothing is logged or cleaned up
                // here.
                throw;
            }
        }

        /// <summary>
        /// Returns FormulaCode and FormulaName of the formula linked to the given work order,
        /// always from [AMMWS] through DB, whatever the mode flags say. The where clause on t2
        /// drops formulas with no matching work order, so an unknown order number gives an empty
        /// table.
        /// </summary>
        public DataTable GetFormulaNoAndName(string sWorkOrderNo)
        {
            try
            {
                // Doubling quotes keeps the value inside the '{0}' literal. A null argument stays
                // null, which string.Format writes as empty text, so no work order matches.
                sWorkOrderNo = SqlText(sWorkOrderNo);
                DB d = new DB();
                return (d.ExecuteDataTable(string.Format("select t1.[FormulaCode],t1.[FormulaName] from [AMMWS].[dbo].[t_MFG_Formula] t1 left join [AMMWS].[dbo].[t_MFG_WorkOrder] t2 on t1.GUID=t2.FormulaGUID where t2.WorkOrderNo='{0}'", sWorkOrderNo)));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the distinct Batch values recorded for one work order, in ascending order. The
        /// source is chosen by the same flags as GetWorkOrder, so the lists from the two methods
        /// line up.
        /// </summary>
        public DataTable GetBatch(string sWorkOrderNo)
        {
            try
            {
                sWorkOrderNo = SqlText(sWorkOrderNo);
                if (Mtd.IntegratedDbMode == false)
                {
                    DB d = new DB();
                    return (d.ExecuteDataTable(string.Format("select distinct [Batch] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] where [WorkOrderNo]='{0}' order by [Batch]", sWorkOrderNo)));
                }
                else
                {
                    if (Mtd.MESExist == true)
                    {
                        DB d = new DB();
                        // The placeholder order differs from the argument order: {0} is BU_Code,
                        // {1} is MachineID and {2} is the work order.
                        return (d.ExecuteDataTable(string.Format("select distinct [Batch] from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] where Corp='{0}' and LineID={1} and [WorkOrderNo]='{2}' order by [Batch]", Mtd.BU_Code, Mtd.MachineID, sWorkOrderNo)));
                    }
                    else
                    {
                        DBLocal d = new DBLocal();
                        return (d.ExecuteDataTable(string.Format("select distinct [Batch] from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] where [WorkOrderNo]='{0}' order by [Batch]", sWorkOrderNo)));
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 曲线图展示工艺工序的过程数据
        /// </summary>
        public DataTable GetCurveValues(string sAttributeID, string WorkOrderNo, string Batch, bool isuserMysql = false)
        {

            // Builds one row per collected value of sAttributeID for the order and batch, ready
            // for plotting. The branches are checked in this order: isuserMysql first, then
            // IntegratedDbMode, then MESExist, then whether the XML word bank is in use. Each
            // branch returns its own table, and their columns differ. In the MySQL branch XValues
            // is a running index. In the SQL Server branches, XValues is seconds since the first
            // sample, ValueIndex holds the index, and ProcessType is included.
            try
            {
                sAttributeID = SqlText(sAttributeID);
                WorkOrderNo = SqlText(WorkOrderNo);
                // Batch becomes either the digits of a parsed long or the word NULL. Under
                // standard NULL comparison, Batch=NULL matches no row, so a non-numeric batch
                // yields empty results rather than an error.
                Batch = SqlNumber(Batch);

                // ProcessGrop and filProcess feed only the non-integrated XML word-bank query. The
                // other branches hard-code ConfigGroup 'A' and apply no ProcessType filter.
                string ProcessGrop = "A";
                string filProcess = "";
                // With UseHighMixerControl on, ConfigGroup is compared with an empty string, and
                // rows whose ProcessType is '26' or '27' are left out.
                if (Mtd.UseHighMixerControl)
                {
                    ProcessGrop = "";
                    filProcess = " and ProcessType not in ('26','27')";
                }

                string Language = Mtd.Language;
                StringBuilder sbSql = new StringBuilder();
                // MySQL branch: the values come from MySQL through MysqlHelper, while process
                // names come from SQL Server through d. The two sets are joined in memory with
                // LINQ.
                if (isuserMysql)
                {
                    DB d = new DB();
                    MysqlHelper mh = new MysqlHelper();
                    sbSql.Append("select ProcessType,AttributeValue,CreateTime from mixerdatacollection.t_mfg_processdatacollection ");
                    sbSql.AppendFormat(" WHERE WorkOrderNo='{0}' and Batch={1} and AttributeID='{2}' ",
                       WorkOrderNo, Batch, sAttributeID);
                    // Tables[0] is the first result set. The query has no order by, so rows come
                    // back in whatever order the server returns, and that order becomes the
                    // XValues index below.
                    DataTable dt1 = mh.Query(sbSql.ToString()).Tables[0];
                    sbSql.Clear();
                    DataTable dt2 = null;
                    // Either way dt2 must end up with ConfigSN and LanguageText columns, because
                    // the join below reads exactly those names.
                    if (new D_WordBank_XML().IfUseXmlWordBank())
                    {
                        sbSql.AppendLine(" select ConfigSN,LanguageWordCode from t_MFG_ProcessConfig where ConfigGroup='A'");
                        DataTable dtsql = d.ExecuteDataTable(sbSql.ToString());
                        DataTable dtMultiWords = Mtd.dtMultiLanguageWordBank;
                        // When the cached table Mtd.dtMultiLanguageWordBank is null, the word bank
                        // is loaded from Mtd.filePathWordBank into the local dtMultiWords, which
                        // is passed by ref.
                        if (dtMultiWords == null) new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiWords);
                        // This is an inner join on the word code, filtered to Mtd.Language with
                        // both sides trimmed. A config entry with no word in that language gets no
                        // row in dt2, so its samples drop out of the curve later.
                        var q = from p in dtsql.AsEnumerable()
                                join w in dtMultiWords.AsEnumerable()
                                on p.Field<string>("LanguageWordCode") equals w.Field<string>("WordCode")
                                where w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()
                                select new { ConfigSN = p.Field<int>("ConfigSN"), LanguageText = w.Field<string>("LanguageText") };
                        dt2 = new DataTable();
                        dt2.Columns.Add("ConfigSN", typeof(int));
                        dt2.Columns.Add("LanguageText");
                        // ConfigSN is stored as int so that the later Field<int>("ConfigSN") read
                        // matches its type.
                        q.ToList().ForEach(p =>
                        {
                            dt2.Rows.Add(new object[] { p.ConfigSN, p.LanguageText });
                        });
                    }
                    else
                    {
                        // SQL fallback: the left join keeps every group A config row, with a null
                        // LanguageText when Language has no word for it.
                        sbSql.Append("select t1.ConfigSN,t2.LanguageText from [AMMWS].[dbo].[t_MFG_ProcessConfig] t1 ");
                        sbSql.AppendFormat("left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t2 on t1.LanguageWordCode=t2.WordCode and t2.LanguageCode='{0}' ", Language);
                        sbSql.Append("where t1.ConfigGroup='A'");
                        dt2 = d.ExecuteDataTable(sbSql.ToString());
                    }
                    // The LINQ join is an inner join, so samples whose ProcessType has no ConfigSN
                    // in dt2 are omitted. Field<int> and Field<DateTime> throw if MySQL returns
                    // ProcessType or CreateTime as null or as another type.
                    var q1 = from p in dt1.AsEnumerable()
                             join q in dt2.AsEnumerable()
                             on p.Field<int>("ProcessType") equals q.Field<int>("ConfigSN")
                             select new { YValues = p.Field<string>("AttributeValue"), XTimes = p.Field<DateTime>("CreateTime"), ProcessName = q.Field<string>("LanguageText") };

                    int count = q1.ToList().Count;

                    DataTable dt = new DataTable();

                    // Here XValues holds the sample's position rather than a time offset. Three
                    // joined samples get 0, 1 and 2.
                    dt.Columns.Add("XValues", typeof(int));
                    dt.Columns.Add("YValues", typeof(decimal));
                    dt.Columns.Add("XTimes", typeof(DateTime));
                    dt.Columns.Add("ProcessName", typeof(string));
                    // An empty join result still returns the table with its four columns and no
                    // rows.
                    if (q1.ToList().Count > 0)
                    {
                        int ind = 0;

                        foreach (var item in q1.ToList())
                        {
                            DataRow drNew = dt.NewRow();
                            drNew["XValues"] = ind;
                            // AttributeValue arrives as text and is parsed with decimal.Parse
                            // under the current culture. A value that does not parse throws, and
                            // the catch passes the exception on to the caller.
                            drNew["YValues"] = decimal.Parse(item.YValues);
                            drNew["XTimes"] = item.XTimes;
                            drNew["ProcessName"] = item.ProcessName;
                            dt.Rows.Add(drNew);
                            ind++;
                        }
                    }
                    return dt;
                }

                // Non-integrated SQL Server branch: it first finds the batch's end time, dt_end.
                // The XML word-bank query then uses dt_end to pick the database names it reads.
                if (Mtd.IntegratedDbMode == false)
                {
                    DB d = new DB();
                    bool b = false;
                    sbSql.Clear();
                    sbSql.Append(" select [CreateTime] FROM [t_MFG_WorkOrderCompletionBarcode] " +
                                 "where" +
                                 "[WorkOrderNo] = '" + WorkOrderNo + "' and batch = " + Batch + "  and [IsValid]=1");
                    // ExecuteScalar takes the first valid completion-barcode CreateTime.
                    // Convert.ToString turns a null result into empty text, so TryParse fails and
                    // the weighing record is tried next.
                    b = DateTime.TryParse(Convert.ToString(d.ExecuteScalar(sbSql.ToString())), out DateTime dt_end);
                    if (!b)//尝试从称量表里面取出原先使用的时间
                    {
                        sbSql.Clear();
                        sbSql.Append(" select [WeighTime] FROM [t_MFG_WeighingRecord] " +
                                     "where" +
                                     "[WorkOrderNo] = '" + WorkOrderNo + "' and batch = " + Batch + "  and [IsValid]=1");
                        // If neither table has a valid row, dt_end keeps the DateTime.MinValue
                        // that a failed TryParse sets. That value is still passed to getPreDbName
                        // and getDbName below.
                        b = DateTime.TryParse(Convert.ToString(d.ExecuteScalar(sbSql.ToString())), out dt_end);
                    }


                    // XML word-bank query: ProcessName first carries LanguageWordCode, and the
                    // codes are swapped for texts in memory after the query.
                    if (new D_WordBank_XML().IfUseXmlWordBank())
                    {
                        string stepedWheresql = "";
                        string proceedWheresql = "";

                        sbSql.Clear();
                        // Counts databases in sys.sysdatabases whose name equals
                        // Mtd.getPreDbName(dt_end). Rows from that database are added only when
                        // the count is positive.
                        sbSql.Append("select count(name) ct from sys.sysdatabases where name='" + Common.Mtd.getPreDbName(dt_end) + "'");
                        int pre_status = int.Parse(d.ExecuteScalar(sbSql.ToString()).ToString());
                        if (pre_status > 0)
                        {
                            sbSql.Clear();
                            sbSql.AppendLine(
                                             "  select[CreateTime] from " + Mtd.getPreDbName(dt_end) + ".dbo.[t_MFG_ProcessDataCollection]" +
                                             "  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'" +
                                             "  " + filProcess + " " +
                                             "   union");
                            // stepedWheresql and proceedWheresql both end in union, so when set
                            // they are placed in front of the current-database selects. When the
                            // earlier database does not exist, both stay empty and only
                            // getDbName(dt_end) is read.
                            stepedWheresql = sbSql.ToString();

                            sbSql.Clear();
                            // This select must list the same columns, in the same order, as the
                            // current-database select it is unioned with: ID, CreateTime,
                            // AttributeValue, ProcessType and LanguageWordCode.
                            sbSql.AppendLine(
                                        "   select t1.ID, t1.CreateTime, t1.AttributeValue, t1.ProcessType, t2.LanguageWordCode" +
                                        "  from " + Mtd.getPreDbName(dt_end) + ".dbo.[t_MFG_ProcessDataCollection] t1" +
                                        "  left join AMMWS.dbo.[t_MFG_ProcessConfig] t2 on t1.ProcessType= t2.ConfigSN and t2.ConfigGroup= '" + ProcessGrop + "'" +
                                        "  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'" +
                                        "  " + filProcess + " " +
                                        "   union");
                            proceedWheresql = sbSql.ToString();
                        }


                        sbSql.Clear();
                        // @startTime is the earliest CreateTime across both databases, and XValues
                        // is each row's seconds after it. ValueIndex is the dense_rank of that
                        // offset minus one, so rows in the same second share an index. For
                        // example, offsets 0, 0, 5 and 12 give ValueIndex 0, 0, 1 and 2. Union
                        // drops rows that are identical in both sources.
                        sbSql.AppendLine(
                                         " declare @startTime as datetime" +
                                         " select @startTime = min([CreateTime]) from" +
                                         " (" +
                                         "  " + stepedWheresql + "" +
                                         "  select [CreateTime] from " + Common.Mtd.getDbName(dt_end) + ".dbo.[t_MFG_ProcessDataCollection]" +
                                         "  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'" +
                                         "  " + filProcess + " " +
                                         " ) a" +
                                         " select(cast(dense_rank() over(order by  DATEDIFF(ss, @startTime,[CreateTime])) as int) - 1) as ValueIndex" +
                                         " , DATEDIFF(ss, @startTime,[CreateTime]) as XValues" +
                                         " , cast([AttributeValue] as decimal(10, 1)) as YValues, [CreateTime] as XTimes" +
                                         " , ProcessType,LanguageWordCode ProcessName from" +
                                         " (" +
                                         "  " + proceedWheresql + "" +
                                         "   select t1.ID, t1.CreateTime, t1.AttributeValue, t1.ProcessType, t2.LanguageWordCode" +
                                         "  from " + Common.Mtd.getDbName(dt_end) + ".dbo.[t_MFG_ProcessDataCollection] t1" +
                                         "  left join AMMWS.dbo.[t_MFG_ProcessConfig] t2 on t1.ProcessType= t2.ConfigSN and t2.ConfigGroup= '" + ProcessGrop + "'" +
                                         "  WHERE [WorkOrderNo] = '" + WorkOrderNo + "' and[Batch] = " + Batch + " and[AttributeID] = '" + sAttributeID + "'" +
                                         "  " + filProcess + " " +
                                         " ) b");

                        DataTable dt = d.ExecuteDataTable(sbSql.ToString());


                        DataTable dtMultiWords = Mtd.dtMultiLanguageWordBank;
                        if (dtMultiWords == null) new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiWords);
                        // Each ProcessName word code is looked up with DataTable.Select for
                        // Mtd.Language, and the first match replaces it. A code with no match
                        // keeps its text, and a null code turns into empty text through ToString.
                        if (dt != null && dtMultiWords != null)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                DataRow[] drsp = dtMultiWords.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["ProcessName"].ToString(), Mtd.Language));
                                dr["ProcessName"] = drsp.Length>0?drsp[0]["LanguageText"]: dr["ProcessName"].ToString();
                            }
                        }
                        return dt;
                    }
                    else
                    {
                        // SQL-join query: it reads only [AMMWS] and ignores dt_end. ValueIndex
                        // ranks by t1.ID rather than by time, so distinct IDs get distinct indexes
                        // in ID order, while XValues is still seconds from the earliest sample.
                        sbSql.Clear();
                        sbSql.Append(" declare @startTime as datetime ");
                        sbSql.Append(" select @startTime=min([CreateTime]) from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] ");
                        sbSql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ",
                           WorkOrderNo, Batch, sAttributeID);
                        sbSql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                        sbSql.Append(" ,t1.ProcessType,t3.LanguageText ProcessName from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                        sbSql.Append(@" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                        // Both joins are left joins, so every sample is kept. ProcessName is null
                        // when the ProcessType has no group A config or no word for Language.
                        sbSql.AppendFormat(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode and t3.LanguageCode='{0}' ", Language);
                        sbSql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' ",
                            WorkOrderNo, Batch, sAttributeID);
                        DataTable dt = d.ExecuteDataTable(sbSql.ToString());
                        return dt;
                    }
                }
                else
                {
                    // Integrated mode: with MES present it reads [PMS_DC] through DB, filtered by
                    // Corp and LineID. Without MES it reads [AMMWS] through DBLocal. Neither
                    // branch uses dt_end, ProcessGrop or filProcess.
                    if (Mtd.MESExist == true)
                    {

                        DB d = new DB();

                        if (new D_WordBank_XML().IfUseXmlWordBank())
                        {
                            sbSql.Append(" declare @startTime as datetime ");
                            sbSql.Append(" select @startTime=min([CreateTime]) from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] ");
                            // The same filters are applied when computing @startTime, so the time
                            // origin comes from the same rows that the select returns.
                            sbSql.AppendFormat(" WHERE Corp='{3}' and LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            sbSql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbSql.Append(" ,t1.ProcessType,t2.LanguageWordCode ProcessName from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbSql.Append(@" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            // Placeholders {3} and {4} take BU_Code and MachineID, after the three
                            // sample filters {0} to {2}.
                            sbSql.AppendFormat(" WHERE t1.Corp='{3}' and t1.LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            DataTable dt = d.ExecuteDataTable(sbSql.ToString());

                            DataTable dtMultiWords = Mtd.dtMultiLanguageWordBank;
                            if (dtMultiWords == null) new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiWords);

                            if (dt != null && dtMultiWords != null)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    DataRow[] drsp = dtMultiWords.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["ProcessName"].ToString(), Mtd.Language));
                                    dr["ProcessName"] = drsp.Length > 0 ? drsp[0]["LanguageText"] : dr["ProcessName"].ToString();
                                }
                            }
                            return dt;
                        }
                        else
                        {
                            sbSql.Append(" declare @startTime as datetime ");
                            sbSql.Append(" select @startTime=min([CreateTime]) from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] ");
                            sbSql.AppendFormat(" WHERE Corp='{3}' and LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            sbSql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbSql.Append(" ,t1.ProcessType,t3.LanguageText ProcessName from [PMS_DC].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbSql.Append(@" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            sbSql.AppendFormat(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode and t3.LanguageCode='{0}' ", Language);
                            sbSql.AppendFormat(" WHERE t1.Corp='{3}' and t1.LineID={4} and [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID, Mtd.BU_Code, Mtd.MachineID);
                            DataTable dt = d.ExecuteDataTable(sbSql.ToString());
                            return dt;
                        }

                    }
                    else
                    {
                        // Same two query shapes as the MES branch, without the Corp and LineID
                        // filters, run through DBLocal.
                        DBLocal d = new DBLocal();
                        if (new D_WordBank_XML().IfUseXmlWordBank())
                        {
                            sbSql.Append(" declare @startTime as datetime ");
                            sbSql.Append(" select @startTime=min([CreateTime]) from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] ");
                            sbSql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID);
                            sbSql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbSql.Append(" ,t1.ProcessType,t2.LanguageWordCode ProcessName from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbSql.Append(@" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            sbSql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID);
                            DataTable dt = d.ExecuteDataTable(sbSql.ToString());

                            DataTable dtMultiWords = Mtd.dtMultiLanguageWordBank;
                            if (dtMultiWords == null) new D_WordBank_XML()._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiWords);

                            if (dt != null && dtMultiWords != null)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    DataRow[] drsp = dtMultiWords.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["ProcessName"].ToString(), Mtd.Language));
                                    dr["ProcessName"] = drsp.Length > 0 ? drsp[0]["LanguageText"] : dr["ProcessName"].ToString();
                                }
                            }
                            return dt;
                        }
                        else
                        {
                            sbSql.Append(" declare @startTime as datetime ");
                            sbSql.Append(" select @startTime=min([CreateTime]) from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] ");
                            sbSql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID);
                            sbSql.Append("select (cast(dense_rank() over(order by t1.[ID]) as int)-1) as ValueIndex,DATEDIFF(ss,@startTime,[CreateTime]) as XValues,cast(t1.[AttributeValue] as decimal(10,1)) as YValues, t1.[CreateTime] as XTimes ");
                            sbSql.Append(" ,t1.ProcessType,t3.LanguageText ProcessName from [AMMWS].[dbo].[t_MFG_ProcessDataCollection] t1 ");
                            sbSql.Append(@" left join [AMMWS].[dbo].[t_MFG_ProcessConfig] t2 on t1.ProcessType=t2.ConfigSN and t2.ConfigGroup='A' ");
                            sbSql.AppendFormat(" left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode and t3.LanguageCode='{0}' ", Language);
                            sbSql.AppendFormat(" WHERE [WorkOrderNo]='{0}' and [Batch]={1} and [AttributeID]='{2}' "
                                , WorkOrderNo, Batch, sAttributeID);
                            DataTable dt = d.ExecuteDataTable(sbSql.ToString());
                            return dt;
                        }

                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获得恒温开始时间和结束时间
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        /// <returns></returns>
        public DataTable GetConstantTemperatureTime(string WorkOrderNo, string Batch)
        {
            // Returns at most one row for the ProcessType 12 step: StartTime, StepStartTime,
            // StepEndTime and SetSecTime, plus the step's start and end as seconds after
            // StartTime. Both modes run through DB, and integrated mode reads [PMS] rather than
            // [PMS_DC].
            try
            {
                WorkOrderNo = SqlText(WorkOrderNo);
                Batch = SqlNumber(Batch);
                DB d = new DB();
                string Language = Mtd.Language;
                StringBuilder sbSql = new StringBuilder();
                if (Mtd.IntegratedDbMode == false)
                {
                    // StartTime is the latest Start of ProcessSN 1, StepEndTime is the latest End
                    // of ProcessType 12, and SetSecTime is the largest Setting of ProcessType 12.
                    // Using max gives one value when records repeat, and null when there are none.
                    sbSql.AppendLine(" declare @StartTime as datetime,@StepStartTime as datetime,@StepEndTime as datetime,@SetSecTime as int,@StepStartSecTime as int,@StepEndSecTime as int ");
                    sbSql.AppendLine(" select @StartTime=max(cast([AttributeValue] as datetime)) from ");
                    sbSql.AppendLine(@" (select [AttributeValue] from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessSN]=1 and [AttributeGroup]='ProcessTime' and [AttributeID]='Start') t1 ", WorkOrderNo, Batch));
                    sbSql.AppendLine(@" select @StepEndTime=max(cast([AttributeValue] as datetime)) from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='ProcessTime' and [AttributeID]='End' ", WorkOrderNo, Batch));
                    sbSql.AppendLine(@" select @SetSecTime=max(cast([AttributeValue] as int)) from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                    // If any of the three inputs is missing, the where 1=0 select returns an empty
                    // result set instead of a row of nulls.
                    sbSql.AppendLine(@" if(@StartTime is null or @StepEndTime is null or @SetSecTime is null) ");
                    sbSql.AppendLine(@" begin ");
                    sbSql.AppendLine(@"   select @StartTime,@StepStartTime,@StepEndTime,@SetSecTime,@StepStartSecTime,@StepEndSecTime where 1=0 ");
                    sbSql.AppendLine(@" end ");
                    sbSql.AppendLine(@" else ");
                    sbSql.AppendLine(@" begin ");
                    // For example, StepEndTime 10:00:00 with SetSecTime 600 gives StepStartTime
                    // 09:50:00. With StartTime 09:40:00, that gives StepStartSecTime 600 and
                    // StepEndSecTime 1200.
                    sbSql.AppendLine(@"   set @StepStartTime=DATEADD(ss,-@SetSecTime,@StepEndTime) ");
                    sbSql.AppendLine(@"   set @StepStartSecTime=DATEDIFF(ss,@StartTime,@StepStartTime) ");
                    sbSql.AppendLine(@"   set @StepEndSecTime=@StepStartSecTime+@SetSecTime ");
                    sbSql.AppendLine(@"   select @StartTime as StartTime,@StepStartTime as StepStartTime,@StepEndTime as StepEndTime,@SetSecTime as SetSecTime,@StepStartSecTime as StepStartSecTime,@StepEndSecTime as StepEndSecTime ");
                    sbSql.AppendLine(@" end ");
                }
                else
                {
                    // Same script as the branch above, run against [PMS]. Any change to one branch
                    // must be copied to the other.
                    sbSql.AppendLine(" declare @StartTime as datetime,@StepStartTime as datetime,@StepEndTime as datetime,@SetSecTime as int,@StepStartSecTime as int,@StepEndSecTime as int ");
                    sbSql.AppendLine(" select @StartTime=max(cast([AttributeValue] as datetime)) from ");
                    sbSql.AppendLine(@" (select [AttributeValue] from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessSN]=1 and [AttributeGroup]='ProcessTime' and [AttributeID]='Start') t1 ", WorkOrderNo, Batch));
                    sbSql.AppendLine(@" select @StepEndTime=max(cast([AttributeValue] as datetime)) from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='ProcessTime' and [AttributeID]='End' ", WorkOrderNo, Batch));
                    sbSql.AppendLine(@" select @SetSecTime=max(cast([AttributeValue] as int)) from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and [ProcessType]=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                    sbSql.AppendLine(@" if(@StartTime is null or @StepEndTime is null or @SetSecTime is null) ");
                    sbSql.AppendLine(@" begin ");
                    sbSql.AppendLine(@"   select @StartTime,@StepStartTime,@StepEndTime,@SetSecTime,@StepStartSecTime,@StepEndSecTime where 1=0 ");
                    sbSql.AppendLine(@" end ");
                    sbSql.AppendLine(@" else ");
                    sbSql.AppendLine(@" begin ");
                    sbSql.AppendLine(@"   set @StepStartTime=DATEADD(ss,-@SetSecTime,@StepEndTime) ");
                    sbSql.AppendLine(@"   set @StepStartSecTime=DATEDIFF(ss,@StartTime,@StepStartTime) ");
                    sbSql.AppendLine(@"   set @StepEndSecTime=@StepStartSecTime+@SetSecTime ");
                    sbSql.AppendLine(@"   select @StartTime as StartTime,@StepStartTime as StepStartTime,@StepEndTime as StepEndTime,@SetSecTime as SetSecTime,@StepStartSecTime as StepStartSecTime,@StepEndSecTime as StepEndSecTime ");
                    sbSql.AppendLine(@" end ");
                }
                return d.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获得恒温设置时间
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Batch"></param>
        /// <returns></returns>
        public DataTable GetConstantTemperatureSettingTime(string WorkOrderNo, string Batch)
        {
            // Returns every stored AttributeValue for the ProcessType 12 time Setting of the order
            // and batch, uncast and possibly several rows or none. GetConstantTemperatureTime
            // reads the same records but reduces them to one value with max.
            try
            {
                WorkOrderNo = SqlText(WorkOrderNo);
                Batch = SqlNumber(Batch);
                DB d = new DB();
                string Language = Mtd.Language;
                StringBuilder sbSql = new StringBuilder();
                if (Mtd.IntegratedDbMode == false)
                {
                    sbSql.AppendLine(@" select [AttributeValue] from [AMMWS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and ProcessType=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                }
                else
                {
                    sbSql.AppendLine(@" select [AttributeValue] from [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSql.AppendLine(string.Format(@" where [WorkOrderNo]='{0}' and [Batch]={1} and ProcessType=12 and [AttributeGroup]='Time' and [AttributeID]='Setting' ", WorkOrderNo, Batch));
                }
                return d.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns WorkOrderNo, FormulaCode and FormulaName for up to two work orders in one query,
        /// and both mode branches build identical SQL on [AMMWS]. A work order without a formula
        /// still appears with null formula columns, because the left join starts from
        /// t_MFG_WorkOrder. Passing the same number twice adds no duplicate rows, since the orders
        /// are combined with or.
        /// </summary>
        public DataTable GetFormulaNoByWorkOrderNo(string WorkOrderNo1, string WorkOrderNo2)
        {
            try
            {
                WorkOrderNo1 = SqlText(WorkOrderNo1);
                WorkOrderNo2 = SqlText(WorkOrderNo2);
                DB d = new DB();
                StringBuilder sbSql = new StringBuilder();
                if (Mtd.IntegratedDbMode == false)
                {
                    sbSql.AppendLine(@" SELECT [WorkOrderNo],[FormulaCode],[FormulaName] FROM [AMMWS].[dbo].[t_MFG_WorkOrder] t1 left join [AMMWS].[dbo].[t_MFG_Formula] t2 on t1.FormulaGUID=t2.GUID ");
                    sbSql.AppendLine(string.Format(@" where t1.WorkOrderNo='{0}' or t1.WorkOrderNo='{1}' ", WorkOrderNo1, WorkOrderNo2));
                }
                else
                {
                    sbSql.AppendLine(@" SELECT [WorkOrderNo],[FormulaCode],[FormulaName] FROM [AMMWS].[dbo].[t_MFG_WorkOrder] t1 left join [AMMWS].[dbo].[t_MFG_Formula] t2 on t1.FormulaGUID=t2.GUID ");
                    sbSql.AppendLine(string.Format(@" where t1.WorkOrderNo='{0}' or t1.WorkOrderNo='{1}' ", WorkOrderNo1, WorkOrderNo2));
                }
                return d.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example
        /// A'B becomes A''B. Null is returned unchanged.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the number rewritten by long.ToString when long.TryParse accepts the text,
        /// otherwise the literal NULL. For example, " 42 " becomes 42, while 4.5, empty text, null
        /// and values beyond the long range all become NULL.
        /// </summary>
        private static string SqlNumber(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "NULL";
        }

    }
}
