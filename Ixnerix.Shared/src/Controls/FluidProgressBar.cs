using System.Windows.Controls;

namespace Ixnerix.Shared.Controls
{
    /// <summary>
    /// A progress bar for work of unknown length: it keeps moving until it is hidden.
    /// </summary>
    public class FluidProgressBar : ProgressBar
    {
        public FluidProgressBar()
        {
            this.IsIndeterminate = true;
            this.Height = 6;
        }
    }
}
