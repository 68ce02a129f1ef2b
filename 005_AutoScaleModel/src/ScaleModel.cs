using System;

namespace AutoScale.Model
{
    /// <summary>
    /// ScaleModel，긍뵀狼픙뙈係숭
    /// </summary>
    public class ScaleModel
    {
        /// <summary>
        /// 눈왯貢，츰냔
        /// </summary>
        public string PortName
        {
            // Defaults give the common 9600 baud, 8 data bits, no parity, 1 stop bit setup on COM1
            // when nothing is configured.
            get { return _PortName; }
            set { _PortName = value; }
        }

        /// <summary>
        /// 눈왯貢，꺅쪽쪽댕
        /// </summary>
        public Int32 BaudRate
        {
            get { return _BaudRate; }
            set { _BaudRate = value; }
        }

        /// <summary>
        /// 눈왯貢，쑵蹶貫零
        /// </summary>
        public Int32 Parity
        {
            // Stored as an int, so it must be cast to the serial port's Parity enum when opening
            // the port; 0 maps to no parity there.
            get { return _Parity; }
            set { _Parity = value; }
        }

        /// <summary>
        /// 눈왯貢，鑒앴貫댕
        /// </summary>
        public Int32 DataBits
        {
            get { return _DataBits; }
            set { _DataBits = value; }
        }

        /// <summary>
        /// 눈왯貢，綾貫貫댕
        /// </summary>
        public Int32 StopBits
        {
            // Also held as an int for casting to the StopBits enum, where 1 means one stop bit and
            // 0 is not accepted for opening a port.
            get { return _StopBits; }
            set { _StopBits = value; }
        }

        /// <summary>
        /// 눈왯貢，츰냔
        /// </summary>
        private string _PortName = "COM1";

        /// <summary>
        /// 눈왯貢，꺅쪽쪽댕
        /// </summary>
        private Int32 _BaudRate = 9600;

        /// <summary>
        /// 눈왯貢，쑵蹶貫零
        /// </summary>
        private Int32 _Parity = 0;

        /// <summary>
        /// 눈왯貢，鑒앴貫댕
        /// </summary>
        private Int32 _DataBits = 8;

        /// <summary>
        /// 눈왯貢，綾貫貫댕
        /// </summary>
        private Int32 _StopBits = 1;
    }
}
