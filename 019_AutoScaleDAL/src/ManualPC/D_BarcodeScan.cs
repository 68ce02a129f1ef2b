/*
 * Supports a manual barcode-scanning station by looking up scanned completion barcodes, formula
 * codes and part names. AddFeedinData records a feed-in. It gets a new number from fn_GetFormNo
 * and uses it as the barcode of one new bucket stock row. It then links the scanned package
 * barcodes to that row and sends every statement in one ExecuteSqlTran call.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using dbHelper;
namespace AutoScale.DAL.ManualPC
{
    public class D_BarcodeScan
    {
        private DB db = new DB();

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil; null stays null.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 根据条码查出订单，判断是否使用过
        /// </summary>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public DataTable CheckBarcode(string Barcode)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Left joins keep the barcode row even when its work order, formula or part is
                // missing, with those columns null. A work order with several formula lines yields
                // one row per line, each repeating IsUsed and BatchWeight.
                sb.Append("select t2.ProductNo,t1.IsUsed,t3.MaterialNo,t4.PartName,t1.BatchWeight from t_MFG_WorkOrderCompletionBarcode t1 ");
                sb.AppendLine(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo ");
                sb.AppendLine(" left join t_MFG_WorkOrderFormula t3 on t1.WorkOrderNo=t3.WorkOrderNo ");
                sb.AppendLine(" left join t_BAS_Parts t4 on t3.MaterialNo=t4.PartNo and t4.PartClass=5 ");
                sb.AppendFormat(" where Barcode='{0}' and t1.IsValid=1", SqlText(Barcode));

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataSet CheckFormulaCode(string Barcode, string FormulaType)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Two SELECT statements go out as one batch. The first picks CondimentTotalWeight
                // for entry type 'C' and MixtureTotalWeight otherwise; when no entry of the
                // requested type exists, t2.FormulaType is null and the ELSE branch applies.
                sb.Append("select distinct FormulaCode+' '+FormulaName formula,CASE t2.FormulaType WHEN 'C' THEN t1.CondimentTotalWeight ELSE t1.MixtureTotalWeight END WaterWT,t2.GroupNo pn ");
                // The type filter sits in the join condition rather than the WHERE, so a reviewed
                // formula without entries of that type still returns a row.
                sb.AppendFormat(" from t_MFG_Formula t1 left join t_MFG_FormulaEntry t2 on t1.[GUID]=t2.FormulaGUID and t2.FormulaType='{0}' ", SqlText(FormulaType));
                sb.AppendFormat(" where FormulaCode='{0}' and ReviewState=1", SqlText(Barcode));
                // The second query gives one row per formula entry, with ScanWeight always
                // starting at 0.
                sb.AppendLine("select t2.GroupNo pn,t3.PartName,t2.MaterialWeight,0 ScanWeight,t2.MaterialNo ");
                sb.AppendFormat(" from t_MFG_Formula t1 left join t_MFG_FormulaEntry t2 on t1.[GUID]=t2.FormulaGUID and t2.FormulaType='{0}' ", SqlText(FormulaType));
                sb.AppendLine(" left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo and t3.PartClass=5 ");
                sb.AppendFormat(" where t1.FormulaCode='{0}' and ReviewState=1", SqlText(Barcode));

                return db.Query(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 入库
        /// </summary>
        /// <param name="FormulaCode"></param>
        /// <param name="WaterWT"></param>
        /// <param name="ltBarcode"></param>
        public void AddFeedinData(string FormulaCode, decimal WaterWT, List<string> ltBarcode, string FormulaType)
        {
            try
            {
                // The output @Result, up to 50 characters, becomes the new stock row's barcode; if
                // it comes back null the method throws before any SQL is built.
                SqlParameter[] sps ={
                                       new SqlParameter("@FactoryType","CTB"),
                                       new SqlParameter("@BarcodeType","CondimentTankBarcode"),
                                       new SqlParameter("@Result",SqlDbType.NVarChar,50)
                                   };

                sps[2].Direction = ParameterDirection.Output;

                db.ExecuteNonQuery("fn_GetFormNo", CommandType.StoredProcedure, sps);

                if (sps[2].Value == null || sps[2].Value == DBNull.Value)
                    throw new Exception("Get Barcode Failure");

                List<string> ltSql = new List<string>();
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode) values('{0}','CB',{1},{2},'{3}')"
                    , SqlText(FormulaCode), WaterWT, WaterWT, sps[2].Value.ToString());
                ltSql.Add(sb.ToString()); sb.Clear();


                // Type 'C' zeroes and invalidates the row just inserted; this update must follow
                // the insert in the list because it finds the row by the new barcode.
                if (FormulaType == "C")
                {
                    sb.AppendFormat("Update t_BAS_BucketStock set SignedQty=0,Validflag=0 where Barcode='{0}'", sps[2].Value.ToString());
                    ltSql.Add(sb.ToString()); sb.Clear();
                }

                // An empty list still writes the stock row; a null list throws at this foreach
                // after fn_GetFormNo has already run.
                foreach (string b in ltBarcode)
                {

                    // Such a barcode holds its weight in characters 6 to 8 and the real barcode
                    // after them: PUBBC025ABC12 gives weight 25 and barcode ABC12. Non-digit
                    // weight characters make decimal.Parse throw before anything is written.
                    if ((b.Length > 10) && (b.IndexOf("PUBBC") == 0))
                    {
                        string Barcode = b.Substring(8);
                        decimal Weight = decimal.Parse(b.Substring(5, 3));
                        sb.AppendFormat("exec fn_UpdateBucketStockForCondimentPublicBarcode {0},'{1}','CM','{2}'", Weight, SqlText(Barcode), sps[2].Value.ToString());
                        ltSql.Add(sb.ToString()); sb.Clear();
                    }
                    else
                    {
                        // Other barcodes are marked used and mapped to the new bucket barcode;
                        // duplicates in the list are not merged, so each occurrence adds its own
                        // pair of statements.
                        sb.AppendFormat("update t_MFG_WorkOrderCompletionBarcode set IsUsed=1 where Barcode='{0}'", SqlText(b));
                        ltSql.Add(sb.ToString()); sb.Clear();
                        sb.AppendFormat("insert into t_BAS_CondimentBarcodeMap(BucketBarcode,PackageBarcode) values('{0}','{1}')", sps[2].Value.ToString(), SqlText(b));
                        ltSql.Add(sb.ToString()); sb.Clear();
                    }
                }

                db.ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }

        public string GetCommonBarcodePartName(string PartNo)
        {
            try
            {
                // No matching row gives an empty string.
                object objResult = db.ExecuteScalar("select PartName from t_BAS_Parts where PartNo='" + SqlText(PartNo) + "' and PartClass=5");

                return objResult == null ? string.Empty : objResult.ToString();
            }
            catch
            {
                throw;
            }
        }
    }
}
