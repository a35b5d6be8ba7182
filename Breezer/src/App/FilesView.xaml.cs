using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Solvorix.Core;
using Ixnerix.Shared.Shell;

namespace App
{
    public sealed partial class FileBrowserView : UserControl
    {
        /// <summary>
        /// Enabled by searchService_SearchOrViewUpdating and disabled by
        /// searchService_SearchCompleted, so it ticks only while a search is running; its interval
        /// and Tick handler are set up in the Loaded handler and AttachCommandBindings.
        /// </summary>
        private readonly DispatcherTimer _searchTimer = new DispatcherTimer();

        /// <summary>
        /// Never assigned, so it keeps the default point (0,0) and serves as the "no drag pending"
        /// value of _startPoint; a press recorded at exactly (0,0) is therefore indistinguishable
        /// from no press.
        /// </summary>
        private static Point _noPoint;

        /// <summary>
        /// Backing store for SelectedItem; SelectedFile is a separate dependency property that the
        /// setter updates only for media files.
        /// </summary>
        private FileSystemItem _selectedItem;
        /// <summary>
        /// Rebuilt by UpdateRegex from the current search box text each time it reaches a
        /// TextBlock, and reused at once to split and test that block's text.
        /// </summary>
        private Regex _regex;
        /// <summary>
        /// Count of highlighted matches since the last ApplySearchText; while it is zero, the next
        /// match found makes UpdateRegex call ScrollIntoView.
        /// </summary>
        private int _hits;
        
        /// <summary>
        /// Window-relative position of the last left press on a list row, or _noPoint when no drag
        /// can start; lb_MouseMove measures the drag distance from it and lb_MouseUp resets it.
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// Created in the Loaded handler, so it is null until the control has loaded;
        /// shellMenuItem_Click uses it to show the shell's own menu for the selected item.
        /// </summary>
        private Ixnerix.Shared.ShellContextMenu _ctxmenu;

        /// <summary>
        /// Cleared at the end of every mouse-up; the SelectedItem setter includes it in the
        /// condition that decides whether SelectedFile is updated.
        /// </summary>
        private bool _ignoreNextMouseUp;

        /// <summary>
        /// Reset to false at the start of each tag drop and set by CancelDataAccess when the user
        /// cancels the working status; the tag-drop loops in FilesView_Drop poll it between steps.
        /// </summary>
        private bool _cancelRequested;
        
        /// <summary>
        /// Outside the designer the list is bound straight to the context's CurrentFileView
        /// collection, so adding or removing items there changes the rows; in the designer no
        /// service is looked up.
        /// </summary>
        public FileBrowserView()
        {
            InitializeComponent();
            
            if (!Ixnerix.Shared.DesignerDetector.IsDesignMode)
            {
                fileList.ItemsSource = GetContext().CurrentFileView;
            }           
        }

        /// <summary>
        /// Read from the tag service on every get rather than stored here, so bindings always see
        /// the service's current collection.
        /// </summary>
        public ObservableCollection<Tag> RootTags
        {
            get
            {
                return ServiceLocator.GetTagService().RootTags;
            }
        }

        /// <summary>
        /// Registered with a default of false and no change callback, so setting it changes only
        /// the stored value and whatever is bound to it.
        /// </summary>
        public static readonly DependencyProperty SearchBarVisibleProperty =
            DependencyProperty.Register("SearchBarVisible", typeof(bool), typeof(FileBrowserView), new PropertyMetadata(false));

        public bool SearchBarVisible
        {
            get { return (bool)GetValue(SearchBarVisibleProperty); }
            set { SetValue(SearchBarVisibleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SelectedFolder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedFolderProperty =
            DependencyProperty.Register("SelectedFolder", typeof(Folder), typeof(FileBrowserView), new PropertyMetadata(null, OnSelectedFolderChanged));

        /// <summary>
        /// Setting a different folder runs OnSelectedFolderChanged, which asks the search service
        /// to reload the view and then raises SelectedFolderChanged.
        /// </summary>
        public Folder SelectedFolder
        {
            get { return (Folder)GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
        }

        /// <summary>
        /// Both events are private; outside code subscribes through the Add and Remove methods
        /// below, and the static property-changed callbacks raise them with this view as sender.
        /// </summary>
        private event EventHandler SelectedFileChanged;

        private event EventHandler SelectedFolderChanged;
               
        /// <summary>
        /// The four Add and Remove methods simply attach or detach a handler; removing a handler
        /// that was never added leaves the event unchanged, as usual for C# delegates.
        /// </summary>
        public void AddSelectedFileChanged(EventHandler eventHandler)
        {
            SelectedFileChanged += eventHandler;
        }

        public void RemoveSelectedFileChanged(EventHandler eventHandler)
        {
            SelectedFileChanged -= eventHandler;
        }

        public void AddSelectedFolderChanged(EventHandler eventHandler)
        {
            SelectedFolderChanged += eventHandler;
        }

        public void RemoveSelectedFolderChanged(EventHandler eventHandler)
        {
            SelectedFolderChanged -= eventHandler;
        }
                
        /// <summary>
        /// The list's selection reaches this property through binding or code; the setter stores
        /// any item, but only a MediaFile is also pushed into SelectedFile, which raises
        /// SelectedFileChanged.
        /// </summary>
        public FileSystemItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Assigning the item that is already stored returns early, so repeated assignments
                // cause no further SelectedFile update.
                if (_selectedItem == value)
                {
                    return;
                }
                
                // Because the inner test requires a MediaFile, folders and other items are stored
                // without touching SelectedFile; the outer test only lets a Folder through when
                // _ignoreNextMouseUp is set.
                if (!(value is Folder) || _ignoreNextMouseUp)
                {
                    if (value is MediaFile)
                    {
                        MediaFile file = (MediaFile)value;
                        SelectedFile = value as MediaFile;
                    }
                }

                _selectedItem = value;
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectedFile"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedFileProperty =
            DependencyProperty.Register("SelectedFile", typeof(MediaFile), typeof(FileBrowserView), new PropertyMetadata(null, OnSelectedFileChanged));

        public MediaFile SelectedFile
        {
            get { return (MediaFile)GetValue(SelectedFileProperty); }
            set { SetValue(SelectedFileProperty, value); }
        }

        /// <summary>
        /// Static callback shared by all instances; d is the FileBrowserView whose SelectedFolder
        /// changed, and the view reload is requested before subscribers are notified.
        /// </summary>
        private static void OnSelectedFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The list shows the new folder's items.
            ServiceLocator.GetSearchService().UpdateView();

            // A null delegate means no handler is attached, so the event is raised only when
            // someone subscribed.
            if (((FileBrowserView)d).SelectedFolderChanged != null)
            {
                ((FileBrowserView)d).SelectedFolderChanged(((FileBrowserView)d), System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises SelectedFileChanged for the instance d after SelectedFile changed; nothing is
        /// raised when no handler is attached.
        /// </summary>
        private static void OnSelectedFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((FileBrowserView)d).SelectedFileChanged != null)
            {
                ((FileBrowserView)d).SelectedFileChanged(((FileBrowserView)d), System.EventArgs.Empty);
            }
        }

        public static readonly DependencyProperty GroupByPathProperty =
           DependencyProperty.Register("GroupByPath", typeof(Boolean), typeof(FileBrowserView), new PropertyMetadata(false, OnGroupByPathChanged));

        public bool GroupByPath
        {
            get { return (bool)GetValue(GroupByPathProperty); }
            set { SetValue(GroupByPathProperty, value); }
        }

        /// <summary>
        /// Regrouping works on the default collection view of the list's ItemsSource, the same view
        /// the list displays, so the grouping appears without rebinding.
        /// </summary>
        private static void OnGroupByPathChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            FileBrowserView fl = d as FileBrowserView;
            var view = (CollectionView)CollectionViewSource.GetDefaultView(fl.fileList.ItemsSource);
            // Removing all existing groups first means switching the property on twice still
            // leaves a single grouping level, and switching it off leaves the list ungrouped.
            if (view.GroupDescriptions.Count > 0)
            {
                view.GroupDescriptions.Clear();
            }

            //create grouping if property is on
            if ((bool)e.NewValue)
            {
                // Rows are grouped by their Path property value, so files sharing a Path appear
                // under one group header.
                var groupDescription = new PropertyGroupDescription("Path");
                view.GroupDescriptions.Add(groupDescription);
            }
        }
        
        /// <summary>
        /// Every use of the context in this view goes through the service locator, so a replaced
        /// context is picked up on the next call.
        /// </summary>
        public Context GetContext()
        {
            return ServiceLocator.GetContext();
        }

        /// <summary>
        /// Yields the list's selected items lazily, reading the live SelectedItems when the caller
        /// iterates; each item is cast to FileSystemItem, so a selected object of another type
        /// raises InvalidCastException.
        /// </summary>
        public IEnumerable<FileSystemItem> EnumerateItems()
        {
            foreach (FileSystemItem item in fileList.SelectedItems)
            {
                yield return item;
            }
        }

        #region window event handlers

        /// <summary>
        /// In the designer it returns before doing anything; otherwise it unsubscribes itself
        /// first, so a later Loaded event, for example after the control re-enters the visual tree,
        /// does not attach every handler a second time.
        /// </summary>
        private void FileBrowserView_Loaded(object sender, RoutedEventArgs e)
        {
            if (Ixnerix.Shared.DesignerDetector.IsDesignMode)
            {
                return;
            }
           
            this.Loaded -= FileBrowserView_Loaded;
            AttachCommandBindings();
           
            this._ctxmenu = new Ixnerix.Shared.ShellContextMenu();

            //setup update interval
            _searchTimer.Interval = TimeSpan.FromMilliseconds(1000);
        }

        /// <summary>
        /// Wires list input, keyboard, size, search box, search service and link events; it must
        /// run only once, because each += adds another handler and a second call would make every
        /// action run twice.
        /// </summary>
        private void AttachCommandBindings()
        {
            fileList.MouseMove += lb_MouseMove;            
            fileList.PreviewMouseDown += lv_PreviewMouseDown;
            fileList.PreviewMouseLeftButtonDown += lvFiles_PreviewMouseLeftButtonDown;
            fileList.MouseUp += lb_MouseUp;
            fileList.PreviewTextInput += FilesView_PreviewTextInput;
            fileList.QueryContinueDrag += lv_QueryContinueDrag;
            fileList.ContextMenuOpening += FileView_ContextMenuOpening;

            //base window keys
            this.PreviewKeyDown += FilesView_PreviewKeyDown;
            this.SizeChanged += FilesView_SizeChanged;
            
            //search stuff
            searchBox.Search += tbSearchText_Search;
            
            // The search service raises these for searches and view reloads; completion stops the
            // timer and refreshes the status, start enables the timer and updates the tag notice.
            ServiceLocator.GetSearchService().SearchCompleted += searchService_SearchCompleted;
            ServiceLocator.GetSearchService().SearchStarted += searchService_SearchOrViewUpdating;

            //link bindings
            this.clearTagsLink.Click += cmdClearTagFilter_Click;         
            this.clearFiltersLink.Click += cmdClearSearch_Executed;
            this.cancelSearchLink.Click += cmdCancelSearch_Click;
            this.refreshLink.Click += cmdRefreshView_Click;           
            this.dismissNoticeLink.Click += HideStatus_Executed;
            _searchTimer.Tick += new EventHandler(SearchTimer_Elapsed);
        }

        /// <summary>
        /// Adds every item currently in the list to the selection one by one, which raises the
        /// list's selection events for each addition.
        /// </summary>
        private void cmdSelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (object item in fileList.Items)
            {
                fileList.SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// Reloads the list through the search service instead of touching CurrentFileView
        /// directly.
        /// </summary>
        private void cmdRefreshView_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().UpdateView();
        }

        /// <summary>
        /// Writes -1 into Rating of every selected item; this is the value the clear command uses,
        /// as opposed to the numbers set by cmdSetRating_Executed.
        /// </summary>
        void cmdClearRating_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (FileSystemItem item in EnumerateItems())
            {
                item.Rating = -1;
            }
        }

        void cmdSetRating_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is converted with Convert.ToInt32, so "3" becomes 3, a null
            // parameter becomes 0 and text that is not a number throws FormatException.
            int rating = Convert.ToInt32(e.Parameter);
            foreach (FileSystemItem item in EnumerateItems())
            {
                item.Rating = rating;
            }
        }

        void cmdRemoveTag_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is the Tag placed on a context menu entry by
            // FileView_ContextMenuOpening; the tag is removed from each selected item in turn and
            // one status message is shown per item, the last one remaining visible.
            Tag tag = e.Parameter as Tag;
            foreach (FileSystemItem item in EnumerateItems())
            {
                ServiceLocator.GetTagService().RemoveTagFromFile(item, tag);
                
                //show tip
                Workspace.ShowStatusMessage(StringLibrary.TagDeleteCompletedMessage, tag.Name, SharedMethods.TruncatePath(item.FullName, 40));
            }
        }
                
        /// <summary>
        /// Unloads the player, waits until it stops, deletes the selected paths through a shell
        /// delete operation, and on success removes the selected items from the current view; any
        /// exception is shown as a UI error instead of escaping.
        /// </summary>
        void cmdDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                //stop the outputting to player
                Context.Player.UnloadFile();

                // Polls the player every 40 ms on the calling thread and continues only once it
                // reports that it is no longer playing, so the delete starts after playback has
                // ended.
                while (Context.Player.IsPlaying)
                {
                    System.Threading.Thread.Sleep(40);
                }

                ShellFileOperation fo = new ShellFileOperation();
                fo.Operation = ShellFileOperation.FileOperations.FO_DELETE;
                fo.ProgressTitle = StringLibrary.FilesView_MoveFilesDialogTitle_COPY;
                // The array has one slot per selected item and i advances for every item, so the
                // paths keep the selection order.
                string[] pathoffiles = new string[fileList.SelectedItems.Count];
                int i = 0;
                foreach (FileSystemItem item in EnumerateItems())
                {
                    // Media files are deleted by FileName and every other item by Path.
                    if (item is MediaFile)
                    {
                        pathoffiles[i] = ((MediaFile)item).FileName;
                    }
                    else
                    {
                        pathoffiles[i] = item.Path;
                    }
                    i++;
                }
                fo.SourceFiles = pathoffiles;
                bool result = fo.DoOperation();

                if (result)
                {
                    ServiceLocator.GetUIService().ShowTip(StringLibrary.FilesView_MoveFilesDialogMessage_OK);

                    // Each Remove from CurrentFileView also drops the row from SelectedItems, so
                    // repeatedly removing index 0 empties the selection; the loop ends only
                    // because of that.
                    while (fileList.SelectedItems.Count > 0)
                    {
                        GetContext().CurrentFileView.Remove(fileList.SelectedItems[0] as FileSystemItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, StringLibrary.FilesView_MoveFilesDialogMessage_ERROR);
            }
        }

        #region command executes

        void SelectedItems_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.fileList.SelectedItems.Count > 0;
        }

        /// <summary>
        /// The export runs only when ShowDialog returns true; a cancelled dialog returns false or
        /// null and nothing is written.
        /// </summary>
        private void cmdExportFileList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.Filter = StringLibrary.FilesView_SaveDialog_Filter;
            dlgSave.OverwritePrompt = true;
            dlgSave.Title = StringLibrary.FilesView_SaveDialog_Title;

            bool? result = dlgSave.ShowDialog();
            
            if (result == true)
            {
                ExportFileList(dlgSave.FileName);
            }
        }

        /// <summary>
        /// Export is enabled while the current view holds at least one item, even if those items
        /// are folders that the export later skips.
        /// </summary>
        void ExportFileList_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetContext().CurrentFileView.Count > 0;
        }

        /// <summary>
        /// Uses a working status without a cancel callback, so the loop cannot be interrupted;
        /// index counts every selected item, including folders, so progress reads for example 3 of
        /// 5 even when the third item is a folder that is skipped.
        /// </summary>
        void cmdClearTags_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Workspace.EnterWorkingStatus(null);
            int index = 0;
            foreach (FileSystemItem item in EnumerateItems())
            {
                index++;
                MediaFile file = item as MediaFile;
                // Only media files that already have a shadow record are changed; each one has its
                // tags cleared and is saved on its own.
                if (file != null && file.Shadow != null)
                {
                    Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_ClearingTags, SharedMethods.TruncatePath(item.FullName, 95), index, fileList.SelectedItems.Count);
                    file.Shadow.Tags.Clear();
                    file.Shadow.Save();
                }
            }
            Workspace.ExitWorkingStatus();
        }

        /// <summary>
        /// Puts the FileName of every selected MediaFile on the clipboard as a file drop list;
        /// folders are skipped, and when no file is selected the clipboard keeps its previous
        /// content.
        /// </summary>
        void lv_ListView_CopyPath(object sender, ExecutedRoutedEventArgs e)
        {
            StringCollection strFilePath = new StringCollection();
            for (int i = 0; i < this.fileList.SelectedItems.Count; i++)
            {
                if (fileList.SelectedItems[i] is MediaFile)
                {
                    string currentFile = ((MediaFile)fileList.SelectedItems[i]).FileName;
                    strFilePath.Add(currentFile);
                }
            }
            if (strFilePath.Count > 0)
            {
                Clipboard.SetFileDropList(strFilePath);
            }
        }

        private void CopyFilePath_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.fileList.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Builds the same file drop list as lv_ListView_CopyPath, so other programs can paste the
        /// selected media files; non-file selections are ignored.
        /// </summary>
        void lv_ListView_CopyFile(object sender, ExecutedRoutedEventArgs e)
        {
            StringCollection strFilePath = new StringCollection();
            for (int i = 0; i < this.fileList.SelectedItems.Count; i++)
            {
                if (fileList.SelectedItems[i] is MediaFile)
                {
                    string currentFile = ((MediaFile)fileList.SelectedItems[i]).FileName;
                    strFilePath.Add(currentFile);
                }
            }
            if (strFilePath.Count > 0)
            {
                Clipboard.SetFileDropList(strFilePath);
            }
        }

        /// <summary>
        /// Copies the files on the clipboard into the current folder.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        void AddFilePath_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The outer try/finally refreshes the view whether the paste succeeds, fails or
            // throws, and the inner catch turns any exception into a UI error.
            try
            {
                try{
                    ShellFileOperation fo = new ShellFileOperation();
                    fo.Operation = ShellFileOperation.FileOperations.FO_COPY;
                    fo.ProgressTitle = StringLibrary.FilesView_PasteFilesDialogTitle;
                    // With rename-on-collision the shell keeps an existing target file and writes
                    // the pasted copy under a new name instead of overwriting it.
                    fo.OperationFlags = ShellFileOperation.ShellFileOperationFlags.FOF_RENAMEONCOLLISION;

                    string[] files1 = new string[Clipboard.GetFileDropList().Count];
                    string[] files2 = new string[Clipboard.GetFileDropList().Count];
                    Clipboard.GetFileDropList().CopyTo(files1, 0);
                    fo.SourceFiles = files1;
                    for (int i = 0; i < files1.Length; i++)
                    {
                        // Each target keeps the source file name inside the current folder, for
                        // example C:\in\kick.wav pasted while the current folder is D:\lib becomes
                        // D:\lib\kick.wav.
                        files2[i] = Path.Combine(GetContext().CurrentFolderPath, Path.GetFileName(files1[i]));
                    }
                    fo.DestFiles = files2;
                    
                    bool result = fo.DoOperation();
                    
                    if (result)
                    {
                        // The status text depends on how many paths were on the clipboard, not on
                        // how many files the shell actually copied.
                        if (files1.Length == 1)
                        {
                            Workspace.ShowStatusMessage(Strings.FilesView_PasteCompletedSingle);
                        }
                        else
                        {
                            Workspace.ShowStatusMessage(Strings.FilesView_PasteCompletedMultiple, files1.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetUIService().ShowUIError(ex.Message, StringLibrary.FilesView_MoveFilesDialogMessage_ERROR);
                }
            }
            finally
            {
                //refresh view
                Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
            }
        }

        /// <summary>
        /// Determines whether the clipboard holds at least one supported file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        void AddFilePath_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // An empty clipboard file list disables the command; otherwise it becomes enabled as
            // soon as one listed file passes IsFileTypeSupported, and a list with no supported
            // file disables it.
            if (Clipboard.GetFileDropList().Count == 0)
            {
                e.CanExecute = false;
                return;
            }

            foreach(string file in Clipboard.GetFileDropList()){
                if (!SharedMethods.IsFileTypeSupported(file))
                {
                    continue;
                }

                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Determines whether a current file exists.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        void UsingForCurrentFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands using this check, such as copying the current file name, stay disabled
            // while the context has no current file.
            e.CanExecute = this.GetContext().CurrentFile != null;
        }

        private void cmdCopyFilename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CopyCurrentFileName();
        }

        /// <summary>
        /// Requires a current folder, because GoToParentFolder reads its ParentFolder.
        /// </summary>
        private void cmdFolderUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GoToParentFolder();
        }

        #endregion

        #region search handlers

        /// <summary>
        /// Cancelling goes through the search service; the view is updated by the service's events,
        /// not here.
        /// </summary>
        void cmdCancelSearch_Click(object sender, RoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().CancelSearch();
        }

        private void cmdRefreshView_Click(object sender, RoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().UpdateView();
        }

        private void cmdClearSearch_Executed(object sender, RoutedEventArgs e)
        {
            // The true argument is passed on to the service unchanged, and the status line is
            // refreshed when the service reports completion.
            ServiceLocator.GetSearchService().ClearAnyFilter(true);
        }

        private void HideStatus_Executed(object sender, RoutedEventArgs e)
        {
            // Setting this flag makes searchService_SearchOrViewUpdating stop changing the
            // notice's visibility, so it stays collapsed after this handler hides it.
            Context.Settings.NeverShowTagFilteringNotification = true;

            tagFilterNotice.Visibility = Visibility.Collapsed;
            ServiceLocator.GetUIService().ShowInfoBox(StringLibrary.FilesView_SetupControlHideMessage);
        }

        void cmdClearTagFilter_Click(object sender, RoutedEventArgs e)
        {
            // Removes only the tag part of the filter; a search text, if any, is left to the
            // service.
            ServiceLocator.GetSearchService().ClearTagFilter(true);
        }

        #endregion

        #region view management

        /// <summary>
        /// Handles the start of a search or view update.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void searchService_SearchOrViewUpdating(object sender, System.EventArgs e)
        {
            // Starting the timer makes SearchTimer_Elapsed refresh the status every second until
            // the completion handler disables it again.
            this._searchTimer.IsEnabled = true;

            // Unless the user dismissed the notice, it is shown exactly when at least one tag
            // filter is active and collapsed when none is.
            if (!Context.Settings.NeverShowTagFilteringNotification)
            {
                if (GetContext().CurrentTags.Count == 0)
                {
                    tagFilterNotice.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tagFilterNotice.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Handles the completion of a search.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void searchService_SearchCompleted(object sender, System.EventArgs e)
        {
            // The status is rebuilt first, then the grid columns are re-fitted to the new rows and
            // the timer stops; the tip appears only when the finished search had search text.
            UpdateStatus();
            HackColumns();
            _searchTimer.IsEnabled = false;

            if (!String.IsNullOrEmpty(ServiceLocator.GetSearchService().CurrentSearchText))
            {
                ServiceLocator.GetUIService().ShowTip(StringLibrary.FilesView_SearchCompleted);   
            }
        }

        private void FilesView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Thresholds are on the control's own width: at 250 the preview column is visible but
            // the search box is hidden, below 190 both are hidden, above 300 both are shown.
            previewColumn.Visibility = (this.ActualWidth > 190) ? Visibility.Visible : Visibility.Collapsed;
            searchBox.Visibility = (this.ActualWidth > 300) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void lvFiles_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void lv_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every press in the list is reported to the context as user activity before any other
            // handling.
            GetContext().SignalUserInteraction();

            // Presses that land on a Rectangle or Path shape, and every right-button press, clear
            // the drag start and return, leaving the event to the list's normal handling.
            if (e.OriginalSource is System.Windows.Shapes.Rectangle || e.OriginalSource is System.Windows.Shapes.Path || e.ChangedButton == MouseButton.Right)
            {
                _startPoint = _noPoint;
                return;
            }

            if (e.ChangedButton == MouseButton.Right)
            {
                _ignoreNextMouseUp = true;
                e.Handled = true;
                return;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                ListViewItem item;
                // When the press is not over a row, no drag start is recorded, so moving the mouse
                // afterwards cannot start a drag.
                if (!GetListViewItemUnderMouseCursor(out item))
                {
                    return;
                }

                // Recorded relative to the window, matching e.GetPosition(null) in lb_MouseMove,
                // so both points share one coordinate space.
                _startPoint = e.GetPosition(null);
                
                // With single-click replay on, pressing the row of the file already loaded in the
                // player restarts it at position 0 while playing, or starts playback when it is
                // stopped.
                if (Context.Settings.EnableSingleClickReplay)
                {
                    if (item.Content is MediaFile)
                    {
                        if (((MediaFile)item.Content).FileName == Context.Player.FileName)
                        {
                            if (Context.Player.IsPlaying)
                            {
                                Context.Player.Position = 0;
                            }
                            else
                            {
                                Context.Player.Play(true);
                            }
                        }
                    }
                }

                // Pressing a folder or GoUpNode row sets SelectedFolder from the row content cast
                // to Folder, which reloads the view through OnSelectedFolderChanged.
                if (item.Content is Folder || item.Content is GoUpNode)
                {
                    SelectedFolder = item.Content as Folder;
                }
            
                // Marking a press on an already selected row as handled keeps the list from
                // reducing a multi-selection to that row, so the whole selection can still be
                // dragged.
                if (item.IsSelected)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void lb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Shift-click and Control-click are left to the list's own range and toggle selection;
            // only exactly one of those modifiers matches, so Ctrl+Shift falls through to the code
            // below.
            if (e.ChangedButton == MouseButton.Left && (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control))
            {
                return;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                //weird workaround for selection issue
                DependencyObject obj = (DependencyObject)e.OriginalSource;
                // Walks up the visual parents of the clicked element until it reaches a
                // ListViewItem, runs out of parents, or meets an object that is not a Visual, such
                // as a Run inside highlighted text.
                while (obj != null && obj is Visual && !(obj is ListViewItem))
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }

                // A click on empty space ends the walk at null and clears the selection; a row
                // selects its data item; a non-visual element that stopped the walk is assigned as
                // the selected item itself.
                if (obj == null)
                {
                    fileList.SelectedItem = null;
                }
                else if (obj is ListViewItem)
                {
                    fileList.SelectedItem = ((ListViewItem)obj).DataContext;
                }
                else
                {
                    fileList.SelectedItem = obj;
                }
            } else if (e.ChangedButton == MouseButton.Right)
            {
                //weird workaround for selection issue
                Point pt = Mouse.GetPosition(fileList);

                // Hit-tests the current mouse position in list coordinates and walks up to the
                // row; GetParent throws for elements that are not visuals, and the catch ends the
                // walk with null.
                DependencyObject item = fileList.InputHitTest(pt) as DependencyObject;

                while (item != null && !(item is ListViewItem))
                {
                    try
                    {
                        item = VisualTreeHelper.GetParent(item);
                        continue;
                    }
                    catch
                    {
                        item = null;
                        break;
                    }
                }

                if (item != null)
                {
                    ListViewItem viewItem = item as ListViewItem;

                    // With at most one item selected, right-clicking makes the clicked row the
                    // only selection; a larger selection is kept so commands from the context menu
                    // apply to all of it.
                    if (fileList.SelectedItems.Count <= 1)
                    {
                        fileList.SelectedItems.Clear();
                        viewItem.IsSelected = true;                        
                    }                
                } 
            }
            
            // Both flags are reset on every mouse-up, ending any pending drag start whichever
            // button was released.
            _ignoreNextMouseUp = false;
            _startPoint = _noPoint;
       }

        /// <summary>
        /// Handles the MouseDoubleClick event of the list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void lb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opening items in Windows on double-click is a setting; when it is off, or nothing is
            // selected, the double-click does nothing here.
            if (!Context.Settings.OpenItemInWindowsOnDoubleClick)
            {
                return;
            }

            if (fileList.SelectedItem == null)
            {
                return;
            }
            
            FileSystemItem item = fileList.SelectedItems[0] as FileSystemItem;
            if (item is MediaFile)
            {
                MediaFile file = item as MediaFile;
                // A media file is opened through Process.Start with its FileName, so the program
                // registered for its type handles it; a folder is opened by its Path.
                Process.Start(file.FileName);
                return;
            }
            if (item is Folder && Context.Settings.OpenItemInWindowsOnDoubleClick)
            {
                Process.Start(((Folder)item).Path);
            }
        }

        /// <summary>
        /// Rebuilds the tag submenu each time the context menu opens, from the distinct tags found
        /// on the shadows of the selected items.
        /// </summary>
        void FileView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            tagMenu.Items.Clear();
            List<Tag> context = new List<Tag>();
           
            //sample at most 40 items
            int index = 0;
            // Items without a shadow are skipped and not counted; index rises for each item with a
            // shadow and the loop breaks once it exceeds 40, that is after the 41st such item has
            // been read.
            foreach (FileSystemItem item in EnumerateItems())
            {
                if (item.Shadow == null)
                {
                    continue;
                }
                foreach (Tag tag in item.Shadow.Tags)
                {
                    // Contains compares with Tag's Equals, so a tag present on several selected
                    // files gets one menu entry.
                    if (!context.Contains(tag))
                    {
                        context.Add(tag);
                    }
                }
                index++;
                if (index > 40)
                {
                    break;
                }
            }

            // With no tags found the submenu holds one disabled entry rather than being empty.
            if (context.Count == 0)
            {
                MenuItem item = new MenuItem();
                item.Header = Strings.FilesView_CTXMenu_NoTags;
                item.IsEnabled = false;
                tagMenu.Items.Add(item);
            }
            else
            {
                foreach (var t in context)
                {
                    MenuItem item = new MenuItem();
                    item.Header = t.Name;
                    // Each entry runs RemoveTagFromFileSelection with its tag as the parameter,
                    // the command that cmdRemoveTag_Executed reads as a Tag.
                    item.Command = CommandLibrary.RemoveTagFromFileSelection;
                    item.CommandParameter = t;
                    tagMenu.Items.Add(item);
                }

                //add notifier for big selections
                if (index > 40)
                {
                    MenuItem item2 = new MenuItem();
                    item2.Header = Strings.FilesView_CTXMenu_MoreTags;
                    item2.IsEnabled = false;
                    tagMenu.Items.Add(item2);
                }
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void FilesView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            {
                // These checks run during the tunnelling preview on the whole control, before the
                // focused child sees the key: Escape is swallowed, and Backspace is applied here
                // to the search text.
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Back && SearchBarPath.Length > 0)
                {
                    // This removes the last character, so "drums" becomes "drum". With none, the
                    // key passes on unchanged.
                    SearchBarPath = SearchBarPath.Substring(0, SearchBarPath.Length - 1);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles the Search event of the search box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void tbSearchText_Search(object sender, RoutedEventArgs e)
        {
            // The status text shows the searching message first, and UpdateStatus replaces it when
            // the search service reports completion.
            statusText.Text = StringLibrary.Common_Searching;
            ApplySearchText(searchBox.Text);
        }

        void FilesView_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks every text input on the list as handled, so characters typed while the list
            // has focus never reach it.
            e.Handled = true;
        }

        #endregion
        #endregion

        /// <summary>
        /// Handles the Tick event of the _searchTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SearchTimer_Elapsed(object sender, EventArgs e)
        {
            // Rebuilds the status line on each tick, so the item count grows visibly while a
            // search is still adding results.
            UpdateStatus();
        }

        /// <summary>
        /// Updates the status label
        /// </summary>
        private void UpdateStatus()
        {
            // The status is assembled in order: item count phrase, tag filter list with optional
            // OR suffix, search text with its mode, then the folder limit.
            string statusText = String.Empty;

            int itemCount = GetContext().CurrentFileView.Count;
            
            // Zero, one and many items each use their own resource string; only the many-items
            // string receives the count.
            if (itemCount == 0)
            {
                statusText += string.Format(Strings.FilesView_SetupControlCaptionZero);
            }
            else if (itemCount == 1)
            {
                statusText += Strings.FilesView_SetupControlCaptionSingle;
            }
            else
            {
                statusText += string.Format(Strings.FilesView_SetupControlCaption, itemCount);
            }

            // The filter information line is visible while either a tag filter or a search text is
            // active.
            filterInfoText.Visibility = (GetContext().CurrentTags.Count > 0 || !String.IsNullOrEmpty(ServiceLocator.GetSearchService().CurrentSearchText)) ? Visibility.Visible : Visibility.Collapsed;
             
            if (GetContext().CurrentTags.Count > 0)
            {
                string tagTextA = String.Empty;

                // Tag names are joined with the separator string between them, so tags a, b and c
                // give a, separator, b, separator, c, with no separator after the last name.
                for (int i = 0; i < GetContext().CurrentTags.Count; i++)
                {
                    tagTextA += GetContext().CurrentTags[i].Name;
                    if (i < GetContext().CurrentTags.Count - 1)
                    {
                        tagTextA += StringLibrary.FilesView_SetupControlTagSeperator;
                    }
                }

                if (GetContext().CurrentTags.Count == 1)
                {
                    statusText += String.Format(Strings.FilesView_SetupControlCaptionFilterSingle, tagTextA);
                }
                else
                {
                    statusText += String.Format(Strings.FilesView_SetupControlCaptionFilterMultiple, tagTextA);
                }

                // The suffix about child tags is added only for OR tag searches that also include
                // child tags, choosing the single or multiple wording by the number of tags.
                if (ServiceLocator.GetSearchService().PerformOrSearchOnTagSearch)
                {
                    if (GetContext().CurrentTags.Count == 1 && ServiceLocator.GetSearchService().SearchAlsoForChildTags)
                    {
                        statusText += Strings.FilesView_SetupControlCaptionFilterSingleAndChildTagsOR;
                    }
                    else if (GetContext().CurrentTags.Count > 1 && ServiceLocator.GetSearchService().SearchAlsoForChildTags)
                    {
                        statusText += Strings.FilesView_SetupControlCaptionFilterMultipleAndChildTagsOR;
                    }
                }
            }
            else
            {
                statusText += String.Empty;
            }

            if (!String.IsNullOrEmpty(ServiceLocator.GetSearchService().CurrentSearchText))
            {
                statusText += Strings.FilesView_SetupControlCaptionFilterSearchText;
                string searchFor = ServiceLocator.GetSearchService().CurrentSearchText;

                // The search text is split on spaces with empty entries dropped, so "drum loop"
                // counts as two words and gets the mode wording, while "  drum " counts as one; a
                // mode other than And, Or or Phrase adds nothing here.
                if (ServiceLocator.GetSearchService().CurrentSearchText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
                {
                    switch (ServiceLocator.GetSearchService().TextSearchMode)
                    {
                        case "And":
                            statusText += Strings.FilesView_SetupControlCaptionFilterSearchTextModeUncompleteANDSearch + searchFor + Strings.FilesView_SetupControlCaptionFilterSearchTextClosingQuote;
                            break;
                        case "Or":
                            statusText += Strings.FilesView_SetupControlCaptionFilterSearchTextModeUncompleteORSearch + searchFor + Strings.FilesView_SetupControlCaptionFilterSearchTextClosingQuote;
                            break;
                        case "Phrase":
                            statusText += Strings.FilesView_SetupControlCaptionFilterSearchTextModeFullMatch + searchFor + Strings.FilesView_SetupControlCaptionFilterSearchTextClosingQuote;
                            break;
                    }
                }
                else
                {
                    // A single word is wrapped with the closing-quote string on both sides.
                    statusText += Strings.FilesView_SetupControlCaptionFilterSearchTextClosingQuote + searchFor + Strings.FilesView_SetupControlCaptionFilterSearchTextClosingQuote;
                }
            }

            // The folder part appears only when the tag search is limited to a folder that has a
            // non-empty FullName; the path is shown in full or truncated to 80 characters
            // depending on the setting.
            if (GetContext().CurrentFolder != null && ServiceLocator.GetSearchService().LimitTagSearchToFolder && !String.IsNullOrEmpty(GetContext().CurrentFolder.FullName))
            {
                statusText += Strings.FilesView_SetupControlFolderPathOpen + (Context.Settings.ShowFullPathOnFileView ? GetContext().CurrentFolder.FullName : SharedMethods.TruncatePath(GetContext().CurrentFolder.FullName, 80));
            }    

            // The tooltip repeats the complete status text, so it can still be read when the label
            // is too narrow.
            this.statusText.Text = statusText;
            this.statusText.ToolTip = statusText;
        }

        /// <summary>
        /// Hack to set the grid columns to "auto" size
        /// </summary>
        private void HackColumns()
        {
            // Assigning ActualWidth before NaN ensures the final NaN assignment is a real change
            // of Width, which makes the grid measure each column again from its new content;
            // non-grid views are left alone.
            GridView lv = fileList.View as GridView;
            if (lv == null) return;

            // loop through and set your current width in the property
            foreach (GridViewColumn col in lv.Columns)
            {
                // set your width in the column with it's ActualWidth
                if (double.IsNaN(col.Width))
                    col.Width = col.ActualWidth;

                // once the width is set, simply set to width to double.NaN, which will auto-size your rows.
                col.Width = Double.NaN;
            }
        }
       
        /// <summary>
        /// Gets the screen point of the given elements point.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        private Point GetScreenPoint(UIElement element, Point point)
        {
            // PointToScreen converts element coordinates to screen pixels and throws
            // InvalidOperationException when the element is not connected to a presentation
            // source, for example a context menu that is not open.
            UIElement visual = element;
            return visual.PointToScreen(point);
        }

        /// <summary>
        /// Does nothing without a current file; otherwise the clipboard receives the file's
        /// FileName as plain text.
        /// </summary>
        private void CopyCurrentFileName()
        {
            if (GetContext().CurrentFile != null)
            {
                Clipboard.SetText(GetContext().CurrentFile.FileName);
                Workspace.ShowStatusMessage(StringLibrary.FilesView_CopyFilePathDialogMessage);
            }
        }

        /// <summary>
        /// Moves the current folder one level up.
        /// </summary>
        private void GoToParentFolder()
        {
            // Requires CurrentFolder to be set; a null CurrentFolder throws NullReferenceException
            // here, and the context receives whatever ParentFolder returns.
            GetContext().CurrentFolder = GetContext().CurrentFolder.ParentFolder;
        }

        /// <summary>
        /// Gets or sets the search bar path.
        /// </summary>
        /// <value>The search bar path.</value>
        private string SearchBarPath
        {
            // No separate field exists; reading and writing go straight to the search box text.
            get
            {
                return searchBox.Text;
            }
            set
            {
                searchBox.Text = value;
            }
        }

        /// <summary>
        /// Highlights the search text inside the given element.
        /// </summary>
        /// <param name="data">The element.</param>
        private void UpdateRegex(object data)
        {
            // Works recursively: a TextBlock gets its inlines rebuilt with highlighted matches,
            // and any other element passes the call on to each of its visual children.
            if (data == null)
            {
                return;
            }

            if (data is TextBlock)
            {
                // Regex.Escape makes characters like "." or "(" match literally, and the capture
                // group makes Split keep the matches, so "Kick drum 01" with "drum" splits into
                // "Kick ", "drum", " 01".
                _regex = new Regex(@"(" + Regex.Escape(SearchBarPath) + ")", RegexOptions.IgnoreCase);

                TextBlock textBlock = data as TextBlock;

                // With an empty search the block's text is put back as a single plain inline,
                // which removes highlighting left from an earlier search.
                if (SearchBarPath.Length == 0)
                {            
                    string s = textBlock.Text;
                    textBlock.Inlines.Clear();
                    textBlock.Inlines.Add(s);
                    return;
                }

                var parts = _regex.Split(textBlock.Text);

                textBlock.Inlines.Clear();
                foreach (var part in parts)
                {
                    // Split leaves no match inside the parts between matches, so this test picks
                    // out exactly the captured matches, which become yellow underlined runs while
                    // the other parts stay plain.
                    if (_regex.Match(part).Success)
                    {
                        Run run = new Run(part);
                        run.Background = Brushes.Yellow;
                        run.TextDecorations.Add(TextDecorations.Underline);
                        textBlock.Inlines.Add(run);

                        // Only the first match since ApplySearchText reset the count calls
                        // ScrollIntoView; later matches just increase _hits.
                        if (_hits == 0)
                        {
                            fileList.ScrollIntoView(data);
                        }
                        _hits++;
                    }
                    else
                    {
                        textBlock.Inlines.Add(part);
                    }
                }
                return;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(data as DependencyObject); i++)
            {
                UpdateRegex(VisualTreeHelper.GetChild(data as DependencyObject, i));
            }
        }

        /// <summary>
        /// Sets the search text and highlights it in the list.
        /// </summary>
        /// <param name="strSearchString">The search text.</param>
        public void ApplySearchText(string strSearchString)
        {
            // Resetting the hit count before setting the text lets the first match of the new
            // search scroll the list again.
            _hits = 0;
            SearchBarPath = strSearchString;
            HighlightListViewItems(fileList);
        }

        /// <summary>
        /// Walks the list's visual tree depth-first; when element is a ListViewItem, UpdateRegex
        /// runs on it inside the loop, once per visual child, before the walk continues below. Only
        /// rows that currently have containers in the visual tree are reached.
        /// </summary>
        private void HighlightListViewItems(DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                ListViewItem item = element as ListViewItem;
                if (item != null)
                {
                    UpdateRegex(item);
                }
                HighlightListViewItems(VisualTreeHelper.GetChild(element, i));
            }
        }

        /// <summary>
        /// Writes a header, one formatted line per media file in the list's current order and a
        /// footer with the current date and time; index counts every item, so with a folder first,
        /// two files are numbered 2 and 3.
        /// </summary>
        private void ExportFileList(string path)
        {
            StringBuilder builder = new StringBuilder(Strings.FilesView_TsvExport_Head);
            builder.AppendLine();
            int index = 0;

            foreach (object item in fileList.Items)
            {
                index++;

                MediaFile file = item as MediaFile;
                if (file == null)
                {
                    continue; //skip non files
                }
                builder.AppendFormat(Strings.FilesView_TsvExport_Line,
                    index,
                    file.Name,
                    file.LenghtAsString,
                    file.Channels,
                    file.SamplesPerSecond,
                    file.BitsPerSample,
                    file.SizeAsString);
            }
            builder.AppendLine();
            builder.AppendFormat(Strings.FilesView_TsvExport_Foot, DateTime.Now);

            try
            {
                // The whole text is built first and written in one call, so a failing path leaves
                // no partial export from this method; the error is shown in a box.
                File.WriteAllText(path, builder.ToString());
                ServiceLocator.GetUIService().ShowInfoBarMessage(Strings.FilesView_TsvExport_Message, 4000);
            }
            catch (Exception e)
            {
                ServiceLocator.GetUIService().ShowErrorBox(Strings.FilesView_TsvExport_Error_Message, e);
            }
        }
        
        #region find list view item

        /// <summary>
        /// Gets the list view item under the mouse cursor.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private bool GetListViewItemUnderMouseCursor(out ListViewItem item)
        {
            // Hit-tests the native mouse position relative to the list, then climbs parents until
            // a ListViewItem is found or the chain ends.
            Point pt = NativeMethods.GetMousePosition(this.fileList);

            DependencyObject containerOfItem = fileList.InputHitTest(pt) as DependencyObject;

            while (containerOfItem != null && !(containerOfItem is ListViewItem))
            {
                try
                {
                    // A Run is a content element, not a visual, so its logical Parent is followed
                    // instead; other non-visual elements make GetParent throw, and the catch ends
                    // the search with null.
                    if(containerOfItem is Run){
                        DependencyObject p = ((Run)containerOfItem).Parent;
                        containerOfItem = p;
                        continue;
                    }
                    containerOfItem = VisualTreeHelper.GetParent(containerOfItem);
                }
                catch
                {
                    containerOfItem = null;
                }
            }

            // The loop stops only at null or a ListViewItem, so item ends up as the row or null,
            // and the return value tells which.
            item = (ListViewItem)containerOfItem;
            return item != null;
        }

        #endregion

        /// <summary>
        /// Shows the shell's own context menu for the selected item at the screen position of the
        /// list's context menu; without a selected item it does nothing, and shell errors appear in
        /// an error box.
        /// </summary>
        private void shellMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem == null)
            {
                return;
            }

            Point screenPoint = GetScreenPoint(fileList.ContextMenu, new Point(0, 0));
            // Casting to int drops the fraction, so a screen point of 120.7 becomes 120.
            System.Drawing.Point menuPoint = new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y);

            try
            {
                DirectoryInfo[] folders = new DirectoryInfo[1];
                // The shell menu receives a single DirectoryInfo built from SelectedItem.Path.
                folders[0] = new DirectoryInfo(SelectedItem.Path);
                _ctxmenu.ShowContextMenu(folders, menuPoint);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowErrorBox(StringLibrary.FilesView_ShellMenu_Error, ex);
            }
        }

        /// <summary>
        /// Starts a drag once the mouse moved far enough with the left button pressed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void lb_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only after a recorded left press on a row, while the left button is
            // still held, and once the pointer has moved further than the system's minimum drag
            // distance on either axis.
            if (_startPoint != _noPoint)
            {
                // Get the current mouse position
                Point mousePos = e.GetPosition(null);
                // The difference is taken in window coordinates, the same space in which
                // _startPoint was recorded.
                Vector diff = _startPoint - mousePos;

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        StartDrag(e);
                    }
                }
            }
        }

        void FilesView_DragLeave(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// File drops get all effects and a status message chosen by modifier, checked in the order
        /// Alt, Control, Shift; dragged items or tags only get a status message, and any other data
        /// is refused and left unhandled.
        /// </summary>
        void FilesView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.All;

                if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                {
                    Workspace.ShowStatusMessage(StringLibrary.FilesView_Dragging_ShortcutMode);
                }
                else if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                {
                    Workspace.ShowStatusMessage(StringLibrary.FilesView_Dragging_MoveMode);
                }
                else if ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey)
                {
                    Workspace.ShowStatusMessage(StringLibrary.FilesView_Dragging_CopyMode);
                }
                else
                {
                    Workspace.ShowStatusMessage(StringLibrary.FilesView_Dragging_MoveMode);
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.Serializable))
            {
                if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                {
                    Workspace.ShowStatusMessage(StringLibrary.FilesView_Dragging_RemoveTagMode);
                }
                else
                {
                    Workspace.ShowStatusMessage(StringLibrary.FilesView_Dragging_AddTag);
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the Drop event of the list control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        void FilesView_Drop(object sender, DragEventArgs e)
        {
            // The row under the cursor is looked up first; the tag branch uses it only when
            // nothing is selected.
            ListViewItem item;
            GetListViewItemUnderMouseCursor(out item);
            
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                //paste files in folder
                try
                {
                    ShellFileOperation fo = new ShellFileOperation();
                    // Each target keeps the dropped file's name inside the current folder; a null
                    // source entry leaves its target null as well.
                    string[] files1 = (string[])e.Data.GetData(DataFormats.FileDrop);
                    string[] files2 = new string[files1.Length];
                    for (int i = 0; i < files1.Length; i++)
                    {
                        //copy to the target folder
                        if (files1[i] == null)
                        {
                            continue;
                        }
                        files2[i] = Path.Combine(this.GetContext().CurrentFolderPath, Path.GetFileName(files1[i]));
                    }
                    fo.SourceFiles = files1;
                    fo.DestFiles = files2;
                    fo.Operation = ShellFileOperation.FileOperations.FO_COPY;
                    fo.ProgressTitle = StringLibrary.FilesView_MoveFilesDialogTitle_COPY;

                    // Shift at drop time turns the copy into a move; Alt shows a status message
                    // and returns without any file operation and without marking the event
                    // handled.
                    if ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey)
                    {
                        fo.Operation = ShellFileOperation.FileOperations.FO_MOVE;
                        fo.ProgressTitle = StringLibrary.FilesView_MoveFilesDialogTitle_COPYInProgress;
                    }
                    else if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                    {
                        Workspace.ShowStatusMessage(Strings.FilesView_TODO_Shortcuts);
                        return;
                    }

                    // The view is refreshed only when the shell reports success.
                    if (fo.DoOperation())
                    {
                        Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetUIService().ShowUIError(ex.Message, StringLibrary.FilesView_MoveFilesDialogMessage_ERROR);
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.Serializable))
            {
                //add tag to file
                try
                {
                    // Only a dropped Tag changes anything; other serializable data, such as the
                    // item array that StartDrag stores, just enters and leaves the working status.
                    object data = e.Data.GetData(DataFormats.Serializable);

                    // The cancel flag is cleared before the working status starts, and
                    // CancelDataAccess is passed as its cancel callback so the user can stop the
                    // loops below.
                    _cancelRequested = false;
                    Workspace.EnterWorkingStatus(CancelDataAccess);

                    Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_ChangingTags);

                    //check what was dragged
                    if (data is Tag)
                    {
                        Tag t = data as Tag;
                        List<FileSystemItemShadow> cache = new List<FileSystemItemShadow>();
                        
                        //without a selection use the item under the cursor
                        if (fileList.SelectedItems.Count == 0 && item != null)
                        {
                            if (item.Content is MediaFile)
                            {
                                cache.Add(((MediaFile)item.Content).Shadow);
                            }
                            else if (item.Content is Folder)
                            {
                                //load all audio files in this folder
                                Folder folder = item.Content as Folder;
                                
                                Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_EnumeratingFiles);
                                int fileCount = 0;
                                foreach (string path in ServiceLocator.GetSearchService().EnumerateMediaFiles(folder.Path, true, true))
                                {
                                    cache.Add(ServiceLocator.GetDatabase().GetOrCreateFileShadow(Path.GetDirectoryName(path), Path.GetFileName(path)));
                                    fileCount++;

                                    // Cancelling while a folder is enumerated returns before any
                                    // tag is changed; the finally block still leaves the working
                                    // status.
                                    if (_cancelRequested)
                                    {
                                        //abortion requested
                                        return;
                                    }

                                    // Progress is reported every tenth file, so the count shown
                                    // reads 10, 20, 30 and so on.
                                    if (fileCount%10 != 0)
                                    {
                                        continue;
                                    }
                                    Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_EnumeratingFiles_Count, fileCount);
                                }
                            }
                        }

                        // Selected items are collected next; cancelling here stops collecting, but
                        // shadows already gathered still receive the tag change below.
                        foreach (FileSystemItem selectedItem in EnumerateItems())
                        {
                            //see if abortion requested
                            if (_cancelRequested)
                            {
                                break;
                            }

                            if (selectedItem is MediaFile)
                            {
                                MediaFile selectedFile = selectedItem as MediaFile;
                                cache.Add(selectedFile.Shadow);
                            }
                            else if (selectedItem is Folder && !(selectedItem is GoUpNode))
                            {
                                //rescan
                                foreach (string path in ServiceLocator.GetSearchService().EnumerateMediaFiles(selectedItem.Path, true, true))
                                {
                                    cache.Add(ServiceLocator.GetDatabase().GetOrCreateFileShadow(Path.GetDirectoryName(path), Path.GetFileName(path)));
                                }
                            }
                        }

                        //ok, now apply tag to all items
                        foreach (FileSystemItemShadow shadow in cache)
                        {
                            // Holding Control at drop time removes the tag instead of adding it;
                            // IndexOf gives the zero-based position of the first equal shadow, so
                            // the third shadow reports 2 of the total.
                            if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                            {
                                Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_ChangingTags_Remove, t.Name, SharedMethods.TruncatePath(shadow.Filename, 80), cache.IndexOf(shadow), cache.Count);
                                ServiceLocator.GetTagService().RemoveTagFromFile(shadow, t);
                            }
                            else
                            {
                                Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_ChangingTags_Add, t.Name, SharedMethods.TruncatePath(shadow.Filename, 80), cache.IndexOf(shadow), cache.Count);
                                ServiceLocator.GetTagService().AddTagToFile(shadow, t);
                            }
                        }

                        Workspace.UpdateWorkingStatusMessage(StringLibrary.FilesView_Status_ChangingTags_SaveChanges);
                        // All changed shadows are saved in one batch after every tag change has
                        // been applied.
                        Gateway.ExecuteBatchSave(cache, Entity.SaveOptions.None);
                        
                        if (cache.Count > 0)
                        {
                            // Integer division runs first: 3 shadows give 33 * 3 = 99, one shadow
                            // gives 100, and more than 100 shadows give 0.
                            Workspace.UpdateWorkingStatusPercent((100/cache.Count)*cache.Count);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetUIService().ShowUIError(ex.Message, StringLibrary.FilesView_TextChangeError);
                }
                finally
                {
                    // Runs on every exit from the tag branch, including the early return on cancel
                    // and caught exceptions.
                    Workspace.ExitWorkingStatus();
                }
            }

            // Reached after both drop kinds and after caught errors; the Alt return and the cancel
            // return skip it.
            e.Handled = true;
        }

        private void StartDrag(MouseEventArgs e)
        {
            // Stopping the player is optional and happens before the drag data is built.
            if (Context.Settings.StopPlayerOnDragStart)
            {
                Context.Player.Stop(true);
            }

            DependencyObject item = fileList.InputHitTest(Mouse.GetPosition(fileList)) as DependencyObject;

            // Walks up visual parents from the hit element; the walk also stops at null or at a
            // non-visual element, in which case item is not a row.
            while (item != null && item is Visual && !(item is ListViewItem))
            {
                item = VisualTreeHelper.GetParent(item);
            }
            
            // With two selected items and the cursor on a row the arrays get two slots; with the
            // cursor off any row they get three, and the extra slot stays null. No selection over
            // a row means no drag.
            int requestedSelectionCount = item != null ? fileList.SelectedItems.Count : fileList.SelectedItems.Count + 1;
            if (requestedSelectionCount == 0)
            {
                return;
            }

            string[] selection = new string[requestedSelectionCount];
            FileSystemItem[] draggedItems = new FileSystemItem[requestedSelectionCount];
            // Slots belonging to selected entries that are not FileSystemItems stay null in both
            // arrays.
            for (int i = 0; i < fileList.SelectedItems.Count; i++)
            {
                if (fileList.SelectedItems[i] is FileSystemItem)
                {
                    FileSystemItem selectedItem = ((FileSystemItem)fileList.SelectedItems[i]);
                    draggedItems[i] = selectedItem;
                    selection[i] = selectedItem.FullName;
                }
            }

            DataObject data = null;
            // FileDrop carries the items' full paths (a folder's is its Path) for other applications.
            // Serializable carries the items themselves for drops inside the program.
            data = new DataObject(DataFormats.FileDrop, selection);

            data.SetData(DataFormats.Serializable, draggedItems);
            // A plain left drag offers Copy; holding the right button as well offers all effects
            // to the drop target.
            DragDropEffects eff = DragDropEffects.Copy;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                eff = DragDropEffects.All;
            }

            // DoDragDrop runs until the drop completes or is cancelled, so the code after a drag
            // resumes only then.
            DragDrop.DoDragDrop(fileList, data, eff);
        }

        //remember to cancel drop operation
        private void CancelDataAccess()
        {
            // Passed to Workspace.EnterWorkingStatus in FilesView_Drop; it only sets the flag, and
            // the running loops stop at their next check.
            _cancelRequested = true;
        }

        /// <summary>
        /// Handles the QueryContinueDrag event of the list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.QueryContinueDragEventArgs"/> instance containing the event data.</param>
        void lv_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag; for any other state the action is left unchanged, so the
            // default handling decides whether to drop or continue.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
            }
        }
    }
}
