/*
 * Carries one barcode record of a material: id, barcode text, material number, unit weight,
 * expiry, used flag and creation time. It also carries fields that act only as query filters (date
 * range, unused-only, by-date switch, work order and issue number) and an attached
 * ScanBarcodeCheckModel. Every property only reads or writes its backing field, with no checks and
 * no change notification. Defaults are false for both flags, null for the unit weight and the
 * check model, and the construction time for CreateTime.
 */
using System;

namespace PCManualScale.Model
{
    /// <summary>
    /// 物料Barcode流水表-Model层(对应表T_C_MaterialBarcode)
    /// </summary>
    public class MaterialBarcodeModel
    {
        private int _id;
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        private string _barcode;
        public string Barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                _barcode = value;
            }
        }

        /// <summary>
        /// 二维码是否有过期日期-1为有，默认为0
        /// </summary>
        private bool _barcodeShelfLife = false;
        public bool BarcodeShelfLife
        {
            get
            {
                return _barcodeShelfLife;
            }
            set
            {
                _barcodeShelfLife = value;
            }
        }

        private string _materialno;
        public string MaterialNo
        {
            get
            {
                return _materialno;
            }
            set
            {
                _materialno = value;
            }
        }

        /// <summary>
        /// Nullable, so a record can exist without a unit weight; it stays null until assigned.
        /// </summary>
        private decimal? _unitbarcodeweight;
        public decimal? UnitBarcodeWeight
        {
            get
            {
                return _unitbarcodeweight;
            }
            set
            {
                _unitbarcodeweight = value;
            }
        }

        /// <summary>
        /// Auto-property with no initializer, so it holds DateTime.MinValue until a value is set;
        /// BarcodeShelfLife is a separate flag.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// New records start as not used.
        /// </summary>
        private bool _beused = false;
        public bool BeUsed
        {
            get
            {
                return _beused;
            }
            set
            {
                _beused = value;
            }
        }

        /// <summary>
        /// Set to the local time when the object is constructed, so a new record carries its
        /// creation moment unless a loaded value overwrites it.
        /// </summary>
        private DateTime _createtime = DateTime.Now;
        public DateTime CreateTime
        {
            get
            {
                return _createtime;
            }
            set
            {
                _createtime = value;
            }
        }

        /// <summary>
        /// 物料名称 always：不放入数据库
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 日期范围-查询开始：YYYY-MM-DD add 2016-11-11
        /// </summary>
        public string DateFrom { get; set; }

        /// <summary>
        /// 日期范围-查询结束：YYYY-MM-DD add 2016-11-11
        /// </summary>
        public string DateTo { get; set; }

        /// <summary>
        /// 只显示未使用 add 2016-11-11
        /// </summary>
        public bool OnlyShowNoUsed { get; set; }

        /// <summary>
        /// 是否按日期查询 add 2016-11-11
        /// </summary>
        public bool QueryByDate { get; set; }

        /// <summary>
        /// 工单号 add 2016-11-11
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 领料单号 add 2016-11-11
        /// </summary>
        public string MaterialIssueNo { get; set; }

        /// <summary>
        /// add 2016-11-15
        /// </summary>
        private ScanBarcodeCheckModel _barcodeCheckModel;
        /// <summary>
        /// Null until assigned; callers reading it must handle the unset case.
        /// </summary>
        public ScanBarcodeCheckModel barcodeCheckModel
        {
            get { return _barcodeCheckModel; }
            set { _barcodeCheckModel = value; }
        }
    }
   
}
