using System.Windows.Controls;

namespace Ixnerix.Shared.Controls
{
    /// <summary>
    /// The splitter between two columns or rows of a grid. It resizes both at once, and reports
    /// the end of a drag through Thumb.DragCompleted, when its callers save the new sizes.
    /// </summary>
    public class AdvancedGridSplitter : GridSplitter
    {
        public AdvancedGridSplitter()
        {
            this.ResizeBehavior = GridResizeBehavior.PreviousAndNext;
        }
    }
}
