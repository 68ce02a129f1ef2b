/*
 * Reads and writes rows of the t_BAS_Parts raw-material table by building SQL text and running it
 * through the DB helper, and checks whether a part is still in use before deletion. Each method
 * creates its own DB from the DBIP property, so DBIP must be set before any call, and no
 * connection state is kept between calls. Text values pass through Quote before being placed
 * inside single-quoted literals, while numeric fields are formatted straight into the SQL.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.dbHelper;
using Common;
using AutoScale.Model;

namespace AutoScale.DAL.BELLATIA
{
    public class D_Parts
    {

        /// <summary>
        /// Passed to the DB constructor at the start of every method, so it selects the database
        /// each call works on.
        /// </summary>
        public string DBIP
        {
            set;
            get;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal, for example
        /// O'Neil becomes O''Neil; null becomes an empty string rather than throwing.
        /// </summary>
        private static string Quote(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 增加原料数据
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public int AddParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);

                string DBName = string.Empty;

                StringBuilder str = new StringBuilder();
                // DBName is empty, so the statement targets t_BAS_Parts with no database prefix.
                str.AppendLine(string.Format(" INSERT INTO {0}t_BAS_Parts", DBName));
                str.AppendLine(" (PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) ");
                // UnitBarcodeWeight, UnitBagWeight and UsefulLife are written unquoted as numbers,
                // while the other six columns are quoted text.
                str.AppendLine(string.Format(" VALUES('{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}',{8})",
                    Quote(pm.PartNo), Quote(pm.PartName), Quote(pm.PartClass), Quote(pm.Units), pm.UnitBarcodeWeight, Quote(pm.Notes), pm.UnitBagWeight, Quote(pm.BarcodeFormat), pm.UsefulLife));
                // Returns the ExecuteNonQuery result for the single INSERT statement.
                return db.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新原料信息
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public int UpdateParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);

                string DBName = string.Empty;

                StringBuilder str = new StringBuilder();
                // Only PartName, PartClass and UnitBarcodeWeight are changed; Units, notes, bag
                // weight, barcode format and useful life keep their stored values.
                str.AppendLine(string.Format(" update {0}t_BAS_Parts", DBName));
                str.AppendLine(string.Format(" set PartName='{0}'", Quote(pm.PartName)));
                str.AppendLine(string.Format(" ,PartClass='{0}'", Quote(pm.PartClass)));
                str.AppendLine(string.Format(" ,UnitBarcodeWeight={0}", pm.UnitBarcodeWeight));
                // PartNo selects the row and is never changed here, so an unknown PartNo updates
                // nothing.
                str.AppendLine(string.Format(" where PartNo='{0}'", Quote(pm.PartNo)));

                return db.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除原料信息
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public int DeleteParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);

                string DBName = string.Empty;

                StringBuilder str = new StringBuilder();
                str.AppendLine(string.Format(" delete from {0}t_BAS_Parts", DBName));
                // Removes every row with this PartNo; callers can check CanBeDelete first.
                str.AppendLine(string.Format(" where PartNo='{0}'", Quote(pm.PartNo)));
                return db.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否能够删除
        /// </summary>
        /// <param name="PartNo">原料编码</param>
        /// <returns></returns>
        public bool CanBeDelete(string PartNo)
        {
            try
            {
                DB db = new DB(DBIP);
                StringBuilder str = new StringBuilder();

                // Counts formula entries that use this part as a material.
                str.AppendFormat("select COUNT(MaterialNo) from t_MFG_FormulaEntry where MaterialNo='{0}'", Quote(PartNo));
                // COUNT always yields one value, so the scalar is present and parses as an
                // integer.
                int FormulaEntry = int.Parse(db.ExecuteScalar(str.ToString()).ToString());

                str.Clear();
                str.AppendFormat("select COUNT(*) from t_BAS_Buckets where PartNo='{0}'", Quote(PartNo));
                int Buckets = int.Parse(db.ExecuteScalar(str.ToString()).ToString());

                // Deletable only when both counts are zero; for example 0 formula entries and 2
                // buckets gives false.
                return FormulaEntry <= 0 && Buckets <= 0;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 按原料编号获取原料信息
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public DataTable GetParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);

                string DBName = string.Empty;

                StringBuilder str = new StringBuilder();
                str.AppendLine(" select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag ");
                // Filters by PartNo only, so the table also includes rows whose ValidFlag marks
                // them inactive.
                str.AppendLine(string.Format(" from {0}t_BAS_Parts where PartNo='{1}'", DBName, Quote(pm.PartNo)));

                return db.ExecuteDataTable(str.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取原料信息 PartClass=5
        /// </summary>
        /// <returns></returns>
        public DataTable GetParts()
        {
            try
            {
                DB db = new DB(DBIP);

                string DBName = string.Empty;

                StringBuilder str = new StringBuilder();
                str.AppendLine(" select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag ");
                str.AppendLine(string.Format(" from {0}t_BAS_Parts ", DBName));
                // Returns only active class 5 parts, sorted by PartNo; PartClass is compared as
                // the text '5'.
                str.AppendLine(" where PartClass='5' and ValidFlag=1 order by PartNo");

                return db.ExecuteDataTable(str.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
