using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AutoScale.Forms.Classes
{
    public class Class1
    {
        /// <summary>
        /// Presses and releases keys as the keyboard would (user32 keybd_event), for the station's own shortcuts.
        /// </summary>
        public static class KeyboardSend
        {
            private const int KEYEVENTF_KEYUP = 0x0002;

            [DllImport("user32.dll")]
            private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

            public static void KeyDown(Keys vKey)
            {
                keybd_event((byte)vKey, 0, 0, 0);
            }

            public static void KeyUp(Keys vKey)
            {
                keybd_event((byte)vKey, 0, KEYEVENTF_KEYUP, 0);
            }
        }
    }
}
