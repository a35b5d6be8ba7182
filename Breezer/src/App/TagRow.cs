using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// One row of ItemListView's tag list; its content is the row's template.
    /// </summary>
    public sealed class TagRow : ContentControl
    {
    }
}
