using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AutoScale.Business.Common.SystemClass;
using AutoScale.Tests.Forms;
using Xunit;

namespace AutoScale.Tests.M0804
{
    /// <summary>
    /// M0804's jobs that run without WPF: the MES notices its TcpTxRx.DR takes on the port of the
    /// TcpRxPort setting (a peer on 127.0.0.1 sends them), and the batch completion that queues the
    /// batch's weighing records for the MES upload (the database is a SQL peer).
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class M0804Tests : PeerDatabaseTest
    {
        [Fact]
        public void NoticeLinesOfThePeerRaiseTheirMessageTypeAndOthersAreDropped()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoScale.exe.config");
            string before = File.ReadAllText(config);
            // Port 0 finds a free port; it is released so DR can listen on it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The config is replaced whole by one TcpRxPort setting for the DR constructor. The
            // shipped text comes back even if the constructor throws.
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"TcpRxPort\" value=\"" + port + "\"/></appSettings></configuration>");
            TcpTxRx.DR dr;
            try { dr = new TcpTxRx.DR(); }
            finally { File.WriteAllText(config, before); }

            var received = new System.Collections.Concurrent.BlockingCollection<TcpTxRx.Function.MessageType>();
            dr.GetMessage += received.Add;
            using (TcpClient peer = new TcpClient("127.0.0.1", port))
            {
                // Of these four lines, exactly two raise GetMessage, the first being
                // RefreshWorkOrder; the other two are dropped.
                byte[] lines = Encoding.UTF8.GetBytes("hello\r\n0\r\nRefreshWorkOrder\r\n7\r\n");
                peer.GetStream().Write(lines, 0, lines.Length);
                TcpTxRx.Function.MessageType type;
                Assert.True(received.TryTake(out type, 5000));
                Assert.Equal(TcpTxRx.Function.MessageType.RefreshWorkOrder, type);
                Assert.True(received.TryTake(out type, 5000));
                // The 500 ms wait shows no third message follows.
                Assert.False(received.TryTake(out type, 500));
            }
        }

        [Fact]
        public void CompletedBatchIsQueuedForTheMesUploadOfItsWorkOrder()
        {
            // Batch 3 of WO7 must queue exactly one upload task, then run the upload tasks of that
            // task code.
            new Class1().MicroScale_BatchComplete("WO7", 3);

            string insert = peer.Requests.Single(r => r.Contains("t_SYS_UploadTasks"));
            Assert.Contains("@TaskCode=p_UploadWeighingRecordToMES", insert);
            Assert.Contains("@Parameter1=WO7", insert);
            Assert.Contains("@Parameter2=3", insert);
            Assert.Contains(peer.Requests, r => r.Contains("EXEC p_ExecuteUploadTasks 'p_UploadWeighingRecordToMES'"));
        }
    }
}
