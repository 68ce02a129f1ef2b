using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Xml;
using AutoScale.APIService;
using Xunit;

namespace AutoScale.Tests.Foundation
{
    public class APIServiceTests
    {
        [Fact]
        public void UploadsFinishedWorkOrderToMesApi()
        {
            // Port 0 lets the OS pick a free port; the probe is stopped at once so HttpListener
            // can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var mes = new HttpListener();
            mes.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mes.Start();
            // No SQL Server here: with no connstring the DB step fails at once at the SqlClient call
            // (logged) instead of waiting out the connect timeout.
            var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoScale.exe.config");
            var mesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", "MesApiAddr.xml");
            // Both files are kept as raw bytes so the finally block puts them back exactly,
            // whatever the test writes into them.
            var shipped = File.ReadAllBytes(configPath);
            var shippedMes = File.ReadAllBytes(mesPath);
            try
            {
                var config = new XmlDocument();
                config.Load(configPath);
                ((XmlElement)config.SelectSingleNode("configuration/appSettings/add[@key='connstring']")).SetAttribute("value", "");
                config.Save(configPath);
                XMLHelper.SaveXmlNodeValue("MesApiAddr", "MesLocalAddr", "127.0.0.1:" + port);

                string requested = null;
                // Only the first request is answered. If the service never calls, requested stays
                // null and the assertion fails.
                mes.BeginGetContext(ar =>
                {
                    var ctx = mes.EndGetContext(ar);
                    requested = ctx.Request.Url.PathAndQuery;
                    var reply = Encoding.UTF8.GetBytes("{\"success\":true,\"MsgContent\":\"\"}");
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }, null);

                // the work order the DB query would return: finished, not yet uploaded
                var service = new ScaleDataAutoUpload();
                var orders = new DataTable();
                orders.Columns.Add("WorkOrderNo"); orders.Columns.Add("ProductNo"); orders.Columns.Add("pWorkOrderNo");
                orders.Rows.Add("WO-001", "P-9", "PWO-001");
                // The private dtWorkOrders is filled by reflection, so the upload step sees this
                // order without a database query.
                typeof(ScaleDataAutoUpload).GetField("dtWorkOrders", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, orders);
                service.ScaleDataAutoUploadStart(null, null);

                // ProductNo is not sent: only WorkOrderNo and pWorkOrderNo appear in the query.
                Assert.Equal("/api/UploadWorkOrder?WorkOrderNo=WO-001&pWorkOrderNo=PWO-001", requested);
            }
            finally
            {
                File.WriteAllBytes(configPath, shipped);
                File.WriteAllBytes(mesPath, shippedMes);
                mes.Close();
            }
        }
    }
}
