/*
 * Lays out a folder tree, a stack panel and a file list, and once loaded binds the tree's and
 * list's selected folder, and the list's selected file, two-way to the context from
 * ServiceLocator. Settings changes, splitter drags and search service events are routed to
 * UpdatePanesVisibility, the saved left panel width and the search border's colour and tooltip.
 * Which panes show, and how wide the left column is, follow the ViewMode setting. Command handlers
 * add tags to the file list's items, jump the tree to pinned or current folders, and start batch
 * play on the context's current view.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Ixnerix.Shared;

namespace App
{
  /// <summary>
  /// Interaction logic for BrowserLayout.xaml
  /// </summary>
  public sealed partial class BrowserLayout : UserControl
  {
    #region Public DependencyProperties

    public static readonly DependencyProperty IsTagStripVisibleProperty = DependencyProperty.Register("IsTagStripVisible", typeof(bool), typeof(BrowserLayout), new UIPropertyMetadata(true));
    public static readonly DependencyProperty IsStackVisibleProperty = DependencyProperty.Register("IsStackVisible", typeof(bool), typeof(BrowserLayout), new UIPropertyMetadata(true, OnStackVisibilityDepPropChanged));
    /// <summary>
    /// Defaults to 100.0. UpdatePanesVisibility replaces it with the saved LeftPanelWidth, or half
    /// of it in the combined tree-and-list mode.
    /// </summary>
    public static readonly DependencyProperty ColumnsWidthProperty = DependencyProperty.Register("ColumnsWidth", typeof(double), typeof(BrowserLayout), new PropertyMetadata(100.0));
    #endregion

    #region Properties
    public bool IsTagStripVisible
    {
      get { return (bool)GetValue(IsTagStripVisibleProperty); }
      set { SetValue(IsTagStripVisibleProperty, value); }
    }

    public bool IsStackVisible
    {
      get { return (bool)GetValue(IsStackVisibleProperty); }
      set { SetValue(IsStackVisibleProperty, value); }
    }

    private static void OnStackVisibilityDepPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Looked up through ServiceLocator on every read rather than stored in a field.
    /// </summary>
    TagService TagService
    {
      get { return ServiceLocator.GetTagService(); }
    }

    public double ColumnsWidth
    {
      get { return (double)GetValue(ColumnsWidthProperty); }
      set { SetValue(ColumnsWidthProperty, value); }
    }

    #endregion

    #region Construction / Initialization

    public BrowserLayout()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Returns early in the designer. Otherwise it detaches itself so that a later Loaded event
    /// does not attach the handlers and bindings a second time. After the bindings are set, it
    /// restores settings, resyncs the tree to the context's CurrentFolderPath and then applies pane
    /// visibility.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      if (DesignerDetector.IsDesignMode)
        return;

      Loaded -= OnLoaded;

      Initialize();

      // Initalize bindings
      var currentFolderBinding = new Binding("CurrentFolder") { Source = ServiceLocator.GetContext(), Mode = BindingMode.TwoWay };
      var currentSelectedFile = new Binding("CurrentFile") { Source = ServiceLocator.GetContext(), Mode = BindingMode.TwoWay };

      // The same CurrentFolder binding goes to both the tree and the file list, so selecting a
      // folder in either view moves both of them through the context.
      FolderListView.SetBinding(FolderTreeView.SelectedFolderProperty, currentFolderBinding);
      FileList.SetBinding(FileBrowserView.SelectedFolderProperty, currentFolderBinding);
      FileList.SetBinding(FileBrowserView.SelectedFileProperty, currentSelectedFile);

      ServiceLocator.GetContext().RestoreSettings();
      FolderListView.ResyncFolderTree(ServiceLocator.GetContext().CurrentFolderPath);
      UpdatePanesVisibility();
    }

    private void Initialize()
    {
      FolderListView.AddSelectedFolderChangedHandler(OnFolderPaneFolderNavigationCompleted);
      FileList.AddSelectedFileChanged(OnFilesPaneCurrentSelectedFileChanged);

      ((Thumb)ColumnSplitter).DragCompleted += OnSplitterResizeCompleted;
      Context.Settings.PropertyChanged += OnSettingsPropertyChanged;
      ServiceLocator.GetSearchService().SearchStarted += OnSearchStarted;
      ServiceLocator.GetSearchService().SearchCanceled += OnSearchCanceled;

    }

    /// <summary>
    /// Puts the border back to white. Any tooltip set by OnSearchStarted is left in place.
    /// </summary>
    private void OnSearchCanceled(object sender, EventArgs e)
    {
      SearchBorder.BorderBrush = Brushes.White;
    }

    /// <summary>
    /// Picks the border colour from the search service's current state. Filter text and at least
    /// one tag give violet, text alone gives orange, and tags alone give light green. For example,
    /// text "cat" with no tags gives orange and the tooltip "Matching filter". If there is neither
    /// text nor tags, the border and tooltip keep their previous values.
    /// </summary>
    private void OnSearchStarted(object sender, SearchEventArgs e)
    {
      if (!string.IsNullOrEmpty(ServiceLocator.GetSearchService().CurrentSearchText) && ServiceLocator.GetSearchService().CurrentTags.Count > 0)
      {
        SearchBorder.BorderBrush = Brushes.Violet;
        SearchBorder.ToolTip = "Matching both filter and tags";
      }
      else if (!string.IsNullOrEmpty(ServiceLocator.GetSearchService().CurrentSearchText))
      {
        SearchBorder.BorderBrush = Brushes.Orange;
        SearchBorder.ToolTip = "Matching filter";
      }
      else if (ServiceLocator.GetSearchService().CurrentTags.Count > 0)
      {
        SearchBorder.BorderBrush = Brushes.LightGreen;
        SearchBorder.ToolTip = "Matching tags";
      }

    }


    #endregion

    #region Event Handlers

    private void OnAddTagCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // The command is enabled only while the file list has a selected file.
      e.CanExecute = (FileList.SelectedFile != null);
    }

    private void OnAddTagExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      TagService tagService = ServiceLocator.GetTagService();

      // The parameter is cast with "as", so anything that is not a Tag reaches AddTagToFiles as
      // null. The tag is applied to every item EnumerateItems returns, not only to the selected
      // file.
      Tag tag = e.Parameter as Tag;
      tagService.AddTagToFiles(tag, FileList.EnumerateItems());

    }

    private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ViewMode")
        UpdatePanesVisibility();
    }

    /// <summary>
    /// Width is not read during the drag itself. Instead, a one-shot handler is attached to the
    /// file list's next SizeChanged event, so LeftPanelBorder.ActualWidth is read after layout has
    /// applied the new split.
    /// </summary>
    private void OnSplitterResizeCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
      FileList.SizeChanged += OnThumbsViewerSizeChanged;
    }

    /// <summary>
    /// Saves the left border's actual width to settings, reapplies pane layout from it, and then
    /// detaches itself so that later resizes are not saved.
    /// </summary>
    private void OnThumbsViewerSizeChanged(object sender, SizeChangedEventArgs e)
    {
      Context.Settings.LeftPanelWidth = LeftPanelBorder.ActualWidth;
      UpdatePanesVisibility();
      FileList.SizeChanged -= OnThumbsViewerSizeChanged;
    }

    private void OnFolderPaneFolderNavigationCompleted(object sender, EventArgs e)
    {
      if (FileList.SelectedFile != null)
      {
        bool noFolderSelected = FolderListView.SelectedFolder == null;
      }
    }

    private void OnFilesPaneCurrentSelectedFileChanged(object sender, EventArgs e)
    {
      MediaFile file = FileList.SelectedFile;
    }

    /// <summary>
    /// Favourite commands 1 to 9 map to PinnedFolders indices 0 to 8. For example,
    /// SwitchToFavorite3Command refreshes the tree at PinnedFolders[2]. Any exception, such as one
    /// from an index past the end of the list, is caught and the command simply does nothing.
    /// </summary>
    private void OnNavigateToFavoriteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        if (e.Command == CommandLibrary.SwitchToFavorite1Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[0]);
        else if (e.Command == CommandLibrary.SwitchToFavorite2Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[1]);
        else if (e.Command == CommandLibrary.SwitchToFavorite3Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[2]);
        else if (e.Command == CommandLibrary.SwitchToFavorite4Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[3]);
        else if (e.Command == CommandLibrary.SwitchToFavorite5Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[4]);
        else if (e.Command == CommandLibrary.SwitchToFavorite6Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[5]);
        else if (e.Command == CommandLibrary.SwitchToFavorite7Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[6]);
        else if (e.Command == CommandLibrary.SwitchToFavorite8Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[7]);
        else if (e.Command == CommandLibrary.SwitchToFavorite9Command)
          FolderListView.RefreshTreeForPath(Context.Settings.PinnedFolders[8]);
      }
      catch { }
    }

    private void OnNavigateToCurrentFolderExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      FolderListView.RefreshTreeForPath(ServiceLocator.GetContext().CurrentFolderPath);
    }

    private void OnPlayAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Play all needs at least two items in the context's current file view.
      e.CanExecute = (ServiceLocator.GetContext().CurrentFileView.Count > 1);
    }

    private void OnPlayAllExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      ServiceLocator.GetContext().StartBatchPlayOnCurrentView();
    }
    #endregion

    public void RefreshFolder()
    {
      FolderListView.RefreshFavoritesItem();
    }

    /// <summary>
    /// "DefaultView" clears IsStackVisible and returns before any pane or width changes. Every
    /// other mode sets IsStackVisible, and the switch then lays out the known modes. An
    /// unrecognised mode leaves the panes and width as they were.
    /// </summary>
    private void UpdatePanesVisibility()
    {
      if (Context.Settings.ViewMode != "DefaultView")
      {
        IsStackVisible = true;
      }
      else
      {
        IsStackVisible = false;
        return;
      }
      string viewMode = Context.Settings.ViewMode;

      switch (viewMode)
      {
        case "TreePreview":
          StackPanel.Visibility = Visibility.Collapsed;
          FolderListView.Visibility = Visibility.Visible;
          this.ColumnsWidth = Context.Settings.LeftPanelWidth;
          break;
        case "ListPreview":
          StackPanel.Visibility = Visibility.Visible;
          FolderListView.Visibility = Visibility.Collapsed;
          this.ColumnsWidth = Context.Settings.LeftPanelWidth;
          break;
        case "TreeNListPreview":
          StackPanel.Visibility = Visibility.Visible;
          FolderListView.Visibility = Visibility.Visible;
          // Both panes share the left area, so each gets half of the saved width. For example, a
          // LeftPanelWidth of 300 gives a ColumnsWidth of 150.
          this.ColumnsWidth = Context.Settings.LeftPanelWidth / 2;
          break;
      }
    }
  }
}
