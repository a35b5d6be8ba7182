using System;
using System.Runtime.InteropServices;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Win32 calls of the program's start.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Brings the window of another process to the front.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
