using System;
using System.Runtime.InteropServices;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// The Win32 messages and structures the main window's message hook reads.
    /// </summary>
    public static class WinApi
    {
        public const int WM_GETMINMAXINFO = 0x0024;
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// lpData points to the sender's null-terminated UTF-16 text, cbData bytes long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string message);
    }
}
