/*
 * Builds and runs the report queries for work-order batches: order lists, per-batch weighing
 * records with per-scale subtotals, alarms, process-step records and batch timing, plus
 * whole-order versions for export. Each public method first doubles apostrophes in its text
 * arguments through SqlQuote, then composes SQL text with string formatting and passes it to
 * ExecuteDataTable on the shared db field. Mtd.IntegratedDbMode picks one of two query shapes:
 * local tables, or PMS.dbo tables usually narrowed by Corp = Mtd.BU_Code and MachineID =
 * Mtd.MachineID. Word codes become display text either through SQL joins to a language table or in
 * memory against Mtd.dtMultiLanguageWordBank. The process methods pivot attribute rows (group, ID,
 * value, time) into one wide row per process step.
 */
namespace AutoScale.DAL.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;
    using Common;
    using System.Linq;

    /// <summary>
    /// Holds no state beyond the db field. Every filter and switch comes from method arguments or
    /// from the static Mtd settings (IntegratedDbMode, BU_Code, MachineID, Language, word-bank
    /// table and path, UseHighMixerControl, DecimalDigit_J), so one instance can serve repeated
    /// report calls.
    /// </summary>
    public class D_Rpt_WorkOrderBatch
    {
        /// <summary>
        /// Shared by every query method of this instance; each one passes its finished SQL text to
        /// ExecuteDataTable on it and works with the DataTable that comes back.
        /// </summary>
        private dbHelper.DB db = new dbHelper.DB();

        /// <summary>
        /// Doubles each apostrophe so a value can sit between single quotes in the SQL text without
        /// ending the literal early; for example A'B becomes A''B. A null argument comes back as
        /// null, which the later IsNullOrWhiteSpace checks treat as blank and string formatting
        /// renders as empty text.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lists work orders that have completion-barcode rows, one row per distinct order number.
        /// Each row carries line, target and finished batch counts, start and finish times, order
        /// date, formula code and name, the recipe's total material weight (MaterialTotalWeight)
        /// and the summed weighed value (FinishWeight). The date window is used only when both text
        /// filters are blank; otherwise the filters are substring matches and From and To are
        /// ignored.
        /// </summary>
        public DataTable GetWorkOrder(string WorkOrderNo, string FormulaCode, DateTime? From, DateTime? To)
        {
            try
            {
                // Both filters are quoted before anything else because they are later spliced into
                // LIKE '%...%' patterns between single quotes.
                WorkOrderNo = SqlQuote(WorkOrderNo);
                FormulaCode = SqlQuote(FormulaCode);
                StringBuilder sbSQL = new StringBuilder();

                // Convert.ToDateTime turns a null nullable date into DateTime.MinValue instead of
                // throwing, so a missing bound still produces a string. Both strings are built up
                // front even when a text filter makes the window unused.
                string From_Str = Convert.ToDateTime(From).ToString(DateFormatConst.DBDateTimeFormat);
                string To_Str = Convert.ToDateTime(To).ToString(DateFormatConst.DBDateTimeFormat);
                // Local mode: barcode, weighing, order, formula and recipe tables are all read
                // from the current database with no Corp or MachineID condition.
                if (!Mtd.IntegratedDbMode)
                {
                    // FormDate is renamed WorkOrderDate here, so readers of the result must use
                    // the alias rather than the source column name.
                    sbSQL.Append(" select t1.WorkOrderNo,t2.LineID,t2.TargetBatchNum,t2.FinishBatchNum,t2.StartTime,t2.FinishTime,t2.FormDate WorkOrderDate,t3.FormulaCode,t3.FormulaName");
                    // ISNULL turns a missing t4 match, an order with no weighing rows, into a
                    // FinishWeight of 0, while MaterialTotalWeight stays null when the order has
                    // no recipe rows.
                    sbSQL.Append(" ,t5.MaterialTotalWeight,ISNULL(t4.TotalWeight,0) FinishWeight ");

                    // t1 is the driving set: distinct order numbers from the completion-barcode
                    // table. With both filters blank, the window goes inside this subquery,
                    // inclusive at both ends, so only orders with a barcode created between From
                    // and To are listed. Otherwise the placeholder gets an empty string and every
                    // order with a barcode row is a candidate.
                    sbSQL.AppendFormat(" from (select distinct WorkOrderNo from t_MFG_WorkOrderCompletionBarcode {0}) t1 "
                        , ((string.IsNullOrWhiteSpace(WorkOrderNo) && string.IsNullOrWhiteSpace(FormulaCode)) ? string.Format("where CreateTime >= '{0}' and CreateTime <= '{1}'", Convert.ToDateTime(From_Str).ToString(DateFormatConst.DBDateTimeFormat), Convert.ToDateTime(To_Str).ToString(DateFormatConst.DBDateTimeFormat)) : ""));

                    // Left joins keep an order from t1 even when its header or formula row is
                    // missing; those columns then come back null.
                    sbSQL.Append(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo = t2.WorkOrderNo ");
                    sbSQL.Append(" left join t_MFG_Formula t3 on t2.FormulaGUID=t3.GUID ");
                    // t4 pre-aggregates weighing rows per order, so the join adds at most one row
                    // per order. ISNULL inside SUM counts a null weighing value as 0: weighed
                    // values 20, null and 5 give a TotalWeight of 25.
                    sbSQL.Append(" left join (select WorkOrderNo,Sum(isnull(WeighingValue,0)) TotalWeight from t_MFG_WeighingRecord group by WorkOrderNo) t4 on t1.WorkOrderNo = t4.WorkOrderNo ");
                    // t5 does the same for recipe lines, summing MaterialWeight per order, so
                    // joining it cannot multiply the t1 rows.
                    sbSQL.Append(" left join (select sum(MaterialWeight) MaterialTotalWeight,WorkOrderNo from [t_MFG_WorkOrderFormula] ");
                    sbSQL.Append(" group by WorkOrderNo) t5 on t1.WorkOrderNo=t5.WorkOrderNo ");

                    // Filter choice: an order number gives a WHERE on it, with the formula code
                    // added by AND when present. A formula code alone gives a WHERE on that. Both
                    // blank add nothing, and the date window inside t1 limits the list. For
                    // example, WorkOrderNo 12 and a blank FormulaCode produce where t1.WorkOrderNo
                    // like '%12%', which also matches 3124.
                    if (!string.IsNullOrWhiteSpace(WorkOrderNo))
                    {
                        sbSQL.AppendFormat(" where t1.WorkOrderNo like '%{0}%'", WorkOrderNo);
                        if (!string.IsNullOrWhiteSpace(FormulaCode))
                        {
                            // This condition tests t3 after a left join, so an order whose formula
                            // row is missing has a null FormulaCode and drops out once a formula
                            // filter is given.
                            sbSQL.AppendFormat(" and t3.FormulaCode like '%{0}%'", FormulaCode);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(FormulaCode))
                    {
                        // Only a formula code was given, so it opens the WHERE itself; the same
                        // null-formula rule applies.
                        sbSQL.AppendFormat(" where t3.FormulaCode like '%{0}%'", FormulaCode);
                    }
                }
                else
                {
                    // Integrated mode: completion barcodes and weighing totals come from PMS.dbo
                    // Z-tables limited to the configured Corp and MachineID. Order headers,
                    // formulas and recipe lines are still read from the local tables.
                    sbSQL.AppendLine(" select t1.WorkOrderNo,t2.LineID,t2.TargetBatchNum,t2.FinishBatchNum,t2.StartTime,t2.FinishTime");
                    sbSQL.AppendLine(" ,t2.FormDate WorkOrderDate,t3.FormulaCode,t3.FormulaName");
                    sbSQL.AppendLine(" ,t5.MaterialTotalWeight,ISNULL(t4.TotalWeight,0) FinishWeight ");
                    sbSQL.AppendLine(" from");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine("     select distinct WorkOrderNo ");
                    sbSQL.AppendLine("     from [PMS].[dbo].[t_MFG_ZWorkOrderCompletionBarcode] ");
                    // Corp is written as quoted text and MachineID without quotes, so MachineID
                    // must render as a number for the statement to parse.
                    sbSQL.AppendLine(string.Format("     where Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                    // The window is appended with "and" because this subquery already has its Corp
                    // and MachineID WHERE; it uses From_Str and To_Str directly.
                    if (string.IsNullOrWhiteSpace(WorkOrderNo) && string.IsNullOrWhiteSpace(FormulaCode))
                        sbSQL.AppendLine(string.Format("   and CreateTime >= '{0}' and CreateTime <= '{1}'", From_Str.ToString(),To_Str.ToString()));
                    sbSQL.AppendLine(" ) t1");
                    sbSQL.AppendLine(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo = t2.WorkOrderNo ");
                    sbSQL.AppendLine(" left join t_MFG_Formula t3 on t2.FormulaGUID=t3.GUID ");
                    sbSQL.AppendLine(" left join ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine("     select WorkOrderNo,Sum(isnull(WeighingValue,0)) TotalWeight");
                    sbSQL.AppendLine("     from [PMS].[dbo].[t_MFG_ZWeighingRecord] ");
                    // Weighing totals are narrowed to the same Corp and MachineID as the barcode
                    // set, so records from other machines under the same order number are not
                    // added into FinishWeight.
                    sbSQL.AppendLine(string.Format("   where Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));
                    sbSQL.AppendLine("     group by WorkOrderNo");
                    sbSQL.AppendLine(" ) t4 on t1.WorkOrderNo = t4.WorkOrderNo ");
                    sbSQL.AppendLine(" left join (select sum(MaterialWeight) MaterialTotalWeight,WorkOrderNo from [t_MFG_WorkOrderFormula] ");
                    sbSQL.AppendLine(" group by WorkOrderNo) t5 on t1.WorkOrderNo=t5.WorkOrderNo ");
                    // Same filter rules as the local branch. These clauses follow the last join,
                    // so they filter the joined result rather than the barcode subquery.
                    if (!string.IsNullOrWhiteSpace(WorkOrderNo))
                    {
                        sbSQL.AppendFormat(" where t1.WorkOrderNo like '%{0}%'", WorkOrderNo);
                        if (!string.IsNullOrWhiteSpace(FormulaCode))
                        {
                            sbSQL.AppendFormat(" and t3.FormulaCode like '%{0}%'", FormulaCode);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(FormulaCode))
                    {
                        sbSQL.AppendFormat(" where t3.FormulaCode like '%{0}%'", FormulaCode);
                    }
                }


                // Runs the assembled text as one statement; the returned table has the columns and
                // aliases of the select list above.
                return db.ExecuteDataTable(sbSQL.ToString());
            }
            catch
            {
                // Rethrows the caught exception unchanged, keeping its original stack trace; the
                // try/catch adds no handling, here or in the other methods that repeat it.
                throw;
            }
        }

        /// <summary>
        /// Returns the weighing detail of one batch of one order, arranged by scale: the rows of
        /// scale 1, then a subtotal, then scales 2, 3 and 0 in the same way, and finally a grand
        /// total over every valid record of the batch. Only records with IsValid=1 are counted.
        /// Setpoints come from the order's recipe lines, matched on material and step; part names
        /// come from the parts table.
        /// </summary>
        public DataTable GetWeighingRecord(string pWorkOrderNo, int pBatch)
        {
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                StringBuilder sbSQL = new StringBuilder();
                // Display labels for the subtotal and total rows are looked up in the word bank by
                // code. Each one falls back to fixed English text only when the lookup returns an
                // empty string, so a null result stays null.
                D_WordBank_XML OBJ = new D_WordBank_XML();
                string subSumX = OBJ.GetLanguageTextByWordCode("W0776"); subSumX = subSumX == "" ? "Sub SUM" : subSumX;
                string MainScaleX = OBJ.GetLanguageTextByWordCode("W0213"); MainScaleX = MainScaleX == "" ? "Main Scale" : OBJ.GetLanguageTextByWordCode("W0213");
                string SubScaleX = OBJ.GetLanguageTextByWordCode("W0214"); SubScaleX = SubScaleX == "" ? "Sub Scale" : SubScaleX;
                string LiquidScaleX = OBJ.GetLanguageTextByWordCode("W0215"); LiquidScaleX = LiquidScaleX == "" ? "Liquid Scale" : LiquidScaleX;
                string RubberScaleX = OBJ.GetLanguageTextByWordCode("W0242"); RubberScaleX = RubberScaleX == "" ? "Rubber Scale" : RubberScaleX;
                // The total label fills both the material and part-name columns of the grand-total
                // row. Subtotal rows carry the sub-sum label in the material column and the
                // scale's label in the part-name column.
                string totalSumX = OBJ.GetLanguageTextByWordCode("W0777"); totalSumX = totalSumX == "" ? "Total SUM" : totalSumX;

                // Subtotal rows use GROUP BY ScaleNo, so a scale with no records adds no subtotal
                // row. The grand total has no GROUP BY and comes back even for an empty batch,
                // then with null sums. Subtotal rates are weighted: rows 50→51 and 10→9 sum to
                // ErrorValue 0 over 60, a rate of 0, not the mean of +2% and -10%. Records whose
                // ScaleNo is not 0 to 3 appear only in the grand total.
                if (!Mtd.IntegratedDbMode)
                {
                    // The first statement copies the batch's valid records into temp table #t1
                    // with ErrorValue = WeighingValue - MaterialWeight and ErrorRate as that
                    // difference in percent of the setpoint, null when the setpoint is 0. A
                    // setpoint of 50 and a weighed 51 give ErrorValue 1 and ErrorRate 2. EndTime
                    // is StartTime plus HighSpeedTime and LowSpeedTime seconds, a missing part
                    // counted as 0. #t1 is dropped at the end so a later call on the same session
                    // can create it again.
                    sbSQL.AppendFormat(@"
                                select t1.MaterialNo,t3.PartName,t2.MaterialWeight,t1.WeighingValue,
                                (t1.WeighingValue - t2.MaterialWeight) ErrorValue,t1.op1,
                                (case t2.MaterialWeight when 0 then null else ((t1.WeighingValue-t2.MaterialWeight)/t2.MaterialWeight * 100) end) ErrorRate,
                                t1.StepNo ,t1.WeighTime,t1.ScaleNo,t1.StartTime,t1.HighSpeedTime,t1.LowSpeedTime	
                                into #t1
                                from (select * from t_MFG_WeighingRecord	
                                    where WorkOrderNo='{0}' and Batch={1} and IsValid=1	)  t1	
                                left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.MaterialNo=t2.MaterialNo and t1.StepNo=t2.StepNo	
                                left join t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo	
                                where t1.WorkOrderNo='{0}' and t1.Batch={1} and t1.IsValid=1	
                                order by t1.WeighTime,t1.StepNo,t1.MaterialNo

	                            --主磅
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=1
	                            union all
	                            select null,'{2}','{3}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=1 group by ScaleNo

	                            --副磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=2
	                            union all
	                            select null,'{2}','{4}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=2 group by ScaleNo

                                --液磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=3
	                            union all
	                            select null,'{2}','{5}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=3 group by ScaleNo

	                            --胶料秤（胶料、小料包）
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=0
	                            union all
	                            select null,'{2}','{6}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=0 group by ScaleNo

	                            --总计
	                            union all
	                            select null,'{7}','{7}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1

	                            truncate table #t1
	                            drop table #t1
                            ",
                        pWorkOrderNo, pBatch, subSumX, MainScaleX, SubScaleX, LiquidScaleX, RubberScaleX, totalSumX
                        );
                }
                else
                {
                    // Integrated mode uses the same layout, but records come from the PMS.dbo
                    // weighing Z-table limited to Corp {9} and MachineID {8}, and part names come
                    // from LineInventory.dbo. {0} is the quoted order number and {1} the unquoted
                    // batch number. {2} to {7} are the labels in the same order as the local
                    // branch, so the argument list after the SQL must keep that order.
                    sbSQL.AppendFormat(@"
                                select t1.MaterialNo,t3.PartName,t2.MaterialWeight,t1.WeighingValue,
                                (t1.WeighingValue - t2.MaterialWeight) ErrorValue,	t1.op1,
                                (case t2.MaterialWeight when 0 then null else ((t1.WeighingValue-t2.MaterialWeight)/t2.MaterialWeight * 100) end) ErrorRate,
                                t1.StepNo ,t1.WeighTime,t1.ScaleNo,t1.StartTime,t1.HighSpeedTime,t1.LowSpeedTime	
                                into #t1
                                from (select * from [PMS].[dbo].[t_MFG_ZWeighingRecord]	
                                where Corp='{9}' and MachineID={8} and WorkOrderNo='{0}' and Batch={1} and IsValid=1	)  t1	
                                left join t_MFG_WorkOrderFormula t2 on t1.WorkOrderNo=t2.WorkOrderNo and t1.MaterialNo=t2.MaterialNo and t1.StepNo=t2.StepNo	
                                left join LineInventory.dbo.t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo	
                                where t1.WorkOrderNo='{0}' and t1.Batch={1} and t1.IsValid=1	
                                order by t1.WeighTime,t1.StepNo,t1.MaterialNo

	                            --主磅
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=1
	                            union all
	                            select null,'{2}','{3}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=1 group by ScaleNo

	                            --副磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=2
	                            union all
	                            select null,'{2}','{4}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=2 group by ScaleNo

                                --液磅
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=3
	                            union all
	                            select null,'{2}','{5}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=3 group by ScaleNo

	                            --胶料秤（胶料、小料包）
	                            union all
	                            select StepNo,MaterialNo,PartName,MaterialWeight,WeighingValue,ErrorValue,ErrorRate,op1,WeighTime,StartTime,HighSpeedTime,LowSpeedTime,dateadd(ss,isnull([HighSpeedTime],0)+isnull([LowSpeedTime],0),[StartTime]) EndTime from #t1 where ScaleNo=0
	                            union all
	                            select null,'{2}','{6}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1 where ScaleNo=0 group by ScaleNo

	                            --总计
	                            union all
	                            select null,'{7}','{7}',sum(MaterialWeight) MaterialWeight,sum(WeighingValue) WeighingValue,sum(ErrorValue) ErrorValue,(case sum(MaterialWeight) when 0 then null else (sum(ErrorValue)/sum(MaterialWeight) * 100) end ),null ,null ,null,null,null,null
	                            from #t1

	                            truncate table #t1
	                            drop table #t1
                            ",
                        pWorkOrderNo, pBatch, subSumX, MainScaleX, SubScaleX, LiquidScaleX, RubberScaleX, totalSumX, Mtd.MachineID, Mtd.BU_Code
                        );
                }
                return db.ExecuteDataTable(sbSQL.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the alarms logged for one batch of one order as AlarmTime, AlarmMsg and
        /// AlarmGroup, with message and group shown as text in Mtd.Language. IfUseXmlWordBank
        /// decides how codes are translated: in memory against the word-bank table, or by SQL joins
        /// to the AMMWS_Language word table. Within each path, IntegratedDbMode picks the alarm
        /// table and whether Corp and MachineID narrow it.
        /// </summary>
        public DataTable GetAlarm(string pWorkOrderNo, int pBatch)
        {
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);

                StringBuilder sbSQL = new StringBuilder();
                D_WordBank_XML dx = new D_WordBank_XML();

                if (!Mtd.IntegratedDbMode)
                {
                    // Word-bank path: fetch the raw codes from the database first, then translate
                    // them in memory.
                    if (dx.IfUseXmlWordBank())
                    {
                        // AlarmMsg comes back as the stored code. AlarmGroup is replaced by the
                        // LanguageWordCode of the matching AlarmGroup entry in t_SYS_WordBank, or
                        // null when there is none.
                        sbSQL.AppendFormat(@"
                                      select t1.[AlarmTime],t1.[AlarmMsg]     
	                                  ,t2.LanguageWordCode AlarmGroup
                                      FROM [t_SYS_AlarmLog] t1
                                      left join (select * from t_SYS_WordBank where WordGroup='AlarmGroup') t2 on t1.AlarmGroup=t2.WordCode
                                        where t1.WorkOrderNo = '{0}' and t1.Batch = {1} 
                                ", pWorkOrderNo, pBatch);

                        DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());

                        // Uses the word-bank table already held in Mtd when it is set. Otherwise
                        // the table is filled through the ref argument, which sets only this local
                        // variable, not Mtd.dtMultiLanguageWordBank.
                        DataTable dtWordBank = Mtd.dtMultiLanguageWordBank;
                        if (dtWordBank == null)
                        {
                            dx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtWordBank);
                        }
                        // Two inner joins against the word bank: one on the message code and one
                        // on the group code, each kept only for entries in Mtd.Language, with both
                        // sides trimmed. Because they are inner joins, an alarm whose message or
                        // group has no entry in the current language is left out. Rows are ordered
                        // newest first, and a null LanguageText falls back to the original code.
                        var query = from x in dt1.AsEnumerable().Join(dtWordBank.AsEnumerable(),
                                    a => a.Field<string>("AlarmMsg").Trim(),
                                    w => w.Field<string>("WordCode").Trim(),
                                    (a, w) => new { a, w })
                                    .Join(dtWordBank.AsEnumerable(),
                                    q => q.a.Field<string>("AlarmGroup").Trim(),
                                    w2 => w2.Field<string>("WordCode").Trim(),
                                    (q, w2) => new { q, w2 })
                                    where (x.q.w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim())
                                    && (x.w2.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim())
                                    orderby x.q.a.Field<DateTime>("AlarmTime") descending
                                    select new { AlarmTime = x.q.a.Field<DateTime>("AlarmTime").ToString(), AlarmMsg = x.q.w.Field<string>("LanguageText") == null ? x.q.a.Field<string>("AlarmMsg") : x.q.w.Field<string>("LanguageText"), AlarmGroup = x.w2.Field<string>("LanguageText") == null ? x.q.a.Field<string>("AlarmGroup") : x.w2.Field<string>("LanguageText") };
                        // Clone copies the columns of dt1 but no rows, so the result keeps the
                        // select's column order (AlarmTime, AlarmMsg, AlarmGroup), which the
                        // object array below must follow.
                        DataTable dtRetval = dt1.Clone();
                        query.ToList().ForEach(q =>
                        {
                            dtRetval.Rows.Add(new object[] { q.AlarmTime, q.AlarmMsg, q.AlarmGroup });
                        });

                        return dtRetval;
                    }
                    else
                    {
                        // Language-table path: message and group text come straight from joins to
                        // AMMWS_Language, with t_SYS_WordBank matched here on its AlarmGroup
                        // column. The LanguageCode tests in WHERE remove any row whose t3 or t4
                        // join found nothing, so only fully translated alarms are returned, and no
                        // ORDER BY is given.
                        sbSQL.AppendFormat(@"
                                    select t1.[AlarmTime] ,t3.LanguageText AlarmMsg  ,t4.LanguageText AlarmGroup
                                    FROM [t_SYS_AlarmLog] t1
                                    left join [t_SYS_WordBank] t2 on t1.AlarmGroup=t2.AlarmGroup
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t1.AlarmMsg=t3.WordCode
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t4 on t2.LanguageWordCode = t4.WordCode
                                    where t1.WorkOrderNo = '{0}' and t1.Batch = {1} and t3.LanguageCode='{2}' and t4.LanguageCode='{2}'
                            ", pWorkOrderNo, pBatch, Mtd.Language);
                        return db.ExecuteDataTable(sbSQL.ToString());
                    }
                }
                else
                {

                    // Integrated-mode versions of the same two paths; they read
                    // PMS.dbo.t_SYS_ZAlarmLog limited to the configured Corp and MachineID.
                    if (dx.IfUseXmlWordBank())
                    {
                        // Placeholders: {0} order number, {1} batch, {2} MachineID, {3} Corp. The
                        // translation steps that follow match the local word-bank path.
                        sbSQL.AppendFormat(@"
                                      select t1.[AlarmTime],t1.[AlarmMsg]     
	                                  ,t2.LanguageWordCode AlarmGroup
                                      FROM [PMS].[dbo].[t_SYS_ZAlarmLog] t1
                                      left join (select * from t_SYS_WordBank where WordGroup='AlarmGroup') t2 on t1.AlarmGroup=t2.WordCode
                                        where  t1.Corp='{3}' and t1.MachineID={2} and t1.WorkOrderNo = '{0}' and t1.Batch = {1} 
                                ", pWorkOrderNo, pBatch, Mtd.MachineID, Mtd.BU_Code);

                        DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());

                        DataTable dtWordBank = Mtd.dtMultiLanguageWordBank;
                        if (dtWordBank == null)
                        {
                            dx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtWordBank);
                        }

                        // Same pair of inner joins and language filter as the local path;
                        // untranslated alarms are dropped and the rest are sorted newest first.
                        var query = from x in dt1.AsEnumerable().Join(dtWordBank.AsEnumerable(),
                                    a => a.Field<string>("AlarmMsg").Trim(),
                                    w => w.Field<string>("WordCode").Trim(),
                                    (a, w) => new { a, w })
                                    .Join(dtWordBank.AsEnumerable(),
                                    q => q.a.Field<string>("AlarmGroup").Trim(),
                                    w2 => w2.Field<string>("WordCode").Trim(),
                                    (q, w2) => new { q, w2 })
                                    where (x.q.w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim())
                                    && (x.w2.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim())
                                    orderby x.q.a.Field<DateTime>("AlarmTime") descending
                                    select new { AlarmTime = x.q.a.Field<DateTime>("AlarmTime").ToString(), AlarmMsg = x.q.w.Field<string>("LanguageText") == null ? x.q.a.Field<string>("AlarmMsg") : x.q.w.Field<string>("LanguageText"), AlarmGroup = x.w2.Field<string>("LanguageText") == null ? x.q.a.Field<string>("AlarmGroup") : x.w2.Field<string>("LanguageText") };
                        DataTable dtRetval = dt1.Clone();
                        query.ToList().ForEach(q =>
                        {
                            dtRetval.Rows.Add(new object[] { q.AlarmTime, q.AlarmMsg, q.AlarmGroup });
                        });

                        return dtRetval;
                    }
                    else
                    {
                        // Placeholders: {2} is the language code, {3} MachineID and {4} Corp; as
                        // in the local version, rows without both translations drop out.
                        sbSQL.AppendFormat(@"
                                    select t1.[AlarmTime] ,t3.LanguageText AlarmMsg  ,t4.LanguageText AlarmGroup
                                    FROM [PMS].[dbo].[t_SYS_ZAlarmLog] t1
                                    left join [t_SYS_WordBank] t2 on t1.AlarmGroup=t2.AlarmGroup
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t1.AlarmMsg=t3.WordCode
	                                left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t4 on t2.LanguageWordCode = t4.WordCode
                                    where  t1.Corp='{4}' and t1.MachineID={3} and t1.WorkOrderNo = '{0}' and t1.Batch = {1} and t3.LanguageCode='{2}' and t4.LanguageCode='{2}'
                            ", pWorkOrderNo, pBatch, Mtd.Language, Mtd.MachineID, Mtd.BU_Code);
                        return db.ExecuteDataTable(sbSQL.ToString());
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the process steps (config group A) recorded for one batch. With the word bank,
        /// attribute rows are pivoted into one wide row per ProcessSN: start, finish, elapsed
        /// seconds, set and actual values per attribute group, a translated condition and the step
        /// name. Without it, the method returns the attribute rows themselves, one per attribute,
        /// with ProcessTypeName translated by SQL. Callers therefore get differently shaped tables
        /// depending on IfUseXmlWordBank.
        /// </summary>
        public DataTable GetProcess(string pWorkOrderNo, int pBatch)
        {
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                DataTable dtRetval = null;
                StringBuilder sbSQL = new StringBuilder();
                D_WordBank_XML dx = new D_WordBank_XML();
                if (dx.IfUseXmlWordBank())
                {
                    // Only process configs in group A are reported here; GetHighProcess uses group
                    // H, and condition texts come from group B.
                    string ProcessConfigGroup = "A";
                    if (!Mtd.IntegratedDbMode)
                    {
                        // #t1 holds the batch's attribute rows, with ProcessTypeName still a word
                        // code. The ConfigGroup test removes records whose ProcessType has no
                        // group-A config. The second select keeps rows whose AttributeTime equals
                        // the latest time of at least one (ProcessSN, AttributeGroup, AttributeID)
                        // group, so an attribute recorded several times keeps its newest row.
                        sbSQL.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from [t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t2.ConfigGroup='{2}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, ProcessConfigGroup);
                    }
                    else
                    {
                        // Integrated variant: reads PMS.dbo records under Corp {2} and MachineID
                        // {3}; the config group moves to {4}.
                        sbSQL.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t1.Corp='{2}' and  t1.MachineID={3} and t2.ConfigGroup='{4}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, Mtd.BU_Code, Mtd.MachineID, ProcessConfigGroup);
                    }
                    // Raw, filtered attribute rows; their pivot into dtRetval follows.
                    DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());
                    // Every column is added without a type and so holds strings. Their order is
                    // the order of the object array passed to Rows.Add for each step, so adding or
                    // moving a column means changing both places.
                    dtRetval = new DataTable();
                    dtRetval.Columns.Add("ProcessType");
                    dtRetval.Columns.Add("ProcessTypeName");
                    dtRetval.Columns.Add("StartTime");
                    dtRetval.Columns.Add("FinishTime");
                    dtRetval.Columns.Add("UseTime");
                    dtRetval.Columns.Add("Current_SetValue");
                    dtRetval.Columns.Add("Current_ActualValue");
                    dtRetval.Columns.Add("Power_SetValue");
                    dtRetval.Columns.Add("Power_ActualValue");
                    dtRetval.Columns.Add("Pressure_SetValue");
                    dtRetval.Columns.Add("Pressure_ActualValue");
                    dtRetval.Columns.Add("Speed_SetValue");
                    dtRetval.Columns.Add("Speed_ActualValue");
                    dtRetval.Columns.Add("Time_SetValue");
                    dtRetval.Columns.Add("Time_ActualValue");
                    dtRetval.Columns.Add("Temperature_SetValue");
                    dtRetval.Columns.Add("Temperature_ActualValue");
                    dtRetval.Columns.Add("TippingBucketTime_SetValue");
                    dtRetval.Columns.Add("TippingBucketTime_ActualValue");
                    dtRetval.Columns.Add("UpTime_SetValue");
                    dtRetval.Columns.Add("UpTime_ActualValue");
                    dtRetval.Columns.Add("DownTime_SetValue");
                    dtRetval.Columns.Add("DownTime_ActualValue");
                    dtRetval.Columns.Add("DischargingTime_Start");
                    dtRetval.Columns.Add("DischargingTime_End");
                    dtRetval.Columns.Add("Condition");
                    dtRetval.Columns.Add("ProcessSN");

                    // Reuses the cached word-bank table when Mtd holds one; otherwise it is filled
                    // into this local variable through the ref argument.
                    DataTable dtMultiLanguageWordBank = Mtd.dtMultiLanguageWordBank;
                    if (dtMultiLanguageWordBank == null)
                    {
                        dx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiLanguageWordBank);
                    }
                    // Joins each attribute row's ProcessTypeName code to the word bank and keeps
                    // the Mtd.Language entry, so a step whose config word has no text in that
                    // language disappears from the report. Field<int> and Field<DateTime> require
                    // ProcessType, ProcessSN and AttributeTime to come back as int and datetime
                    // columns.
                    var query = dt1.AsEnumerable().Join(dtMultiLanguageWordBank.AsEnumerable(),
                             a => a.Field<string>("ProcessTypeName").Trim(),
                             w => w.Field<string>("WordCode").Trim(),
                             (a, w) => new { a, w })
                             .Where(a => a.w.Field<string>("LanguageCode") == Mtd.Language)
                             .OrderBy(a => a.a.Field<int>("ProcessSN"))
                                .Select(a => new
                                {
                                    ProcessType = a.a.Field<int>("ProcessType"),
                                    ProcessTypeName = a.w.Field<string>("LanguageText"),
                                    AttributeGroup = a.a.Field<string>("AttributeGroup"),
                                    AttributeID = a.a.Field<string>("AttributeID"),
                                    AttributeValue = a.a.Field<string>("AttributeValue"),
                                    AttributeTime = a.a.Field<DateTime>("AttributeTime"),
                                    ProcessSN = a.a.Field<int>("ProcessSN")
                                });

                    // One group per ProcessSN, so each step yields exactly one output row however
                    // many attributes it recorded.
                    var queryGroup = from l in query
                                     group l by l.ProcessSN into g
                                     select g;
                    queryGroup.ToList().ForEach(q =>
                    {
                        // Within a step, rows are regrouped by AttributeGroup so the switch below
                        // handles each group once.
                        var dt = from p in q
                                 group p by p.AttributeGroup into g
                                 select g;
                        // The step's first row supplies its type and translated name for the whole
                        // step.
                        string ProcessType = q.First().ProcessType.ToString();
                        string ProcessTypeName = q.First().ProcessTypeName;
                        // Every value starts as an empty string, which is what the row shows for
                        // any group or ID the step did not record.
                        string startTime = ""; string finishTime = ""; string useTime = ""; string Current_SetValue = ""; string Current_ActualValue = "";
                        string Power_SetValue = ""; string Power_ActualValue = ""; string Pressure_SetValue = ""; string Pressure_ActualValue = ""; string Speed_SetValue = ""; string Speed_ActualValue = ""; string Time_SetValue = ""; string Time_ActualValue = ""; string Temperature_SetValue = ""; string Temperature_ActualValue = "";
                        string TippingBucketTime_SetValue = ""; string TippingBucketTime_ActualValue = ""; string UpTime_SetValue = ""; string UpTime_ActualValue = ""; string DownTime_SetValue = ""; string DownTime_ActualValue = ""; string DischargingTime_Start = ""; string DischargingTime_End = "";
                        string condition = "";
                        dt.ToList().ForEach(p =>
                        {
                            // The group name selects which pair of variables is filled, and groups
                            // not listed are ignored. When a group has several rows with the same
                            // AttributeID, the last one in iteration order wins.
                            switch (p.First().AttributeGroup)
                            {
                                case "ProcessTime":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Start")
                                        {
                                            startTime = pp.AttributeTime.ToString();
                                        }
                                        else if (pp.AttributeID == "End")
                                        {
                                            finishTime = pp.AttributeTime.ToString();
                                        }
                                    });
                                    // Elapsed seconds are computed only when both start and finish
                                    // were found; the times are turned into text and parsed back
                                    // in the current culture. A difference of 1 hour 2 minutes 5
                                    // seconds gives 3600 + 120 + 5 = 3725.
                                    if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(finishTime))
                                    {
                                        var InterTime = DateTime.Parse(finishTime) - DateTime.Parse(startTime);
                                        useTime = (InterTime.Hours * 3600 + InterTime.Minutes * 60 + InterTime.Seconds).ToString();
                                    }
                                    break;
                                case "Current":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            Current_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            Current_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "Power":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            Power_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            Power_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "Pressure":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            Pressure_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            Pressure_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "Speed":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            Speed_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            Speed_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "Time":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            Time_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            Time_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "Temperature":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            Temperature_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            Temperature_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "TippingBucketTime":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            TippingBucketTime_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            TippingBucketTime_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "UpTime":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            UpTime_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            UpTime_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "DownTime":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            DownTime_SetValue = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "Actual")
                                        {
                                            DownTime_ActualValue = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                // Discharging start and end are taken from AttributeValue here,
                                // not from AttributeTime.
                                case "DischargingTime":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Start")
                                        {
                                            DischargingTime_Start = pp.AttributeValue;
                                        }
                                        else if (pp.AttributeID == "End")
                                        {
                                            DischargingTime_End = pp.AttributeValue;
                                        }
                                    });
                                    break;
                                case "Condition":
                                    p.ToList().ForEach(pp =>
                                    {
                                        if (pp.AttributeID == "Setting")
                                        {
                                            condition = pp.AttributeValue;
                                        }
                                    });
                                    // A Condition group with no Setting row becomes "0", while a
                                    // step with no Condition group at all keeps the empty string.
                                    // The value is a ConfigSN that is turned into text after the
                                    // loop.
                                    if (string.IsNullOrWhiteSpace(condition)) condition = "0";
                                    break;
                            }
                        });
                        // Values are listed in the column order declared above. ProcessSN is
                        // stored as text because the extra-name matching later compares it as a
                        // string.
                        dtRetval.Rows.Add(new object[] { ProcessType, ProcessTypeName, startTime, finishTime, useTime, Current_SetValue, Current_ActualValue, Power_SetValue, Power_ActualValue,
                            Pressure_SetValue, Pressure_ActualValue, Speed_SetValue, Speed_ActualValue, Time_SetValue, Time_ActualValue, Temperature_SetValue, Temperature_ActualValue,
                            TippingBucketTime_SetValue, TippingBucketTime_ActualValue, UpTime_SetValue, UpTime_ActualValue, DownTime_SetValue, DownTime_ActualValue, DischargingTime_Start, DischargingTime_End,
                            condition, q.First().ProcessSN.ToString() });
                    });

                    // Clear is needed before reuse, or the earlier query text would be sent again
                    // in front of this one; group B holds the condition configs.
                    sbSQL.Clear();
                    sbSQL.Append(@"
    SELECT [ConfigSN]   ,[LanguageWordCode]
    FROM [t_MFG_ProcessConfig]
    where ConfigGroup='B'
");
                    DataTable dtCondition = db.ExecuteDataTable(sbSQL.ToString());
                    foreach (DataRow r in dtRetval.Rows)
                    {
                        // Maps the stored condition to text in two steps: ConfigSN in group B
                        // gives a LanguageWordCode, which the word bank turns into text in
                        // Mtd.Language. Condition 3, with a config row (3, X) and a word-bank
                        // entry for X, shows that entry's text. A missing config row or missing
                        // translation leaves the cell empty.
                        DataRow[] drC = dtCondition.Select(string.Format("ConfigSN={0}", r["Condition"].ToString()));
                        if (drC.Length > 0)
                        {
                            DataRow[] drW = dtMultiLanguageWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", drC[0]["LanguageWordCode"].ToString(), Mtd.Language));
                            r["Condition"] = drW.Length > 0 ? drW[0]["LanguageText"].ToString() : "";
                        }
                        else
                        {
                            r["Condition"] = "";
                        }
                    }

                    //获取工单工艺文字--手工添加的工艺名称
                    sbSQL.Clear();
                    // Reads extra step names attached to this work order: t_MFG_WorkOrderProcess
                    // rows with a non-zero PlatformID, whose PlatformID points at
                    // t_MFG_ProcessConfig.id and yields a LanguageWordCode. This query has no
                    // batch or machine condition.
                    sbSQL.AppendFormat(@"
      select SN,t2.LanguageWordCode from [t_MFG_WorkOrderProcess] t1
        left join [t_MFG_ProcessConfig] t2 
        on t1.PlatformID = t2.id
        where WorkOrderNo='{0}' and PlatformID != 0
", pWorkOrderNo);
                    DataTable dtWOProcessWordCode = db.ExecuteDataTable(sbSQL.ToString());
                    // Translates those codes through the word bank in Mtd.Language, trimming only
                    // the database side of the key; SN orders the results.
                    var dtWOQuery = dtWOProcessWordCode.AsEnumerable().Join(dtMultiLanguageWordBank.AsEnumerable(),
                             a => a.Field<string>("LanguageWordCode").Trim(),
                             w => w.Field<string>("WordCode"),
                             (a, w) => new { a, w })
                                    .Where(a => a.w.Field<string>("LanguageCode") == Mtd.Language)
                                    .OrderBy(a => a.a.Field<int>("SN"))
                                    .Select(a => new
                                    {
                                        SN = a.a.Field<int>("SN"),
                                        LanguageText = a.w.Field<string>("LanguageText")
                                    });

                    // Copied into a plain two-column table so SN can be compared as text with the
                    // string ProcessSN column.
                    DataTable dtWOProcessText = new DataTable(); dtWOProcessText.Columns.Add("SN"); dtWOProcessText.Columns.Add("LanguageText");
                    dtWOQuery.ToList().ForEach(q =>
                    {
                        dtWOProcessText.Rows.Add(new object[] { q.SN, q.LanguageText });
                    });

                    //加载工单工艺文字（手动添加的工艺名称）
                    foreach (DataRow r1 in dtRetval.Rows)
                    {
                        // Appends the first matching extra name to the step name with an
                        // underscore: a step named N with extra text T for the same SN becomes
                        // N_T. The break skips any later match for the same SN.
                        foreach (DataRow r2 in dtWOProcessText.Rows)
                        {
                            if (r1["ProcessSN"].ToString() == r2["SN"].ToString())
                            {
                                r1["ProcessTypeName"] = r1["ProcessTypeName"].ToString() + "_" + r2["LanguageText"].ToString(); break;
                            }
                        }
                    }
                }
                else
                {

                    // Language-table path: no pivot, no condition mapping and no extra names.
                    // Translation comes from AMMWS_Language, the LanguageCode test drops
                    // untranslated steps, and rows are not reduced to the newest per attribute.
                    if (!Mtd.IntegratedDbMode)
                    {
                        sbSQL.AppendFormat(@"
                                  select t1.ProcessType,t3.LanguageText ProcessTypeName
                                  ,[ProcessSN]
                                  ,[AttributeGroup]
                                  ,[AttributeID]
                                  --,[AttributeName]
                                  ,[AttributeValue]
                                  ,[AttributeTime]
                              from [t_MFG_ProcessTypeRecord] t1
                              left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                              left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode
                              where t2.ConfigGroup='A' and t3.LanguageCode='{0}'
                              and WorkOrderNo='{1}' and Batch={2}
                              order by ProcessSN
                            ", Mtd.Language, pWorkOrderNo, pBatch);
                    }
                    else
                    {
                        // Integrated variant: Corp {3} and MachineID {4} narrow the PMS.dbo
                        // records; {0} to {2} match the local branch.
                        sbSQL.AppendFormat(@"
                                  select t1.ProcessType,t3.LanguageText ProcessTypeName
                                  ,[ProcessSN]
                                  ,[AttributeGroup]
                                  ,[AttributeID]
                                  --,[AttributeName]
                                  ,[AttributeValue]
                                  ,[AttributeTime]
                              from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                              left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                              left join [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords] t3 on t2.LanguageWordCode=t3.WordCode
                              where t1.Corp='{3}' and t1.MachineID={4} and t2.ConfigGroup='A' and t3.LanguageCode='{0}'
                              and WorkOrderNo='{1}' and Batch={2}
                              order by ProcessSN
                            ", Mtd.Language, pWorkOrderNo, pBatch, Mtd.BU_Code, Mtd.MachineID);
                    }
                    // Returns the query rows as they are; their columns are the select list, not
                    // the pivot layout above.
                    dtRetval = db.ExecuteDataTable(sbSQL.ToString());

                }

                // Holds either the pivoted table or the raw attribute rows, depending on which
                // branch ran.
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same pivot as the word-bank path of GetProcess, but for config group H, only
        /// ProcessType values below 26, and with fewer columns: times, elapsed seconds, current,
        /// time, temperature and condition. It translates through the in-memory word bank without
        /// checking IfUseXmlWordBank.
        /// </summary>
        public DataTable GetHighProcess(string pWorkOrderNo, int pBatch)
        {
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                DataTable dtRetval = null;
                StringBuilder sbSQL = new StringBuilder();
                // The config group this report is limited to; group B is still used below for
                // condition texts.
                string ProcessConfigGroup = "H";
                if (!Mtd.IntegratedDbMode)
                {
                    // As in GetProcess, #t1 keeps the batch's attribute rows and the second select
                    // keeps the newest row per attribute. ProcessType < 26 additionally removes
                    // higher type numbers.
                    sbSQL.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from [t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t2.ConfigGroup='{2}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      and t1.ProcessType < 26
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, ProcessConfigGroup);
                }
                else
                {
                    // Integrated variant under Corp {2} and MachineID {3}, with the config group
                    // in {4}.
                    sbSQL.AppendFormat(@"
                                      select t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                          ,[ProcessSN]
                                          ,[AttributeGroup]
                                          ,[AttributeID]
                                          --,[AttributeName]
                                          ,[AttributeValue]
                                          ,[AttributeTime] into #t1
                                      from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                                      left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                      where t1.Corp='{2}' and  t1.MachineID={3} and t2.ConfigGroup='{4}'
                                      and WorkOrderNo='{0}' and Batch={1}
                                      and t1.ProcessType < 26
                                      order by ProcessSN

                                      select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                      -- and AttributeGroup = 'ProcessTime' 
                                      order by ProcessSN

                                      truncate table #t1
                                      drop table #t1
                                    ", pWorkOrderNo, pBatch, Mtd.BU_Code, Mtd.MachineID, ProcessConfigGroup);
                }
                DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());
                // Thirteen string columns; the Rows.Add array in the loop lists values in exactly
                // this order.
                dtRetval = new DataTable();
                dtRetval.Columns.Add("ProcessType");
                dtRetval.Columns.Add("ProcessTypeName");
                dtRetval.Columns.Add("StartTime");
                dtRetval.Columns.Add("FinishTime");
                dtRetval.Columns.Add("UseTime");
                dtRetval.Columns.Add("Current_SetValue");
                dtRetval.Columns.Add("Current_ActualValue");
                dtRetval.Columns.Add("Time_SetValue");
                dtRetval.Columns.Add("Time_ActualValue");
                dtRetval.Columns.Add("Temperature_SetValue");
                dtRetval.Columns.Add("Temperature_ActualValue");
                dtRetval.Columns.Add("Condition");
                dtRetval.Columns.Add("ProcessSN");

                D_WordBank_XML dx = new D_WordBank_XML();

                // Reuses the cached word-bank table or fills a local copy through the ref
                // argument.
                DataTable dtMultiLanguageWordBank = Mtd.dtMultiLanguageWordBank;
                if (dtMultiLanguageWordBank == null)
                {
                    dx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiLanguageWordBank);
                }
                // Inner join on the step-name code, limited to Mtd.Language, so steps without a
                // translation are dropped; results are ordered by ProcessSN before grouping.
                var query = dt1.AsEnumerable().Join(dtMultiLanguageWordBank.AsEnumerable(),
                         a => a.Field<string>("ProcessTypeName").Trim(),
                         w => w.Field<string>("WordCode").Trim(),
                         (a, w) => new { a, w })
                         .Where(a => a.w.Field<string>("LanguageCode") == Mtd.Language)
                         .OrderBy(a => a.a.Field<int>("ProcessSN"))
                            .Select(a => new
                            {
                                ProcessType = a.a.Field<int>("ProcessType"),
                                ProcessTypeName = a.w.Field<string>("LanguageText"),
                                AttributeGroup = a.a.Field<string>("AttributeGroup"),
                                AttributeID = a.a.Field<string>("AttributeID"),
                                AttributeValue = a.a.Field<string>("AttributeValue"),
                                AttributeTime = a.a.Field<DateTime>("AttributeTime"),
                                ProcessSN = a.a.Field<int>("ProcessSN")
                            });

                // One output row per ProcessSN, built from that step's attribute groups.
                var queryGroup = from l in query
                                 group l by l.ProcessSN into g
                                 select g;
                queryGroup.ToList().ForEach(q =>
                {
                    var dt = from p in q
                             group p by p.AttributeGroup into g
                             select g;
                    // The step's first row supplies its type and name for the whole row.
                    string ProcessType = q.First().ProcessType.ToString();
                    string ProcessTypeName = q.First().ProcessTypeName;
                    string startTime = ""; string finishTime = ""; string useTime = ""; string Current_SetValue = ""; string Current_ActualValue = "";
                    string Time_SetValue = ""; string Time_ActualValue = ""; string Temperature_SetValue = ""; string Temperature_ActualValue = "";
                    string condition = "";
                    dt.ToList().ForEach(p =>
                    {
                        // Only ProcessTime, Current, Time, Temperature and Condition are read
                        // here; any other group is ignored.
                        switch (p.First().AttributeGroup)
                        {
                            case "ProcessTime":
                                p.ToList().ForEach(pp =>
                                {
                                    if (pp.AttributeID == "Start")
                                    {
                                        startTime = pp.AttributeTime.ToString();
                                    }
                                    else if (pp.AttributeID == "End")
                                    {
                                        finishTime = pp.AttributeTime.ToString();
                                    }
                                });
                                // Seconds between start and finish, computed only when both exist;
                                // 45 minutes 30 seconds gives 2700 + 30 = 2730.
                                if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(finishTime))
                                {
                                    var InterTime = DateTime.Parse(finishTime) - DateTime.Parse(startTime);
                                    useTime = (InterTime.Hours * 3600 + InterTime.Minutes * 60 + InterTime.Seconds).ToString();
                                }
                                break;
                            case "Current":
                                p.ToList().ForEach(pp =>
                                {
                                    if (pp.AttributeID == "Setting")
                                    {
                                        Current_SetValue = pp.AttributeValue;
                                    }
                                    else if (pp.AttributeID == "Actual")
                                    {
                                        Current_ActualValue = pp.AttributeValue;
                                    }
                                });
                                break;
                            case "Time":
                                p.ToList().ForEach(pp =>
                                {
                                    if (pp.AttributeID == "Setting")
                                    {
                                        Time_SetValue = pp.AttributeValue;
                                    }
                                    else if (pp.AttributeID == "Actual")
                                    {
                                        Time_ActualValue = pp.AttributeValue;
                                    }
                                });
                                break;
                            case "Temperature":
                                p.ToList().ForEach(pp =>
                                {
                                    if (pp.AttributeID == "Setting")
                                    {
                                        Temperature_SetValue = pp.AttributeValue;
                                    }
                                    else if (pp.AttributeID == "Actual")
                                    {
                                        Temperature_ActualValue = pp.AttributeValue;
                                    }
                                });
                                break;
                            case "Condition":
                                p.ToList().ForEach(pp =>
                                {
                                    if (pp.AttributeID == "Setting")
                                    {
                                        condition = pp.AttributeValue;
                                    }
                                });
                                // A Condition group without a Setting row becomes "0", which is
                                // looked up as a group-B ConfigSN below.
                                if (string.IsNullOrWhiteSpace(condition)) condition = "0";
                                break;
                        }
                    });
                    // Values in declared column order; ProcessSN as text for the extra-name
                    // matching.
                    dtRetval.Rows.Add(new object[] { ProcessType, ProcessTypeName, startTime, finishTime, useTime, Current_SetValue, Current_ActualValue, 
                        Time_SetValue, Time_ActualValue, Temperature_SetValue, Temperature_ActualValue, 
                        condition, q.First().ProcessSN.ToString() });
                });

                // Group-B configs turn numeric conditions into word codes; the buffer is cleared
                // first so only this query is sent.
                sbSQL.Clear();
                sbSQL.Append(@"
    SELECT [ConfigSN]   ,[LanguageWordCode]
    FROM [t_MFG_ProcessConfig]
    where ConfigGroup='B'
");
                DataTable dtCondition = db.ExecuteDataTable(sbSQL.ToString());
                foreach (DataRow r in dtRetval.Rows)
                {
                    // Condition ConfigSN to LanguageWordCode to text in Mtd.Language; a missing
                    // config or translation leaves the cell empty.
                    DataRow[] drC = dtCondition.Select(string.Format("ConfigSN={0}", r["Condition"].ToString()));
                    if (drC.Length > 0)
                    {
                        DataRow[] drW = dtMultiLanguageWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", drC[0]["LanguageWordCode"].ToString(), Mtd.Language));
                        r["Condition"] = drW.Length > 0 ? drW[0]["LanguageText"].ToString() : "";
                    }
                    else
                    {
                        r["Condition"] = "";
                    }
                }

                #region 获取工单工艺文字(手工添加的工艺名称）

                sbSQL.Clear();
                // Extra names for the whole work order, taken from non-zero PlatformID rows linked
                // to config ids.
                sbSQL.AppendFormat(@"
      select SN,t2.LanguageWordCode from [t_MFG_WorkOrderProcess] t1
        left join [t_MFG_ProcessConfig] t2 
        on t1.PlatformID = t2.id
        where WorkOrderNo='{0}' and PlatformID != 0
", pWorkOrderNo);
                DataTable dtWOProcessWordCode = db.ExecuteDataTable(sbSQL.ToString());
                // Translated in Mtd.Language and ordered by SN; entries without a translation are
                // dropped by the inner join.
                var dtWOQuery = dtWOProcessWordCode.AsEnumerable().Join(dtMultiLanguageWordBank.AsEnumerable(),
                         a => a.Field<string>("LanguageWordCode").Trim(),
                         w => w.Field<string>("WordCode"),
                         (a, w) => new { a, w })
                                .Where(a => a.w.Field<string>("LanguageCode") == Mtd.Language)
                                .OrderBy(a => a.a.Field<int>("SN"))
                                .Select(a => new
                                {
                                    SN = a.a.Field<int>("SN"),
                                    LanguageText = a.w.Field<string>("LanguageText")
                                });

                DataTable dtWOProcessText = new DataTable(); dtWOProcessText.Columns.Add("SN"); dtWOProcessText.Columns.Add("LanguageText");
                dtWOQuery.ToList().ForEach(q =>
                {
                    dtWOProcessText.Rows.Add(new object[] { q.SN, q.LanguageText });
                });

                #endregion 获取工单工艺文字(手工添加的工艺名称）

                //加载工单工艺文字（手动添加的工艺名称）
                foreach (DataRow r1 in dtRetval.Rows)
                {
                    // The first extra name whose SN equals the step's ProcessSN is appended as
                    // _text; the break ignores later ones.
                    foreach (DataRow r2 in dtWOProcessText.Rows)
                    {
                        if (r1["ProcessSN"].ToString() == r2["SN"].ToString())
                        {
                            r1["ProcessTypeName"] = r1["ProcessTypeName"].ToString() + "_" + r2["LanguageText"].ToString(); break;
                        }
                    }
                }

                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills start time, finish time, production seconds, mixing seconds and actual total
        /// weight for one batch through ref parameters instead of a return value. Each value comes
        /// from its own query, and a value whose query finds nothing keeps its reset default.
        /// </summary>
        public void GetBatchInfo(string pWorkOrderNo,int pBatch, ref string pStartTime,ref string pFinishTime,ref int pUseTime,ref int pMixTime,ref string pActualTotalWeight)
        {
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                // Every output is reset first, so a caller never sees values left from an earlier
                // call: empty times, 0 seconds and a "0" weight.
                pStartTime = ""; pFinishTime = ""; pUseTime = 0; pMixTime = 0; pActualTotalWeight = "0";
                // Nullable so that production time is computed only when both ends were found.
                DateTime? start = new DateTime?(); DateTime? finish = new DateTime?();
                StringBuilder sbSQL = new StringBuilder();
                //开始时间
                if (!Mtd.IntegratedDbMode)
                {
                    // Start time is the first ProcessTime Start record by step. When
                    // UseHighMixerControl is set, group-H configs with ConfigCode L0 or L1 are
                    // excluded. The ORDER BY is appended after that optional condition because SQL
                    // needs every WHERE condition before it.
                    sbSQL.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM [t_MFG_ProcessTypeRecord]
                                where  WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='Start'                                  
                                ", pWorkOrderNo, pBatch);
                    //20220605 混炼开始工艺不做统计
                    if (Mtd.UseHighMixerControl)
                        sbSQL.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");

                    // ProcessSN ascending picks the earliest step; AttributeTime descending picks
                    // the newest of its repeated Start records, and TOP 1 keeps that one.
                    sbSQL.AppendLine("  order by ProcessSN,AttributeTime desc");
                }
                else
                {
                    // Integrated variant under Corp {2} and MachineID {3}, with the same optional
                    // exclusion and ordering.
                    sbSQL.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM PMS.dbo.[t_MFG_ProcessTypeRecord]
                                where Corp='{2}' and MachineID={3} and  WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='Start'
                                ", pWorkOrderNo, pBatch, Mtd.BU_Code,Mtd.MachineID);
                    //20220605 混炼开始工艺不做统计
                    if (Mtd.UseHighMixerControl)
                        sbSQL.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");

                    sbSQL.AppendLine(" order by ProcessSN,AttributeTime desc");
                }
                 
                // When no row comes back, pStartTime stays empty and start stays null.
                DataTable dt = db.ExecuteDataTable(sbSQL.ToString());
                if (dt == null || dt.Rows.Count < 1) { }
                else
                {
                    // The value is turned into text and parsed back in the current culture;
                    // pStartTime receives the DateTime's default text form.
                    start = new DateTime?(DateTime.Parse(dt.Rows[0]["AttributeTime"].ToString()));
                    pStartTime = start.Value.ToString();
                }
                //结束时间
                sbSQL.Clear();
                if (!Mtd.IntegratedDbMode)
                {
                    // Finish time mirrors the start query but takes End records and sorts
                    // ProcessSN descending, so it comes from the last step.
                    sbSQL.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM [t_MFG_ProcessTypeRecord]
                                where  WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='End'
                                ", pWorkOrderNo, pBatch);
                    //20220605 混炼开始工艺不做统计
                    if (Mtd.UseHighMixerControl)
                        sbSQL.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");

                    // Last step first, newest End record first; TOP 1 keeps that one.
                    sbSQL.AppendLine(" order by ProcessSN desc,AttributeTime desc");
                }
                else {
                    // Integrated finish query under Corp and MachineID, with the same optional
                    // exclusion.
                    sbSQL.AppendFormat(@"
                                SELECT top(1) [AttributeTime]
                                FROM [PMS].[dbo].[t_MFG_ProcessTypeRecord]
                                where Corp='{2}' and MachineID={3} and WorkOrderNo='{0}' and Batch={1}
                                and AttributeGroup='ProcessTime' and AttributeID='End'                                   
                                ", pWorkOrderNo, pBatch, Mtd.BU_Code, Mtd.MachineID);
                    //20220605 混炼开始工艺不做统计
                    if (Mtd.UseHighMixerControl)
                        sbSQL.AppendLine(" and ProcessType not in (select ConfigSN from t_MFG_ProcessConfig where ConfigGroup='H' and ConfigCode in ('L0','L1'))");

                    sbSQL.AppendLine(" order by ProcessSN desc,AttributeTime desc");
                }
                // No row leaves pFinishTime empty and finish null, which skips the production-time
                // calculation.
                dt = db.ExecuteDataTable(sbSQL.ToString());
                if (dt == null || dt.Rows.Count < 1) { }
                else 
                {
                    finish = new DateTime?(DateTime.Parse(dt.Rows[0]["AttributeTime"].ToString()));
                    pFinishTime = finish.Value.ToString();
                }

                //生产用时
                if (start.HasValue && finish.HasValue)
                {
                    // Whole seconds between start and finish, days included: 1 day 2 hours 3
                    // minutes 4 seconds gives 86400 + 7200 + 180 + 4 = 93784. Fractions of a
                    // second are dropped, and a finish earlier than the start gives a negative
                    // count.
                    TimeSpan interTime = finish.Value - start.Value;
                    pUseTime =( interTime.Days * 24*3600) + (interTime.Hours * 3600) + (interTime.Minutes * 60) +  interTime.Seconds;
                } 

                //混炼用时-用[开始投胶]和[开始排胶]
                sbSQL.Clear();
                //开始投胶
                if (!Mtd.IntegratedDbMode)
                {
                    // Mixing time runs from the first Start to the last End among feed process
                    // types: type 24 when UseHighMixerControl is set, otherwise 4, 5 and 6. These
                    // queries match on AttributeID only, with no AttributeGroup condition.
                    sbSQL.AppendLine(" SELECT top 1 [AttributeTime] FROM [t_MFG_ProcessTypeRecord] ");
                    sbSQL.AppendLine(string.Format(" where  WorkOrderNo='{0}' and Batch={1} ", pWorkOrderNo, pBatch));
                    //ProcessType 胶料投入-4 小料包投入-5
                    if (Mtd.UseHighMixerControl)
                        sbSQL.AppendLine(" and ProcessType in (24)");
                    else
                        sbSQL.AppendLine(" and ProcessType in (4,5,6)");
                    sbSQL.AppendLine(" and AttributeID='Start'");
                    // Earliest step first; among its repeated Start records, the newest.
                    sbSQL.AppendLine(" order by ProcessSN asc,AttributeTime desc ");
                }
                else
                {
                    // Integrated feed-start query under Corp {2} and MachineID {3}.
                    sbSQL.AppendLine(" SELECT top 1 [AttributeTime] FROM [PMS].[dbo].[t_MFG_ProcessTypeRecord] ");
                    sbSQL.AppendLine(string.Format(" where Corp='{2}' and MachineID={3} and  WorkOrderNo='{0}' and Batch={1} ", pWorkOrderNo, pBatch,Mtd.BU_Code,Mtd.MachineID));
                    //ProcessType 胶料投入-4 小料包投入-5
                    if (Mtd.UseHighMixerControl)
                        sbSQL.AppendLine(" and ProcessType in (24)");
                    else
                        sbSQL.AppendLine(" and ProcessType in (4,5,6)");
                    sbSQL.AppendLine(" and AttributeID='Start'");
                    sbSQL.AppendLine(" order by ProcessSN asc,AttributeTime desc");
                }
                DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());
                // The end query runs only when a start was found, so pMixTime stays 0 without one.
                if (dt1 == null || dt1.Rows.Count < 1) { }
                else
                {
                    sbSQL.Clear();
                    //排胶已完成
                    if (!Mtd.IntegratedDbMode)
                    {
                        sbSQL.AppendLine(" SELECT top 1 [AttributeTime] FROM [t_MFG_ProcessTypeRecord] ");
                        sbSQL.AppendLine(string.Format(" where  WorkOrderNo='{0}' and Batch={1} ", pWorkOrderNo, pBatch));
                        if (Mtd.UseHighMixerControl)
                            sbSQL.AppendLine(" and ProcessType in (24)");
                        else
                            sbSQL.AppendLine(" and ProcessType in (4,5,6)");
                        sbSQL.AppendLine(" and AttributeID='End'");
                        // Last step first and newest End first, mirroring the start query.
                        sbSQL.AppendLine(" order by ProcessSN desc,AttributeTime desc ");
                    }
                    else {
                        // Integrated end query; the type list is appended after this text and the
                        // ORDER BY after that, keeping every condition before the sort.
                        sbSQL.AppendFormat(@"
                                    SELECT top(1) [AttributeTime]
                                    FROM [PMS].[dbo].[t_MFG_ProcessTypeRecord]
                                    where Corp='{2}' and  MachineID={3} and  WorkOrderNo='{0}' and Batch={1}
                                    and AttributeID='End'
                                    ", pWorkOrderNo, pBatch, Mtd.BU_Code, Mtd.MachineID);
                        if (Mtd.UseHighMixerControl)
                            sbSQL.AppendLine(" and ProcessType in (24)");
                        else
                            sbSQL.AppendLine(" and ProcessType in (4,5,6)");

                        sbSQL.AppendLine(" order by ProcessSN desc,AttributeTime desc");
                    }

                    DataTable dt2 = db.ExecuteDataTable(sbSQL.ToString());
                    if (dt2 == null || dt2.Rows.Count < 1) { }
                    else
                    {
                        // Seconds from feed start to feed end, days included; an end 5 minutes 30
                        // seconds after the start gives 300 + 30 = 330. A missing end row leaves
                        // pMixTime at 0.
                        var InterTime = DateTime.Parse(dt2.Rows[0]["AttributeTime"].ToString()) - DateTime.Parse(dt1.Rows[0]["AttributeTime"].ToString());
                        pMixTime = (InterTime.Days * 24 * 3600) + (InterTime.Hours * 3600) + (InterTime.Minutes * 60) + InterTime.Seconds;
                    }
                }

                //此称量批次获取实称批重
                sbSQL.Clear();
                if (!Mtd.IntegratedDbMode)
                {
                    // Sum of the batch's valid weighed values, nulls counted as 0, cast to a
                    // decimal with Mtd.DecimalDigit_J places; with 2 places, a sum of 12.346
                    // becomes 12.35.
                    sbSQL.AppendFormat(@"
                                  select cast(sum(isnull(WeighingValue,0)) as decimal(18,{2})) ActualTotalWeight from t_MFG_WeighingRecord where IsValid =1
                                  and WorkOrderNo='{0}' and Batch={1}
                                ", pWorkOrderNo, pBatch, Mtd.DecimalDigit_J);
                }
                else {
                    // Integrated mode reads the PMS.dbo weighing Z-table under Corp and MachineID
                    // and casts the sum to two decimal places.
                    sbSQL.AppendFormat(@"
                                  select cast(sum(isnull(WeighingValue,0)) as decimal(18,2)) ActualTotalWeight from [PMS].[dbo].[t_MFG_ZWeighingRecord] where Corp='{3}' and MachineID={2} and IsValid =1
                                  and WorkOrderNo='{0}' and Batch={1}
                                ", pWorkOrderNo, pBatch,Mtd.MachineID,Mtd.BU_Code);
                }
                DataTable dt3 = db.ExecuteDataTable(sbSQL.ToString());
                // SUM over no matching rows still returns one row whose value is NULL, so a batch
                // without valid records sets an empty string here rather than keeping the "0"
                // default.
                if (dt3 != null && dt3.Rows.Count > 0)
                {
                    pActualTotalWeight = dt3.Rows[0]["ActualTotalWeight"].ToString();
                }
            }
            catch
            {
                throw;
            }
        }

        //称量记录导出
        public DataTable GetWeighingRecordExport(string pWorkOrderNo)
        {
            // Exports the weighing records of every batch of one work order, one row per valid
            // record matched to a recipe line. The query starts from the order header and
            // left-joins recipe lines, parts, weighing records (matched on order, material, scale
            // and step) and the formula. The WHERE on t4.IsValid removes recipe lines without a
            // valid record, so the t4 join acts as an inner join. Rows are ordered by batch;
            // ErrorValue and ErrorRate follow GetWeighingRecord's rules.
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                StringBuilder sbSQL = new StringBuilder();

                if (!Mtd.IntegratedDbMode)
                {
                    sbSQL.AppendFormat(@"
                              select t1.WorkOrderNo,t1.LineID,t5.FormulaCode,t5.FormulaName,t4.Batch
	                            ,t2.MaterialNo,t3.PartName MaterialName,t2.MaterialWeight SettingValue,t4.WeighingValue,
	                            (t4.WeighingValue-t2.MaterialWeight) ErrorValue,(case t2.MaterialWeight when 0 then null else ((t4.WeighingValue-t2.MaterialWeight)/t2.MaterialWeight * 100) end) ErrorRate,t4.WeighTime
	                            ,t4.ScaleNo,t4.StartTime,t4.HighSpeedTime,t4.LowSpeedTime 
	                            from t_MFG_WorkOrder t1
	                            left join t_MFG_WorkOrderFormula t2
	                            on t1.WorkOrderNo=t2.WorkOrderNo
	                            left join t_BAS_Parts t3 
	                            on t2.MaterialNo=t3.PartNo
	                            left join t_MFG_WeighingRecord t4
	                            on  t1.WorkOrderNo=t4.WorkOrderNo and t2.MaterialNo=t4.MaterialNo and t2.ScaleNo=t4.ScaleNo and t2.StepNo=t4.StepNo
                                left join t_MFG_Formula t5 on t1.FormulaGUID=t5.GUID
	                            where t1.WorkOrderNo='{0}' and t4.IsValid=1
                                order by t4.Batch
                            ", pWorkOrderNo);
                }
                else 
                {
                    // Integrated variant: weighing records from the PMS.dbo Z-table and part names
                    // from LineInventory.dbo. This query has no Corp or MachineID condition, so
                    // the join matches on order, material, scale and step only.
                    sbSQL.AppendFormat(@"
                              select t1.WorkOrderNo,t1.LineID,t5.FormulaCode,t5.FormulaName,t4.Batch
	                            ,t2.MaterialNo,t3.PartName MaterialName,t2.MaterialWeight SettingValue,t4.WeighingValue,
	                            (t4.WeighingValue-t2.MaterialWeight) ErrorValue,(case t2.MaterialWeight when 0 then null else ((t4.WeighingValue-t2.MaterialWeight)/t2.MaterialWeight * 100) end) ErrorRate,t4.WeighTime
	                            ,t4.ScaleNo,t4.StartTime,t4.HighSpeedTime,t4.LowSpeedTime 
	                            from t_MFG_WorkOrder t1
	                            left join t_MFG_WorkOrderFormula t2
	                            on t1.WorkOrderNo=t2.WorkOrderNo
	                            left join  LineInventory.dbo.t_BAS_Parts t3 
	                            on t2.MaterialNo=t3.PartNo
	                            left join [PMS].[dbo].[t_MFG_ZWeighingRecord] t4
	                            on  t1.WorkOrderNo=t4.WorkOrderNo and t2.MaterialNo=t4.MaterialNo and t2.ScaleNo=t4.ScaleNo and t2.StepNo=t4.StepNo
                                left join t_MFG_Formula t5 on t1.FormulaGUID=t5.GUID
	                            where t1.WorkOrderNo='{0}' and t4.IsValid=1
                                order by t4.Batch
                            ", pWorkOrderNo);
                }
                // The result has the select's columns, with the setpoint as SettingValue and the
                // part name as MaterialName.
                return db.ExecuteDataTable(sbSQL.ToString());
            }
            catch
            {
                throw;
            }
        }

        //报警列表导出
        public DataTable GetAlarmExport(string pWorkOrderNo)
        {
            // Exports all alarms of one work order, across every batch, with its line, formula
            // code and name. It then replaces the message and group codes with Mtd.Language text
            // row by row; codes without a translation stay as they are.
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                StringBuilder sbSQL = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // @wo holds the quoted order number once, so the subqueries and the WHERE all
                    // use the same value. Alarms drive the query and the header and formula are
                    // left-joined, so an alarm whose order header is missing keeps null header
                    // columns.
                    sbSQL.AppendFormat(@"
                            declare @wo varchar(100)
	                          set @wo = '{0}'
	                          select t5.WorkOrderNo,t5.LineID,t6.FormulaCode,t6.FormulaName,t1.Batch
	                        ,t1.[AlarmTime] ,t1.AlarmMsg ,t2.LanguageWordCode AlarmGroup
                              FROM (select * from [t_SYS_AlarmLog] where WorkOrderNo=@wo) t1
                              left join (select WordCode,LanguageWordCode from [t_SYS_WordBank] where WordGroup='AlarmGroup')
	                           t2 on t1.AlarmGroup=t2.WordCode
	                          left join (select WorkOrderNo,LineID,FormulaGUID from t_MFG_WorkOrder where WorkOrderNo=@wo
	                          ) t5 on t1.WorkOrderNo=t5.WorkOrderNo
	                          left join t_MFG_Formula t6 on t5.FormulaGUID=t6.GUID
                              where t1.WorkOrderNo = @wo
                        ", pWorkOrderNo);
                }
                else {
                    // Integrated variant: alarms come from PMS.dbo.t_SYS_ZAlarmLog limited by
                    // MachineID {1}.
                    sbSQL.AppendFormat(@"
                            declare @wo varchar(100)
	                          set @wo = '{0}'
	                          select t5.WorkOrderNo,t5.LineID,t6.FormulaCode,t6.FormulaName,t1.Batch
	                        ,t1.[AlarmTime] ,t1.AlarmMsg ,t2.LanguageWordCode AlarmGroup
                              FROM (select * from [PMS].[dbo].[t_SYS_ZAlarmLog] where MachineID={1} and WorkOrderNo=@wo) t1
                              left join (select WordCode,LanguageWordCode from [t_SYS_WordBank] where WordGroup='AlarmGroup')
	                           t2 on t1.AlarmGroup=t2.WordCode
	                          left join (select WorkOrderNo,LineID,FormulaGUID from t_MFG_WorkOrder where WorkOrderNo=@wo
	                          ) t5 on t1.WorkOrderNo=t5.WorkOrderNo
	                          left join t_MFG_Formula t6 on t5.FormulaGUID=t6.GUID
                              where t1.WorkOrderNo = @wo
                        ", pWorkOrderNo,Mtd.MachineID);
                }

                // Reuses the cached word-bank table or fills a local copy through the ref argument
                // before translating.
                D_WordBank_XML dx = new D_WordBank_XML();
                DataTable dtWordBank = Mtd.dtMultiLanguageWordBank;
                if (dtWordBank == null)
                {
                    dx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtWordBank);
                }

                // Rows are changed in place in this table, so the caller receives the query's own
                // column layout with translated cells.
                DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());
                foreach (DataRow dr in dt1.Rows)
                {
                    // DataTable.Select takes a filter expression with the code inside single
                    // quotes. An AlarmMsg of E01 with an entry for E01 in Mtd.Language becomes
                    // that entry's text; without one it stays E01.
                    DataRow[] drl1 = dtWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["AlarmMsg"].ToString(), Mtd.Language));
                    dr["AlarmMsg"] = drl1.Length > 0 ? drl1[0]["LanguageText"].ToString() : dr["AlarmMsg"].ToString();
                    // The group cell holds the LanguageWordCode from the query and is looked up
                    // the same way; a null group becomes an empty string through ToString on
                    // DBNull.
                    DataRow[] drl2 = dtWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", dr["AlarmGroup"].ToString(), Mtd.Language));
                    dr["AlarmGroup"] = drl2.Length > 0 ? drl2[0]["LanguageText"].ToString() : dr["AlarmGroup"].ToString();
                }
                return dt1;
            }
            catch
            {
                throw;
            }
        }

        //工艺记录导出
        public DataTable GetProcessExport(string pWorkOrderNo)
        {
            // Exports the group-A process records of every batch of one work order as one wide row
            // per (Batch, ProcessSN). The pivot matches GetProcess, but adds order, line and
            // formula columns, takes discharging times from AttributeTime, and keeps untranslated
            // names as codes instead of dropping them. At the end, three helper columns are
            // removed and three are renamed for the export.
            try
            {
                pWorkOrderNo = SqlQuote(pWorkOrderNo);
                DataTable dtRetval = null;
                StringBuilder sbSQL = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    // #t1 carries every batch of the order. The newest-row filter also groups by
                    // Batch, so each batch keeps its own newest values.
                    sbSQL.AppendFormat(@"
                                 select t1.WorkOrderNo,t3.LineID,t4.FormulaCode,t4.FormulaName,t1.Batch
		                                , t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                      ,[ProcessSN]
                                      ,[AttributeGroup]
                                      ,[AttributeID]
                                      --,[AttributeName]
                                      ,[AttributeValue]
                                      ,[AttributeTime] into #t1
                                  from [t_MFG_ProcessTypeRecord] t1
                                  left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                  left join t_MFG_WorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo
                                  left join t_MFG_Formula t4 on t3.FormulaGUID=t4.GUID
                                  where t2.ConfigGroup='A'
                                  and t1.WorkOrderNo='{0}' 
                                  -- and Batch=1
                                  order by t1.Batch, ProcessSN

                                   select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by Batch,ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                 order by Batch,ProcessSN

                                 truncate table #t1
                                 drop table #t1
                                ", pWorkOrderNo);
                }
                else {
                    // Integrated variant under Corp {1} and MachineID {2}.
                    sbSQL.AppendFormat(@"
                                 select t1.WorkOrderNo,t3.LineID,t4.FormulaCode,t4.FormulaName,t1.Batch
		                                , t1.ProcessType,t2.LanguageWordCode ProcessTypeName
                                      ,[ProcessSN]
                                      ,[AttributeGroup]
                                      ,[AttributeID]
                                      --,[AttributeName]
                                      ,[AttributeValue]
                                      ,[AttributeTime] into #t1
                                  from PMS.dbo.[t_MFG_ProcessTypeRecord] t1
                                  left join [t_MFG_ProcessConfig] t2 on t1.ProcessType = t2.ConfigSN
                                  left join t_MFG_WorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo
                                  left join t_MFG_Formula t4 on t3.FormulaGUID=t4.GUID
                                  where t1.Corp='{1}' and t1.MachineID={2} and t2.ConfigGroup='A'
                                  and t1.WorkOrderNo='{0}' 
                                  -- and Batch=1
                                  order by t1.Batch, ProcessSN

                                   select * from #t1 where AttributeTime in (select max(AttributeTime) from #t1 group by Batch,ProcessSN,AttributeGroup,AttributeID having count(*)>0) 
                                 order by Batch,ProcessSN

                                 truncate table #t1
                                 drop table #t1
                                ", pWorkOrderNo,Mtd.BU_Code,Mtd.MachineID);
                }
                DataTable dt1 = db.ExecuteDataTable(sbSQL.ToString());
                dtRetval = new DataTable();
                // Thirty-two string columns. The Rows.Add array fills them by position, so Speed,
                // TippingBucketTime, UpTime and DownTime values land in RotateSpeed, TurnTime,
                // RisingTime and FallingTime, and ElapsedTime receives the computed seconds.
                dtRetval.Columns.Add("WorkOrderNo");
                dtRetval.Columns.Add("LineID");
                dtRetval.Columns.Add("FormulaCode");
                dtRetval.Columns.Add("FormulaName");
                dtRetval.Columns.Add("Batch");
                dtRetval.Columns.Add("ProcessSN");
                dtRetval.Columns.Add("ProcessType");
                dtRetval.Columns.Add("ProcessTypeName");
                dtRetval.Columns.Add("StartTime");
                dtRetval.Columns.Add("FinishTime");
                dtRetval.Columns.Add("ElapsedTime");
                dtRetval.Columns.Add("Time_SetValue");
                dtRetval.Columns.Add("Time_ActualValue");
                dtRetval.Columns.Add("Temperature_SetValue");
                dtRetval.Columns.Add("Temperature_ActualValue");
                dtRetval.Columns.Add("Current_SetValue");
                dtRetval.Columns.Add("Current_ActualValue");
                dtRetval.Columns.Add("Power_SetValue");
                dtRetval.Columns.Add("Power_ActualValue");
                dtRetval.Columns.Add("Pressure_SetValue");
                dtRetval.Columns.Add("Pressure_ActualValue");
                dtRetval.Columns.Add("RotateSpeed_SetValue");
                dtRetval.Columns.Add("RotateSpeed_ActualValue");
                dtRetval.Columns.Add("TurnTime_SetValue");
                dtRetval.Columns.Add("TurnTime_ActualValue");
                dtRetval.Columns.Add("RisingTime_SetValue");
                dtRetval.Columns.Add("RisingTime_ActualValue");
                dtRetval.Columns.Add("FallingTime_SetValue");
                dtRetval.Columns.Add("FallingTime_ActualValue");
                dtRetval.Columns.Add("DischargingTime_Start");
                dtRetval.Columns.Add("DischargingTime_End");
                dtRetval.Columns.Add("Condition");

                // Groups by an anonymous (Batch, ProcessSN) key. Anonymous types compare by value,
                // so rows with the same pair fall into one group; groups are sorted by batch, then
                // step.
                var query = dt1.AsEnumerable().GroupBy(l => new { Batch = l.Field<int>("Batch"), ProcessSN = l.Field<int>("ProcessSN") })
                    .OrderBy(g => g.First().Field<int>("Batch"))
                    .ThenBy(g => g.First().Field<int>("ProcessSN"));
                query.ToList().ForEach(q =>
                {
                    // Within a group, rows are regrouped by AttributeGroup so the switch handles
                    // each group once.
                    var dt = q.GroupBy(p => p.Field<string>("AttributeGroup"));
                    // Field<int> requires ProcessType, Batch and ProcessSN to be int columns; the
                    // step name here is still the untranslated word code.
                    string ProcessType = q.First().Field<int>("ProcessType").ToString();
                    string ProcessTypeName = q.First().Field<string>("ProcessTypeName");
                    string startTime = ""; string finishTime = ""; string useTime = ""; string Current_SetValue = ""; string Current_ActualValue = "";
                    string Power_SetValue = ""; string Power_ActualValue = ""; string Pressure_SetValue = ""; string Pressure_ActualValue = ""; string Speed_SetValue = ""; string Speed_ActualValue = "";
                    string Time_SetValue = ""; string Time_ActualValue = ""; string Temperature_SetValue = ""; string Temperature_ActualValue = "";
                    string TippingBucketTime_SetValue = ""; string TippingBucketTime_ActualValue = ""; string UpTime_SetValue = ""; string UpTime_ActualValue = ""; string DownTime_SetValue = ""; string DownTime_ActualValue = ""; string DischargingTime_Start = ""; string DischargingTime_End = "";
                    string condition = "";
                    dt.ToList<IGrouping<string, DataRow>>().ForEach(p =>
                    {
                        // Any group not listed is ignored; for repeated IDs in one group, the last
                        // row in iteration order wins.
                        switch (p.First().Field<string>("AttributeGroup"))
                        {
                            case "ProcessTime":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Start")
                                    {
                                        startTime = pp.Field<DateTime>("AttributeTime").ToString();
                                    }
                                    else if (pp.Field<string>("AttributeID") == "End")
                                    {
                                        finishTime = pp.Field<DateTime>("AttributeTime").ToString();
                                    }
                                });
                                // Seconds between start and finish when both exist; 10 minutes
                                // exactly gives 600.
                                if (!string.IsNullOrWhiteSpace(startTime) && !string.IsNullOrWhiteSpace(finishTime))
                                {
                                    var InterTime = DateTime.Parse(finishTime) - DateTime.Parse(startTime);
                                    useTime = (InterTime.Hours * 3600 + InterTime.Minutes * 60 + InterTime.Seconds).ToString();
                                }
                                break;
                            case "Current":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        Current_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        Current_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "Power":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        Power_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        Power_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "Pressure":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        Pressure_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        Pressure_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "Speed":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        Speed_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        Speed_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "Time":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        Time_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        Time_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "Temperature":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        Temperature_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        Temperature_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "TippingBucketTime":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        TippingBucketTime_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        TippingBucketTime_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "UpTime":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        UpTime_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        UpTime_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "DownTime":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        DownTime_SetValue = pp.Field<string>("AttributeValue");
                                    }
                                    else if (pp.Field<string>("AttributeID") == "Actual")
                                    {
                                        DownTime_ActualValue = pp.Field<string>("AttributeValue");
                                    }
                                });
                                break;
                            case "DischargingTime":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Start")
                                    {
                                        // Discharging start and end are taken from AttributeTime
                                        // and formatted as text.
                                        DischargingTime_Start = pp.Field<DateTime>("AttributeTime").ToString();
                                    }
                                    else if (pp.Field<string>("AttributeID") == "End")
                                    {
                                        DischargingTime_End = pp.Field<DateTime>("AttributeTime").ToString();
                                    }
                                });
                                break;
                            case "Condition":
                                p.ToList<DataRow>().ForEach(pp =>
                                {
                                    if (pp.Field<string>("AttributeID") == "Setting")
                                    {
                                        condition = pp.Field<string>("AttributeValue");
                                    }
                                });
                                // A Condition group without a Setting row becomes "0"; the text
                                // lookup comes after the loop.
                                if (string.IsNullOrWhiteSpace(condition)) condition = "0";
                                break;
                        }
                    });
                    // Header values come from the group's first row. Batch and ProcessSN are
                    // stored as text, and the ProcessSN text is what the extra-name matching
                    // compares.
                    dtRetval.Rows.Add(new object[] { q.First().Field<string>("WorkOrderNo"), q.First().Field<string>("LineID"), q.First().Field<string>("FormulaCode"), q.First().Field<string>("FormulaName"), q.First().Field<int>("Batch").ToString(), q.First().Field<int>("ProcessSN").ToString(), ProcessType, ProcessTypeName, startTime, finishTime, useTime, Time_SetValue, Time_ActualValue, Temperature_SetValue, Temperature_ActualValue, Current_SetValue, Current_ActualValue, Power_SetValue, Power_ActualValue, Pressure_SetValue, Pressure_ActualValue, Speed_SetValue, Speed_ActualValue,
                    TippingBucketTime_SetValue, TippingBucketTime_ActualValue, UpTime_SetValue, UpTime_ActualValue, DownTime_SetValue, DownTime_ActualValue,
                    DischargingTime_Start, DischargingTime_End, condition });
                });

                //修改语言文字
                D_WordBank_XML dx = new D_WordBank_XML();
                // Reuses the cached word-bank table or fills a local copy through the ref
                // argument.
                DataTable dtWordBank = Mtd.dtMultiLanguageWordBank;
                if (dtWordBank == null)
                {
                    dx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtWordBank);
                }
                foreach (DataRow r1 in dtRetval.Rows)
                {
                    // Translates each step-name code in Mtd.Language; with no match the code
                    // itself stays, so no row is dropped.
                    DataRow[] ro = dtWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", r1["ProcessTypeName"].ToString(), Mtd.Language));
                    r1["ProcessTypeName"] = ro.Length > 0 ? ro[0]["LanguageText"].ToString() : r1["ProcessTypeName"].ToString();
                }

                sbSQL.Clear();
                // Group-B configs turn numeric conditions into word codes; the buffer was cleared
                // so only this query is sent.
                sbSQL.Append(@"
    SELECT [ConfigSN]   ,[LanguageWordCode]
    FROM [t_MFG_ProcessConfig]
    where ConfigGroup='B'
");
                DataTable dtCondition = db.ExecuteDataTable(sbSQL.ToString());
                foreach (DataRow r in dtRetval.Rows)
                {
                    // Condition ConfigSN to LanguageWordCode to text in Mtd.Language; a missing
                    // config or translation leaves the cell empty.
                    DataRow[] drC = dtCondition.Select(string.Format("ConfigSN={0}", r["Condition"].ToString()));
                    if (drC.Length > 0)
                    {
                        DataRow[] drW = dtWordBank.Select(string.Format("WordCode='{0}' and LanguageCode='{1}'", drC[0]["LanguageWordCode"].ToString(), Mtd.Language));
                        r["Condition"] = drW.Length > 0 ? drW[0]["LanguageText"].ToString() : "";
                    }
                    else
                    {
                        r["Condition"] = "";
                    }
                }

                //获取工单工艺文字
                sbSQL.Clear();
                // Extra names for the whole work order, taken from non-zero PlatformID rows linked
                // to config ids.
                sbSQL.AppendFormat(@"
      select SN,t2.LanguageWordCode from [t_MFG_WorkOrderProcess] t1
        left join [t_MFG_ProcessConfig] t2 
        on t1.PlatformID = t2.id
        where WorkOrderNo='{0}' and PlatformID != 0
", pWorkOrderNo);
                DataTable dtWOProcessWordCode = db.ExecuteDataTable(sbSQL.ToString());
                // Translated in Mtd.Language and ordered by SN; untranslated extra names are
                // dropped by the inner join.
                var dtWOQuery = dtWOProcessWordCode.AsEnumerable().Join(dtWordBank.AsEnumerable(),
                         a => a.Field<string>("LanguageWordCode").Trim(),
                         w => w.Field<string>("WordCode"),
                         (a, w) => new { a, w })
                                .Where(a => a.w.Field<string>("LanguageCode") == Mtd.Language)
                                .OrderBy(a => a.a.Field<int>("SN"))
                                .Select(a => new
                                {
                                    SN = a.a.Field<int>("SN"),
                                    LanguageText = a.w.Field<string>("LanguageText")
                                });

                DataTable dtWOProcessText = new DataTable(); dtWOProcessText.Columns.Add("SN"); dtWOProcessText.Columns.Add("LanguageText");
                dtWOQuery.ToList().ForEach(q =>
                {
                    dtWOProcessText.Rows.Add(new object[] { q.SN, q.LanguageText });
                });

                //加载工单工艺文字
                foreach (DataRow r1 in dtRetval.Rows)
                {
                    // The first extra name whose SN equals the row's ProcessSN is appended as
                    // _text. It applies to every batch's row for that step, because SN does not
                    // carry a batch.
                    foreach (DataRow r2 in dtWOProcessText.Rows)
                    {
                        if (r1["ProcessSN"].ToString() == r2["SN"].ToString())
                        {
                            r1["ProcessTypeName"] = r1["ProcessTypeName"].ToString() + "_" + r2["LanguageText"].ToString(); break;
                        }
                    }
                }

                //导出时不需要
                //ProcessType,DischargingTime_Start,DischargingTime_End
                dtRetval.Columns.Remove("ProcessType");
                // The helper columns are removed only after all filling and matching is done.
                dtRetval.Columns.Remove("DischargingTime_Start");
                dtRetval.Columns.Remove("DischargingTime_End");

                //修改字段名
                dtRetval.Columns["ProcessTypeName"].ColumnName = "StepSequenceName";
                // Renaming comes last because the matching above reads ProcessTypeName, ProcessSN
                // and Condition by their old names.
                dtRetval.Columns["ProcessSN"].ColumnName = "StepSequence";
                dtRetval.Columns["Condition"].ColumnName = "CompletionCondition";

                // Returns one row per batch and step with the renamed headers and without
                // ProcessType and the discharging columns.
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }
    }
}
