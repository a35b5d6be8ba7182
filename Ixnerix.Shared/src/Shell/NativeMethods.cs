using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Ixnerix.Shared.Shell
{
    /// <summary>
    /// Win32 calls of the file views.
    /// </summary>
    public static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// The mouse position relative to <paramref name="relativeTo"/>. Unlike Mouse.GetPosition it
        /// is right during a drag and drop, when WPF does not update the mouse.
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }
    }
}
