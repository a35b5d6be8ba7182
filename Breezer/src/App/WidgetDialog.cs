namespace App
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixnerix.Breezer.AudioKernel;
    using Ixnerix.Breezer.Widgets;

    /// <summary>
    /// The advanced search: the search text, and whether the tag filter matches any of the tags
    /// instead of all of them. Search starts it through the search service and closes the dialog.
    /// </summary>
    public sealed class WidgetDialog : WidgetWindow
    {
        private readonly TextBox searchTextBox = new TextBox { Margin = new Thickness(4) };
        private readonly CheckBox anyTagCheckBox = new CheckBox { Content = "Match any of the tags", Margin = new Thickness(4) };

        public WidgetDialog(AudioPlayer player)
            : base(player)
        {
            Title = "Advanced search";
            Width = 320;
            SizeToContent = SizeToContent.Height;

            var searchButton = new Button { Content = "Search", IsDefault = true, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            searchButton.Click += OnSearchClick;

            var panel = new StackPanel { Margin = new Thickness(6) };
            panel.Children.Add(new TextBlock { Text = "Search for", Margin = new Thickness(4) });
            panel.Children.Add(searchTextBox);
            panel.Children.Add(anyTagCheckBox);
            panel.Children.Add(searchButton);
            Content = panel;

            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible) return;

            searchTextBox.Text = ServiceLocator.GetSearchService().CurrentSearchText;
            anyTagCheckBox.IsChecked = ServiceLocator.GetSearchService().PerformOrSearchOnTagSearch;
        }

        private void OnSearchClick(object sender, RoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().PerformOrSearchOnTagSearch = anyTagCheckBox.IsChecked == true;
            ServiceLocator.GetSearchService().CurrentSearchText = searchTextBox.Text;
            Hide();
        }
    }
}
