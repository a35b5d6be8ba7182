using System.Windows.Controls;

namespace Ixnerix.Shared.Controls
{
    /// <summary>
    /// A scroll viewer whose scroll bars show only while the content is larger than the view.
    /// </summary>
    public class DynamicScrollViewer : ScrollViewer
    {
        public DynamicScrollViewer()
        {
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
