/*
 * Reads and writes material barcode rows in t_BAS_MaterialBarcode, building each SQL statement as
 * text and running it through a new DB helper opened from DBIP, so DBIP must be set before any
 * call. Insert, update and delete return the affected row count from ExecuteNonQuery. The two
 * existence checks turn a COUNT result into a bool. Text values pass through SqlText, while the
 * weight goes into the statement unquoted as a number.
 */
using System;
using System.Text;
using AutoScale.Model;
using AutoScale.dbHelper;
using Common;

namespace AutoScale.DAL.MWS
{
    public class D_MaterialBarcode
    {
        /// <summary>
        /// 数据库IP
        /// </summary>
        public string DBIP { get; set; }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 添加物料条码信息
        /// </summary>
        public int AddMaterialBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB(DBIP);
                // The prefix makes a four-part name (server.database.schema.table), so the
                // statement reaches that database instead of the connection's default one.
                string LIdb = "Tanks.LineInventory.dbo.";
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(string.Format(" INSERT INTO {0}t_BAS_MaterialBarcode", LIdb));
                sb.AppendLine(" (Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,LotNo)");
                // UnitBarcodeWeight is written without quotes as a number. ExpDate is quoted text,
                // so the database must accept its text form for the ExpirationDate column.
                sb.AppendFormat(" VALUES('{0}','{1}',{2},'{3}','{4}')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), mbm.UnitBarcodeWeight, SqlText(mbm.ExpDate), SqlText(mbm.LotNo));

                return db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                // Rethrows with the original stack, so callers see the DB helper's exception
                // unchanged.
                throw;
            }
        }


        /// <summary>
        /// 更新物料条码信息
        /// </summary>
        public int UpdateMaterialBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB(DBIP);
                string LIdb = "Tanks.LineInventory.dbo.";
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(string.Format(" update {0}t_BAS_MaterialBarcode", LIdb));
                sb.AppendLine(string.Format(" set MaterialNo='{0}'", SqlText(mbm.MaterialNo)));
                sb.AppendLine(string.Format(" ,UnitBarcodeWeight={0}", mbm.UnitBarcodeWeight));
                sb.AppendLine(string.Format(" ,ExpirationDate='{0}'", SqlText(mbm.ExpDate)));
                // LotNo is overwritten only when it has a value, so a blank or whitespace LotNo
                // keeps the stored lot number. MaterialNo, weight and expiration date are
                // overwritten on every call.
                if (!string.IsNullOrWhiteSpace(mbm.LotNo))
                {
                    sb.AppendLine(string.Format(" ,LotNo='{0}'", SqlText(mbm.LotNo)));
                }
                // CreateTime is reset to the server time on every update, so afterwards it holds
                // the time of the last change.
                sb.AppendLine(",[CreateTime]=getdate()");

                // Matches on Barcode alone. The count is 0 when no row has that barcode, and above
                // 1 if the barcode is stored more than once.
                sb.AppendLine(string.Format(" where Barcode='{0}'", SqlText(mbm.Barcode)));

                return db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除物料条码信息
        /// </summary>
        public int DeleteMaterialBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB(DBIP);
                string LIdb = "Tanks.LineInventory.dbo.";
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(string.Format(" delete from {0}t_BAS_MaterialBarcode", LIdb));
                sb.AppendLine(string.Format(" where [Barcode]='{0}'", SqlText(mbm.Barcode)));

                return db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Counts the rows with this barcode and returns true for one or more. int.Parse on the
        /// scalar's text works because COUNT never yields NULL.
        /// </summary>
        public bool IsBarcodeExsiting(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB(DBIP);
                string LIdb = "Tanks.LineInventory.dbo.";
                object obj = db.ExecuteScalar(string.Format("select COUNT(id) from {0}t_BAS_MaterialBarcode where Barcode='" + SqlText(mbm.Barcode) + "'", LIdb));
 
                return int.Parse(obj.ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否被使用
        /// </summary>
        public bool IsBarcodeUsed(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB(DBIP);
                string LIdb = "Tanks.LineInventory.dbo.";
                // Same count as IsBarcodeExsiting, but limited to rows whose BeUsed flag is 1, so
                // a barcode that exists but is not used gives false.
                object obj = db.ExecuteScalar(string.Format("select COUNT(id) from {0}t_BAS_MaterialBarcode where [BeUsed]=1 and  Barcode='" + SqlText(mbm.Barcode) + "'", LIdb));

                return int.Parse(obj.ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
    }
}
