using System;
using System.IO;

namespace AutoScale.Tests.BLL
{
    /// <summary>
    /// The machine list (XML\Machines.xml beside the program) that Common.ServiceHelper reads once:
    /// machine T1/7 is configured without a database address.
    /// </summary>
    internal static class Machines
    {
        public const string Corp = "T1";

        private static readonly object gate = new object();

        public static void Ensure()
        {
            // Tests may run in parallel, so the existence check and the write must not interleave.
            lock (gate)
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML");
                string file = Path.Combine(dir, "Machines.xml");
                // An existing file is left alone. ServiceHelper would not see a rewrite anyway,
                // since it reads the list only once.
                if (File.Exists(file))
                    return;
                Directory.CreateDirectory(dir);
                File.WriteAllText(file, "<Machines><Machine><BU_Code>T1</BU_Code><MachineID>7</MachineID><IP>127.0.0.1</IP><DBIP> </DBIP>"
                    + "<MachineType>99</MachineType><FunctionType>3</FunctionType><OnLineManualScaleType>1</OnLineManualScaleType><MSBucketNum>4</MSBucketNum>"
                    + "<LineNo>A</LineNo><RubberScaleExist>N</RubberScaleExist><ScaleType>2</ScaleType><UseAutomaticControl>Y</UseAutomaticControl></Machine></Machines>");
            }
        }
    }
}
