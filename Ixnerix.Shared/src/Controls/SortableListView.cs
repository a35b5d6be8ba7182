using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ixnerix.Shared.Controls
{
    /// <summary>
    /// A list view whose GridView columns sort the items when their header is clicked; a second
    /// click on the same header reverses the order. A column sorts by the path of its
    /// DisplayMemberBinding.
    /// </summary>
    public class SortableListView : ListView
    {
        private string sortPath;
        private ListSortDirection sortDirection;

        public SortableListView()
        {
            this.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(this.OnColumnHeaderClick));
        }

        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Column == null)
            {
                return;
            }

            var binding = header.Column.DisplayMemberBinding as Binding;
            if (binding == null || binding.Path == null)
            {
                return;
            }

            string path = binding.Path.Path;
            this.sortDirection = path == this.sortPath && this.sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            this.sortPath = path;

            this.Items.SortDescriptions.Clear();
            this.Items.SortDescriptions.Add(new SortDescription(path, this.sortDirection));
        }
    }
}
