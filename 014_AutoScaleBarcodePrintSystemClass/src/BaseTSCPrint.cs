/*
 * Declares P/Invoke entry points into the native TSCLib.dll, each a static extern method bound to
 * the exported function of the same name. Apart from windowsfont, every parameter is a string, and
 * each call hands back the native int result unchanged.
 */
using System.Runtime.InteropServices;

namespace AutoScale.BarcodePrint.SystemClass
{
    public class BaseTSCPrint
    {
        /// <summary>
        /// The DLL is resolved on the first call to an entry point, not when the class loads, so a
        /// missing library surfaces as a DllNotFoundException at that call.
        /// </summary>
        [DllImport("TSCLib.dll", EntryPoint = "openport")]
        public static extern int openport(string port);

        [DllImport("TSCLib.dll", EntryPoint = "closeport")]
        public static extern int closeport();

        [DllImport("TSCLib.dll", EntryPoint = "about")]
        public static extern int about();

        /// <summary>
        /// No CharSet is given, so every string argument in this class is marshalled as ANSI, the
        /// DllImport default.
        /// </summary>
        [DllImport("TSCLib.dll", EntryPoint = "setup")]
        public static extern int setup(string width, string height, string speed, string density, string sensor, string vertical, string pchar);

        [DllImport("TSCLib.dll", EntryPoint = "clearbuffer")]
        public static extern int clearbuffer();

        [DllImport("TSCLib.dll", EntryPoint = "barcode")]
        public static extern int barcode(string x, string y, string codeType, string height, string readable, string rotation, string narrow, string wide, string code);

        [DllImport("TSCLib.dll", EntryPoint = "printerfont")]
        public static extern int printerfont(string x, string y, string fontName, string rotation, string xmul, string ymul, string content);

        /// <summary>
        /// Unlike printerfont, this call takes coordinates, height, rotation, style and underline
        /// as native ints, with only the face name and content as strings.
        /// </summary>
        [DllImport("TSCLib.dll", EntryPoint = "windowsfont")]
        public static extern int windowsfont(int x, int y, int fontHeight, int rotation, int fontStyle, int fontUnderline, string faceName, string content);

        [DllImport("TSCLib.dll", EntryPoint = "sendcommand")]
        public static extern int sendcommand(string command);

        [DllImport("TSCLib.dll", EntryPoint = "downloadpcx")]
        public static extern int downloadpcx(string a, string b);

        [DllImport("TSCLib.dll", EntryPoint = "printlabel")]
        public static extern int printlabel(string a, string b);

        [DllImport("TSCLib.dll", EntryPoint = "formfeed")]
        public static extern int formfeed();

        [DllImport("TSCLib.dll", EntryPoint = "nobackfeed")]
        public static extern int nobackfeed();
    }
}
