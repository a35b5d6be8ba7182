using System.Windows.Interop;
using System.Windows.Media;

namespace App
{
    /// <summary>
    /// Whether the program draws with the graphics card's effects. Without them WPF renders the
    /// whole process in software.
    /// </summary>
    public static class RenderCapabilityWrapper
    {
        public static bool EnableUIFx
        {
            get { return RenderOptions.ProcessRenderMode == RenderMode.Default; }
            set { RenderOptions.ProcessRenderMode = value ? RenderMode.Default : RenderMode.SoftwareOnly; }
        }
    }
}
