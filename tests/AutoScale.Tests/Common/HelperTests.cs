/*
 * Tests of the Function conversions the PLC drivers use, Function's DES, Function's and Mtd's MD5,
 * the Log error file and the XML helpers. Each test feeds fixed input and checks exact output. The
 * file tests write into a fresh temporary directory or a GUID-named XML file and delete it in
 * finally, so runs leave nothing behind.
 */
using System;
using System.IO;
using Common;
using Xunit;

namespace AutoScale.Tests.CommonLayer
{
    /// <summary>
    /// 032's Function conversions as the PLC drivers use them, and the XML helpers.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void RegisterValuesConvertBetweenDecimalAndHex()
        {
            var fn = Function.GetIns();
            // one 16-bit register, two's complement for negatives
            Assert.Equal("00FF", fn.Convert10To16(255, 4));
            // Four hex digits hold -2 as 65536 - 2 = 65534, which is FFFE; reading FFFE back at
            // that width gives -2 again.
            Assert.Equal("FFFE", fn.Convert10To16(-2, 4));
            Assert.Equal(-2, fn.Convert16To10("FFFE"));
            Assert.Equal(255, fn.Convert16To10(fn.Convert10To16(255, 4)));
            // At eight digits the high bit of 0001FFFF is clear, so it reads as 131071, not a
            // negative.
            Assert.Equal(131071, fn.Convert16To10("0001FFFF"));
            // bits of a register, high bit first
            Assert.Equal("0000000011110000", fn.Convert16To2("00F0"));
            Assert.Equal(5, fn.Convert2To10("101"));
            // "12" is not binary, and the expected result is 0 rather than an exception.
            Assert.Equal(0, fn.Convert2To10("12"));
        }

        [Fact]
        public void AValueOverOneRegisterSplitsIntoItsHighAndLowWords()
        {
            // a set value sent to a 32-bit register pair (ManualScaleMS_Old): high word, then low word
            Assert.Equal("00020000", Function.GetIns().Convert10To16(0x20000, 8));
        }

        [Fact]
        public void TextIsPackedIntoRegistersWithTheBytesOfEachWordSwapped()
        {
            var fn = Function.GetIns();
            Assert.Equal("0041", fn.ConvertStringToASCII("A", 4));
            // "ABCD" packs as the words "AB" and "CD", each byte-swapped: B=42 and A=41 give 4241,
            // and D=44 and C=43 give 4443.
            Assert.Equal(new[] { "4241", "4443" }, fn.ConvertStringToASCII(new[] { "ABCD" }, 4, 2));
            // an odd length leaves a space in the last word's high byte
            Assert.Equal(new[] { "4241", "2043" }, fn.ConvertStringToASCII(new[] { "ABC" }, 4, 2));
            // Each character becomes four hex digits of its code: A is 0041 and N is 004E.
            Assert.Equal("0041004E", fn.StringToUnicode("AN"));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", fn.GetMd5("abc"));
            // Mtd.MD5 must give the same uppercase hex digest as Function.GetMd5.
            Assert.Equal(fn.GetMd5("abc"), new Mtd().MD5("abc"));
        }

        [Fact]
        public void DesOfFunctionRoundTripsAsHex()
        {
            var fn = Function.GetIns();
            string secret = fn.DESEncrypt("AutoScale-01", "12345678");
            Assert.Matches("^[0-9A-F]+$", secret);
            Assert.Equal("AutoScale-01", fn.DESDecrypt(secret, "12345678"));
            // each value takes its own IV, so the same text never gives the same output
            Assert.NotEqual(secret, fn.DESEncrypt("AutoScale-01", "12345678"));
        }

        [Fact]
        public void ErrorsAreLoggedToTheDailyFileOfTheirType()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                Log.GetIns(dir).WriteErrorLog(new InvalidOperationException("scale offline"), Log.LogType.Error);
                // The log type's name is the folder, and the current date is the file name.
                string file = Path.Combine(dir, "Error", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                Assert.True(File.Exists(file));
                string text = File.ReadAllText(file);
                Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), text);
                Assert.Contains("scale offline", text);
                Assert.Contains("Error", text);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void XmlFilesBesideTheProgramReadIntoTables()
        {
            // The GUID name keeps the test file from clashing with a real file in the program's
            // XML folder.
            string name = "T_" + Guid.NewGuid().ToString("N");
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, name + ".xml");
            try
            {
                File.WriteAllText(file, "<ScaleParam><Param><TareUp>5</TareUp><TareDown>1</TareDown></Param></ScaleParam>");
                var dt = XMLHelper.GetXmlToDataTable(name);
                // The table takes the name of the repeated row element, Param, not the root
                // ScaleParam.
                Assert.Equal("Param", dt.TableName);
                Assert.Equal("5", dt.Rows[0]["TareUp"]);

                // the buckets of a machine as D_SystemConfig imports them
                var ds = new Mtd().ConvertXMLToDataSet("<Buckets><t_BAS_Buckets><BucketNo>01</BucketNo><PartNo>P1</PartNo></t_BAS_Buckets><t_BAS_Buckets><BucketNo>02</BucketNo><PartNo>P2</PartNo></t_BAS_Buckets></Buckets>");
                Assert.Equal(2, ds.Tables[0].Rows.Count);
                Assert.Equal("P2", ds.Tables[0].Rows[1]["PartNo"]);
                // An unclosed root returns null instead of throwing.
                Assert.Null(new Mtd().ConvertXMLToDataSet("<Buckets>"));
            }
            finally { File.Delete(file); }
        }
    }
}
