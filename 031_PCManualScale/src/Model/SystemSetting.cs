/*
 * Groups the program's configuration: the barcode scan check settings, serial port settings for
 * the barcode reader, large scale, small scale and PLC, the communication mode codes of the scale
 * and the signal panel, and the barcode split rule. The objects and codes are stored as given,
 * with no validation. The serial port and check settings are null until assigned. The split
 * character and the two position numbers are public fields with built-in defaults.
 */
using System.IO.Ports;

namespace PCManualScale.Model
{
    /// <summary>
    /// 系统配置类(2013-11-06)
    /// </summary>
    public class SystemSetting
    {
        /// <summary>
        /// 二维码扫描校验设置 Add 2016-11-11
        /// </summary>
        private ScanBarcodeCheckModel _ScanBarcodeCheck;
        public ScanBarcodeCheckModel ScanBarcodeCheck
        {
            get { return _ScanBarcodeCheck; }
            set { _ScanBarcodeCheck = value; }
        }

       /// <summary>
        /// 条码通讯设置
       /// </summary>
        private SerialPortModel _BarcodeSerialPort;
        public SerialPortModel BarcodeSerialPort
        {
            get { return _BarcodeSerialPort; }
            set { _BarcodeSerialPort = value; }
        }

        /// <summary>
        ///  称量机接口协议选择:9600,n,8,1
        /// </summary>
        private SerialPortModel _ScaleSerialPort;
        public SerialPortModel ScaleSerialPort
        {
            get { return _ScaleSerialPort; }
            set { _ScaleSerialPort = value; }
        }

        /// <summary>
        ///  小称称量机接口协议选择:9600,n,8,1
        /// </summary>
        private SerialPortModel _SmallScaleSerialPort;
        public SerialPortModel SmallScaleSerialPort
        {
            get { return _SmallScaleSerialPort; }
            set { _SmallScaleSerialPort = value; }
        }

        /// <summary>
        /// PLC通道接口协议选择:9600,n,8,1
        /// </summary>
        private SerialPortModel _PLCSerialPort;
        public SerialPortModel PLCSerialPort
        {
            get { return _PLCSerialPort; }
            set { _PLCSerialPort = value; }
        }

        /// <summary>
        /// 称量机通讯方式 0:ASCII 1:RS422
        /// </summary>
        private int _ScaleCommType;
        /// <summary>
        /// Plain int, so codes other than 0 and 1 are accepted; the default 0 selects ASCII
        /// according to the comment above.
        /// </summary>
        public int ScaleCommType
        {
            get { return _ScaleCommType; }
            set { _ScaleCommType = value; }
        }

        /// <summary>
        /// 信号盘通讯方式 0:HID-USB 1:RS232
        /// </summary>
        private int _IOCommType;
        /// <summary>
        /// Defaults to 0, which the comment above maps to HID-USB.
        /// </summary>
        public int IOCommType
        {
            get { return _IOCommType; }
            set { _IOCommType = value; }
        }

        /// <summary>
        /// BarCode分隔符(2013-11-28)
        /// </summary>
        public char SubSplit = '|';

        /// <summary>
        /// 料号序位(2013-11-28)
        /// </summary>
        public int MaterialNoNum = 1;

        /// <summary>
        /// 批次序位(2013-11-28)
        /// </summary>
        public int LotNoNum = 2;
    }
}
