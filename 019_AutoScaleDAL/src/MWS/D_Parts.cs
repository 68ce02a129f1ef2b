/*
 * Maintains part master rows in t_BAS_Parts of another database, reached through a four-part name
 * prefix, and reads them back as DataTables. Add, update and delete return ExecuteNonQuery's row
 * count. CanBeDelete reports whether any formula entry or bucket refers to a part number;
 * DeleteParts does not consult it. Each method opens a new DB helper from DBIP, which must be set
 * first. Text values go through SqlText, which doubles single quotes.
 */
using System;
using System.Data;
using System.Text;
using AutoScale.Model;
using AutoScale.dbHelper;

namespace AutoScale.DAL.MWS
{
    public class D_Parts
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

        #region 基础数据维护
        /// <summary>
        /// 添加物料信息
        /// </summary>
        public int AddParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);
                string ALIdb = "Tanks2.AMMWS.dbo.";
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(string.Format(" INSERT INTO {0}t_BAS_Parts", ALIdb));
                sb.AppendLine(" (PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) ");
                // Five text fields are quoted. UnitBarcodeWeight, UnitBagWeight and UsefulLife go
                // in unquoted as numbers. If any of those three is null, its slot is left empty
                // and the INSERT fails as invalid SQL.
                sb.AppendLine(string.Format(" VALUES('{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}',{8})"
                    , SqlText(pm.PartNo), SqlText(pm.PartName), SqlText(pm.PartClass), SqlText(pm.Units), pm.UnitBarcodeWeight, SqlText(pm.Notes), pm.UnitBagWeight, SqlText(pm.BarcodeFormat), pm.UsefulLife));

                return db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新物料信息
        /// </summary>
        public int UpdateParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);
                string ALIdb ="Tanks2.AMMWS.dbo.";
                StringBuilder sb = new StringBuilder();
                // Only PartName, PartClass and UnitBarcodeWeight change, and EditTime takes the
                // server time. Units, Notes, UnitBagWeight, BarcodeFormat and UsefulLife keep
                // their stored values.
                sb.AppendLine(string.Format(" update {0}t_BAS_Parts", ALIdb));
                sb.AppendLine(string.Format(" set PartName='{0}'", SqlText(pm.PartName)));
                sb.AppendLine(string.Format(" ,PartClass='{0}'", SqlText(pm.PartClass)));
                sb.AppendLine(string.Format(" ,UnitBarcodeWeight={0}", pm.UnitBarcodeWeight));
                sb.AppendLine(" ,EditTime=getdate()");
                // The row is found by PartNo, which this update never changes.
                sb.AppendLine(string.Format(" where PartNo='{0}'", SqlText(pm.PartNo)));

                return db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 删除物料信息
        /// </summary>
        public int DeleteParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);
                string ALIdb = "Tanks2.AMMWS.dbo.";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format(" delete from {0}t_BAS_Parts", ALIdb));
                // Removes every row with this PartNo and returns 0 when there is none.
                sb.AppendLine(string.Format(" where PartNo='{0}'", SqlText(pm.PartNo)));

                return db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否能删除
        /// </summary>
        public bool CanBeDelete(string PartNo)
        {
            // Returns true only when both counts are zero, meaning no formula entry uses the part
            // and no bucket holds it.
            try
            {
                DB db = new DB(DBIP);
                StringBuilder sb = new StringBuilder();
                //配方表非空
                sb.AppendFormat("select COUNT(MaterialNo) from t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                // The formula entry table is read from the connection's default database, while
                // buckets are read below through the prefixed name. Both scalars are COUNTs and so
                // never NULL, which int.Parse relies on.
                int i = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());


                //往配方加料斗
                string ALIdb = "Tanks2.AMMWS.dbo.";
                // The builder is reused, so the first query must be cleared before the second is
                // written.
                sb.Clear();
                sb.AppendFormat("select COUNT(id) from {0}t_BAS_Buckets where MaterialNo='{1}'", ALIdb, SqlText(PartNo));
                int k = int.Parse(db.ExecuteScalar(sb.ToString()).ToString());

                sb.Clear();
                // For example, i = 0 and k = 2 gives false, because the part is still assigned to
                // two buckets.
                return (i <= 0) && (k <= 0);
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// 获取物料信息
        /// </summary>
        public DataTable GetParts(PartsModel pm)
        {
            try
            {
                DB db = new DB(DBIP);
                string ALIdb = "Tanks2.AMMWS.dbo.";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag ");
                // This is an exact match on PartNo, so the table has one row per stored part with
                // that number and is empty when none match.
                sb.AppendLine(string.Format(" from {0}t_BAS_Parts where PartNo='{1}'", ALIdb, SqlText(pm.PartNo)));
               
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Takes no search input. It returns only rows with PartClass '2' or '5' and ValidFlag 1,
        /// sorted by PartNo.
        /// </summary>
        public DataTable GetParts()
        {
            try
            {
                DB db = new DB(DBIP);
                string ALIdb ="Tanks2.AMMWS.dbo.";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag ");
                sb.AppendLine(string.Format(" from {0}t_BAS_Parts ", ALIdb));
                sb.AppendLine(" where (PartClass='2' or PartClass='5') and ValidFlag=1 order by PartNo");
                

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        #endregion


    }
}
