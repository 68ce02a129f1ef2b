using System;
using System.Net;
using System.Net.Sockets;
using AutoScale.BLL.MSG;
using AutoScale.Model;
using Common;
using MBDeviceService;
using Xunit;

namespace AutoScale.Tests.BLL
{
    public class BarcodeTests
    {
        /// <summary>
        /// The alarm text has a placeholder that is filled with the field's word, the same way the
        /// checks build their messages.
        /// </summary>
        private static string W(string alarm, string word)
        {
            return string.Format(Mtd.GetWordByCode(alarm), Mtd.GetWordByCode(word));
        }

        private static MaterialBarcodeModel Barcode()
        {
            return new MaterialBarcodeModel { Corp = Machines.Corp, MachineID = 7, Barcode = "B-0001", MaterialNo = "M-01", UnitBarcodeWeight = 25, ExpDate = "2030-01-01", LotNo = "L1" };
        }

        [Fact]
        public void BarcodeFieldsAreRefusedBeforeTheDatabase()
        {
            // This must run before the first business object is created, because ServiceHelper
            // reads the machine list only once.
            Machines.Ensure();
            AutoScale.BLL.MWS.B_MaterialBarcode bll = new AutoScale.BLL.MWS.B_MaterialBarcode();
            MaterialBarcodeModel mb = Barcode();
            mb.UnitBarcodeWeight = 0;
            Assert.False(bll.UpdateMaterialBarcode(mb));
            // A weight of zero and a missing weight are reported with different alarms, A0013 and
            // A0004.
            Assert.Equal(W("A0013", "W0011"), bll.Msg);
            mb.UnitBarcodeWeight = null;
            Assert.False(bll.UpdateMaterialBarcode(mb));
            Assert.Equal(W("A0004", "W0011"), bll.Msg);
            mb = Barcode();
            mb.ExpDate = "tomorrow";
            Assert.False(bll.UpdateMaterialBarcode(mb));
            Assert.Equal(W("A0002", "W0013"), bll.Msg);
            mb = Barcode();
            // An apostrophe in the barcode is refused as irregular before the delete reaches the
            // database.
            mb.Barcode = "B'0001";
            Assert.False(bll.DeleteMaterialBarcode(mb));
            Assert.Equal(W("A0001", "W0012"), bll.Msg);
        }

        [Fact]
        public void BarcodeRulesDependOnTheOperation()
        {
            MaterialBarcodeModel mb = Barcode();
            Assert.Equal("", B_MaterialBarcodeMsg.CheckParams(mb, OperateMode.Add));
            // The lot number may be empty, but not irregular.
            mb.LotNo = null;
            Assert.Equal("", B_MaterialBarcodeMsg.CheckParams(mb, OperateMode.Upt));
            mb.LotNo = "L 1";
            Assert.Equal(W("A0001", "W0012"), B_MaterialBarcodeMsg.CheckParams(mb, OperateMode.Upt));
            // A delete needs the barcode only.
            Assert.Equal("", B_MaterialBarcodeMsg.CheckParams(new MaterialBarcodeModel { Barcode = "B-0001" }, OperateMode.Del));
            Assert.Equal(W("A0003", "W0009"), B_MaterialBarcodeMsg.CheckParams(new MaterialBarcodeModel { Barcode = "B-0001" }, OperateMode.Add));
        }

        [Fact]
        public void NewBarcodeNeedsAConfiguredMachine()
        {
            Machines.Ensure();
            AutoScale.BLL.MWS.B_MaterialBarcode bll = new AutoScale.BLL.MWS.B_MaterialBarcode();
            MaterialBarcodeModel mb = Barcode();
            mb.MachineID = null;
            Assert.False(bll.AddMaterialBarcode(mb));
            Assert.Equal(W("A0003", "W0008"), bll.Msg);
            // A missing machine ID is refused before any database connection is attempted.
            Assert.False(bll.isDBCon);

            // Machine 8 is not in Machines.xml, so the add fails with A0005 instead of a field
            // alarm.
            mb.MachineID = 8;
            bll = new AutoScale.BLL.MWS.B_MaterialBarcode();
            Assert.False(bll.AddMaterialBarcode(mb));
            Assert.Equal(Mtd.GetWordByCode("A0005"), bll.Msg);
        }

        [Fact]
        public void YHControllerGetsTheCustomFunctionCode()
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                int port = ((IPEndPoint)peer.LocalEndpoint).Port;
                // The listener has already started, so this connection waits in the backlog until
                // AcceptSocket takes it.
                string sent = new YHModbusProtocol().TxCustomFunCode("127.0.0.1", port, "1", CommandCode.YHAck, "01", 1);

                peer.Server.ReceiveTimeout = 5000;
                using (Socket s = peer.AcceptSocket())
                {
                    // Each receive is limited to 5 s, so a controller that never sends fails the
                    // test instead of hanging it.
                    s.ReceiveTimeout = 5000;
                    byte[] frame = new byte[12];
                    int n = 0;
                    while (n < frame.Length)
                        n += s.Receive(frame, n, frame.Length - n, SocketFlags.None);
                    // Unit 1, function 41H, start 1 and one point: the frame the station's server takes as "refresh the work orders".
                    Assert.Equal("0006", BitConverter.ToString(frame, 4, 2).Replace("-", ""));
                    Assert.Equal(new byte[] { 0x01, 0x41, 0x00, 0x01, 0x00, 0x01 }, new[] { frame[6], frame[7], frame[8], frame[9], frame[10], frame[11] });
                    // The return value is all 12 sent bytes as upper-case hex without separators.
                    Assert.Equal(BitConverter.ToString(frame).Replace("-", ""), sent);
                }
            }
            finally
            {
                peer.Stop();
            }
        }
    }
}
