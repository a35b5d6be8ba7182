/*
 * A WPF toolbar search box that offers saved recent searches as suggestions, sends search and
 * cancel requests to the engine's context, and relabels itself when the current folder changes.
 * Handlers are attached once, on first load outside design mode, and the button panel hides below
 * 500 units of width.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Ixnerix.Shared;
using Ixnerix.Shared.Controls;
using Ixnerix.Breezer.Services;
using System;
using System.IO;

namespace Ixnerix.Breezer.Controls
{
    public partial class ToolBar : UserControl, IContextedControl
    {
        private static ObservableCollection<AutoCompleteEntry> autoCompletionList;

        public string SearchPattern { get { return searchBar.Text; } set { searchBar.Text = value; } }

        public Context Context
        {
            get { return Engine.Context; }
        }

        public ToolBar()
        {
            InitializeComponent();
            autoCompletionList = new ObservableCollection<AutoCompleteEntry>();

            foreach (var option in ServiceBase.Settings.RecentSearches)
            {
                searchBar.AddItem(new AutoCompleteEntry(option, option));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode) return;

            // Loaded can fire again if the control is reloaded, so unsubscribing keeps WireEvents
            // from attaching duplicate handlers.
            Loaded -= UserControl_Loaded;
            WireEvents();
        }

        private void WireEvents()
        {
            Engine.Context.CurrentFolderChanged += IndexingService_CurrentFolderChanged;
            searchBar.Search += searchBar_Search;
            searchBar.CancelSearch += searchBar_CancelSearch;
            SizeChanged += ToolBar_SizeChanged;
        }

        void searchBar_CancelSearch(object sender, RoutedEventArgs e)
        {
            Context.CancelSearch();
        }

        private void searchBar_Search(object sender, RoutedEventArgs e)
        {
            // With the setting on, "foo" is run as "raw:foo".
            if (ServiceBase.Settings.AlwaysUseRawSearch)
                 Context.RunSearch("raw:" + SearchPattern);
            else Context.RunSearch(SearchPattern);
            // The stored entry is the unprefixed box text, and the exact-match check stops a
            // repeated search from adding a duplicate suggestion.
            if (!ServiceBase.Settings.RecentSearches.Contains(searchBar.Text))
            {
                ServiceBase.Settings.RecentSearches.Add(searchBar.Text);
                searchBar.AddItem(new AutoCompleteEntry(searchBar.Text, searchBar.Text));
            }
        }

        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            buttonsPanel.Visibility = ActualWidth < 500 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void IndexingService_CurrentFolderChanged(object sender, System.EventArgs e)
        {
            UpdateSearchBox();
        }

        private void UpdateSearchBox()
        {
            if (Context.CurrentFolder == null || string.IsNullOrEmpty(Context.CurrentFolder.Path))
            {
                searchBar.LabelText = "nill";
            }
            else if (Context.CurrentFolder.Path.Length == 3)
            {
                // A three-character path such as "C:\" is shown whole, since Path.GetFileName
                // returns an empty string for a drive root.
                searchBar.LabelText = string.Format("Search {0}", Context.CurrentFolder.Path);
            }
            else
            {
                // Longer paths show only their last segment, so "C:\Docs\Work" gives "Search
                // Work".
                searchBar.LabelText = string.Format("Search {0}", Path.GetFileName(Context.CurrentFolder.Path));
            }
        }

        internal void SetFocusOnSearchBox()
        {
            searchBar.Focus();
        }
    }
}
