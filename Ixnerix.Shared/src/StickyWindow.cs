using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Screen = System.Windows.Forms.Screen;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Makes a window snap to the edges of its screen's working area and of the other sticky
    /// windows when it comes within <see cref="StickGap"/> pixels of them while the user moves or
    /// resizes it.
    /// </summary>
    public class StickyWindow
    {
        /// <summary>Distance in pixels within which an edge snaps.</summary>
        private const int StickGap = 20;
        private const int WM_SIZING = 0x0214;
        private const int WM_MOVING = 0x0216;
        private const int WMSZ_LEFT = 1, WMSZ_RIGHT = 2, WMSZ_TOP = 3, WMSZ_TOPLEFT = 4, WMSZ_TOPRIGHT = 5, WMSZ_BOTTOM = 6, WMSZ_BOTTOMLEFT = 7, WMSZ_BOTTOMRIGHT = 8;

        /// <summary>
        /// Every sticky window of the process shares this list, and it is used without a lock, so
        /// all of them must run on one thread.
        /// </summary>
        private static readonly List<StickyWindow> stickyWindows = new List<StickyWindow>();

        private readonly Window window;
        private readonly IntPtr handle;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// The window must have its handle, that is, be shown once.
        /// </summary>
        public StickyWindow(Window window)
        {
            this.window = window;
            this.handle = new WindowInteropHelper(window).Handle;

            HwndSource.FromHwnd(this.handle).AddHook(this.WndProc);
            stickyWindows.Add(this);
            // Removing the window on close keeps it out of the targets. A window that is never
            // closed stays in the list.
            window.Closed += (sender, e) => stickyWindows.Remove(this);
        }

        public bool StickOnMove { get; set; }

        public bool StickOnResize { get; set; }

        /// <summary>Whether the window snaps to the other sticky windows.</summary>
        public bool StickToOther { get; set; }

        /// <summary>Whether the window snaps to its screen's working area.</summary>
        public bool StickToScreen { get; set; }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if ((msg == WM_MOVING && this.StickOnMove) || (msg == WM_SIZING && this.StickOnResize))
            {
                // lParam points at the proposed screen rectangle. Writing it back below is what
                // moves the snapped edges.
                RECT rect = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
                // A move carries no edge, so 0 turns on all four sides.
                int edge = msg == WM_MOVING ? 0 : wParam.ToInt32();
                bool left = edge == 0 || edge == WMSZ_LEFT || edge == WMSZ_TOPLEFT || edge == WMSZ_BOTTOMLEFT;
                bool right = edge == 0 || edge == WMSZ_RIGHT || edge == WMSZ_TOPRIGHT || edge == WMSZ_BOTTOMRIGHT;
                bool top = edge == 0 || edge == WMSZ_TOP || edge == WMSZ_TOPLEFT || edge == WMSZ_TOPRIGHT;
                bool bottom = edge == 0 || edge == WMSZ_BOTTOM || edge == WMSZ_BOTTOMLEFT || edge == WMSZ_BOTTOMRIGHT;

                // int.MaxValue stands for no candidate. It exceeds StickGap, so that axis is left
                // alone.
                int dx = int.MaxValue, dy = int.MaxValue;
                foreach (RECT target in this.Targets())
                {
                    // An edge only counts when the windows come within StickGap of each other on
                    // the other axis. A window far below therefore cannot pull a side sideways.
                    bool overlapsY = rect.Top <= target.Bottom + StickGap && rect.Bottom >= target.Top - StickGap;
                    bool overlapsX = rect.Left <= target.Right + StickGap && rect.Right >= target.Left - StickGap;
                    if (overlapsY)
                    {
                        // Both the matching edge and the facing one count. rect.Left 105 near
                        // target.Right 100 gives dx -5, so the left side snaps to 100.
                        if (left) { dx = Closer(dx, target.Left - rect.Left); dx = Closer(dx, target.Right - rect.Left); }
                        if (right) { dx = Closer(dx, target.Right - rect.Right); dx = Closer(dx, target.Left - rect.Right); }
                    }

                    if (overlapsX)
                    {
                        if (top) { dy = Closer(dy, target.Top - rect.Top); dy = Closer(dy, target.Bottom - rect.Top); }
                        if (bottom) { dy = Closer(dy, target.Bottom - rect.Bottom); dy = Closer(dy, target.Top - rect.Bottom); }
                    }
                }

                if (Math.Abs(dx) <= StickGap)
                {
                    // A move shifts both sides; a resize only the one being dragged.
                    if (left) rect.Left += dx;
                    if (right) rect.Right += dx;
                }

                if (Math.Abs(dy) <= StickGap)
                {
                    if (top) rect.Top += dy;
                    if (bottom) rect.Bottom += dy;
                }

                Marshal.StructureToPtr(rect, lParam, false);
                // The rectangle is reported as handled even when no edge snapped.
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The screen's working area leaves out the taskbar. Other windows count only while visible
        /// and when their rectangle can be read.
        /// </summary>
        private IEnumerable<RECT> Targets()
        {
            if (this.StickToScreen)
            {
                System.Drawing.Rectangle area = Screen.FromHandle(this.handle).WorkingArea;
                yield return new RECT { Left = area.Left, Top = area.Top, Right = area.Right, Bottom = area.Bottom };
            }

            if (this.StickToOther)
            {
                foreach (StickyWindow other in stickyWindows)
                {
                    RECT rect;
                    if (other != this && other.window.IsVisible && GetWindowRect(other.handle, out rect))
                    {
                        yield return rect;
                    }
                }
            }
        }

        /// <summary>
        /// On a tie the current value stays, so the earlier target wins.
        /// </summary>
        private static int Closer(int current, int candidate)
        {
            return Math.Abs(candidate) < Math.Abs(current) ? candidate : current;
        }
    }
}
