using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using AutoScale.Email;
using Xunit;

namespace AutoScale.Tests.Foundation
{
    public class EmailTests
    {
        /// <summary>One SMTP session: answers each command and returns what was sent after DATA.</summary>
        static string Serve(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                var mail = new StringBuilder();
                writer.WriteLine("220 localhost");
                // Every command other than DATA and QUIT gets 250, so any EHLO/MAIL/RCPT order the
                // client uses is accepted.
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    var cmd = line.ToUpperInvariant();
                    if (cmd.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go on");
                        // The body ends at a line holding only "."; that line is not kept.
                        for (string l; (l = reader.ReadLine()) != null && l != ".";) mail.AppendLine(l);
                        writer.WriteLine("250 queued");
                    }
                    else if (cmd.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 ok");
                }
                // If the client drops without QUIT, ReadLine returns null and whatever was
                // gathered is still returned.
                return mail.ToString();
            }
        }

        [Fact]
        public void SendsMailToSmtpServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // the shipped config.xml beside the program, pointed at the test's server
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");
                var config = new XmlDocument();
                config.Load(path);
                // Only MailPort changes; every other setting, including the recipient checked
                // below, is the shipped one.
                config.SelectSingleNode("config/MailPort").InnerText = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                config.Save(path);

                string mail = null;
                var server = new Thread(() => mail = Serve(listener));
                server.Start();
                new SendMail().Send(new MailParameters { TankNo = "T-07" });
                // The 5 s limit makes a client that never finishes the session fail the test
                // instead of hanging it.
                Assert.True(server.Join(5000));
                Assert.Contains("Subject: AutoScale notice", mail);
                Assert.Contains("To: operator@localhost", mail);
                // The date is compared against the clock when the assertion runs, in yyyy/MM/dd
                // form.
                Assert.Contains("Tank T-07 reported at " + DateTime.Now.ToString("yyyy/MM/dd"), mail);
            }
            finally { listener.Stop(); }
        }
    }
}
