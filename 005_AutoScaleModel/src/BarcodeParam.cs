using System;

namespace AutoScale.Model
{
    /// <summary>
    /// Plain data holder: every property just reads or writes its backing field, with no validation
    /// or conversion, so callers must check values themselves.
    /// </summary>
    public class BarcodeParam
    {
        private string barcode;
        public string Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }

        private string materialNo;
        public string MaterialNo
        {
            get { return materialNo; }
            set { materialNo = value; }
        }

        /// <summary>
        /// Parameter1 to Parameter3 are non-nullable decimals, so an unset value reads as 0 and
        /// cannot be told apart from a real 0.
        /// </summary>
        private decimal parameter1;
        public decimal Parameter1
        {
            get { return parameter1; }
            set { parameter1 = value; }
        }

        private decimal parameter2;
        public decimal Parameter2
        {
            get { return parameter2; }
            set { parameter2 = value; }
        }

        private decimal parameter3;
        public decimal Parameter3
        {
            get { return parameter3; }
            set { parameter3 = value; }
        }

        /// <summary>
        /// Nullable, unlike the three parameters, so null can mean no weight was given, while 0
        /// stays a real value.
        /// </summary>
        private decimal? unitBarcodeWeight;
        public decimal? UnitBarcodeWeight
        {
            get { return unitBarcodeWeight; }
            set { unitBarcodeWeight = value; }
        }

        /// <summary>
        /// Not nullable: if never set, it reads as DateTime.MinValue.
        /// </summary>
        private DateTime expirationDate;
        public DateTime ExpirationDate
        {
            get { return expirationDate; }
            set { expirationDate = value; }
        }

        private string lotNo;
        public string LotNo
        {
            get { return lotNo; }
            set { lotNo = value; }
        }
    }
}
