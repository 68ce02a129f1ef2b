/*
 * Reads and writes barcode-driven feeding data for a scale station. CheckBarcode and
 * CheckFormulaCode look up a scanned work-order barcode or a formula code, and
 * GetCommonBarcodePartName resolves a part name. AddFeedinData then books the scanned packages
 * against a newly numbered bucket-stock row. Every query is built as text, with caller-supplied
 * strings passed through SqlText, and is run through the shared db field.
 */
namespace AutoScale.DAL.PELBENOR.Manual
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    public class D_BarcodeScan
    {
        /// <summary>
        /// One helper instance is created per D_BarcodeScan and reused by every method below.
        /// </summary>
        private dbHelper.DB db = new dbHelper.DB();

        /// <summary>
        /// Prepares a value for embedding inside a single-quoted SQL literal: null becomes an empty
        /// string and each quote is doubled, so A'B becomes A''B.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns the barcode's product, used flag, formula materials with their part names, and
        /// batch weight. There is one row per formula material when the work order has several, and
        /// an empty table when the barcode is unknown or its IsValid is not 1.
        /// </summary>
        public DataTable CheckBarcode(string Barcode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                strSql.Append("select t2.ProductNo,t1.IsUsed,t3.MaterialNo,t4.PartName,t1.BatchWeight from t_MFG_WorkOrderCompletionBarcode t1 ");
                strSql.AppendLine(" left join t_MFG_WorkOrder t2 on t1.WorkOrderNo=t2.WorkOrderNo ");
                strSql.AppendLine(" left join t_MFG_WorkOrderFormula t3 on t1.WorkOrderNo=t3.WorkOrderNo ");
                strSql.AppendLine(" left join t_BAS_Parts t4 on t3.MaterialNo=t4.PartNo and t4.PartClass=5 ");
                strSql.AppendFormat(" where Barcode='{0}' and t1.IsValid=1", SqlText(Barcode));

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one command holding two SELECTs, both limited to formulas with ReviewState 1. The
        /// first gives code and name joined by a space, a weight from CondimentTotalWeight when the
        /// entry type is 'C' and from MixtureTotalWeight otherwise, and the group number. The
        /// second lists each material line with ScanWeight starting at 0 for the caller to fill.
        /// </summary>
        public DataSet CheckFormulaCode(string Barcode, string FormulaType)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                strSql.Append("select distinct FormulaCode+' '+FormulaName formula,CASE t2.FormulaType WHEN 'C' THEN t1.CondimentTotalWeight ELSE t1.MixtureTotalWeight END WaterWT,t2.GroupNo pn ");
                strSql.AppendFormat(" from t_MFG_Formula t1 left join t_MFG_FormulaEntry t2 on t1.[GUID]=t2.FormulaGUID and t2.FormulaType='{0}' ", SqlText(FormulaType));
                strSql.AppendFormat(" where FormulaCode='{0}' and ReviewState=1", SqlText(Barcode));

                strSql.AppendLine("select t2.GroupNo pn,t3.PartName,t2.MaterialWeight,0 ScanWeight,t2.MaterialNo ");
                strSql.AppendFormat(" from t_MFG_Formula t1 left join t_MFG_FormulaEntry t2 on t1.[GUID]=t2.FormulaGUID and t2.FormulaType='{0}' ", SqlText(FormulaType));
                strSql.AppendLine(" left join t_BAS_Parts t3 on t2.MaterialNo=t3.PartNo and t3.PartClass=5 ");
                strSql.AppendFormat(" where t1.FormulaCode='{0}' and ReviewState=1", SqlText(Barcode));

                return db.Query(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public void AddFeedinData(string FormulaCode, decimal WaterWT, List<string> ltBarcode, string FormulaType)
        {
            try
            {
                // The third parameter is declared as output so the stored procedure can hand back
                // a generated number, which becomes the Barcode of the new bucket-stock row; the
                // first two are fixed inputs.
                SqlParameter[] Parm = new SqlParameter[]{
                    new SqlParameter("@FactoryType","CTB"),
                    new SqlParameter("@BarcodeType","CondimentTankBarcode"),
                    new SqlParameter("@Result",SqlDbType.NVarChar,50)
                };

                Parm[2].Direction = ParameterDirection.Output;

                db.ExecuteNonQuery("fn_GetFormNo", CommandType.StoredProcedure, Parm);

                // Without a generated number nothing can be linked, so the method throws before
                // any statement is built.
                if (Parm[2].Value == null || Parm[2].Value == DBNull.Value)
                    throw new Exception("Get Barcode Failure");

                List<string> ltStrSql = new List<string>();
                StringBuilder strSql = new StringBuilder();
                // Qty and SignedQty both start at WaterWT. This insert must stay first in the list
                // because the later statements refer to its barcode.
                strSql.AppendFormat("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode) values('{0}','CB',{1},{2},'{3}')"
                    , SqlText(FormulaCode), WaterWT, WaterWT, Parm[2].Value.ToString());

                ltStrSql.Add(strSql.ToString());
                strSql.Clear();

                // For type "C" (an exact, case-sensitive match) the new row is immediately zeroed
                // and flagged invalid.
                if (FormulaType == "C")
                {
                    strSql.AppendFormat("Update t_BAS_BucketStock set SignedQty=0,Validflag=0 where Barcode='{0}'", Parm[2].Value.ToString());
                    ltStrSql.Add(strSql.ToString());
                    strSql.Clear();
                }

                string sn;
                decimal qty;

                foreach (string str in ltBarcode)
                {
                    // A barcode longer than 10 characters that begins with PUBBC is parsed by
                    // position: for PUBBC025XY1234, characters 5 to 7 give quantity 25 and
                    // everything from index 8 gives XY1234. A non-numeric quantity makes
                    // decimal.Parse throw before anything runs. Any other barcode is marked used
                    // and mapped to the bucket.
                    if (str.Length > 10 && str.IndexOf("PUBBC") == 0)
                    {
                        sn = str.Substring(8);

                        qty = decimal.Parse(str.Substring(5, 3));

                        strSql.AppendFormat("exec fn_UpdateBucketStockForCondimentPublicBarcode {0},'{1}','CM','{2}'"
                            , qty, SqlText(sn), Parm[2].Value.ToString());

                        ltStrSql.Add(strSql.ToString());
                        strSql.Clear();
                    }
                    else
                    {
                        strSql.AppendFormat("update t_MFG_WorkOrderCompletionBarcode set IsUsed=1 where Barcode='{0}'", SqlText(str));
                        ltStrSql.Add(strSql.ToString());
                        strSql.Clear();

                        strSql.AppendFormat("insert into t_BAS_CondimentBarcodeMap(BucketBarcode,PackageBarcode) values('{0}','{1}')"
                            , Parm[2].Value.ToString(), SqlText(str));

                        ltStrSql.Add(strSql.ToString());
                        strSql.Clear();
                    }
                }

                // All collected statements are handed over in one call, in the order they were
                // added.
                db.ExecuteSqlTran(ltStrSql);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty string when no part with that number and PartClass 5 exists. A NULL
        /// name also ends up empty, because DBNull.ToString returns an empty string.
        /// </summary>
        public string GetCommonBarcodePartName(string PartNo)
        {
            try
            {
                object pn = db.ExecuteScalar("select PartName from t_BAS_Parts where PartNo='" + SqlText(PartNo) + "' and PartClass=5");

                return pn == null ? string.Empty : pn.ToString();
            }
            catch
            {
                throw;
            }
        }
    }
}
