using System.Drawing;
using System.Windows.Forms;

namespace Ixnerix.Shared
{
    /// <summary>
    /// What <see cref="ScreenCapturer.Capture"/> takes a picture of.
    /// </summary>
    public enum enmScreenCaptureMode
    {
        /// <summary>Every screen of the desktop.</summary>
        Screen
    }

    /// <summary>
    /// Takes screenshots, such as the one an error report may carry.
    /// </summary>
    public static class ScreenCapturer
    {
        public static Bitmap Capture(enmScreenCaptureMode mode)
        {
            Rectangle bounds = SystemInformation.VirtualScreen;
            var bitmap = new Bitmap(bounds.Width, bounds.Height);

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }

            return bitmap;
        }
    }
}
