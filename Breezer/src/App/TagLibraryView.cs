/*
 * A WPF user control that shows the tag hierarchy as a tree and turns mouse, keyboard and
 * drag-and-drop input on it into calls to the tag service and the search service. Once loaded, it
 * wires its handlers and fills the tree. Clicks set SelectedTag, which the command handlers then
 * pass to the services. Dragging a tag onto another one re-parents it, copies it or makes it a
 * root, while dropping items, folders or shell paths tags or untags them. A text search expands
 * every node and highlights matches in the header text blocks, and closing the search writes back
 * the expansion states kept in a tracker.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared.Controls;
using System.Threading;
using Ixnerix.Solvorix.Core;
using System.Windows.Threading;
using Ixnerix.Shared;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Text.RegularExpressions;

namespace App
{
    /// <summary>
    /// Interaction logic for ControlTree.xaml
    /// </summary>
    public sealed partial class TagLibraryView : UserControl
    {
        #region Variables

        /// <summary>
        /// Expansion state last set for each tree container, keyed by the container object rather
        /// than by the tag. ExpandSubtree fills it only while _SkipExpandStateTracking is false,
        /// and RestoreNodeExpansion writes it back and then empties it. A container toggled several
        /// times keeps only its latest state.
        /// </summary>
        private Dictionary<TreeViewItem, bool> _ExpandedTracker = new Dictionary<TreeViewItem, bool>();
        /// <summary>
        /// Set around bulk expansion changes, so the Expanded and Collapsed events they raise
        /// neither overwrite the tracker nor change the hot-tracking borders.
        /// </summary>
        private bool _SkipExpandStateTracking;
        /// <summary>
        /// Tag waiting to be selected once its container exists. ItemsHostOnStatusChanged consumes
        /// it and sets it back to null.
        /// </summary>
        private Tag _TagToBeSelected;
        /// <summary>
        /// Selection captured at the start of each RefreshTree call.
        /// </summary>
        private Tag _LastRefreshedTag;
        /// <summary>
        /// Raised by ProcessTextBlocks once for each highlighted piece, across all text blocks it
        /// rewrites.
        /// </summary>
        private int _FoundSearchResultsCounter;
        /// <summary>
        /// Rebuilt for every TextBlock visited during a search. The capture group around the
        /// escaped text makes Regex.Split keep the matched pieces in its output.
        /// </summary>
        private Regex m_CurrentSearchRegexp;
        /// <summary>
        /// Held in a field so the one-shot timer stays referenced until it fires. Each
        /// StartRefreshTimer call replaces it with a new timer.
        /// </summary>
        private System.Threading.Timer _tagFocusTimer;

        #endregion

        #region CTOR

        //----------------------------------------------------------------------------------------------
        public TagLibraryView()
        {
            // Only the XAML is built here. Handlers on the named elements and on the search
            // service are attached later, in InitEvents, which LoadedEventHandler calls.
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// SelectedTag is a dependency property so WPF bindings and triggers can observe it. Its
        /// change callback has an empty body.
        /// </summary>
        public static readonly DependencyProperty SelectedTagProperty = DependencyProperty.Register("SelectedTag", typeof(Tag), typeof(TagLibraryView), new UIPropertyMetadata(null, SelectedTagPropertyChanged));
        /// <summary>
        /// Both flags default to false. SearchButtonHandler holds IsSearchingForTag true for the
        /// length of its run, and CloseInfoPanel clears it.
        /// </summary>
        public static readonly DependencyProperty SearchBarVisibleProperty = DependencyProperty.Register("SearchBarVisible", typeof(bool), typeof(TagLibraryView), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsSearchingForTagProperty = DependencyProperty.Register("IsSearchingForTag", typeof(bool), typeof(TagLibraryView), new UIPropertyMetadata(false));

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns the tag service instance.
        /// </summary>
        //------------------------------------------------------------------------
        private TagService TagService
        {
            // Looked up from the service locator on every access, not cached, so each use gets
            // whatever instance the locator returns at that moment.
            get { return ServiceLocator.GetTagService(); }
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns all root tags in the library.
        /// </summary>
        //------------------------------------------------------------------------
        public ObservableCollection<Tag> RootTags
        {
            // This getter hands out the service's own collection and makes no copy of its own.
            get { return TagService.RootTags; }
        }

        //------------------------------------------------------------------------
        public Context GetContext()
        {
            return ServiceLocator.GetContext();
        }

        //----------------------------------------------------------------------------------------------
        public Tag SelectedTag
        {
            // The setter is private, so only this control's click handlers change the selection.
            // The value stays null until a tag is clicked, and every command handler passes it on
            // as it is.
            get { return (Tag)GetValue(SelectedTagProperty); }
            private set { SetValue(SelectedTagProperty, value); }
        }

        //----------------------------------------------------------------------------------------------
        private static void SelectedTagPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        //----------------------------------------------------------------------------------------------
        private void LoadedEventHandler(object d, RoutedEventArgs e)
        {
            // In the designer the handler returns before unsubscribing, so no service is touched
            // there.
            if (DesignerDetector.IsDesignMode)
                return;
            // Unsubscribing first means later Loaded events do not wire the handlers a second time
            // or refill the tree. WPF raises Loaded again whenever the control re-enters a visual
            // tree.
            Loaded -= LoadedEventHandler;
            InitEvents();
            RefreshTree();
        }

        //------------------------------------------------------------------------
        public void StartRefreshTimer()
        {
            // A due time of 1000 ms with a period of Timeout.Infinite fires the callback once.
            // Calling this again creates a new timer and drops the reference to the previous one.
            _tagFocusTimer = new System.Threading.Timer(FocusTimedSelectionCallback, null, 1000, Timeout.Infinite);
        }

        //------------------------------------------------------------------------
        private void FocusTimedSelectionCallback(object state)
        {
            // The timer calls back on a thread-pool thread, so the refresh is queued onto this
            // control's dispatcher. RefreshTree reads and changes UI elements.
            Dispatcher.BeginInvoke(new Action(RefreshTree));
        }
        #endregion

        #region Event Handling

        //------------------------------------------------------------------------
        private void InitEvents()
        {
            // Search box events drive the local tag search, and the two borders flip settings
            // flags. The search service events hide the search panel when a library search starts
            // and clear the tree selection when the filter is cleared.
            tagTreeView.SelectedItemChanged += OnSelectedTagChanged;
            
            searchBox.Search          += SearchButtonHandler;
            searchBox.CancelSearch    += CollapseButtonHandler;

            optionPanelToggleBorder.MouseUp += ToggleInfoPanelVisibleStateHandler;
            optionsToggleBorder.MouseUp += ToggleOptionsHandler;

            closeSearchButton.Click += CloseSearchButtonHandler;

            ServiceLocator.GetSearchService().SearchStarted     += OnLibraryFilterOnHandler;
            ServiceLocator.GetSearchService().FilterCleared     += OnLibraryFilterOffHandler;
        }

        //------------------------------------------------------------------------
        private void OnLibraryFilterOffHandler(object sender, EventArgs args)
        {
            AppHelpers.ClearTreeSelection(tagTreeView);
        }

        //------------------------------------------------------------------------
        private void OnLibraryFilterOnHandler(object sender, SearchEventArgs args)
        {
            // A library search started through the search service hides this control's tag search
            // panel.
            searchPanel.Visibility          = Visibility.Collapsed;
        }

        //------------------------------------------------------------------------
        private void CloseSearchButtonHandler(object sender, RoutedEventArgs args)
        {
            // Hiding the panel is followed by a view refresh through the search service.
            searchPanel.Visibility          = Visibility.Collapsed;
            ServiceLocator.GetSearchService().UpdateView();
        }

        //------------------------------------------------------------------------
        private void SearchOptionClickHandler(object sender, RoutedEventArgs args)
        {
            if (closeSearchButton != null)
                searchPanel.Visibility      = Visibility.Visible;
        }

        //------------------------------------------------------------------------
        private void ToggleInfoPanelVisibleStateHandler(object sender, MouseButtonEventArgs e)
        {
            //Switch the "compact" state of the option panel
            Context.Settings.TagLibraryOptionPanelOpen = !Context.Settings.TagLibraryOptionPanelOpen;

            // The flag is flipped first, so this check sees the new value. Closing the panel also
            // ends any tag search through CloseInfoPanel, while opening it does nothing more.
            if (!Context.Settings.TagLibraryOptionPanelOpen)
                CloseInfoPanel();
        }

        //------------------------------------------------------------------------
        private void ToggleOptionsHandler(object sender, MouseButtonEventArgs e)
        {
            Context.Settings.TagLibraryOptionsPanelOpen = !(Context.Settings.TagLibraryOptionsPanelOpen);
        }

        //------------------------------------------------------------------------
        private void OnSelectedTagChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            
        }

        //------------------------------------------------------------------------
        private void ItemsHostOnStatusChanged(object sender, EventArgs e)
        {
            // The sender is the generator whose status changed. The lookup waits until that
            // generator reports ContainersGenerated, and any earlier status change leaves the
            // handler attached for the next one.
            var generator = sender as ItemContainerGenerator;

            if (_TagToBeSelected == null || generator?.Status != GeneratorStatus.ContainersGenerated) return;

            var selectedItem = AppHelpers.FindTreeViewItem(tagTreeView, _TagToBeSelected);
            selectedItem.IsSelected = true;
            selectedItem.Focus();

            // Clearing the pending tag and detaching make this a one-shot handler for each pending
            // selection.
            _TagToBeSelected = null;
            generator.StatusChanged -=ItemsHostOnStatusChanged;
        }

        //------------------------------------------------------------------------
        private void AddTagToFileHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing is tagged unless the user confirms. The selected tag itself is the format
            // argument, so its string form fills the placeholder.
            if (!ServiceLocator.GetUIService().AskForConfirmation("This will apply the tag '{0}' to all visible items in the view. Proceed?", 
                SelectedTag))
                return;
            // Every entry of the current file view except GoUpNode entries gets the tag, with one
            // service call per item.
            foreach (var fileSystemItem in GetContext().CurrentFileView.Where(fileSystemItem 
                => !(fileSystemItem is GoUpNode)))
                TagService.AddTagToItem(fileSystemItem, SelectedTag);
        }

        //------------------------------------------------------------------------
        private void ToggleTagViewHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the two preview modes swap with each other. Any other ViewMode value is left as
            // it is, yet the tip is shown in every case.
            if (Context.Settings.ViewMode == "TreePreview")
                Context.Settings.ViewMode = "ListPreview";
            else if (Context.Settings.ViewMode == "ListPreview")
                Context.Settings.ViewMode = "TreePreview";
            ServiceLocator.GetUIService().ShowTip("View mode changed, click the button again to toggle the view.");
        }

        //------------------------------------------------------------------------
        private void ShowTagPropertiesHandler(object sender, ExecutedRoutedEventArgs e)
        {
            TagService.ShowTagProperties(SelectedTag);
        }

        //----------------------------------------------------------------------------------------------
        private void DeleteTagHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is cast to string, so it must be a string or null. The value
            // "DeleteFromDatabase" passes true, and anything else passes false.
            TagService.DeleteTag(SelectedTag, ((string)e.Parameter) == "DeleteFromDatabase");
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Adds a Tag to the Library
        /// </summary>
        //------------------------------------------------------------------------
        private void AddTagToLibraryHandler(object sender, ExecutedRoutedEventArgs e)
        {
            TagService.AddTagToLibrary(SelectedTag);
        }

        //------------------------------------------------------------------------
        private void RefreshTreeHandler(object sender, ExecutedRoutedEventArgs e)
        {
            RefreshTree();
        }

        //------------------------------------------------------------------------
        private void AddTagToFilterCmdHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().AddTagToFilter(SelectedTag);
        }

        //------------------------------------------------------------------------
        private void RemoveTagFromFilterHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().RemoveTagFromFilter(SelectedTag);
        }

        //------------------------------------------------------------------------
        private void FilterByTagHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().FilterByTag(SelectedTag);
        }

        //-------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Removes a tag from its parent and makes it a root tag.
        /// </summary>
        //-------------------------------------------------------------------------------------------------------------
        private void RemoveFromParentHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The second argument is true here, as in the drop handler's MakeRoot calls.
            TagService.MakeRoot(SelectedTag, true);
        }

        //-------------------------------------------------------------------------------------------------------------
        private void RemoveTagFromParentHandler_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled as soon as any tag is selected, root or not.
            e.CanExecute = SelectedTag != null;
        }

        //-------------------------------------------------------------------------------------------------------------
        private void RemoveFromTagTreeRootHandler_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Also requires a parent, so the command is disabled while a root tag is selected.
            e.CanExecute = SelectedTag != null && SelectedTag.Parent != null;
        }

        //-------------------------------------------------------------------------------------------------------------
        private void MoveTagUpOneLevelHandler(object sender, ExecutedRoutedEventArgs e)
        {
            TagService.MoveTagUpOneLevel(SelectedTag, true);
        }

        //-------------------------------------------------------------------------------------------------------------
        private void ExportTagHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Configure save file dialog box
            var fileDialog = new Microsoft.Win32.SaveFileDialog();

            // The dialog only picks a location; the extension filter shapes the name the user
            // sees, but later only the chosen folder is used.
            fileDialog.Filter = "Serialized Tags (*.sqlite)|*.sqlite";
            fileDialog.OverwritePrompt = true;
            // A "COPY" parameter copies; any other value, or none, means move.
            fileDialog.Title = ("COPY".Equals(e.Parameter) ? "COPY" : "MOVE") + " files tagged with '" + SelectedTag.Name + "' to...";

            // Show save file dialog box
            if (fileDialog.ShowDialog() != true)
                return;

            // Rows of TAGFILE whose TAG_ID equals the selected tag's Identity are read as
            // FileSystemItemShadow objects.
            var query = new System.Text.StringBuilder("SELECT * FROM TAGFILE ");
            query.AppendFormat("WHERE TAG_ID = {0}", SelectedTag.Identity);

            var fsisToExport = Gateway.RequestList<FileSystemItemShadow>(query.ToString(), new object[0]);
            var sourceFiles = new String[fsisToExport.Count];
            // Only the folder of the chosen path is kept, so a chosen path dir\name.sqlite makes
            // dir the single destination for all files.
            var destinationFile = new String[] { System.IO.Path.GetDirectoryName(fileDialog.FileName) };

            // One full path per tagged item, in the order the query returned them.
            for (int i = 0; i < fsisToExport.Count; i++)
            {
                sourceFiles[i] = fsisToExport[i].FullPath;
            }

            // The same "COPY" test as the dialog title picks the operation and the progress text.
            // Confirmations are suppressed by FOF_NOCONFIRMATIONS.
            var fileOperation = new Ixnerix.Shared.Shell.ShellFileOperation()
            {
                SourceFiles = sourceFiles,
                DestFiles = destinationFile,
                Operation = "COPY".Equals(e.Parameter) ? Ixnerix.Shared.Shell.ShellFileOperation.FileOperations.FO_COPY : Ixnerix.Shared.Shell.ShellFileOperation.FileOperations.FO_MOVE,
                OperationFlags = Ixnerix.Shared.Shell.ShellFileOperation.ShellFileOperationFlags.FOF_NOCONFIRMATIONS,
                ProgressTitle = "COPY".Equals(e.Parameter) ? "Copying..." : "Moving...",
            };

            // Runs a single shell operation over all collected paths at once.
            fileOperation.DoOperation();
        }

        //-------------------------------------------------------------------------------------------------------------
        private void TreeRecenter_Clicked(object sender, ExecutedRoutedEventArgs e)
        {
            var item = AppHelpers.FindTreeViewItem(tagTreeView, tagTreeView.SelectedItem);
        }

        #endregion

        #region Drag'n'Drop

        //-------------------------------------------------------------------------------------------------------------
        private void SubtreeTreeItemExpandedHandler(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            // Records the new expanded state and updates the hot-tracking border before any
            // scrolling.
            ExpandSubtree(item, true);

            if (Context.Settings.AutoscrollTagChilds)
            {
                if (item != null)
                {
                    // Visual children are brought into view from last to first, so index 0 is the
                    // last one scrolled to.
                    var childrenCount = VisualTreeHelper.GetChildrenCount(item);
                    for (var i = childrenCount - 1; i >= 0; i--)
                    {
                        var child = (FrameworkElement)VisualTreeHelper.GetChild(item, i);
                        child.BringIntoView();
                    }
                }
            }
            // Expanded is a bubbling routed event. Marking it handled keeps ancestor items'
            // handlers from receiving it with themselves as sender and recording themselves as
            // expanded too.
            e.Handled = true;
        }

        //-------------------------------------------------------------------------------------------------------------
        private void SubtreeTreeItemCollapsedHandler(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            // Records the collapse for the same container. Handled is set for the same reason as
            // in the expanded handler.
            ExpandSubtree(item, false);
            e.Handled = true;
        }

        //-------------------------------------------------------------------------------------------------------------
        private void ExpandSubtree(TreeViewItem tvitem, bool expanded)
        {
            // During bulk collapse and restore passes nothing is recorded and borders are left
            // unchanged.
            if (_SkipExpandStateTracking)
                return;

            // Adds or overwrites, so the tracker holds one entry per container with its latest
            // state.
            if (!_ExpandedTracker.ContainsKey(tvitem))
                _ExpandedTracker.Add(tvitem, expanded);
            else
                _ExpandedTracker[tvitem] = expanded;

            if (Context.Settings.ShowTagHotTracking)
            {
                // Only an expanded tag with at least one child gets a border; a collapsed or
                // childless tag gets a transparent one. DataContext is cast to Tag, so each
                // tracked container is expected to hold a Tag.
                if (expanded && ((Tag)tvitem.DataContext).Childs.Count > 0)
                {
                    // An angle of 0 makes the gradient run horizontally, from the tag's color at
                    // the left edge to transparent at the right.
                    var brush = new LinearGradientBrush(((Tag)tvitem.DataContext).Color, Colors.Transparent, 0.0);
                    tvitem.BorderBrush = brush;
                    return;
                }
                tvitem.BorderBrush = System.Windows.Media.Brushes.Transparent;
            }
        }

        //-------------------------------------------------------------------------------------------------------------
        private void RootTreeItemHeaderDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            var item = (TreeViewItem)sender;
            // Properties open only when the double-clicked item is already the selected one. The
            // command is executed with this control as its target.
            if (item.IsSelected)
                CommandLibrary.ShowTagProperties.Execute(null, this);

            e.Handled = true;
        }

        //-------------------------------------------------------------------------------------------------------------
        private void TagHeader_PreviewMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // Only a left press arms a drag. The start point is kept in tree coordinates so the
            // move and drag-enter handlers measure distance in the same space.
            if (e.ChangedButton == MouseButton.Left)
            {
                _dragStartPoint = e.GetPosition(tagTreeView);
                _dragStarted = true;
            }
        }

        //-------------------------------------------------------------------------------------------------------------
        private void TagHeader_MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            
        }

        //-------------------------------------------------------------------------------------------------------------
        private void TagHeader_MouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            // Any release ends a pending drag, and the context is told about the user interaction
            // before anything else happens.
            _wasDragDrop = false;
            _dragStarted = false;
            ServiceLocator.GetContext().SignalUserInteraction();

            var item = sender as TreeViewItem;
            if (item == null) return;


            var tagChanged = false;
            // Compared before SelectedTag is overwritten, so the filter commands below run only
            // when the click lands on a different tag.
            if (SelectedTag != item.DataContext as Tag)
                tagChanged = true;

            SelectedTag = item.DataContext as Tag;

            // A right click opens the tree's context menu and labels its items with the selected
            // tag's name. Generic text is used when the clicked item holds no Tag.
            if (e.ChangedButton == MouseButton.Right)
            {
                tagTreeView.ContextMenu.PlacementTarget = tagTreeView;
                tagTreeView.ContextMenu.IsOpen = true;
                menuItemProperties.Header = SelectedTag == null ? "Tag Properties" : "Properties of '" + SelectedTag.Name + "'";
                menuItemDelete.Header = SelectedTag == null ? "Delete Tag" : "Delete '" + SelectedTag.Name + "'...";
                menuItemMakeRoot.Header = SelectedTag == null ? "Make Root" : "Make Root '" + SelectedTag.Name + "'";
                menuItemMoveUp.Header = SelectedTag == null ? "Move Up" : "Move Up '" + SelectedTag.Name + "'";

                // The Make Root item carries the tag itself as its command parameter.
                menuItemMakeRoot.CommandParameter = SelectedTag;
            }
            else
            {
                // Any button other than the right one ends up here. The context gets the tree's
                // SelectedItem rather than the clicked item's data.
                GetContext().CurrentTag = tagTreeView.SelectedItem as Tag;

                if (tagChanged)
                    TryOnTreeItemClick();

                // With AutoExpandTagOnSelection each click toggles expansion. That raises the
                // expanded or collapsed handler, which in turn updates the tracker.
                if (Context.Settings.AutoExpandTagOnSelection)
                {
                    if (!item.IsExpanded)
                        item.IsExpanded = true;
                    else if (item.IsExpanded)
                        item.IsExpanded = false;
                }
            }
            e.Handled = true;
        }

        //-------------------------------------------------------------------------------------------------------------
        private void RootTreeItemPreviewMouseMoveHandler(object sender, MouseEventArgs mouseEvent)
        {
            // Acts only while the left button is held after a left press recorded by the preview
            // mouse-down handler.
            if (mouseEvent.LeftButton != MouseButtonState.Pressed ||
                !_dragStarted)
                return;

            try
            {
                var dragEnd = mouseEvent.GetPosition(tagTreeView);
                var vector = dragEnd - _dragStartPoint;

                // A drag begins once either axis passes the system's minimum drag distance. For
                // example, with a 4 px horizontal minimum, a 5 px move starts it.
                if (Math.Abs(vector.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(vector.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The dragged item is the tree's selected tag, which need not be the one under
                    // the start point.
                    var tag = tagTreeView.SelectedItem as Tag;
                    if (tag == null)
                        return;

                    // The tag travels under the Serializable format, which the drag-enter and drop
                    // handlers read. DoDragDrop blocks until the drop ends, so the flag and the
                    // tip below come after it.
                    var dataObject = new DataObject(DataFormats.Serializable, tag);
                    DragDrop.DoDragDrop(tagTreeView, dataObject, DragDropEffects.All);
                    _wasDragDrop = true;
                    ServiceLocator.GetUIService().ShowTip("You can drag a tag onto another tag in order to register a parent child <-> relation.");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drag state shared by the mouse handlers. A left press sets the start point and
        /// _dragStarted, mouse up clears both flags, and a finished DoDragDrop sets _wasDragDrop.
        /// </summary>
        private Point _dragStartPoint;
        private bool _dragStarted;
        private bool _wasDragDrop;

        //-------------------------------------------------------------------------------------------------------------
        private void SubTree_DragEnter(object sender, DragEventArgs e)
        {
            // The Serializable payload may be a Tag, a Folder or an array of items. A drag without
            // that format yields null and falls to the final None branch.
            var draggedData = e.Data.GetData(DataFormats.Serializable);
            var currentPosition = e.GetPosition(tagTreeView);

            DependencyObject endItem = null;
            // A Run is a content element, not a Visual, so VisualTreeHelper cannot walk up from
            // it. The walk starts from its parent instead.
            if (e.OriginalSource is Run)
                endItem = ((Run)e.OriginalSource).Parent;
            else
                endItem = e.OriginalSource as DependencyObject;

            var droppedOnItem = FindAncestor(endItem);
            // FindAncestor returns null when nothing under the pointer belongs to a TreeViewItem,
            // and reading Header then throws before the try block.
            var droppedOnTag = droppedOnItem.Header as Tag;

            // Starts as None, so every path that returns early refuses the drop.
            e.Effects = DragDropEffects.None;

            try
            {
                if (draggedData is Tag)
                {
                    if (droppedOnTag == null)
                    {
                        Workspace.ShowStatusMessage("You need to pick a valid tag as parent of the dragged tag.", new object[0]);
                        return;
                    }

                    // A tag drag counts only after moving more than 10 px on either axis from the
                    // recorded press point. For example, 6 px right and 12 px down qualifies.
                    if (Math.Abs(currentPosition.X - _dragStartPoint.X) > 10 || Math.Abs(currentPosition.Y - _dragStartPoint.Y) > 10)
                    {
                        // With Alt held, the handler returns and Effects stays None.
                        if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                            return;

                        if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                        {
                            Workspace.ShowStatusMessage("Add '{0}' to '{1}' as child.", ((Tag)draggedData).Name, droppedOnTag.Name);
                        }
                        else
                            Workspace.ShowStatusMessage("Move '{0}' to '{1}' tag.", ((Tag)draggedData).Name, droppedOnTag.Name);

                        ServiceLocator.GetUIService().ShowTip("Hold [CTRL] pressed to keep existing relations, press [ALT] to remove any parent/child assignment.");

                        e.Effects = DragDropEffects.All;
                    }
                }
                else if (draggedData is Folder)
                {
                    // A folder held over anything but a Tag header is refused without a message.
                    if (droppedOnTag == null)
                        return;

                    var folder = draggedData as Folder;

                    if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                        Workspace.ShowStatusMessage("Remove all associations between the tag and immediate child items under the folder.", new object[0]);
                    else if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                        Workspace.ShowStatusMessage("You likely know what you doing, trying to remove the tag '{0}' from '{1}'?", droppedOnTag.Name, folder.Name);
                    else
                        Workspace.ShowStatusMessage("You know this option might take a while, still trying to add the tag '{0}' to '{1}'?", droppedOnTag.Name, folder.Name);

                    ServiceLocator.GetUIService().ShowTip("You can use [CTRL] or [ALT] while dropping to trigger other actions.");

                    e.Effects = DragDropEffects.All;

                }
                else if (draggedData is Array)
                {
                    // The payload is read as an object array, and an empty array leaves Effects at
                    // None.
                    var fsis = draggedData as object[];

                    if (fsis.Length == 0)
                        e.Effects = DragDropEffects.None;

                    // Accepted when at least one element is a MediaFile or Folder. For example, a
                    // text item followed by a MediaFile passes, while two text items are refused.
                    var allGood = false;
                    for (int i = 0; i < fsis.Length; i++)
                    {
                        if (fsis[i] is MediaFile || fsis[i] is Folder)
                        {
                            allGood = true;
                            break;
                        }
                    }
                    if (!allGood)
                    {
                        e.Effects = DragDropEffects.None;
                    }
                    else if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                    {
                        Workspace.ShowStatusMessage("Remove tag '{0}' from all dragged items.", droppedOnTag.Name);
                        e.Effects = DragDropEffects.All;
                    }
                    else
                    {
                        Workspace.ShowStatusMessage("Add Tag '{0}' to all dragged items.", droppedOnTag.Name);
                        e.Effects = DragDropEffects.All;
                    }
                }
                else
                    e.Effects = DragDropEffects.None;

                // Marked handled only when no exception was thrown; otherwise an error box is
                // shown instead.
                e.Handled = true;
            }
            catch (Exception ee)
            {
                ServiceLocator.GetUIService().ShowUIError(ee.Message, "Drag and Drop Exception");
            }

        }

        //-------------------------------------------------------------------------------------------------------------
        private void SubTree_Drop(object sender, DragEventArgs e)
        {
            try
            {
                DependencyObject endItem = null;

                if (e.OriginalSource is Run run)
                    endItem = run.Parent;
                else
                    endItem = e.OriginalSource as DependencyObject;

                // The tree item under the pointer is found the same way as in DragEnter. A header
                // that is not a Tag leaves droppedOnTag null, and the tag branch treats that as a
                // drop on the root level.
                var tryingToDropOnThisTag = FindAncestor(endItem);
                var droppedOnTag = tryingToDropOnThisTag.Header as Tag;

                if (e.Data.GetDataPresent(DataFormats.Serializable))
                {
                    var draggedData = e.Data.GetData(DataFormats.Serializable);

                    if (draggedData is Tag)
                    {
                        var selectedTag = draggedData as Tag;

                        // Dropping a tag on itself is ignored unless Alt is held. With Alt it
                        // falls through to the MakeRoot call in the Alt branch.
                        if (selectedTag == droppedOnTag)
                        {
                            //calling on self.
                            if ((e.KeyStates & DragDropKeyStates.AltKey) != DragDropKeyStates.AltKey) return;
                        }

                        if (droppedOnTag == null) //root
                        {
                            TagService.MakeRoot(selectedTag, true);
                        }
                        else
                        {
                            // Alt detaches the dragged tag from any parent, even when it was
                            // dropped on another tag.
                            if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                            {
                                TagService.MakeRoot(selectedTag, true);
                                SelectTagItem(selectedTag);
                                return;
                            }
                            //we are moving / copying the selectedTag to the droppedOnTag!
                            if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                            {
                                //check if there is a tag with the same name, because else a DB error will be thrown!
                                foreach (var child in droppedOnTag.Childs)
                                {
                                    // Only direct children of the target are compared by name. A
                                    // declined confirmation cancels the copy, and accepting goes
                                    // on to create a tag with the same name.
                                    if (child.Name == selectedTag.Name)
                                    {
                                        if (!ServiceLocator.GetUIService().AskForConfirmation("It looks like you've tried to copy the tag '{0}' with its name" +
                                            " on top of itself. You need to change the name of at least one of the tags.", selectedTag.Name))
                                                return;
                                    }
                                }

                                //adding a copy
                                var newTag = TagService.CreateTag(selectedTag.Name, TagService.GetRandomColor(), true, droppedOnTag);
                                // The copy of the dragged tag goes under the drop target with a
                                // new random color. copyCount counts only the tags copied below
                                // the first level. For example, dragging A with children B{D} and
                                // C adds D alone, giving 1.
                                var copyCount = 0;

                                // Each child is copied under the copy of its parent. The new copy is
                                // passed over, as it stands inside the copied tree when dropped on one
                                // of its own children.
                                void CopyTagRecursive(Tag tagToCopy, Tag parent)
                                {
                                    // The current tag is copied first and its children are placed
                                    // beneath that copy, so the depth of the tree is kept.
                                    var copy = TagService.CreateTag(tagToCopy.Name, TagService.GetRandomColor(), true, parent);
                                    foreach (var t in tagToCopy.Childs)
                                    {
                                        if (t == newTag)
                                            continue;
                                        copyCount++;
                                        CopyTagRecursive(t, copy);
                                    }
                                }

                                // Direct children of the dragged tag go under newTag without
                                // adding to copyCount.
                                foreach (var t in selectedTag.Childs)
                                 CopyTagRecursive(t, newTag);

                                // FindItemFromObject expands containers on the way, so the new
                                // copy ends up visible and selected.
                                SelectTagItem(newTag);
                            }
                            else
                            {
                                //just changing parent to the dropped on tag
                                TagService.ChangeParent(selectedTag, droppedOnTag, true);
                                // Selecting afterwards expands the path to the tag in its new
                                // place.
                                SelectTagItem(selectedTag);
                            }
                        }
                    }
                    else if (draggedData is Array)
                    {
                        // The working status is entered before the loop and exited after it, also
                        // when an exception ends the loop.
                        Workspace.EnterWorkingStatus(null);
                        try
                        {
                        // Elements that are not a FileSystemItem are skipped. Each Folder element
                        // asks for a Yes, and a No skips that folder alone.
                        var items = draggedData as object[];

                        for (var i = 0; i < items.Length; i++)
                        {
                            var file = items[i] as FileSystemItem;
                            if (file == null)
                                continue;

                            if (file is Folder && MessageBox.Show("Continue adding tag to every file within the folder?", 
                                    Context.BrandingOptions.ProductName, 
                                    MessageBoxButton.YesNo, 
                                    MessageBoxImage.Question) == MessageBoxResult.No)
                                continue;

                            // Fills the item's shadow from the database first. The add path passes
                            // file.Shadow, and every iteration saves it at the end.
                            ServiceLocator.GetDatabase().RetrieveFileSystemItemShadow(file);

                            // Ctrl removes the tag; without Ctrl the tag is added.
                            if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                            {
                                // The counter shown is the zero-based index, so the first of 3
                                // items reads (0/3).
                                Workspace.UpdateWorkingStatusMessage("Removing Tag '{0}' from '{1}' ({2}/{3})...", droppedOnTag.Name, 
                                    SharedMethods.TruncatePath(file.FullName, 80), i, items.Length);

                                TagService.RemoveTagFromFile(file, droppedOnTag);
                            }
                            else
                            {
                                Workspace.UpdateWorkingStatusMessage("Adding Tag '{0}' to '{1}' ({2}/{3})...", droppedOnTag.Name,
                                    SharedMethods.TruncatePath(file.FullName, 80), i, items.Length);

                                TagService.AddTagToFile(file.Shadow, droppedOnTag);
                            }

                            // An integer percentage from the zero-based index: with 4 items it
                            // reports 0, 25, 50 and 75.
                            Workspace.UpdateWorkingStatusPercent(100 * i / items.Length);

                            // Saved with AcceptInvalid on every iteration, after the add or the
                            // remove.
                            file.Shadow.Save(Entity.SaveOptions.AcceptInvalid);
                        }
                        }
                        finally
                        {
                            Workspace.ExitWorkingStatus();
                        }
                    }
                    else if (draggedData is Folder)
                    {
                        var folder = draggedData as Folder;
                        // Ctrl removes the tag from the folder; without it the tag is added. Both
                        // calls pass true as the last argument, and the prompt labels the two
                        // cases MOVE and COPY.
                        var recursive = ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey);

                        var question = (recursive ? "MOVE TO '" + droppedOnTag.Name + "'" : "COPY TO '" + droppedOnTag.Name + "'") + " all files from '" + folder + "'?";
                        // Without the confirmation setting the result stays Yes. With it, only
                        // Cancel aborts the operation.
                        var result = MessageBoxResult.Yes;

                        if (Context.Settings.AskForTagOperationConfirmation)
                            result = MessageBox.Show(question, Context.BrandingOptions.ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Cancel)
                            return;

                        if (recursive) TagService.RemoveTagFromFolder(folder.Path, droppedOnTag, true);
                        else TagService.AddTagToFolder(folder.Path, droppedOnTag, true);
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // Shell file drops arrive as an array of full path strings.
                    var files = (string[])e.Data.GetData(DataFormats.FileDrop);

                    for (var i = 0; i < files.Length; i++)
                    {
                        // Attributes decide what a path is. Directories are tagged as folders, and
                        // anything else gets a file shadow that is looked up or created from its
                        // directory and file name.
                        var attributes = System.IO.File.GetAttributes(files[i]);

                        Workspace.UpdateWorkingStatusMessage("Adding tag {0} to {1} ({2}/{3})...", droppedOnTag.Name,
                            SharedMethods.TruncatePath(files[i], 80), i, files.Length);

                        if ((attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                            TagService.AddTagToFolder(files[i], droppedOnTag, true);
                        else
                            TagService.AddTagToFile(ServiceLocator.GetDatabase().
                                GetOrCreateFileShadow(System.IO.Path.GetDirectoryName(files[i]), System.IO.Path.GetFileName(files[i])), droppedOnTag);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception from the drop is shown in an error box, and the finally block
                // marks the event handled whether or not it failed.
                ServiceLocator.GetUIService().ShowUIError(exception.Message, "Drag and Drop Exception");
            }
            finally
            {
                e.Handled = true;
            }
        }

        #endregion
        #region Misc

        //------------------------------------------------------------------------
        public void RefreshTree()
        {
            _LastRefreshedTag = SelectedTag;

            // With a selection, only the selected container's items are refreshed and laid out
            // again, and the root tags are not reread. With no selection, the service rereads the
            // root tags.
            if (tagTreeView.SelectedItem != null)
            {
                var item = AppHelpers.FindTreeViewItem(tagTreeView, tagTreeView.SelectedItem);
                item.Items.Refresh();
                item.UpdateLayout();

                return;
            }
                            
            TagService.ReReadRootTags();
        }

        //------------------------------------------------------------------------
        public void SelectTagItem(Tag tag)
        {
            // Null is ignored, and a tag that is not found leaves the selection as it is. The
            // search expands containers along the way.
            if (tag == null)
                return;

            var item = FindItemFromObject(tagTreeView, tag);

            if (item != null)
                item.IsSelected = true;
        }

        //------------------------------------------------------------------------
        private void CollapseButtonHandler(object sender, RoutedEventArgs e)
        {
            CloseInfoPanel();
        }

        //------------------------------------------------------------------------
        private void CloseInfoPanel()
        {
            // Ends the tag search: the recorded expansion states are written back, then an empty
            // search rebuilds every header as plain text without highlights.
            IsSearchingForTag = false;
            RestoreNodeExpansion();
            SearchTags(string.Empty);
        }

        //------------------------------------------------------------------------
        private void SearchButtonHandler(object sender, RoutedEventArgs e)
        {
            // The finally block resets the flag even when an empty search box returns early
            // without touching the tree.
            IsSearchingForTag = true;
            try
            {
                if (String.IsNullOrEmpty(searchBox.Text))
                    return;
                // Expanding every node first realizes the containers in collapsed branches. The
                // visual-tree scan in SearchTags can reach their text blocks only once those
                // containers exist.
                CollapseAllNodes();
                SearchTags(searchBox.Text);
            }
            finally
            {
                IsSearchingForTag = false;
            }
        }

        #region Properties

        //------------------------------------------------------------------------
        public bool SearchBarVisible
        {
            get { return (bool)GetValue(SearchBarVisibleProperty); }
            set { SetValue(SearchBarVisibleProperty, value); }
        }

        //------------------------------------------------------------------------
        public bool IsSearchingForTag
        {
            get { return (bool)GetValue(IsSearchingForTagProperty); }
            set { SetValue(IsSearchingForTagProperty, value); }
        }

        //------------------------------------------------------------------------
        public void SearchTags(string text)
        {
            // Scans the visual tree below the tree view. An empty string clears the highlights,
            // and any other text highlights its case-insensitive matches.
            EnumerateTreeItems(tagTreeView, text);
        }

        //------------------------------------------------------------------------
        private void EnumerateTreeItems(DependencyObject root, string text)
        {
            // When root is a TreeViewItem, its text blocks are processed inside the loop before
            // each descent. Nested items are reached through the recursion into each visual child.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = root as TreeViewItem;
                if (child != null)
                    ProcessTextBlocks(child, text);
                EnumerateTreeItems(VisualTreeHelper.GetChild(root, i), text);
            }
        }

        //------------------------------------------------------------------------
        private void CollapseAllNodes()
        {
            // The flag is held for the whole synchronous pass, so the Expanded events it raises
            // are not recorded and the earlier states stay in the tracker.
            _SkipExpandStateTracking = true;
            CollapseAllNodesInternal(tagTreeView);
            _SkipExpandStateTracking = false;
        }

        //------------------------------------------------------------------------
        private void RestoreNodeExpansion()
        {
            _SkipExpandStateTracking = true;
            // Each recorded state is written back while the flag is held, then the tracker is
            // emptied, so a second restore does nothing.
            foreach (var kvp in _ExpandedTracker)
                kvp.Key.IsExpanded = kvp.Value;
            _ExpandedTracker.Clear();
            _SkipExpandStateTracking = false;
        }

        //------------------------------------------------------------------------
        private void CollapseAllNodesInternal(ItemsControl items)
        {
            // Each container that has children is set expanded, and its own children are visited
            // once its containers exist. Items without a container are skipped.
            foreach (var value in items.Items)
            {
                var childControl = items.ItemContainerGenerator.ContainerFromItem(value) as TreeViewItem;
                if (childControl == null || childControl.Items.Count <= 0) continue;
                childControl.IsExpanded = true;
                    // If the child's containers are not generated yet, the same pass is attached
                    // to its StatusChanged and runs on each later status change. Otherwise it
                    // recurses at once.
                    if (childControl.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        childControl.ItemContainerGenerator.StatusChanged +=
                            (s, e) =>
                            {
                                CollapseAllNodesInternal(childControl);
                            };
                        continue;
                    }
                    CollapseAllNodesInternal(childControl);
            }
        }

        //------------------------------------------------------------------------
        private TreeViewItem FindItemFromObject(ItemsControl view, object obj)
        {
            // A depth-first search for the container whose DataContext is obj. The check is
            // reference equality, because both sides are typed object here.
            if (view == null)
                return null;
            if (view.DataContext == obj)
                return view as TreeViewItem;
            var item = view as TreeViewItem;
            // The item is expanded before its children are examined, so its generator can create
            // their containers.
            if (item != null)
                if (!item.IsExpanded) item.SetValue(TreeViewItem.IsExpandedProperty, true);
            // The template must be applied before the part named itemsHost can be looked up. If
            // that fails, an ItemsPresenter is searched for among the visual children, and after
            // one layout pass it is searched for a second time.
            view.ApplyTemplate();
            var itemsPresenter = (ItemsPresenter)view.Template.FindName("itemsHost", view);
            if (itemsPresenter != null)
                itemsPresenter.ApplyTemplate();
            else
            {
                itemsPresenter = FindVisualChild<ItemsPresenter>(view);
                if (itemsPresenter == null)
                {
                    view.UpdateLayout();
                    itemsPresenter = FindVisualChild<ItemsPresenter>(view);
                }
            }

            // The presenter's first visual child is its items panel.
            var itemsHostPanel = (Panel)VisualTreeHelper.GetChild(itemsPresenter, 0);

            var children = itemsHostPanel.Children;

            // With an IndexedVirtualizingStackPanel, BringIntoView(i) realizes the container at
            // index i before ContainerFromIndex reads it. With any other panel the container is
            // read first and then scrolled to.
            var virtualizingPanel = itemsHostPanel as IndexedVirtualizingStackPanel;

            for (int i = 0,
                     count = view.Items.Count;
                 i < count;
                 i++)
            {
                TreeViewItem subItem;
                if (virtualizingPanel != null)
                {
                    virtualizingPanel.BringIntoView(i);
                    subItem = (TreeViewItem)view.ItemContainerGenerator.ContainerFromIndex(i);
                }
                else
                {
                    subItem = (TreeViewItem)view.ItemContainerGenerator.ContainerFromIndex(i);
                    subItem?.BringIntoView();
                }

                // Indexes that still have no container are passed over.
                if (subItem == null)
                    continue;

                // A branch that does not hold obj is collapsed again after its search, so only the
                // path to the match stays expanded. For example, looking for C in Root{A, B{C}}
                // leaves Root and B expanded and A collapsed.
                var resultItem = FindItemFromObject(subItem, obj);
                if (resultItem != null)
                    return resultItem;
                subItem.IsExpanded = false;
            }
            return null;
        }

        //------------------------------------------------------------------------
        private T FindVisualChild<T>(Visual element) where T : Visual
        {
            // Pre-order depth-first search that returns the first T it meets, so a match deep
            // under the first child beats a direct second child.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var visual = (Visual)VisualTreeHelper.GetChild(element, i);

                if (visual == null) continue;

                T child = visual as T;
                if (child != null)
                    return child;

                var visualChild = FindVisualChild<T>(visual);

                if (visualChild != null)
                    return visualChild;
            }
            // When nothing matches, default(T) is null for these reference types.
            return default(T);
        }

        //------------------------------------------------------------------------
        private static T FindAncestor<T>(DependencyObject child)
          where T: class
        {
            // The walk starts at the parent, so the child itself is never returned even when it is
            // a T. Reaching the top of the visual tree returns null.
            do
            {
                var parent = VisualTreeHelper.GetParent(child);
                if (parent == null)
                    break;

                if (parent is T)
                    return parent as T;

                child = parent;

            } while (true);
            return null;
        }

        //-------------------------------------------------------------------------
        private TreeViewItem FindAncestor(DependencyObject current)
        {
            // Unlike the generic overload, this one returns current itself when it is a
            // TreeViewItem. It returns null when current is null or no ancestor is a TreeViewItem.
            var result = current as TreeViewItem;
            while (result == null && current != null)
            {
                current = VisualTreeHelper.GetParent(current);
                result = current as TreeViewItem;
            }
            return result;
        }


        #endregion

        //------------------------------------------------------------------------
        private void TryOnTreeItemClick()
        {
            // The tree's SelectedValue becomes the SelectedTag that the filter commands below
            // read.
            var tag = tagTreeView.SelectedValue as Tag;
            SelectedTag = tag;

            //on single click
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                //Remove Tag from Filters hotkey
                CommandLibrary.RemoveTagFromFilter.Execute(null, tagTreeView);
                // Control is tested first, so holding both Control and Shift removes the tag from
                // the filter.
                return;
            }

            // Reached only without Control, so Shift on its own adds the tag to the filter. With
            // no modifier, the tag alone becomes the filter.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                //Add Tag to Filters hotkey
                CommandLibrary.AddTagToFilter.Execute(null, tagTreeView);
                return;
            }
            //Set Tag as Filter
            CommandLibrary.FilterByTag.Execute(null, tagTreeView);
        }

        #endregion

        #region Helper Methods

        //------------------------------------------------------------------------
        private void ProcessTextBlocks(DependencyObject d, string text)
        {
            // Walks the visual tree below d. Only TextBlocks are rewritten, and every other
            // element is descended into.
            if (d == null) return;
            switch (d)
            {
                case TextBlock textblock:
                    // Regex.Escape makes the search text literal, so a query a.b matches only
                    // those three characters, ignoring case.
                    m_CurrentSearchRegexp = new Regex("(" + Regex.Escape(text) + ")", RegexOptions.IgnoreCase);
                    // An empty query puts the block's current text back as a single plain inline,
                    // which drops any earlier highlight runs.
                    if (text.Length == 0)
                    {
                        var textBackup = textblock.Text;
                        textblock.Inlines.Clear();
                        textblock.Inlines.Add(textBackup);
                        return;
                    }
                    // With the capture group, Split keeps the matches. Searching ar in Garden
                    // yields G, ar and den, and only ar is highlighted.
                    var splittedInput = m_CurrentSearchRegexp.Split(textblock.Text);
                    textblock.Inlines.Clear();

                    foreach (var s in splittedInput)
                    {
                        if (m_CurrentSearchRegexp.Match(s).Success)
                        {
                            var run = new Run(s);
                            run.Background = System.Windows.Media.Brushes.Yellow;
                            run.TextDecorations.Add(TextDecorations.Underline);
                            textblock.Inlines.Add(run);

                            // Expands the nearest TreeViewItem above the block and then every
                            // TreeViewItem further up, so the whole path to the match is open.
                            var item = FindAncestor<TreeViewItem>(d);
                            item.IsExpanded = true;
                            while (item != null)
                            {
                                item = FindAncestor<TreeViewItem>(item);
                                if (item != null)
                                    item.IsExpanded = true;
                            }
                            ((FrameworkElement)d).BringIntoView();
                            // Counted once per matched piece, so a header holding the query twice
                            // adds 2.
                            _FoundSearchResultsCounter++;
                            continue;
                        }
                        // Pieces that do not match go back as plain text.
                        textblock.Inlines.Add(s);
                    }
                    break;
                default:
                    // Any element other than a TextBlock is searched through each of its visual
                    // children in order.
                    var layerAmount = VisualTreeHelper.GetChildrenCount(d);
                    for (var i = 0; i < layerAmount; i++)
                        ProcessTextBlocks(VisualTreeHelper.GetChild(d, i), text);
                    break;
            }
        }

        #endregion

    }
}
