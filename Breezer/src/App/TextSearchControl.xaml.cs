/*
 * Hosts the search box and its toolbar, tying user input to the context, history and search
 * services. UserControl_Loaded runs once outside the designer, because it unhooks itself from
 * Loaded. It subscribes every handler, sets the view-mode toggle from settings and wraps the
 * stored recent searches in a view. After that, service events keep the box label and the history
 * tooltip current. Submitting text goes through Search, which hands the trimmed text to the search
 * service and keeps the recent list newest-first and capped.
 */
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Services = Ixnerix.Breezer.Services;

namespace App
{
   /// <summary>
   /// Interaction logic for TextSearchControl.xaml
   /// </summary>
   public sealed partial class SearchBar : MediaPanel
   {
      /// <summary>
      /// Created in UserControl_Loaded and null until then, so Search and RemoveSuggestion depend
      /// on the control having loaded.
      /// </summary>
      private ListCollectionView _recentSearchesView;

      public SearchBar()
      {
         InitializeComponent();
      }

      #region Public Methods

      /// <summary>
      /// Search calls this several times, so each call re-trims the current box text rather than
      /// caching it.
      /// </summary>
      public string GetSearchText()
      {
         return searchBox.Text.Trim();
      }

      /// <summary>
      /// A null argument throws on Trim, so callers must pass a string.
      /// </summary>
      public void SetSearchText(string text)
      {
         searchBox.Text = text.Trim();
      }

      #endregion

      #region Public Properties

      #endregion

      #region Private Methods

      private void UserControl_Loaded(object sender, RoutedEventArgs routedEventArgs)
      {
         // In the designer this returns before unhooking Loaded or registering handlers, so no
         // service calls are made.
         if (DesignerDetector.IsDesignMode)
         {
            return;
         }

         // Unhooking first means a later Loaded, such as the control being re-added to the tree,
         // does not subscribe every handler a second time.
         Loaded -= UserControl_Loaded;

         RegisterEvents();

         // The upgrade button is shown for every license status except Expired.
         upgradeButton.Visibility = Ixnerix.Shared.Licensing.LicenseManager.LicenseStatus != Ixnerix.Shared.Licensing.LicenseStatus.Expired ?
            Visibility.Visible : Visibility.Collapsed;

         string mode = Services.Context.Settings.ViewMode;
         // Only one toggle is checked, matching the stored view mode; an unknown value leaves all
         // toggles unchanged.
         switch (mode)
         {
            case Constants.Icons:
               thirdModeToggle.IsChecked = true;
               break;

            case Constants.List:
               secondModeToggle.IsChecked = true;
               break;

            case Constants.Column:
               fourthModeToggle.IsChecked = true;
               break;

            case Constants.Tile:
               firstModeToggle.IsChecked = true;
               break;
         }

         // This wraps the settings list itself, so Remove on the view removes the entry from the
         // stored list.
         _recentSearchesView = new ListCollectionView(Services.Context.Settings.RecentSearches);
         recentSearchList.ItemsSource = _recentSearchesView;
      }

      private void RegisterEvents()
      {
         // None of these subscriptions is removed here, so the services keep this control
         // reachable for as long as they live.
         ServiceLocator.GetContext().CurrentFolderChanged += new EventHandler(CurrentFolderChanged);
         searchBox.Search += new RoutedEventHandler(SearchButton_Click);
         searchBox.CancelSearch += new RoutedEventHandler(CancelSearchButton_Click);
         SizeChanged += new SizeChangedEventHandler(SearchBar_SizeChanged);
         filterPopup.Opened += FilterOptionsPopup_Opened;
         recentSearchPopup.Opened += new EventHandler(RecentSearchesPopup_Opened);
         caseSensitiveBox.Unchecked += new RoutedEventHandler(CaseSensitiveButtonUnChecked_Click);
         caseSensitiveBox.Checked += new RoutedEventHandler(CaseSensitiveCheckBox_Checked);
         recentSearchArea.MouseUp += new MouseButtonEventHandler(RecentSearchesBorder_MouseUp);
         filterArea.MouseUp += new MouseButtonEventHandler(FilterOptionsButton_Click);
         ServiceLocator.GetHistoryService().HistoryChanged +=
            new EventHandler(History_HistoryChanged);
         ServiceLocator.GetSearchService().FilterCleared +=
            new EventHandler(FilterCleared);
         ServiceLocator.GetSearchService().CurrentTags.CollectionChanged +=
            new NotifyCollectionChangedEventHandler(CurrentTags_CollectionChanged);
      }

      private void FilterCleared(object sender, EventArgs e)
      {
         // Only the visible text is cleared; the search service's CurrentSearchText is left as it
         // is.
         searchBox.Text = string.Empty;
      }

      private void ClearSearchTextAdvancedSearch(object sender, ExecutedRoutedEventArgs e)
      {
         // Opens the widget dialog modally and blocks until it closes; the search text is not
         // changed.
         var w = ServiceLocator.GetUIService().GetWidgetInstance<WidgetDialog>();
         w.ShowDialog();
      }

      private void SearchForCommand(object sender, ExecutedRoutedEventArgs e)
      {
         string query = e.Parameter as string;
         // Fills the box without calling Search, so no search runs until the user submits.
         searchBox.Text = query;
      }

      private void RemoveSuggestion(object sender, ExecutedRoutedEventArgs e)
      {
         string item = e.Parameter as string;
         // Going through the view removes the item from Settings.RecentSearches too.
         _recentSearchesView.Remove(item);
      }

      private void ChangeTextSearchMode(object sender, ExecutedRoutedEventArgs e)
      {
         string mode = e.Parameter as string;
         // Only the setting changes; the mode toggles are read from it only when the control
         // loads.
         Services.Context.Settings.ViewMode = mode;
      }

      void CurrentTags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         UpdateUITextSearchMode();
      }

      private void FilterOptionsButton_Click(object sender, MouseButtonEventArgs e)
      {
         filterPopup.IsOpen = true;
      }

      private void FilterCheckBox_Checked(object sender, RoutedEventArgs e)
      {
         // Checking and unchecking both just ask the search service to rebuild its view.
         ServiceLocator.GetSearchService().UpdateView();
      }

      private void FilterCheckBox_Unchecked(object sender, RoutedEventArgs e)
      {
         ServiceLocator.GetSearchService().UpdateView();
      }

      private void CaseSensitiveCheckBox_Checked(object sender, RoutedEventArgs e)
      {
         // The flag is set before UpdateView so that the refreshed results use the new case rule.
         ServiceLocator.GetSearchService().CaseSensitiveSearch = true;
         ServiceLocator.GetSearchService().UpdateView();
      }

      private void CaseSensitiveButtonUnChecked_Click(object sender, RoutedEventArgs e)
      {
         ServiceLocator.GetSearchService().CaseSensitiveSearch = false;
         ServiceLocator.GetSearchService().UpdateView();
      }

      private void RecentSearchesPopup_Opened(object sender, EventArgs e)
      {
      }

      private void FilterOptionsPopup_Opened(object sender, EventArgs e)
      {
         // Checks the radio button whose CommandParameter text equals the stored TextSearchMode;
         // non-radio children are skipped, and with no match the current checks stay.
         foreach (var child in filterRadioPanel.Children)
         {
            var button = child as RadioButton;
            if (button == null)
            {
               continue;
            }

            if (Convert.ToString(button.CommandParameter) == Services.Context.Settings.TextSearchMode)
            {
               button.IsChecked = true;
            }
         }

      }

      private void CancelSearchButton_Click(object sender, RoutedEventArgs e)
      {
         // Clears only the service's text; the box keeps whatever was typed.
         ServiceLocator.GetSearchService().CurrentSearchText = string.Empty;
      }

      private void SearchButton_Click(object sender, RoutedEventArgs e)
      {
         Search();
      }

      void SearchBar_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         // At a width of 450 the toolbar collapses but the compact grid stays; below 400 both
         // collapse. Every resize also sets IsWidgetMenuOpen to false.
         toolbarPanel.Visibility = ((ActualWidth < 500d)) ? Visibility.Collapsed : Visibility.Visible;
         compactGrid.Visibility = ((ActualWidth < 400d)) ? Visibility.Collapsed : Visibility.Visible;
         Services.Context.Settings.IsWidgetMenuOpen = false;
      }

      void History_HistoryChanged(object sender, EventArgs e)
      {
         // An empty history clears the tooltip; otherwise the tooltip describes the entry Peek
         // returns, and an entry of any other type leaves the previous tooltip in place.
         if (ServiceLocator.GetHistoryService().Count == 0)
         {
            historyButton.ToolTip = string.Empty;
            return;
         }

         HistoryEntry entry = ServiceLocator.GetHistoryService().Peek();
         if (entry.Entry == Services.HistoryEntryType.FileSystemBrowsing)
         {
            historyButton.ToolTip = string.Format("Back to {0}", entry.Folder.Name);
         }
         else if (entry.Entry == Services.HistoryEntryType.Tag)
         {
            historyButton.ToolTip = string.Format("Back to tag '{0}'", entry.TagEntriesAsString());
         }
         else if (entry.Entry == HistoryEntryType.FullTextSearch)
         {
            historyButton.ToolTip = string.Format("Back to search '{0}'", entry.Query);
         }
      }

      private void RecentSearchesBorder_MouseUp(object sender, MouseButtonEventArgs e)
      {
         recentSearchPopup.IsOpen = true;
      }

      /// <summary>
      /// User has changed the folder via selection changed so we need to update the UI to suit the
      /// (possibly) new filter tags
      /// </summary>
      void CurrentFolderChanged(object sender, EventArgs e)
      {
         UpdateUITextSearchMode();
      }

      private void UpdateUITextSearchMode()
      {
         // Label precedence is: no folder or an empty path, then an active tag filter limited to
         // the folder, then the folder's own name.
         if (ServiceLocator.GetContext().CurrentFolder == null ||
            string.IsNullOrEmpty(ServiceLocator.GetContext().CurrentFolder.Path))
         {
            searchBox.LabelText = "Search Everywhere";
            return;
         }

         if (ServiceLocator.GetSearchService().LimitTagSearchToFolder &&
            ServiceLocator.GetSearchService().CurrentTags.Count > 0)
         {
            searchBox.LabelText = "Filtering results by current tag selections";
            return;
         }

         // Root Drive
         if (ServiceLocator.GetContext().CurrentFolder.Path.Length == 3)
         {
            searchBox.LabelText = string.Format("Search {0}",
               ServiceLocator.GetContext().CurrentFolder.Path);
         }
         else
         {
            searchBox.LabelText = string.Format("Search {0}",
               System.IO.Path.GetFileName(ServiceLocator.GetContext().CurrentFolder.Path));
         }
      }

      internal void FocusSearchBox()
      {
         searchBox.Focus();
      }

      private void ExecutedChangeTextSearchMode(object sender, ExecutedRoutedEventArgs e)
      {
         // A parameter that is not a string stores null as the mode before the view is rebuilt.
         Services.Context.Settings.TextSearchMode = e.Parameter as string;
         ServiceLocator.GetSearchService().UpdateView();
      }
      #endregion

      private void Search()
      {
         // Because GetSearchText trims, whitespace-only input also returns here without searching.
         if (string.IsNullOrEmpty(GetSearchText()))
         {
            return;
         }

         // The info bar message only shows when there is neither a folder nor any current tags;
         // the search proceeds in either case.
         if (ServiceLocator.GetContext().CurrentFolder == null)
         {
            if(GetContext().CurrentTags.Count == 0)
            {
               ServiceLocator.GetUIService().ShowInfoBarMessage("Search all available drives.", 4000);
            }
         }

         // The service receives the text before the recent list is updated.
         ServiceLocator.GetSearchService().CurrentSearchText = GetSearchText();

         // If we already have this in the list, move it to the front
         if (_recentSearchesView.Contains(GetSearchText()))
         {
            // Removing the entry first keeps the list free of duplicates once it is reinserted at
            // index 0.
            _recentSearchesView.Remove(GetSearchText());
         }

         // insert the new text at the front of the list
         Services.Context.Settings.RecentSearches.Insert(0, GetSearchText());

         // Limit the list to 128 entries
         if (Services.Context.Settings.RecentSearches.Count > 128)
         {
            // Each search adds at most one entry, so dropping the single last item keeps the list
            // at 128. For example, 129 entries after the insert become 128 by removing index 128,
            // the oldest.
            Services.Context.Settings.RecentSearches.RemoveAt(
               Services.Context.Settings.RecentSearches.Count - 1);
         }
         // The insert and trim were made on the source list, not through the view, so the view is
         // refreshed to show them.
         _recentSearchesView.Refresh();
      }

   }
}
