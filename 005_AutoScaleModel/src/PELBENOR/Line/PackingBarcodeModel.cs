/*
 * Carries one scanned packing barcode with its time, pallet number, SerialNumber and FactoryType
 * strings and line code, as plain get/set properties with no validation or change notification.
 * Every field starts as an empty string.
 */
namespace AutoScale.Model.PELBENOR.Line
{
    public class PackingBarcodeModel
    {
        private string _BarcodeData = "";
        /// <summary>
        /// 条码数据
        /// </summary>
        public string BarcodeData
        {
            get { return _BarcodeData; }
            set { _BarcodeData = value; }
        }

        /// <summary>
        /// BarcodeTime is kept as a string, so its format is whatever the caller writes, and no
        /// date parsing happens here.
        /// </summary>
        private string _BarcodeTime = "";
        /// <summary>
        /// 条码时间
        /// </summary>
        public string BarcodeTime
        {
            get { return _BarcodeTime; }
            set { _BarcodeTime = value; }
        }

        private string _PalletNo = "";
        /// <summary>
        /// 栈板号
        /// </summary>
        public string PalletNo
        {
            get { return _PalletNo; }
            set { _PalletNo = value; }
        }

        private string _SerialNumber = "";
        /// <summary>
        /// 一前印
        /// </summary>
        public string SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }

        private string _FactoryType = "";
        /// <summary>
        /// 出厂印
        /// </summary>
        public string FactoryType
        {
            get { return _FactoryType; }
            set { _FactoryType = value; }
        }

        /// <summary>
        /// LineNo is a string here, while DataCollectionModel identifies the line with an integer
        /// LineID.
        /// </summary>
        private string _LineNo = "";
        /// <summary>
        /// 产线编码
        /// </summary>
        public string LineNo
        {
            get { return _LineNo; }
            set { _LineNo = value; }
        }
    }
}
