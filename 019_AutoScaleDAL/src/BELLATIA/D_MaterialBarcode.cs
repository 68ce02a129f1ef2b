/*
 * Reads and maintains material barcode records in the LineInventory t_BAS_MaterialBarcode table
 * and looks up the parts and buckets they relate to, building each SQL statement as text and
 * running it through a new DB instance. Each method picks between two forms of the same statement
 * by Mtd.IntegratedDbMode: when it is false the barcode and stock tables are reached through the
 * Tanks. four-part prefix, otherwise through LineInventory.dbo. directly. The import methods walk
 * a DataTable row by row, validate each row, call IsBarcodeExsiting to skip duplicates and then
 * call AddBarcode or AddSmallMaterialBarcode, counting the inserts. Text values pass through
 * SqlText before they are placed inside quoted literals.
 */
using AutoScale.Model;
using System;
using System.Linq;
using System.Text;
using dbHelper;
using System.Data;
using Common;

namespace AutoScale.DAL.BELLATIA
{
    /// <summary>
    /// 物料条码维护
    /// </summary>
    public class D_MaterialBarcode
    {
        /// <summary>
        /// Converts the value to text and doubles every single quote so the value stays inside a
        /// '...' literal; for example O'Neil becomes O''Neil, and a null value becomes an empty
        /// string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns barcode rows filtered by the model: Barcode is matched as a substring, and
        /// MaterialNo is matched as a substring of either the material number or the part name, so
        /// an empty filter matches every row that has values in those columns.
        /// </summary>
        public DataTable GetMaterialBarcodes(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.Append("select t1.id,t1.Barcode,t1.MaterialNo,t2.PartName,t1.UnitBarcodeWeight,t1.ExpirationDate, ");
                    // BarcodeState maps BeUsed=1 to 2 and every other value, including null, to 0;
                    // the final ordering by BarcodeState descending lists used barcodes first.
                    sb.Append("CASE WHEN t1.BeUsed=1 THEN 2 ELSE 0 END BarcodeState,t1.CreateTime from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1 ");
                    sb.Append(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo  ");
                    // The PartClass='5' test on the left-joined parts table drops barcodes whose
                    // material has no part row or has a part of another class.
                    sb.AppendFormat("where t1.Barcode like '%{0}%' and (t1.MaterialNo like '%{1}%' or t2.PartName like '%{2}%')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), SqlText(mbm.MaterialNo)); sb.AppendLine(" and t2.PartClass='5'");
                    if (mbm.OnlyShowNoUsed)
                        sb.Append(" and BeUsed=0 ");
                    // Both bounds are inclusive; in this branch DateFrom2 and DateTo2 are
                    // converted to DateTime and reformatted with DBDateTimeFormat, so a value that
                    // does not convert throws before the query runs.
                    if (mbm.QueryByDate)
                        sb.AppendFormat(" and t1.CreateTime>='{0}' and t1.CreateTime<='{1}' ", Convert.ToDateTime(mbm.DateFrom2).ToString(DateFormatConst.DBDateTimeFormat), Convert.ToDateTime(mbm.DateTo2).ToString(DateFormatConst.DBDateTimeFormat));
                    sb.Append(" Order by BarcodeState desc,Barcode,CreateTime");
                }
                else
                {
                    sb.Append("select t1.id,t1.Barcode,t1.MaterialNo,t2.PartName,t1.UnitBarcodeWeight,t1.ExpirationDate, ");
                    sb.Append("CASE WHEN t1.BeUsed=1 THEN 2 ELSE 0 END BarcodeState,t1.CreateTime from LineInventory.dbo.t_BAS_MaterialBarcode t1 ");
                    sb.Append(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    sb.AppendFormat("where t1.Barcode like '%{0}%' and (t1.MaterialNo like '%{1}%' or t2.PartName like '%{2}%')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), SqlText(mbm.MaterialNo)); sb.AppendLine(" and t2.PartClass='5'");
                    if (mbm.OnlyShowNoUsed)
                        sb.Append(" and BeUsed=0 ");
                    // In this branch the date values are quoted as given, so their text form must
                    // already be something SQL Server accepts for comparison with CreateTime.
                    if (mbm.QueryByDate)
                        sb.AppendFormat(" and t1.CreateTime>='{0}' and t1.CreateTime<='{1}' ", SqlText(mbm.DateFrom2), SqlText(mbm.DateTo2));
                    sb.Append(" Order by BarcodeState desc,Barcode,CreateTime");
                }
                DB m_db = new DB();
                return m_db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 条码是否已存在
        /// </summary>
        /// <param name="mbm"></param>
        /// <returns></returns>
        public bool IsBarcodeExsiting(MaterialBarcodeModel mbm)
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // True when at least one row has exactly this barcode; the scalar count is
                    // turned into text and parsed back to int before the comparison.
                    return int.Parse(new DB().ExecuteScalar("select COUNT(id) from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode where Barcode='" + SqlText(mbm.Barcode) + "'").ToString()) > 0;
                }
                else
                {
                    return int.Parse(new DB().ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_MaterialBarcode where Barcode='" + SqlText(mbm.Barcode) + "'").ToString()) > 0;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Inserts one barcode row that includes the work order and material issue numbers;
        /// UnitBarcodeWeight is written unquoted as a number and ExpirationDate as DBDateTimeFormat
        /// text. It does no duplicate check of its own, which is why ImportBarcode calls
        /// IsBarcodeExsiting first.
        /// </summary>
        public void AddBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat("INSERT INTO Tanks.LineInventory.dbo.t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,WorkOrderNo,MaterialIssueNo) VALUES('{0}','{1}',{2},'{3}','{4}','{5}')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), mbm.UnitBarcodeWeight, mbm.ExpirationDate.ToString(DateFormatConst.DBDateTimeFormat), SqlText(mbm.WorkOrderNo), SqlText(mbm.MaterialIssueNo));
                }
                else
                {
                    sb.AppendFormat("INSERT INTO LineInventory.dbo.t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,WorkOrderNo,MaterialIssueNo) VALUES('{0}','{1}',{2},'{3}','{4}','{5}')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), mbm.UnitBarcodeWeight, mbm.ExpirationDate.ToString(DateFormatConst.DBDateTimeFormat), SqlText(mbm.WorkOrderNo), SqlText(mbm.MaterialIssueNo));
                }
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Same insert as AddBarcode but without WorkOrderNo and MaterialIssueNo, so those columns
        /// receive whatever the table supplies for omitted columns.
        /// </summary>
        public void AddSmallMaterialBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat("INSERT INTO Tanks.LineInventory.dbo.t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate) VALUES('{0}','{1}',{2},'{3}')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), mbm.UnitBarcodeWeight, mbm.ExpirationDate.ToString(DateFormatConst.DBDateTimeFormat));
                }
                else
                {
                    sb.AppendFormat("INSERT INTO LineInventory.dbo.t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate) VALUES('{0}','{1}',{2},'{3}')", SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), mbm.UnitBarcodeWeight, mbm.ExpirationDate.ToString(DateFormatConst.DBDateTimeFormat));
                }
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Imports rows laid out as barcode, material number, weight, expiration date, work order
        /// number and material issue number in columns 0 to 5, and returns how many rows were
        /// inserted; rows that fail a check are skipped without being reported. Each insert runs on
        /// its own, so an exception partway through leaves earlier rows in the table and propagates
        /// to the caller.
        /// </summary>
        public int ImportBarcode(DataTable dt, bool NeedCheckExpirationDate)
        {
            try
            {
                Mtd m_mtd = new Mtd();
                int successAdd = 0;
                foreach (DataRow row in dt.Rows)
                {
                    MaterialBarcodeModel mbm = new MaterialBarcodeModel();

                    // A weight that fails isFloat skips the row before any other column is read.
                    if (!m_mtd.isFloat(row[2].ToString()))
                    {
                        continue;
                    }
                    else
                    {
                        if (NeedCheckExpirationDate)
                        {
                            // With the check on, a blank or non-date expiration skips the row;
                            // with it off, every row gets 9999/1/1 as its expiration date.
                            if (!m_mtd.IsDate(row[3].ToString()) || string.IsNullOrWhiteSpace(row[3].ToString()))
                            {
                                continue;
                            }
                            mbm.ExpirationDate = DateTime.Parse(row[3].ToString());
                        }
                        else
                        {
                            mbm.ExpirationDate = DateTime.Parse("9999/1/1");
                        }
                        mbm.Barcode = row[0].ToString();
                        mbm.MaterialNo = row[1].ToString();
                        mbm.UnitBarcodeWeight = decimal.Parse(row[2].ToString());

                        mbm.WorkOrderNo = row[4].ToString();
                        mbm.MaterialIssueNo = row[5].ToString();

                        //判断物料号存不存在
                        PartsModel pm = new PartsModel();
                        pm.PartNo = row[1].ToString();
                        // Rows whose material number has no part record, as reported by
                        // D_MaterialAndTanks, are skipped.
                        if (!new D_MaterialAndTanks().isPartNoExisting(pm))
                        {
                            continue;
                        }
                        //条码已存在
                        if (IsBarcodeExsiting(mbm))
                        {
                            continue;
                        }

                        // Reached only after the weight, date, part and duplicate checks pass; a
                        // barcode repeated within the same table is inserted once, because its
                        // second occurrence finds the first already in the database.
                        AddBarcode(mbm);
                        successAdd++;
                    }
                }
                return successAdd;
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Same row loop as ImportBarcode, but it reads only columns 0 to 3, does not check that
        /// the material exists, and inserts through AddSmallMaterialBarcode.
        /// </summary>
        public int ImportSmallMaterialBarcode(DataTable dt, bool NeedCheckExpirationDate)
        {
            try
            {
                Mtd m_mtd = new Mtd();
                int successAdd = 0;
                foreach (DataRow row in dt.Rows)
                {
                    MaterialBarcodeModel mbm = new MaterialBarcodeModel();

                    if (!m_mtd.isFloat(row[2].ToString()))
                    {
                        continue;
                    }
                    else
                    {
                        if (NeedCheckExpirationDate)
                        {
                            if (!m_mtd.IsDate(row[3].ToString()) || string.IsNullOrWhiteSpace(row[3].ToString()))
                            {
                                continue;
                            }
                            mbm.ExpirationDate = DateTime.Parse(row[3].ToString());
                        }
                        else
                        {
                            mbm.ExpirationDate = DateTime.Parse("9999/1/1");
                        }
                        mbm.Barcode = row[0].ToString();
                        mbm.MaterialNo = row[1].ToString();
                        mbm.UnitBarcodeWeight = decimal.Parse(row[2].ToString());


                        //条码已存在
                        if (IsBarcodeExsiting(mbm))
                        {
                            continue;
                        }

                        AddSmallMaterialBarcode(mbm);
                        successAdd++;
                    }
                }
                return successAdd;
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// True when no row with this barcode has BeUsed=1, which includes a barcode that does not
        /// exist at all.
        /// </summary>
        public bool BarcodeCanBeDelete(MaterialBarcodeModel mbm)
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    return int.Parse(new DB().ExecuteScalar("select COUNT(id) from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode where Barcode='" + SqlText(mbm.Barcode) + "' and BeUsed=1").ToString()) <= 0;
                }
                else
                {
                    return int.Parse(new DB().ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_MaterialBarcode where Barcode='" + SqlText(mbm.Barcode) + "' and BeUsed=1").ToString()) <= 0;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Deletes every row carrying this barcode and does no usage check of its own;
        /// BarcodeCanBeDelete answers that question separately.
        /// </summary>
        public void DeleteBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat("DELETE FROM Tanks.LineInventory.dbo.t_BAS_MaterialBarcode WHERE Barcode='{0}'", SqlText(mbm.Barcode));
                }
                else
                {
                    sb.AppendFormat("DELETE FROM LineInventory.dbo.t_BAS_MaterialBarcode WHERE Barcode='{0}'", SqlText(mbm.Barcode));
                }
                DB m_DB = new DB();
                m_DB.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 物料信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetParts()
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // Lists active parts (ValidFlag=1) of class 2 or 5 ordered by part number; in
                    // this branch t_BAS_Parts is read without a database prefix.
                    return new DB().ExecuteDataTable("select PartNo,PartName,UnitBarcodeWeight from t_BAS_Parts where ValidFlag=1 and PartClass in ('2','5') order by PartNo");
                }
                else
                {
                    return new DB().ExecuteDataTable("select PartNo,PartName,UnitBarcodeWeight from LineInventory.dbo.t_BAS_Parts where ValidFlag=1 and PartClass in ('2','5') order by PartNo");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// AreaNo is parsed to int and embedded as a number, so non-numeric text throws
        /// FormatException before any query runs; the left join keeps buckets whose material has no
        /// part row, giving them a null PartName.
        /// </summary>
        public DataTable GetTankAndMaterials(string AreaNo)
        {
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    return new DB().ExecuteDataTable("select BucketNo,MaterialNo,t2.PartName from t_BAS_Buckets t1 left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo where AreaNo=" + int.Parse(AreaNo) + " order by BucketNo");
                }
                else
                {
                    return new DB().ExecuteDataTable("select BucketNo,MaterialNo,t2.PartName from LineInventory.dbo.t_BAS_Buckets t1 left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo where AreaNo=" + int.Parse(AreaNo) + " order by BucketNo");
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Adds one stock row for a bucket with Qty and SignedQty both set to dWt; the
        /// integrated-mode insert also writes MachineID 0.
        /// </summary>
        public void AddMaterialStockByManual(int AreaNo, string MaterialNo, string BucketNo, decimal dWt)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat("insert into Tanks.LineInventory.dbo.t_BAS_BucketStock(MaterialNo,AreaNo,BucketNo,Qty,SignedQty) values('{0}',{1},'{2}',{3},{4})", SqlText(MaterialNo), AreaNo, SqlText(BucketNo), dWt, dWt);
                }
                else
                {
                    sb.AppendFormat("insert into LineInventory.dbo.t_BAS_BucketStock(MachineID,MaterialNo,AreaNo,BucketNo,Qty,SignedQty) values(0,'{0}',{1},'{2}',{3},{4})", SqlText(MaterialNo), AreaNo, SqlText(BucketNo), dWt, dWt);
                }
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// True when a row matches both barcode and material number. When rubberCheckModel is
        /// present, Rescan false also requires the barcode to be unused, and ExpirationDate true
        /// requires an expiration day later than today: datediff(day, ExpirationDate, GETDATE()) is
        /// -1 for tomorrow and passes, but 0 for today and fails. A null rubberCheckModel checks
        /// only that the row exists.
        /// </summary>
        public bool CheckRubberScaleBarcode(AutoScale.Model.BELLATIA.MaterialBarcodeModel materialBarcodeModel)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Empty in integrated mode, so the table resolves on the current server; otherwise
                // the Tanks. prefix forms a four-part name.
                string dBllink = Mtd.IntegratedDbMode ? string.Empty : "Tanks.";
                sb.AppendLine($"  select count(1) from {dBllink}[LineInventory].[dbo].[t_BAS_MaterialBarcode] ");
                sb.AppendLine($"  where [Barcode]='{SqlText(materialBarcodeModel.Barcode)}' ");
                sb.AppendLine($"  and [MaterialNo]='{SqlText(materialBarcodeModel.MaterialNo)}' ");
                if (materialBarcodeModel.rubberCheckModel != null)
                {
                    if (!materialBarcodeModel.rubberCheckModel.Rescan)
                    {
                        sb.AppendLine($"  and [BeUsed]=0 ");
                    }
                    if (materialBarcodeModel.rubberCheckModel.ExpirationDate)
                    {
                        sb.AppendLine($"  and datediff(day,[ExpirationDate],GETDATE())<0 ");
                    }
                }
                // count(1) yields an int, so the scalar is unboxed directly.
                int data = (int)new DB().ExecuteScalar(sb.ToString());
                if (data > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Marks matching rows as used and returns true when at least one row changed. Unlike the
        /// other methods, it catches any exception and reports it as false, the same result as when
        /// no row matches.
        /// </summary>
        public bool UpdateRubberScaleBarcode(AutoScale.Model.BELLATIA.MaterialBarcodeModel materialBarcodeModel)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (!Mtd.IntegratedDbMode)
                {
                    // Outside integrated mode the update goes through OpenQuery on Tanks, whose
                    // remote query is itself a quoted string, so values are escaped twice: O'K
                    // becomes O''''K in the outer text, which the outer literal reads as O''K and
                    // the remote query as O'K.
                    sb.AppendLine($" update  OpenQuery(Tanks, ");
                    sb.AppendLine($" 'select BeUsed from [LineInventory].[dbo].[t_BAS_MaterialBarcode] ");
                    sb.Append($" where Barcode=''{SqlText(SqlText(materialBarcodeModel.Barcode))}''  ");
                    sb.Append($" and [MaterialNo]=''{SqlText(SqlText(materialBarcodeModel.MaterialNo))}'' ') ");
                    sb.AppendLine($" set BeUsed=1 ");
                }
                else
                {
                    sb.AppendLine($" update [LineInventory].[dbo].[t_BAS_MaterialBarcode] set BeUsed=1 " +
                        $" where Barcode='{SqlText(materialBarcodeModel.Barcode)}' and MaterialNo='{SqlText(materialBarcodeModel.MaterialNo)}' ");
                }
                int data = new DB().ExecuteNonQuery(sb.ToString());
                if (data > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
