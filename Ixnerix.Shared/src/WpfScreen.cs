using System.Windows;
using Screen = System.Windows.Forms.Screen;

namespace Ixnerix.Shared
{
    /// <summary>
    /// A monitor's bounds in WPF's device independent units.
    /// </summary>
    public class WpfScreen
    {
        private readonly Screen screen;

        private WpfScreen(Screen screen)
        {
            this.screen = screen;
        }

        public static WpfScreen Primary
        {
            get { return new WpfScreen(Screen.PrimaryScreen); }
        }

        /// <summary>
        /// The desktop area of the screen, without the task bar and docked tool bars.
        /// </summary>
        public Rect WorkingArea
        {
            get { return ToDeviceIndependent(this.screen.WorkingArea); }
        }

        private static Rect ToDeviceIndependent(System.Drawing.Rectangle area)
        {
            // WPF works at 96 units per inch; the screen reports pixels at the system's DPI.
            double scaleX = 1.0, scaleY = 1.0;
            using (var g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                scaleX = 96.0 / g.DpiX;
                scaleY = 96.0 / g.DpiY;
            }

            return new Rect(area.X * scaleX, area.Y * scaleY, area.Width * scaleX, area.Height * scaleY);
        }
    }
}
