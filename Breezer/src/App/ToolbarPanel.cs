using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// Holds a panel's toolbar buttons side by side.
    /// </summary>
    public class ToolbarPanel : StackPanel
    {
        public ToolbarPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
