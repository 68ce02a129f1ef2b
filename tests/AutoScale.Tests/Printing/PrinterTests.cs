/*
 * Each test prints through Printer and compares the lines written to TSCLIB_OUT with what the
 * layouts in Settings call for. The static constructor installs the layout file and reloads it.
 * Each instance points TSCLIB_OUT at its own temporary file and turns barcode printing on, and
 * Sent reads the lines back. The tests cover a batch label, the cases that print nothing, the
 * order of the completion barcode's parts, the Modbus station's layout choice, QR material labels
 * and the error label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AutoScale.BarcodePrint;
using AutoScale.BarcodePrint.SystemClass;
using AutoScale.Model;
using Xunit;
using ModbusSystemSetting = MODBUS.MicroScale.Business.Common.SystemManage.SystemClass.ModbusSystemSetting;

namespace AutoScale.Tests.Printing
{
    /// <summary>
    /// Labels printed through 014's Printer with the layouts of a PrintSettings.xml written here, read
    /// back from the TSC printer stand-in (stubs/TSCLib), which appends each call to $TSCLIB_OUT. Both are
    /// the process's, shared with the stations' tests, hence the collection.
    /// </summary>
    [Collection("AutoScale.exe.config")]
    public class PrinterTests
    {
        /// <summary>
        /// Scale01 lays out batch labels, Scale01Error the error label that PrintErrorBarcode
        /// prints for Scale01, and Label01 material labels, whose Print2DCode entries build a QR
        /// code.
        /// </summary>
        const string Settings = @"<?xml version=""1.0"" encoding=""utf-8""?>
<PrintSettings>
  <PrintSetting>
    <Barcode StationName=""Scale01"" PrintName=""TSC TTP-244"" PrintQty=""2"">
      <PrintSetup Width=""76"" Height=""38"" Speed=""4"" Density=""8"" Sensor=""0"" Vertical=""3"" Pchar=""0"" />
      <PrintWord X=""10"" Y=""10"" FontHeight=""24"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text=""WO:"" Key=""WorkCommand"" />
      <PrintWord X=""10"" Y=""40"" FontHeight=""24"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text=""Batch:"" Key=""Batch"" />
      <PrintWord X=""10"" Y=""70"" FontHeight=""24"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text=""Weight:"" Key=""MaterialPackageWeight"" />
      <PrintCode X=""10"" Y=""120"" CodeType=""128"" Height=""60"" Readable=""1"" Rotation=""0"" Narrow=""2"" Wide=""2"" Text="""" Code="""" />
      <PrintCodeType Order=""2"" ValidFlag=""Y"" BarcodeFlag=""N"" Length=""4"" Format="""" Type=""SerialNumber"" Text="""" />
      <PrintCodeType Order=""1"" ValidFlag=""Y"" BarcodeFlag=""Y"" Length=""3"" Format="""" Type=""MachineCode"" Text="""" />
      <PrintCodeType Order=""3"" ValidFlag=""N"" BarcodeFlag=""Y"" Length=""5"" Format="""" Type=""ProductCode"" Text="""" />
    </Barcode>
    <Barcode StationName=""Scale01Error"" PrintName=""TSC TTP-244"" PrintQty=""1"">
      <PrintSetup Width=""76"" Height=""38"" Speed=""4"" Density=""8"" Sensor=""0"" Vertical=""3"" Pchar=""0"" />
      <PrintWord X=""10"" Y=""10"" FontHeight=""24"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text=""WO:"" Key=""WorkCommand"" />
      <PrintWord X=""10"" Y=""40"" FontHeight=""24"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text="""" Key=""RowError"" />
      <PrintWord X=""10"" Y=""70"" FontHeight=""20"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text="""" Key=""Row1_1"" />
      <PrintWord X=""90"" Y=""70"" FontHeight=""20"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text="""" Key=""Row1_2"" />
    </Barcode>
    <Barcode StationName=""Label01"" PrintName=""TSC QR"" PrintQty=""1"">
      <PrintSetup Width=""60"" Height=""40"" Speed=""3"" Density=""10"" Sensor=""0"" Vertical=""2"" Pchar=""0"" />
      <PrintWord X=""10"" Y=""10"" FontHeight=""24"" Rotation=""0"" FontStype=""0"" FontUnderLine=""0"" FaceName=""Arial"" Content="""" Text=""Material:"" Key=""MaterialNo"" />
      <PrintCode X=""10"" Y=""120"" CodeType=""128"" Height=""60"" Readable=""1"" Rotation=""0"" Narrow=""2"" Wide=""2"" Text="""" Code="""" />
      <Print2DCode X=""50"" Y=""20"" Height=""4"" Code="""" />
      <Print2DCodeType Order=""2"" ValidFlag=""Y"" Length=""0"" Format="""" Type=""LotNo"" Text="""" />
      <Print2DCodeType Order=""1"" ValidFlag=""Y"" Length=""0"" Format="""" Type=""MaterialNo"" Text="""" />
      <Print2DCodeType Order=""3"" ValidFlag=""Y"" Length=""0"" Format="""" Type=""MaterialPackageWeight"" Text="""" />
      <Print2DCodeType Order=""4"" ValidFlag=""N"" Length=""0"" Format="""" Type=""ExpirationDate"" Text="""" />
    </Barcode>
  </PrintSetting>
</PrintSettings>";

        /// <summary>
        /// A static constructor runs once, before the first PrinterTests instance, so every test in
        /// this class sees this layout.
        /// </summary>
        static PrinterTests()
        {
            // LoadDeviceXml reads the file once, on first use, which another test may already have made:
            // read it again once this layout is written.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintSettings.xml"), Settings);
            // Invoking with a null target and no arguments fits a private static method that takes
            // no parameters.
            typeof(LoadDeviceXml).GetMethod("GetPrinterSetting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>
        /// A new file name for each instance, and xUnit creates an instance for each test, so lines
        /// left by one test never count in another's Sent.
        /// </summary>
        readonly string output = Path.Combine(Path.GetTempPath(), "tsclib-" + Guid.NewGuid().ToString("N") + ".txt");

        public PrinterTests()
        {
            Environment.SetEnvironmentVariable("TSCLIB_OUT", output);
            // Printing is on for every test; the one that checks the off case turns it off itself.
            SysteSetting.PrintBarcode = true;
            SysteSetting.CreateBarcode = false;
            SysteSetting.FactoryCode = "";
        }

        string[] Sent()
        {
            // A file that no call has created yet reads as no lines.
            return File.Exists(output) ? File.ReadAllLines(output) : new string[0];
        }

        [Fact]
        public void BatchLabelCarriesTheWorkOrderFieldsAndTheBarcode()
        {
            var model = new WorkOrderCompletionBarcodeModel { WorkOrderNo = "WO1", Batch = 3, ProductNo = "P100", BatchWeight = 1250, Barcode = "BC0001" };

            new Printer("Scale01").PrintBarcode(model);

            // Setup lists Width, Height, Speed, Density, Sensor, Vertical and Pchar. Each
            // PrintWord becomes a windowsfont with its Text followed by the model's value, so
            // BatchWeight 1250 is printed as "1250 g". The barcode line takes PrintCode's
            // attributes and the model's Barcode, and PrintQty 2 becomes printlabel 1,2.
            Assert.Equal(new[]
            {
                "openport TSC TTP-244",
                "setup 76,38,4,8,0,3,0",
                "clearbuffer",
                "windowsfont 10,10,24,0,0,0,\"Arial\",\"WO:WO1\"",
                "windowsfont 10,40,24,0,0,0,\"Arial\",\"Batch:3\"",
                "windowsfont 10,70,24,0,0,0,\"Arial\",\"Weight:1250 g\"",
                "barcode 10,120,\"128\",60,1,0,2,2,\"BC0001\"",
                "printlabel 1,2",
                "closeport",
            }, Sent());
        }

        [Fact]
        public void NothingIsSentWhenPrintingIsOffOrTheStationHasNoLayout()
        {
            var model = new WorkOrderCompletionBarcodeModel { WorkOrderNo = "WO1", Batch = 3, Barcode = "BC0001" };
            // A station with no layout in the file sends nothing, not even openport.
            new Printer("NoSuchStation").PrintBarcode(model);
            SysteSetting.PrintBarcode = false;
            // With PrintBarcode off, a station that does have a layout sends nothing either.
            new Printer("Scale01").PrintBarcode(model);

            Assert.Empty(Sent());
        }

        [Fact]
        public void CompletionBarcodePartsComeFromTheLayout()
        {
            // the stations compose the completion barcode from these parts (ManualScale, SemiAutoScale)
            List<PrintBarcode.PrintCodeType> parts = new Printer("Scale01").printService.printCodeTypes;

            // ValidFlag picks MachineCode (Order 1) and SerialNumber (Order 2) and leaves out
            // ProductCode. BarcodeFlag picks MachineCode (1) and ProductCode (3), so the two lists
            // differ in their second part.
            Assert.Equal(new[] { "MachineCode", "SerialNumber" }, parts.Where(p => p.ValidFlag).OrderBy(p => p.Order).Select(p => p.Type));
            Assert.Equal(new[] { "MachineCode", "ProductCode" }, parts.Where(p => p.BarcodeFlag).OrderBy(p => p.Order).Select(p => p.Type));
            // Length comes straight from the SerialNumber entry's Length attribute, 4.
            Assert.Equal(4, parts.Single(p => p.Type == "SerialNumber").Length);
        }

        [Fact]
        public void ModbusStationLayoutIsTheOneOfTheStationNameSetBeforeIt()
        {
            // Setting PrintStationName first makes printBarcode carry that station's layout.
            ModbusSystemSetting.PrintStationName = "Label01";

            Assert.Equal("Label01", ModbusSystemSetting.printBarcode.StationName);
        }

        [Fact]
        public void MaterialLabelsCarryOneQrCodeEachAndNoBarcode()
        {
            var dt = new DataTable();
            dt.Columns.Add("MaterialNo");
            dt.Columns.Add("PartName");
            dt.Columns.Add("Barcode");
            dt.Rows.Add("M1", "Sugar", "LOT1");
            dt.Rows.Add("M2", "Salt", "LOT2");

            // The "2500" passed here appears in each QR code as 2.5kg, which is 2500 divided by
            // 1000.
            new Printer("Label01").PrintBarcode("B1", "WO1", "1", "F", "F1", "P1", "2500", "", new DateTime(2027, 1, 2), dt);

            // The QR parts follow Order, with MaterialNo 1, LotNo 2 and weight 3, while
            // ExpirationDate (ValidFlag N) is left out, giving "M1;LOT1;2.5kg" for the first row.
            // The QRCODE position and size come from Print2DCode's X 50, Y 20 and Height 4.
            string[] sent = Sent();
            // One label per DataTable row, each printed once since Label01's PrintQty is 1.
            Assert.Equal(2, sent.Count(l => l == "printlabel 1,1"));
            // The material text is the row's own MaterialNo; the second row's M2 is checked here.
            Assert.Contains("windowsfont 10,10,24,0,0,0,\"Arial\",\"Material:M2\"", sent);
            // the valid parts in Order, joined by ';'; a layout with a 2D code prints no 1D code
            Assert.Equal(new[]
            {
                "sendcommand QRCODE 50,20,L,4,A,0,M2,S3,\"M1;LOT1;2.5kg\"",
                "sendcommand QRCODE 50,20,L,4,A,0,M2,S3,\"M2;LOT2;2.5kg\"",
            }, sent.Where(l => l.StartsWith("sendcommand")));
            Assert.DoesNotContain(sent, l => l.StartsWith("barcode"));
        }

        [Fact]
        public void ErrorLabelShowsTheRowAlarmAndTheChannelsInChannelOrder()
        {
            // Records are given out of channel order, so the label's sorting by ChannelNo_Sort
            // shows.
            var model = new WorkOrderCompletionBarcodeModel
            {
                WorkOrderNo = "WO7",
                Batch = 2,
                AlarmStation = "S2:",
                listWeighingRecordModels = new List<WeighingRecordModel>
                {
                    new WeighingRecordModel { ChannelNo_Sort = 5, WeighingValue = 0.02m, PrintError = PrintErrorType.Channel },
                    new WeighingRecordModel { ChannelNo_Sort = 1, WeighingValue = 0.5m, PrintError = 0 },
                    new WeighingRecordModel { ChannelNo_Sort = 3, WeighingValue = 0.0125m, PrintError = PrintErrorType.Channel },
                    new WeighingRecordModel { ChannelNo_Sort = 4, WeighingValue = 1.5m, PrintError = PrintErrorType.Row },
                },
            };

            new Printer("Scale01").PrintErrorBarcode(model);

            // RowError shows AlarmStation followed by the Row record's weight in grams, 1.5 kg as
            // 1500 g. Channel records fill Row1_1 and Row1_2 by ChannelNo_Sort: channel 3 (0.0125
            // kg, "12.5 g") before channel 5 (0.02 kg, "20 g"). The record with PrintError 0 is
            // left off.
            Assert.Equal(new[]
            {
                "windowsfont 10,10,24,0,0,0,\"Arial\",\"WO:WO7\"",
                "windowsfont 10,40,24,0,0,0,\"Arial\",\"S2:1500 g\"",
                "windowsfont 10,70,20,0,0,0,\"Arial\",\"[3]12.5 g\"",
                "windowsfont 90,70,20,0,0,0,\"Arial\",\"[5]20 g\"",
            }, Sent().Where(l => l.StartsWith("windowsfont")));
        }
    }
}
