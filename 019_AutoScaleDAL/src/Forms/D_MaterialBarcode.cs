/*
 * Reads and writes the material barcode, part, bucket and bucket stock tables through DB with SQL
 * text assembled by string formatting, and copies barcodes from the MES database. Each query
 * checks Common.Mtd.IntegratedDbMode: when it is set, table names get the LineInventory.dbo.
 * prefix and stock or bucket rows are narrowed to Common.Mtd.BU_Code and MachineID. Text values
 * are passed through SqlText before being placed in quotes. The MES methods differ: they use
 * SqlParameter and, through MesDB, a second connection. In that flow, barcodes read by
 * GetMESMaterialBarcode are filtered and inserted by AddMESMaterialBarcode, and the rows it
 * outputs are what UpdateMESMaterialBarcode marks as taken in MES.
 */
using System;
using System.Linq;
using System.Text;
using AutoScale.Model;
using dbHelper;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// Holds no state; every method opens its own DB, so instances can be created per call. Each
    /// try/catch that only rethrows with a bare throw keeps the original stack trace and behaves as
    /// if there were no catch.
    /// </summary>
    public class D_MaterialBarcode
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL or DataTable.Select
        /// literal: A'1 becomes A''1. A null stays null, and string.Format then writes it as an
        /// empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lists class-5 part barcodes whose Barcode contains mbm.Barcode and whose MaterialNo or
        /// PartName contains mbm.MaterialNo, with a computed BarcodeState.
        /// </summary>
        public DataTable GetMaterialBarcodes(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine("select t1.id,t1.Barcode,t1.MaterialNo,t2.PartName,t1.UnitBarcodeWeight,t1.ExpirationDate, ");
                    // BarcodeState is 0 for an unused barcode. A used one gets 2 only when its
                    // stock row has Validflag 0. A used barcode with no stock row has a null
                    // Validflag, fails the inner test and gets 1.
                    sb.AppendLine("CASE WHEN t1.BeUsed=1 THEN CASE WHEN t3.Validflag=0 THEN 2 ELSE 1 END ELSE 0 END BarcodeState,t1.CreateTime from t_BAS_MaterialBarcode t1 ");
                    sb.AppendLine(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    sb.AppendLine(" left join t_BAS_BucketStock t3 on t1.Barcode=t3.Barcode ");
                    // An empty or null filter gives like '%%', which matches every non-null value.
                    // The same MaterialNo text is tested against both the number and the part
                    // name.
                    sb.AppendFormat(" where t1.Barcode like '%{0}%' and (t1.MaterialNo like '%{1}%' or t2.PartName like '%{2}%')"
                        , SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), SqlText(mbm.MaterialNo) );
                    sb.AppendLine(" and t2.PartClass='5' ");
                    // BeUsed is unqualified here and resolves to t1, the only joined table shown
                    // with that column.
                    if (mbm.OnlyShowNoUsed) sb.AppendLine(" and BeUsed=0 ");
                    if (mbm.QueryByDate)
                        sb.AppendFormat(" and t1.CreateTime>='{0}' and t1.CreateTime<='{1}' ", mbm.DateFrom2,mbm.DateTo2);
                    // Sorting BarcodeState descending lists state 2, then 1, then the unused 0
                    // rows.
                    sb.Append(" Order by BarcodeState desc,Barcode,CreateTime");
                }
                else
                {
                    sb.AppendLine("select t1.id,t1.Barcode,t1.MaterialNo,t2.PartName,t1.UnitBarcodeWeight,t1.ExpirationDate, ");
                    sb.AppendLine("CASE WHEN t1.BeUsed=1 THEN CASE WHEN t3.Validflag=0 THEN 2 ELSE 1 END ELSE 0 END BarcodeState,t1.CreateTime ");                    
                    sb.AppendLine(" from LineInventory.dbo.t_BAS_MaterialBarcode t1 ");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_BucketStock t3 on t1.Barcode=t3.Barcode ");
                    // This condition sits in the join, before the where, so only this corp and
                    // machine's stock rows can match. Other machines' rows leave t3 null, which
                    // gives BarcodeState 1 for a used barcode.
                    sb.AppendLine(string.Format(" and t3.Corp='{0}' and t3.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendFormat(" where t1.Barcode like '%{0}%' and (t1.MaterialNo like '%{1}%' or t2.PartName like '%{2}%')"
                        , SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), SqlText(mbm.MaterialNo) );
                    sb.AppendLine(" and t2.PartClass='5' ");
                    if (mbm.OnlyShowNoUsed) sb.AppendLine(" and BeUsed=0  ");
                    if (mbm.QueryByDate)
                        sb.AppendFormat(" and t1.CreateTime>='{0}' and t1.CreateTime<='{1}' ", mbm.DateFrom2, mbm.DateTo2);
                    sb.AppendLine(" Order by BarcodeState desc,Barcode,CreateTime");
                }

                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when at least one row in the barcode table has exactly this barcode,
        /// whether used or not. COUNT always yields one scalar, so the parse sees a number.
        /// </summary>
        public bool IsBarcodeExsiting(MaterialBarcodeModel mbm) 
        {
            try
            {
                DB db = new DB();
                string str = string.Format("select COUNT(id) from {0}t_BAS_MaterialBarcode where Barcode='{1}'",Common.Mtd.IntegratedDbMode?"LineInventory.dbo.":string.Empty, SqlText(mbm.Barcode));
                int cnt = int.Parse(db.ExecuteScalar(str).ToString());
                return cnt>0;
            }
            catch
            {
                throw;
            }
        }

        public void AddBarcode(MaterialBarcodeModel mbm) 
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // 新增
                sb.AppendFormat("INSERT INTO {6}t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,WorkOrderNo,MaterialIssueNo) VALUES('{0}','{1}',{2},'{3:s}','{4}','{5}')",
                    SqlText(mbm.Barcode), SqlText(mbm.MaterialNo), mbm.UnitBarcodeWeight,mbm.ExpirationDate,SqlText(mbm.WorkOrderNo),SqlText(mbm.MaterialIssueNo), Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty);

                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Imports rows by column position: 0 barcode, 1 material number, 2 weight, 3 expiration
        /// date, 4 work order, 5 issue number. It returns how many rows were inserted, and a
        /// skipped row is not counted.
        /// </summary>
        public int ImportBarcode(DataTable dt,bool NeedCheckExpirationDate)
        {
            try
            {
                Common.Mtd mtd = new Common.Mtd();
                int cnt = 0;
                MaterialBarcodeModel mbm;
                PartsModel pm;
                foreach (DataRow r in dt.Rows)
                {
                    mbm = new MaterialBarcodeModel();
                    // A row whose weight text fails isFloat is skipped before anything is read, so
                    // decimal.Parse below only sees text that passed this check.
                    if (!mtd.isFloat(r[2].ToString()))
                    {
                        continue;
                    }

                    if (NeedCheckExpirationDate)
                    {
                        // With the check on, a row with a blank or non-date expiration is skipped.
                        // With it off, every barcode gets the fixed far date 9999/1/1.
                        if (!mtd.IsDate(r[3].ToString()) || string.IsNullOrWhiteSpace(r[3].ToString()))
                        {
                            continue;
                        }
                        mbm.ExpirationDate = DateTime.Parse(r[3].ToString());
                    }
                    else
                    {
                        mbm.ExpirationDate = DateTime.Parse("9999/1/1");    
                    }
                    
                    mbm.Barcode = r[0].ToString();
                    mbm.MaterialNo = r[1].ToString();
                    mbm.UnitBarcodeWeight = decimal.Parse(r[2].ToString());
                    mbm.WorkOrderNo = r[4].ToString();
                    mbm.MaterialIssueNo = r[5].ToString();

                    pm = new PartsModel();
                    pm.PartNo = r[1].ToString();
                    // Rows whose material number is not a known part are skipped. So are barcodes
                    // already in the table, which makes a repeated import insert nothing twice.
                    // Each check is one database query per row.
                    if (!new D_MaterialAndBucket().isPartNoExisting(pm))
                    {
                        continue;
                    }
                    if (this.IsBarcodeExsiting(mbm))
                    {
                        continue;
                    }

                    this.AddBarcode(mbm);
                    cnt++;
                }

                return cnt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when no used row carries this barcode. A barcode that does not exist at all
        /// also returns true.
        /// </summary>
        public bool BarcodeCanBeDelete(MaterialBarcodeModel mbm) 
        {
            try
            {
                DB db = new DB();
                string str = string.Format("select COUNT(id) from {0}t_BAS_MaterialBarcode where Barcode='{1}' and BeUsed=1", Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty,SqlText(mbm.Barcode));
                int cnt = int.Parse(db.ExecuteScalar(str).ToString());
                return cnt <= 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes every row with this barcode without checking BeUsed; BarcodeCanBeDelete is the
        /// separate query for that.
        /// </summary>
        public void DeleteBarcode(MaterialBarcodeModel mbm) 
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DELETE FROM {1}t_BAS_MaterialBarcode WHERE Barcode='{0}'"
                    , SqlText(mbm.Barcode), Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty);

                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetParts()
        {
            try
            {
                DB db = new DB();
                return db.ExecuteDataTable(string.Format("select PartNo,PartName,UnitBarcodeWeight from {0}t_BAS_Parts where ValidFlag=1 and PartClass='5' order by PartNo",Common.Mtd.IntegratedDbMode?"LineInventory.dbo.":string.Empty));
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Lists buckets and their parts. RIGHT(BucketNo,2) reads the last two characters as a
        /// number: bucket T05 gives 5 and is kept when the limit is 5 or more. Text that is not a
        /// number there makes the cast fail in SQL Server.
        /// </summary>
        public DataTable GetTankAndMaterials()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (Common.Mtd.FunctionType == 2)//秤后包装模式,不获取手工秤桶
                {
                    sb.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                    // In this mode only buckets with MachineCode above 0 and outside group MT are
                    // returned.
                    sb.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and MachineCode > 0 and BucketGroup!='MT'", Common.Mtd.MachineType));
                    if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                else if (Common.Mtd.FunctionType == 3 && Common.Mtd.MachineType == 99)//醇库管理
                {
                    sb.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                    sb.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Common.Mtd.MSBucketNum));
                    if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                else//线边称
                {
                    sb.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                    sb.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup!='MT'", Common.Mtd.MachineType));
                    // With manual-scale type 2 or higher and MSBucket set, the MT buckets up to
                    // MSBucketNum are appended with union all. Each filter appended after that
                    // applies only to the second select.
                    if (Common.Mtd.OnLineManualScaleType >= 2 && Common.Mtd.MSBucket)
                    {
                        if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                        sb.AppendLine(" union all");
                        sb.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                        sb.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Common.Mtd.MSBucketNum));
                    }
                    if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Adds a stock row with no barcode, setting Qty and SignedQty to the same weight. In
        /// integrated mode it also writes area 1 and this corp and machine.
        /// </summary>
        public void AddTankStorageWithoutBarcode(string MaterialNo, string TankNo, decimal dWt)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendFormat("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty) values('{0}','{1}',{2},{3})"
                        , SqlText(MaterialNo), SqlText(TankNo), dWt, dWt);
                }
                else
                {
                    sb.AppendFormat("insert into LineInventory.dbo.t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,AreaNo,Corp,MachineID) values('{0}','{1}',{2},{3},1,'{4}',{5})"
                        , SqlText(MaterialNo), SqlText(TankNo), dWt, dWt, Common.Mtd.BU_Code, Common.Mtd.MachineID);
                }
                DB db = new DB();
                db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lists valid class-5 parts that have no bucket. The left join plus the BucketNo is null
        /// test keeps only parts with no matching bucket row.
        /// </summary>
        public DataTable GetMSMaterials()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" select t1.PartNo MaterialNo,PartName MaterialName ");
                    sb.AppendLine(" from t_BAS_Parts t1");
                    sb.AppendLine(" left join t_BAS_Buckets t2");
                    sb.AppendLine(" on t2.PartNo = t1.PartNo");
                    sb.AppendLine(" where t1.PartClass=5 and t1.ValidFlag=1");
                    sb.AppendLine(" and t2.BucketNo is null  ");
                    sb.AppendLine(" order by t1.PartNo");
                }
                else
                {
                    sb.AppendLine(" select t1.PartNo MaterialNo,PartName MaterialName ");
                    sb.AppendLine(" from LineInventory.dbo.t_BAS_Parts t1");
                    sb.AppendLine(" left join t_BAS_Buckets t2");
                    sb.AppendLine(" on t2.PartNo = t1.PartNo");
                    // In integrated mode only this corp and machine's buckets count, so a part
                    // kept in another machine's bucket still appears.
                    sb.AppendLine(string.Format(" and t2.Corp='{0}' and t2.MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine(" where t1.PartClass=5 and t1.ValidFlag=1");
                    sb.AppendLine(" and t2.BucketNo is null ");
                    sb.AppendLine(" order by t1.PartNo");
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lists unused barcodes. MaterialBarcode joins material and barcode, so M1 and B7 give
        /// M1-B7. A null weight reads as 0 and a null expiration as 2000-1-1.
        /// </summary>
        public DataTable GetMaterialBarcode()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" select Barcode,MaterialNo,MaterialNo +'-'+ Barcode MaterialBarcode");
                    sb.AppendLine(" ,ISNULL(UnitBarcodeWeight,0) UnitBarcodeWeight,ISNULL(ExpirationDate,'2000-1-1') ExpirationDate,LotNo ");
                    sb.AppendLine(" from t_BAS_MaterialBarcode");
                    sb.AppendLine(" where BeUsed=0");
                    sb.AppendLine(" order by MaterialNo,Barcode");
                }
                else
                {
                    sb.AppendLine(" select Barcode,MaterialNo,MaterialNo +'-'+ Barcode MaterialBarcode");
                    sb.AppendLine(" ,ISNULL(UnitBarcodeWeight,0) UnitBarcodeWeight,ISNULL(ExpirationDate,'2000-1-1') ExpirationDate,LotNo ");
                    sb.AppendLine(" from LineInventory.dbo.t_BAS_MaterialBarcode");
                    sb.AppendLine(" where BeUsed=0");
                    sb.AppendLine(" order by MaterialNo,Barcode");
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds two statements: a stock insert into bucket 0 with Qty and SignedQty set to dWt,
        /// then, when a barcode is given, an update marking that barcode used. Both are passed
        /// together to ExecuteSqlTran_1.
        /// </summary>
        public void AddMSTankStorage(string MaterialNo, decimal dWt, string Barcode, string LotNo, int MachineID)
        {
            try
            {
                ArrayList sqlarray = new ArrayList();
                // 1.增加库存
                StringBuilder sb = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sb.AppendLine(" insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo) ");
                    // The values list stays open so the optional barcode and lot can follow in
                    // column order. A blank barcode or lot is written as NULL rather than as an
                    // empty string.
                    sb.AppendFormat(" values('{0}',0,{1},{1}", SqlText(MaterialNo), dWt);
                    if (!string.IsNullOrWhiteSpace(Barcode)) sb.AppendLine(string.Format(" ,'{0}'", SqlText(Barcode)));
                    else sb.AppendLine(" ,NULL");
                    if (!string.IsNullOrWhiteSpace(LotNo)) sb.AppendLine(string.Format(" ,'{0}'", SqlText(LotNo)));
                    else sb.AppendLine(" ,NULL");
                    sb.AppendLine(" )");
                    sqlarray.Add(sb.ToString());
                    // 2.条码变为已使用
                    if (!string.IsNullOrWhiteSpace(Barcode))
                    {
                        // The insert text has already been copied into sqlarray by ToString, so
                        // clearing the builder for the update does not change it.
                        sb.Clear();
                        sb.AppendLine(" update t_BAS_MaterialBarcode");
                        sb.AppendLine(" set BeUsed=1");
                        sb.AppendLine(string.Format(" where Barcode='{0}'", SqlText(Barcode)));
                        sqlarray.Add(sb.ToString());
                    }
                }
                else
                {
                    sb.AppendLine(" insert into LineInventory.dbo.t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo,AreaNo,Corp,MachineID) ");
                    sb.AppendFormat(" values('{0}',0,{1},{1}", SqlText(MaterialNo), dWt);
                    if (!string.IsNullOrWhiteSpace(Barcode)) sb.AppendLine(string.Format(" ,'{0}'", SqlText(Barcode)));
                    else sb.AppendLine(" ,NULL");
                    if (!string.IsNullOrWhiteSpace(LotNo)) sb.AppendLine(string.Format(" ,'{0}'", SqlText(LotNo)));
                    else sb.AppendLine(" ,NULL");
                    // Integrated mode fills the three extra columns in the order named above: area
                    // 1, corp, then machine.
                    sb.AppendLine(string.Format(" ,1,'{0}',{1}",Common.Mtd.BU_Code,Common.Mtd.MachineID));
                    sb.AppendLine(" )");
                    sqlarray.Add(sb.ToString());
                    // 2.条码变为已使用
                    if (!string.IsNullOrWhiteSpace(Barcode))
                    {
                        sb.Clear();
                        sb.AppendLine(" update LineInventory.dbo.t_BAS_MaterialBarcode");
                        sb.AppendLine(" set BeUsed=1");
                        sb.AppendLine(string.Format(" where Barcode='{0}'", SqlText(Barcode)));
                        sqlarray.Add(sb.ToString());
                    }
                }

                DB db = new DB();
                db.ExecuteSqlTran_1(sqlarray);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 登录时候加载物料数据: the parts list of D_MaterialAndBucket (PartNo, PartName, ValidFlag...).
        /// </summary>
        public DataTable GetMaterials()
        {
            return new D_MaterialAndBucket().GetMaterials();
        }

        /// <summary>
        /// This machine's buckets (BucketNo, PartNo...), as D_MaterialAndBucket lists them.
        /// </summary>
        public DataTable GetBuckets()
        {
            // The machine id is passed as text, taken from Common.Mtd.MachineID.
            return new D_MaterialAndBucket().GetBuckets(Common.Mtd.MachineID.ToString());
        }

        /// <summary>
        /// The MES database (MESconnstring/MESDBIP settings, as MES.D_Parts reads it).
        /// </summary>
        private static DB MesDB()
        {
            // A new DB on the MES connection settings is made on each call; nothing is cached.
            return new DB(Common.Mtd.MESconnstring, Common.Mtd.MESDBIP);
        }

        //获取机台的MES物料条码: the barcodes MES issued to the machine and not yet taken.
        public DataTable GetMESMaterialBarcode(string MachineID)
        {
            // Only rows for the given machine with BeUsed 0 are returned. The machine id is sent
            // as a parameter, not formatted into the SQL.
            return MesDB().ExecuteDataTable("select Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,LotNo from t_BAS_MaterialBarcode where MachineID=@MachineID and BeUsed=0 order by MaterialNo,Barcode",
                CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", MachineID) });
        }

        /// <summary>
        /// 添加MES物料条码: the MES barcodes whose material is a valid system part that sits in one of the
        /// machine's buckets, and that the system does not hold yet, are inserted into t_BAS_MaterialBarcode
        /// and returned in dtAddMaterialBarcode.
        /// </summary>
        public bool AddMESMaterialBarcode(DataTable dtMaterials, DataTable dtBuckets, DataTable dtMaterialBarcode, DataTable dtMESMaterialBarcode, out DataTable dtAddMaterialBarcode)
        {
            // Clone copies only the columns, so the output starts empty with the same schema as
            // the MES table.
            dtAddMaterialBarcode = dtMESMaterialBarcode.Clone();
            foreach (DataRow r in dtMESMaterialBarcode.Rows)
            {
                string materialNo = r["MaterialNo"].ToString();
                // A MES row is skipped when its material is not a part with ValidFlag 1, when no
                // bucket holds that part, or when dtMaterialBarcode already lists its barcode.
                // Example: material M1 with ValidFlag 1, a bucket holding M1, and an unlisted
                // barcode B7 is kept. The ValidFlag column is converted to an integer before the
                // compare.
                if (dtMaterials.Select(string.Format("PartNo='{0}' and Convert(ValidFlag,'System.Int32')=1", SqlText(materialNo))).Length == 0
                    || dtBuckets.Select(string.Format("PartNo='{0}'", SqlText(materialNo))).Length == 0
                    || dtMaterialBarcode.Select(string.Format("Barcode='{0}'", SqlText(r["Barcode"].ToString()))).Length > 0)
                {
                    continue;
                }
                // ImportRow copies the row's values into the output table.
                dtAddMaterialBarcode.ImportRow(r);
            }

            DB db = new DB();
            // A barcode already held (also a used one, which dtMaterialBarcode does not list) is not inserted twice.
            string sql = string.Format("INSERT INTO {0}t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,LotNo) select @Barcode,@MaterialNo,@UnitBarcodeWeight,@ExpirationDate,@LotNo where not exists(select 1 from {0}t_BAS_MaterialBarcode where Barcode=@Barcode)",
                Common.Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty);
            // Each kept row gets its own insert with values bound as parameters, so MES dates and
            // weights keep their types. The method returns true whenever no exception is thrown.
            foreach (DataRow r in dtAddMaterialBarcode.Rows)
            {
                db.ExecuteNonQuery(sql, CommandType.Text, new SqlParameter[] { new SqlParameter("@Barcode", r["Barcode"]), new SqlParameter("@MaterialNo", r["MaterialNo"]),
                    new SqlParameter("@UnitBarcodeWeight", r["UnitBarcodeWeight"]), new SqlParameter("@ExpirationDate", r["ExpirationDate"]), new SqlParameter("@LotNo", r["LotNo"]) });
            }
            return true;
        }

        //根据料仓物料更新MES物料条码: the MES barcodes of the machine that were added to the system are marked taken in MES.
        public bool UpdateMESMaterialBarcode(string MachineID, DataTable dtAddMaterialBarcode, DataTable dtMESMaterialBarcode)
        {
            // Uses the MES connection, not the system one.
            DB db = MesDB();
            foreach (DataRow r in dtAddMaterialBarcode.Rows)
            {
                // Only barcodes present in the given MES list are updated, and the update is also
                // limited to this machine's rows.
                if (dtMESMaterialBarcode.Select(string.Format("Barcode='{0}'", SqlText(r["Barcode"].ToString()))).Length == 0) continue;
                db.ExecuteNonQuery("update t_BAS_MaterialBarcode set BeUsed=1 where MachineID=@MachineID and Barcode=@Barcode",
                    CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", MachineID), new SqlParameter("@Barcode", r["Barcode"]) });
            }
            return true;
        }

        //删除MES物料条码: the MES barcodes of this machine only.
        public bool DeleteMESMaterialBarcode(string MachineID)
        {
            // Removes all MES rows of the machine, used or not, and returns true unless the call
            // throws.
            MesDB().ExecuteNonQuery("delete from t_BAS_MaterialBarcode where MachineID=@MachineID",
                CommandType.Text, new SqlParameter[] { new SqlParameter("@MachineID", MachineID) });
            return true;
        }
    }
}
