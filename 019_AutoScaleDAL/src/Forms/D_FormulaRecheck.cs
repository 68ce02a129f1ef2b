/*
 * Data access for recipe recheck: it reads recipes from the linked BELLATIA_V5 database, keeps
 * per-line recheck parameters in t_MFG_FormulaRecheckParam, and logs scanned batch barcodes in
 * t_MFG_FormulaRecheckRecord. Most methods build SQL text with values quoted through SqlText and
 * run it on the shared db helper. The last two methods pass values as SqlParameter objects
 * instead. A typical flow is GetBatchBarcodeInfo to check and resolve a scanned barcode, then
 * AddWeighingRecord to log it.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace AutoScale.DAL.Forms
{
   public class D_FormulaRecheck
    {
       /// <summary>
       /// Shared helper that runs every query here except GetRecheckParam, which creates its own
       /// instance.
       /// </summary>
       dbHelper.DB db = new dbHelper.DB();

       private static string SqlText(object value)
       {
           // Doubles each single quote so the value stays inside a quoted SQL literal; O'Brien
           // becomes O''Brien. A null value becomes an empty string.
           return Convert.ToString(value).Replace("'", "''");
       }

       public DataTable GetFormulas()
       {
           try
           {
               StringBuilder sb =new StringBuilder();
               sb.AppendLine(" select t1.id,[GUID],t1.[FormulaCode],[FormulaName]");
               // Both weights are multiplied by 1000, so 2.5 becomes 2500. A recipe with no
               // parameter rows gets no match from the left join, and ISNULL turns its Tolerance
               // into 0.
               sb.AppendLine(" ,cast(ISNULL(MaterialTotalWeight,0)*1000 as float) MaterialTotalWeight ,cast(ISNULL(Tolerance,0)*1000 as float) Tolerance");
               sb.AppendLine(" from Tanks.BELLATIA_V5.dbo.t_MFG_Formula t1");
               sb.AppendLine(" left join ");
               sb.AppendLine(" ( ");
               // Adds up the tolerances of all parameter rows of each recipe code, so the join
               // yields at most one row per code.
               sb.AppendLine("     select FormulaCode, sum(Tolerance)  Tolerance");
               sb.AppendLine("     from Tanks.BELLATIA_V5.dbo.t_MFG_FormulaParameter");
               sb.AppendLine("     group by  FormulaCode");
               sb.AppendLine(" ) t2");
               sb.AppendLine(" on t2.FormulaCode= t1.[FormulaCode]");
               sb.AppendLine(" where t1.ValidFlag=1");
               return db.ExecuteDataTable(sb.ToString());
           }
           catch (Exception)
           {

               throw;
           }
       }

       public DataTable GetRecheckParam()
       {
           try
           {
               StringBuilder sb = new StringBuilder();
               // Returns the rows with IsRecheck=1 on every line. If no recipe matches the GUID,
               // the name comes back as an empty string and the weight as 0.
               sb.AppendLine(" select t1.[id],[LineNo],[FormulaGuid],t2.FormulaCode,ISNULL(t2.FormulaName,'') FormulaName");
               sb.AppendLine(" ,cast(ISNULL(t2.MaterialTotalWeight,0)*1000 as float) MaterialTotalWeight");
               sb.AppendLine(" from [t_MFG_FormulaRecheckParam] t1");
               sb.AppendLine(" left join Tanks.BELLATIA_V5.dbo.t_MFG_Formula t2 on t2.[GUID] = t1.FormulaGuid");
               sb.AppendLine(" where t1.IsRecheck=1");
               dbHelper.DB db = new dbHelper.DB();
               return db.ExecuteDataTable(sb.ToString());
           }
           catch
           {
               throw;
           }
       }

       public DataTable GetFormulaRecheckParams(string LineNo,string FormulaGuid="")
       {
           try
           {
               StringBuilder sb = new StringBuilder();
               sb.AppendLine(" select t1.[id],[FormulaGuid],t2.FormulaCode,ISNULL(t2.FormulaName,'') FormulaName");
               sb.AppendLine(" ,cast(ISNULL(t2.MaterialTotalWeight,0)*1000 as float) MaterialTotalWeight");
               sb.AppendLine(" ,IsRecheck");
               sb.AppendLine(" from [t_MFG_FormulaRecheckParam] t1");
               sb.AppendLine(" left join Tanks.BELLATIA_V5.dbo.t_MFG_Formula t2 on t2.[GUID] = t1.FormulaGuid");
               // LineNo is always filtered. FormulaGuid narrows the result only when it is not
               // blank; the default "" returns every parameter row of the line.
               sb.AppendLine(string.Format(" where t1.[LineNo]='{0}'", SqlText(LineNo)));
               if (!string.IsNullOrWhiteSpace(FormulaGuid))
                   sb.AppendLine(string.Format(" and t1.[FormulaGuid]='{0}'", SqlText(FormulaGuid)));
               return db.ExecuteDataTable(sb.ToString());
           }
           catch (Exception ex)
           {
               
               throw ex;
           }
       }

       public bool AddFormulaRecheckParams(string LineNo, Model.FormulaRecheckModel formulaRecheckModel)
       {
           try
           {
               StringBuilder sb = new StringBuilder();
               sb.AppendLine(" insert into t_MFG_FormulaRecheckParam");
               sb.AppendLine(" ([LineNo],FormulaGuid) values");
               sb.AppendLine(string.Format(" ('{0}','{1}')", SqlText(LineNo), SqlText(formulaRecheckModel.FormulaGuid)));
               int ro=db.ExecuteNonQuery(sb.ToString());
               // Reports success when the insert affected at least one row.
               if (ro > 0)
                   return true;
               return false;
           }
           catch (Exception ex)
           {     
               throw ex;
           }
       }

       public bool DelFormulaRecheckParams(int id)
       {
           try
           {
               StringBuilder sb = new StringBuilder();
               sb.AppendLine(" Delete from t_MFG_FormulaRecheckParam");
               sb.AppendLine(string.Format(" where id ={0}",id));
               int ro=db.ExecuteNonQuery(sb.ToString());
               // Returns false when no row has this id, so a second delete of the same id gives
               // false.
               if (ro > 0)
                   return true;
               return false;
           }
           catch (Exception ex)
           {     
               throw ex;
           }
       }

       public bool UpdateRecheckState(string LineNo,int id)
       {
           try
           {
                ArrayList array = new ArrayList();
                StringBuilder sb = new StringBuilder();
                // Sets the chosen id to 1 and every other row of the same line to 0, so that id
                // ends up as the line's only flagged row. For rows 3, 5 and 7 with id 5, only row
                // 5 gets IsRecheck=1.
                sb.AppendLine(" update t_MFG_FormulaRecheckParam set IsRecheck=1");
                sb.AppendLine(string.Format(" where [LineNo]='{0}' and  id ={1}",SqlText(LineNo),id));
                array.Add(sb.ToString());
                sb.Clear();
                sb.AppendLine(" update t_MFG_FormulaRecheckParam set IsRecheck=0");
                sb.AppendLine(string.Format(" where [LineNo]='{0}' and id !={1}", SqlText(LineNo),id));
                array.Add(sb.ToString());

                // Passes both update statements to ExecuteSqlTran_1 together and returns its
                // result.
                return db.ExecuteSqlTran_1(array);
           }
           catch (Exception ex)
           {     
               throw ex;
           }
       }

       /// <summary>
       /// 获取批次信息
       /// </summary>
       public DataTable GetBatchBarcodeInfo(string BatchBarcode,ref int ErrorFlag)
       {
           try
           {
               // Stays empty when the barcode is already logged, so callers must read ErrorFlag
               // before using the rows.
               DataTable dt = new DataTable();
               StringBuilder sb = new StringBuilder();
               sb.AppendLine(" select count(1) ct from t_MFG_FormulaRecheckRecord");
               sb.AppendLine(string.Format(" where Barcode='{0}'",SqlText(BatchBarcode)));
               object o=db.ExecuteScalar(sb.ToString());
               // ErrorFlag is set to 1 only when the count is exactly 1. Otherwise the lookup
               // runs, and ErrorFlag is left as the caller passed it unless no rows come back.
               if (o != null && (int)o == 1)//已存在该记录
               {
                   ErrorFlag = 1;
               }
               else
               {
                   sb.Clear();
                   // Because of the left joins, a barcode known to the completion table still
                   // returns a row even when its work order or recipe is missing, with nulls in
                   // those columns.
                   sb.AppendLine(" select  Barcode, Batch, BatchWeight ,t2.FormulaGUID,t3.FormulaCode,t3.FormulaName,t3.MaterialTotalWeight");
                   sb.AppendLine(" from");
                   sb.AppendLine(" (");
                   sb.AppendLine("     select WorkOrderNo, Barcode, Batch, BatchWeight ");
                   sb.AppendLine("     from Tanks.BELLATIA_V5.dbo.t_MFG_WorkOrderCompletionBarcode");
                   sb.AppendLine(string.Format("     where Barcode='{0}'", SqlText(BatchBarcode)));
                   sb.AppendLine(" ) t1");
                   sb.AppendLine(" left join Tanks.BELLATIA_V5.dbo.t_MFG_WorkOrder t2");
                   sb.AppendLine(" on t2.WorkOrderNo = t1.WorkOrderNo");
                   sb.AppendLine(" left join Tanks.BELLATIA_V5.dbo.t_MFG_Formula t3");
                   sb.AppendLine(" on t3.[GUID] = t2.FormulaGUID");

                    dt = db.ExecuteDataTable(sb.ToString());

                   if (dt.Rows.Count == 0)
                   {
                       // Set only when the barcode is absent from the completion table.
                       ErrorFlag = 2;
                   }
               }

               return dt;
           }
           catch
           {
               throw;
           }
       }

       /// <summary>
       /// 复核添加称量记录
       /// </summary>
       public void AddWeighingRecord(string LineNo, string FormulaGuid,string Barcode)
       {
           try
           {
               StringBuilder sb = new StringBuilder();
               sb.AppendLine(" insert into t_MFG_FormulaRecheckRecord");
               sb.AppendLine(" ([LineNo],FormulaGuid,Barcode)");
               // Inserts the row without first checking for duplicates; GetBatchBarcodeInfo is
               // where an already logged barcode is detected.
               sb.AppendLine(string.Format(" values ('{0}','{1}','{2}')", SqlText(LineNo), SqlText(FormulaGuid), SqlText(Barcode))); 
               db.ExecuteNonQuery(sb.ToString());
           }
           catch
           {     
               throw;
           }
       }

       /// <summary>
       /// Saves the tolerance of each listed recheck parameter.
       /// </summary>
       public void SaveFormulaRecheckParams(System.Collections.Generic.List<Model.FormulaRecheckModel> FormulaRecheckModelList)
       {
           // With xact_abort on, an error in any update rolls back the whole batch, so either all
           // tolerances are saved or none are. An empty list sends only begin and commit.
           StringBuilder sb = new StringBuilder("set xact_abort on; begin tran;");
           System.Collections.Generic.List<SqlParameter> ps = new System.Collections.Generic.List<SqlParameter>();
           for (int i = 0; i < FormulaRecheckModelList.Count; i++)
           {
               // Each row gets numbered parameter names so they do not clash in one batch; two
               // rows use @Tolerance0, @id0, @Tolerance1 and @id1.
               sb.AppendFormat(" update t_MFG_FormulaRecheckParam set Tolerance=@Tolerance{0} where id=@id{0};", i);
               ps.Add(new SqlParameter("@Tolerance" + i, FormulaRecheckModelList[i].Tolerance));
               ps.Add(new SqlParameter("@id" + i, FormulaRecheckModelList[i].id));
           }
           sb.Append(" commit tran;");
           db.ExecuteNonQuery(sb.ToString(), CommandType.Text, ps.ToArray());
       }

       /// <summary>
       /// The recheck records of a period; an empty recipe code or barcode matches all.
       /// </summary>
       public DataTable GetFormulaRecheckRecord(string FormulaCode, string BatchBarcode, DateTime startTime, DateTime endTime)
       {
           StringBuilder sb = new StringBuilder();
           sb.AppendLine(" select t1.[LineNo],t2.FormulaCode,ISNULL(t2.FormulaName,'') FormulaName,t1.Barcode,t1.CreateTime");
           sb.AppendLine(" from t_MFG_FormulaRecheckRecord t1");
           sb.AppendLine(" left join Tanks.BELLATIA_V5.dbo.t_MFG_Formula t2 on t2.[GUID] = t1.FormulaGuid");
           // BETWEEN includes both ends, so records stamped exactly at startTime or endTime are
           // returned.
           sb.AppendLine(" where t1.CreateTime between @From and @To");
           // A null or empty filter is sent as '' and matches everything; otherwise it matches any
           // substring. A record whose recipe GUID finds no match has a null code, so it is
           // dropped whenever a code filter is given.
           sb.AppendLine(" and (@FormulaCode='' or t2.FormulaCode like '%'+@FormulaCode+'%')");
           sb.AppendLine(" and (@Barcode='' or t1.Barcode like '%'+@Barcode+'%')");
           sb.AppendLine(" order by t1.CreateTime");
           return db.ExecuteDataTable(sb.ToString(), CommandType.Text, new SqlParameter[] { new SqlParameter("@From", startTime), new SqlParameter("@To", endTime),
               new SqlParameter("@FormulaCode", FormulaCode ?? string.Empty), new SqlParameter("@Barcode", BatchBarcode ?? string.Empty) });
       }
    }
}
