using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// A virtualizing stack panel that can scroll an item into view by its index, so that its
    /// container is generated.
    /// </summary>
    public class IndexedVirtualizingStackPanel : VirtualizingStackPanel
    {
        public void BringIntoView(int index)
        {
            BringIndexIntoView(index);
        }
    }
}
