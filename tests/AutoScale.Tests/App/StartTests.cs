using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AutoScale;
using AutoScale.Business;
using AutoScale.Business.Common.SystemClass;
using Xunit;

namespace AutoScale.Tests.App
{
    /// <summary>
    /// 001's start as far as it runs without WPF. App_Startup is the handler of a WPF Application,
    /// which Mono cannot host, so its reading of App.config into Mtd and its choice of window are not
    /// reached here; what it starts and reads beside them runs in an AppDomain whose config is the one
    /// under test.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Deriving from MarshalByRefObject makes these calls run inside the created domain. That
        /// means SysteSetting and ModbusServer read that domain's temporary config, not the test
        /// runner's.
        /// </summary>
        public class Station : MarshalByRefObject
        {
            public string Settings()
            {
                try
                {
                    // The settings are read on first use, so a bad config value fails here rather
                    // than when the domain is created.
                    return SysteSetting.MachineNum + "|" + SysteSetting.ContinuousProduction + "|" + SysteSetting.MachineID + "|" + SysteSetting.PrintBarcode;
                }
                catch (Exception ex)
                {
                    // Only the exception's type name is returned, so the test can compare a plain
                    // string across the domain boundary.
                    return ex.GetType().Name;
                }
            }

            public bool ModbusRefresh(int port)
            {
                var refreshed = new ManualResetEvent(false);
                // The handler is attached before the server starts, so a refresh raised right
                // after the frame arrives cannot be missed.
                ModbusServer.CustomFunCodeRefreshWOEvent += () => refreshed.Set();
                ModbusServer.StartModbusTcpServer((int)ModbusServer.PointType.寄存器模式);
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        // MBAP (transaction 1, protocol 0, length 6, unit 1), function 0x41, 4 bytes
                        byte[] frame = { 0, 1, 0, 0, 0, 6, 1, 0x41, 0, 0, 0, 0 };
                        client.GetStream().Write(frame, 0, frame.Length);
                        // This waits up to 4 s. False means function 0x41 never raised
                        // CustomFunCodeRefreshWOEvent.
                        return refreshed.WaitOne(4000);
                    }
                }
                finally
                {
                    // The server is stopped even on failure, so its port is released before the
                    // domain is unloaded.
                    ModbusServer.Server.StopSocketServer();
                }
            }
        }

        private static T InDomain<T>(string appSettings, Func<Station, T> run)
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings>" + appSettings + "</appSettings></configuration>");
            // The ConfigurationFile setting makes appSettings in the new domain come from the
            // temporary file alone.
            AppDomain domain = AppDomain.CreateDomain("station", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                return run((Station)domain.CreateInstanceAndUnwrap(typeof(Station).Assembly.FullName, typeof(Station).FullName));
            }
            finally
            {
                // The domain is unloaded before the config file is deleted.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port. The probe is stopped so that the Modbus
            // server can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void ModbusServerRefreshesTheWorkOrdersOnFunctionCode41()
        {
            int port = FreePort();
            Assert.True(InDomain("<add key=\"ModbusServerIP\" value=\"127.0.0.1\"/><add key=\"ModbusServerPort\" value=\"" + port + "\"/>",
                s => s.ModbusRefresh(port)));
        }

        [Fact]
        public void StationSettingsComeFromTheConfig()
        {
            Assert.Equal((int)MachineNumName.双机双机架 + "|True|3|True", InDomain("<add key=\"MachineNum\" value=\"2\"/><add key=\"ContinuousProduction\" value=\"Y\"/>"
                + "<add key=\"MachineID\" value=\"3\"/><add key=\"PrintBarcode\" value=\"Y\"/>", s => s.Settings()));
            // With no keys at all, each setting falls back to its default.
            Assert.Equal((int)MachineNumName.单机 + "|False|1|False", InDomain("", s => s.Settings()));
            // A MachineNum that is not a number fails the settings class's type initializer.
            Assert.Equal("TypeInitializationException", InDomain("<add key=\"MachineNum\" value=\"two\"/>", s => s.Settings()));
        }
    }
}
