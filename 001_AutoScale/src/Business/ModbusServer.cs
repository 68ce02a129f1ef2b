using System.Configuration;
using ModbusTCP.DORRIVIO;

namespace AutoScale.Business
{
    /// <summary>
    /// The station's Modbus TCP server: 024's mbtServer, started once by App_Startup. Another machine
    /// reads the station's points from it, and its custom function code 0x41 asks the station window
    /// to refresh its work orders.
    /// </summary>
    public class ModbusServer
    {
        public enum PointType
        {
            寄存器模式 = 0,
            OPCCOM口模式 = 1
        }

        public delegate void CustomFunCodeRefreshWOArgs();
        /// <summary>
        /// Raised on the client's receive thread for each 0x41 frame.
        /// </summary>
        public static event CustomFunCodeRefreshWOArgs CustomFunCodeRefreshWOEvent;

        /// <summary>
        /// The mode the server was started in.
        /// </summary>
        public static PointType Mode { get; private set; }
        public static mbtServer Server { get; private set; }

        /// <summary>
        /// Listens on ModbusServerIP:ModbusServerPort from App.config (all addresses and port 502 when
        /// they are missing). A socket error reaches the caller.
        /// </summary>
        public static void StartModbusTcpServer(int pointType)
        {
            Mode = (PointType)pointType;
            string port = ConfigurationManager.AppSettings["ModbusServerPort"];
            Server = new mbtServer(ConfigurationManager.AppSettings["ModbusServerIP"] ?? "", string.IsNullOrWhiteSpace(port) ? 502 : int.Parse(port));
            Server.CustomFunCodeRefreshWOEvent += () =>
            {
                if (CustomFunCodeRefreshWOEvent != null)
                    CustomFunCodeRefreshWOEvent();
            };
            Server.RunSocketServer();
        }
    }
}
