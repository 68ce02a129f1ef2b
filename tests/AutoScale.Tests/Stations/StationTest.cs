using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using AutoScale.Tests.DeviceService;
using AutoScale.Tests.Forms;
using AutoScale.Tests.Foundation;
using Mtd = Common.Mtd;

namespace AutoScale.Tests.Stations
{
    /// <summary>
    /// A station's business classes in an AppDomain of their own (the device map, the label layouts and the
    /// settings are read once per domain), with the files 001 ships beside the exe: DeviceSettings.xml pointed
    /// at a Fatek peer that answers the PC's handshakes, App.config (as AutoScale.exe.config) at the SQL peer,
    /// PrintSettings.xml and XML/ScaleParam.xml as they are. The scale is on a pty pair and the printer
    /// stand-in writes to Labels.
    /// </summary>
    public abstract class StationTest : PeerDatabaseTest
    {
        protected static readonly string Shipped = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../001_AutoScale"));
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        protected readonly FatekPeer plc = new FatekPeer();
        protected readonly PtyPair scale = new PtyPair();
        protected readonly string Labels = Path.GetTempFileName();
        private readonly AppDomain domain;
        private volatile bool stop, weighing;
        private volatile int grams, tare;

        protected StationTest()
        {
            File.WriteAllText(Path.Combine(Bin, "DeviceSettings.xml"), File.ReadAllText(Path.Combine(Shipped, "DeviceSettings.xml")).Replace("Port=\"500\"", "Port=\"" + plc.Port + "\""));
            File.Copy(Path.Combine(Shipped, "PrintSettings.xml"), Path.Combine(Bin, "PrintSettings.xml"), true);
            Directory.CreateDirectory(Path.Combine(Bin, "XML"));
            File.Copy(Path.Combine(Shipped, "XML/ScaleParam.xml"), Path.Combine(Bin, "XML/ScaleParam.xml"), true);
            string config = Path.Combine(Bin, "AutoScale.exe.config");
            // the shipped settings, with the database of the one PeerDatabaseTest wrote
            string text = File.ReadAllText(Path.Combine(Shipped, "App.config")), pointed = File.ReadAllText(config);
            foreach (string key in new[] { "DBIP", "connstring" })
                text = Regex.Replace(text, "key=\"" + key + "\" value=\"[^\"]*\"", Regex.Match(pointed, "key=\"" + key + "\" value=\"[^\"]*\"").Value);
            File.WriteAllText(config, text);
            Environment.SetEnvironmentVariable("TSCLIB_OUT", Labels);
            domain = AppDomain.CreateDomain("station", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = config });
            new Thread(() =>
            {
                while (!stop)
                {
                    Station s = station as Station;
                    if (weighing && s != null)
                    {
                        // a "T" from the station tares: later readings are net of the weight on the scale now
                        if (scale.Device.BytesToRead > 0 && scale.Device.ReadExisting().Contains("T"))
                            tare = grams;
                        int net = grams - tare;
                        scale.Device.Write((net < 0 ? "- " : "+ ") + Math.Abs(net) + " g\r");
                        s.Raise();
                    }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true }.Start();
        }

        public override void Dispose()
        {
            stop = true;
            Thread.Sleep(200);
            plc.Dispose();
            scale.Dispose();
            Unload(domain);
            File.Delete(Path.Combine(Bin, "DeviceSettings.xml"));
            File.Delete(Labels);
            Environment.SetEnvironmentVariable("TSCLIB_OUT", null);
            base.Dispose();
        }

        /// <summary>
        /// Unloads a station's domain, waiting at most 10 s: Mono's unload waits for the domain's queued pool
        /// work, which a pool held by the stations' polling loops may never run.
        /// </summary>
        internal static void Unload(AppDomain domain)
        {
            Thread unload = new Thread(() => { try { AppDomain.Unload(domain); } catch (CannotUnloadAppDomainException) { } }) { IsBackground = true };
            unload.Start();
            unload.Join(10000);
        }

        private object station;

        /// <summary>The one station object of this test, made in its domain.</summary>
        protected T InDomain<T>() where T : Station
        {
            if (station == null)
                station = domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
            return (T)station;
        }

        /// <summary>The scale holds this weight (g) from now on and reads it, less its tare, every 100 ms.</summary>
        protected void Weigh(int grams, int holdMs)
        {
            this.grams = grams;
            weighing = true;
            Thread.Sleep(holdMs);
        }

        /// <summary>
        /// The PLC of a device service answers each PC request handshake of DeviceSettings.xml (Receive and
        /// Complete follow Start and Request) until the test ends.
        /// </summary>
        protected void AnswerHandshakes(string service)
        {
            var groups = XDocument.Load(Path.Combine(Shipped, "DeviceSettings.xml")).Descendants("DeviceService")
                .Single(s => (string)s.Attribute("Name") == service).Elements("Group")
                .Select(g => g.Elements("Device").ToDictionary(d => (string)d.Attribute("Title"), d => (string)d.Attribute("IO_Address")))
                .Where(g => g.ContainsKey("Start") && g.ContainsKey("Complete")).ToList();
            new Thread(() =>
            {
                while (!stop)
                {
                    foreach (var g in groups)
                        plc.Points[g["Receive"]] = plc.Points[g["Complete"]] = Point(g["Start"]) == "1" && Point(g["Request"]) == "1" ? "1" : "0";
                    Thread.Sleep(20);
                }
            }) { IsBackground = true }.Start();
        }

        protected string Point(string address)
        {
            string v;
            return plc.Points.TryGetValue(address, out v) ? v : null;
        }

        /// <summary>The values the PC wrote to a register, in order (series and mixed writes).</summary>
        protected List<string> Written(string address)
        {
            return plc.Frames.Where(f => f.Substring(3, 2) == "47" && f.Substring(7).StartsWith(address) || f.Substring(3, 2) == "49" && f.Contains(address))
                .Select(f => f.Substring(f.IndexOf(address) + address.Length, 4)).ToList();
        }

        protected static bool Until(Func<bool> done, int ms)
        {
            return Loopback.Wait(done, ms);
        }

        /// <summary>The serial port of a reader (a NetRs232's ComDevice), through the named fields.</summary>
        internal static SerialPort PortOf(object owner, params string[] path)
        {
            foreach (string name in path.Concat(new[] { "ComDevice" }))
            {
                Type t = owner.GetType();
                FieldInfo f = null;
                for (; f == null && t != null; t = t.BaseType)
                    f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                owner = f.GetValue(owner);
            }
            return (SerialPort)owner;
        }

        protected string[] Printed()
        {
            return File.Exists(Labels) ? File.ReadAllLines(Labels) : new string[0];
        }

        /// <summary>
        /// The station's side: Mtd filled from the config as App_Startup does, and the scale port the
        /// business class opened raised as Windows does.
        /// </summary>
        public class Station : MarshalByRefObject
        {
            protected SerialPort scalePort;

            public override object InitializeLifetimeService() { return null; }

            public void FromConfig(params string[] keys)
            {
                foreach (string key in keys)
                {
                    FieldInfo field = typeof(Mtd).GetField(key);
                    string value = ConfigurationManager.AppSettings[key];
                    field.SetValue(null, field.FieldType == typeof(bool) ? (object)(value == "Y") : Convert.ChangeType(value, field.FieldType));
                }
            }

            public void Raise()
            {
                if (scalePort != null)
                    Loopback.RaiseDataReceived(scalePort);
            }
        }
    }
}
