/*
 * Shows the items of the shared Context's current folder in a ListView and turns the user's
 * selection into the SelectedFolder and SelectedFile dependency properties, each of which raises
 * its own event. Mouse handlers drag selected media files out as a file drop list and restart the
 * player on a single click. Typing in the list opens a search bar that highlights matching text in
 * every row. The Loaded handler does the one-time setup: it wires the events, creates the shell
 * menu, binds the properties panel, registers the commands and sets ItemsSource. Commands go up a
 * folder, copy paths, toggle the advanced panel and export the list as CSV.
 */
namespace Ixnerix.Breezer.Controls
{
    #region Referanslar

    using System;
    using System.Collections.Generic;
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
    using Microsoft.Win32;
    using Ixnerix.Breezer.Services;
    using Ixnerix.Shared;
    using Ixnerix.Shared.Controls;

    #endregion

    ///<summary>
    /// File view control
    ///</summary>
    public partial class FileView : IContextedControl
    {
        #region Fields

        /// <summary>
        /// Created once in the Loaded handler; contextMenuPlaceholder_Click uses it to show the
        /// Windows shell menu for the selected item's path.
        /// </summary>
        private ShellContextMenu shellContextMenu;
        /// <summary>
        /// Window-relative position of the last left or right press; list_PreviewMouseMove measures
        /// movement from here against the system drag thresholds.
        /// </summary>
        private Point dragStartPoint;
        private bool canDrag;
        /// <summary>
        /// True only while the blocking DragDrop.DoDragDrop call in StartDrag is running.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Item under the pointer at the last press, or null when the press hit no item; StartDrag
        /// does nothing while it is null.
        /// </summary>
        private ListViewItem draggingListViewItem;
        private Regex searchRegEx;
        /// <summary>
        /// Matches counted across one Search call; it is reset to 0 first, and the first match
        /// scrolls the list.
        /// </summary>
        private int searchCount;
        /// <summary>
        /// True from a right press until its release, so the SelectedItem setter selects a folder
        /// without navigating into it.
        /// </summary>
        private bool isRightMouseButtonDown;
        /// <summary>
        /// Backing store for SelectedItem; it holds the last assigned value whatever its type.
        /// </summary>
        private FileSystemItem workaround;

        #endregion

        #region SelectedFolder

        /// <summary>
        /// Setting this reloads the listing and raises FolderSelected through
        /// SelectedFolderChangedCallback.
        /// </summary>
        public Folder SelectedFolder
        {
            get { return (Folder)GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
        }
        public static readonly DependencyProperty SelectedFolderProperty =
            DependencyProperty.Register("SelectedFolder",
            typeof(Folder),
            typeof(FileView),
            new UIPropertyMetadata(null, SelectedFolderChangedCallback));

        /// <summary>
        /// SyncView reloads from Context.CurrentFolder, not from the new property value, so the
        /// listing follows the shared Context.
        /// </summary>
        private static void SelectedFolderChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var fileViewControl = (FileView)obj;
            fileViewControl.SyncView();
            var handler = fileViewControl.FolderSelected;
            if (handler != null)
            {
                handler(fileViewControl, EventArgs.Empty);
            }
        }
        #endregion

        #region SelectedItem

        /// <summary>
        /// Routes a selection by type: a Folder goes to SelectedFolder unless the right button is
        /// held, a MediaFile goes to SelectedFile, and any other item is only stored. For example,
        /// a right press on a folder selects it, the setter stores it without navigating, and the
        /// release clears the flag.
        /// </summary>
        public FileSystemItem SelectedItem
        {
            get
            {
                return workaround;
            }
            set
            {
                if (value is Folder && !isRightMouseButtonDown)
                {
                    SelectedFolder = value as Folder;
                }
                else if (value is MediaFile)
                {
                    SelectedFile = value as MediaFile;
                }
                workaround = value;
            }
        }

        #endregion

        #region SelectedFile

        /// <summary>
        /// WPF runs the changed callback only when the value actually changes, so selecting the
        /// file that is already selected raises no FileSelected.
        /// </summary>
        public MediaFile SelectedFile
        {
            get { return (MediaFile)GetValue(SelectedFileProperty); }
            set { SetValue(SelectedFileProperty, value); }
        }
        public static readonly DependencyProperty SelectedFileProperty =
            DependencyProperty.Register("SelectedFile",
            typeof(MediaFile),
            typeof(FileView),
            new UIPropertyMetadata(null, SelectedFileChangedCallback));

        private static void SelectedFileChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var fileViewControl = (FileView)obj;
            var handler = fileViewControl.FileSelected;
            if (handler != null)
            {
                handler(fileViewControl, EventArgs.Empty);
            }
        }
        #endregion

        #region Context

        /// <summary>
        /// Reads Engine.Context on every access; the item source, the binding and the command
        /// checks all go through it.
        /// </summary>
        public Context Context
        {
            get { 
                return Engine.Context;
            }
        }

        #endregion

        #region FileSelected eventi

        public event EventHandler FileSelected;

        #endregion

        #region FolderSelected eventi

        public event EventHandler FolderSelected;

        #endregion

        #region Ctors

        ///<summary>
        /// Default constructor
        ///</summary>
        public FileView()
        {
            InitializeComponent();
        }
        #endregion

        #region Olaylar

        /// <summary>
        /// In the designer this returns before doing anything. Otherwise it unsubscribes itself
        /// first, so the wiring, command registration and binding run once even if Loaded fires
        /// again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
                return;

            Loaded -= UserControl_Loaded;

            WireEvents();

            shellContextMenu = new ShellContextMenu();

            // Two-way binding, so the properties panel and Context.CurrentFile update each other.
            var posBinding = new Binding("CurrentFile")
            {
                Source = Context,
                Mode = BindingMode.TwoWay
            };
            advancedProperties.SetBinding(AdvancedProperties.MediaProperty, posBinding);

            RegisterCommands();

            // Must come after the binding and commands; the list shows the Context's shared view
            // collection directly.
            list.ItemsSource = Context.CurrentFileView;
        }

        private void WireEvents()
        {
            list.PreviewMouseMove += list_PreviewMouseMove;
            list.PreviewMouseDown += list_PreviewMouseDown;
            list.PreviewMouseUp += list_MouseButtonUp;
            list.PreviewTextInput += list_PreviewTextInput;
            // Hooked on the control rather than the list, so Escape and Backspace are handled even
            // while the search box has focus.
            PreviewKeyDown += list_PreviewKeyDown;
            SizeChanged += FileView_SizeChanged;

            searchBox.Search += searchBox_Search;
            searchBox.CancelSearch += searchBox_CancelSearch;
        }

        /// <summary>
        /// Escape hides the search bar. Backspace trims one character, so "abc" becomes "ab", and
        /// when the text becomes empty the SearchFor setter collapses the bar. Only the keys
        /// handled here count as user interaction.
        /// </summary>
        private void list_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                HideSearchBar();
                e.Handled = true;
            }
            else if (e.Key == Key.Back && SearchFor.Length > 0)
            {
                SearchFor = SearchFor.Substring(0, SearchFor.Length - 1);
                e.Handled = true;
            }
            if (e.Handled)
            {
                Engine.Context.SignalUserInteraction();
            }
        }

        /// <summary>
        /// Only collapses the bar; SearchBarVisible keeps its current value.
        /// </summary>
        private void searchBox_CancelSearch(object sender, RoutedEventArgs e)
        {
            searchBar.Visibility = Visibility.Collapsed;
        }

        private void searchBox_Search(object sender, RoutedEventArgs e)
        {
            Search(searchBox.Text);
        }

        /// <summary>
        /// Typed characters are appended to the current search text. Marking the event handled
        /// keeps the ListView from also acting on them.
        /// </summary>
        private void list_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ShowSearchBar(e.Text, true);
            e.Handled = true;
        }

        private void IndexingService_SearchCancelled(object sender, EventArgs e)
        {
            SyncView();
        }

        private void FileView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// On a left release this walks up the visual parents of the clicked element. A null result
        /// means the click landed on empty space, so the selection is cleared. The walk also stops
        /// at a non-Visual element, and then the selection is kept. A right release ends the state
        /// set in list_PreviewMouseDown.
        /// </summary>
        private void list_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DependencyObject hitTest = (DependencyObject)e.OriginalSource;

                while (hitTest != null && hitTest is Visual && !(hitTest is ListViewItem))
                {
                    hitTest = VisualTreeHelper.GetParent(hitTest);
                }

                if (hitTest == null)
                {
                    list.SelectedItem = null;
                }
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                isRightMouseButtonDown = false;
            }
        }

        private void RegisterCommands()
        {
            // Bound on the main window, so this command runs from anywhere in the window; the
            // other two are bound only to this control.
            Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ShowAdvancedFileInformationPanel, ShowAdvancedInfoCommand_Executed));
            CommandBindings.Add(new CommandBinding(CommandLibrary.GoUpOneLevel, GoUpCommand_Executed));
            CommandBindings.Add(new CommandBinding(CommandLibrary.CopyPathToClipBoard, CopyPathToClipBoard_Executed, CopyPathToClipBoard_CanExecute));
        }

        #region ExportFileListToCsv_Executed

        /// <summary>
        /// Writes the file only when the dialog returns true; cancelling leaves nothing on disk.
        /// </summary>
        private void ExportFileListToCsv_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog { Filter = "Comma separated value (*.csv)|*.csv", OverwritePrompt = true, Title = "Export list as CSV" };
            bool? result = saveFileDialog.ShowDialog();
            if (result.GetValueOrDefault())
            {
                ListViewToCSV(saveFileDialog.FileName);
            }
        }

        #endregion

        #region ExportFileListToCsv_CanExecute

        private void ExportFileListToCsv_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Context.CurrentFileView.Count > 0;
        }
        #endregion

        #region CopySelectionToClipboard_Executed

        /// <summary>
        /// Collects only the MediaFile items in the selection as a file drop list. If no files are
        /// selected, the clipboard is left untouched.
        /// </summary>
        private void CopySelectionToClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var paths = new StringCollection();

            for (int i = 0; i < list.SelectedItems.Count; i++)
            {
                if (this.list.SelectedItems[i] is MediaFile)
                {
                    string path = ((MediaFile)list.SelectedItems[i]).FileName;
                    paths.Add(path);
                }
            }

            if (paths.Count > 0)
            {
                Clipboard.SetFileDropList(paths);
            }
        }

        #endregion

        #region CopySelectionToClipboard_CanExecute

        private void CopySelectionToClipboard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Counts any selected item, folders included.
            e.CanExecute = list.SelectedItems.Count > 0;
        }
        #endregion

        #region CopyPathToClipBoard_CanExecute

        private void CopyPathToClipBoard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Context.CurrentFile != null;
        }

        #endregion

        #region CopyPathToClipBoard_Executed

        /// <summary>
        /// Copies Context.CurrentFile, not the list selection.
        /// </summary>
        private void CopyPathToClipBoard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CopyPath();
        }

        #endregion

        #region GoUpCommand_Executed

        private void GoUpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GoUp();
        }

        #endregion

        #region ShowAdvancedInfoCommand_Executed

        private void ShowAdvancedInfoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowAdvancedInfo();
        }

        /// <summary>
        /// Flips the stored setting, then UpdateTarget re-reads the binding source so the panel's
        /// Visibility changes at once.
        /// </summary>
        private void ShowAdvancedInfo()
        {
            ServiceBase.Settings.ShowAdvancedFilePropertiesPanel = !ServiceBase.Settings.ShowAdvancedFilePropertiesPanel;
            BindingOperations.GetBindingExpressionBase(advancedProperties, Expander.VisibilityProperty).UpdateTarget();
        }

        #endregion

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SyncView();
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refreshing is enabled only when the Context has a current folder.
            e.CanExecute = Context.CurrentFolder != null;
        }

        #region SyncView()

        public void SyncView()
        {
            Context.GetFolderItems(Context.CurrentFolder);
        }
        #endregion

        #region SyncView(path)

        /// <summary>
        /// Loads a new Folder built from the given path.
        /// </summary>
        public void SyncView(string path)
        {
            Context.GetFolderItems(new Folder(path));
        }

        #endregion

        #region list_PreviewMouseDown

        /// <summary>
        /// Every press counts as user interaction. A right press sets the flag, records the drag
        /// origin and walks up from the hit element to its ListViewItem. An exception from
        /// GetParent ends the walk as a miss. The item found is selected so that a right drag
        /// carries it. A left press walks visual or logical parents instead. If single-click replay
        /// is enabled and the clicked file is the one loaded in the player, it restarts at 0 while
        /// playing or starts playing otherwise.
        /// </summary>
        private void list_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Engine.Context.SignalUserInteraction();
            if (e.ChangedButton == MouseButton.Right)
            {
                // This variable should be set
                // in order to prevent unexpected folder selection
                isRightMouseButtonDown = true;
                dragStartPoint = e.GetPosition(null);

                Point mousePos = Mouse.GetPosition(list);
                DependencyObject hitTestDO = list.InputHitTest(mousePos) as DependencyObject;

                while (hitTestDO != null && !(hitTestDO is ListViewItem))
                {
                    try
                    {
                        hitTestDO = VisualTreeHelper.GetParent(hitTestDO);
                    }
                    catch
                    {
                        hitTestDO = null;
                    }
                }

                if (hitTestDO == null)
                {
                    canDrag = false;
                    draggingListViewItem = null;
                    return;
                }

                canDrag = true;

                var hitItem = hitTestDO as ListViewItem;
                hitItem.IsSelected = true;
                draggingListViewItem = hitItem;
            }
            else if (e.ChangedButton == MouseButton.Left)
            {
                dragStartPoint = e.GetPosition(null);

                var mousePos = Mouse.GetPosition(list);
                DependencyObject src = list.InputHitTest(mousePos) as DependencyObject;

                while (src != null && !(src is ListViewItem))
                {
                    src = src is Visual ? VisualTreeHelper.GetParent(src) : LogicalTreeHelper.GetParent(src);
                }

                if (src == null)
                {
                    draggingListViewItem = null;
                    return;
                }

                draggingListViewItem = src as ListViewItem;

                if (ServiceBase.Settings.EnableSingleClickReplay && draggingListViewItem.Content is MediaFile &&
                    ((MediaFile)(draggingListViewItem.Content)).FileName == Workspace.Player.FileName
                    )
                {
                    if (Workspace.Player.IsPlaying)
                    {
                        Workspace.Player.Position = 0;
                    }
                    else
                        Workspace.Player.Play(true);
                }
            }
        }
        #endregion

        #region list_PreviewMouseMove

        private void list_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // In C#, && binds tighter than ||, so isDragging is checked only together with the
            // right button.
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed && !isDragging)
            {
                Point position = e.GetPosition(null);

                // A move beyond the system threshold on either axis starts the drag. With a 4 px
                // threshold, a press at (100,100) followed by a move to (105,100) starts it.
                if (Math.Abs(position.X - dragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag(e);
                }
            }
        }

        /// <summary>
        /// Drags every selected MediaFile path, not only the item under the pointer. Folders are
        /// left out, so a selection of folders only drags an empty list. A left drag offers Copy; a
        /// right drag offers all effects so the drop target can choose.
        /// </summary>
        private void StartDrag(MouseEventArgs e)
        {
            if (draggingListViewItem == null)
            {
                return;
            }

            if (ServiceBase.Settings.StopPlayerOnDragStart)
            {
                Workspace.Player.Stop(false);
            }

            isDragging = true;

            var paths = new List<string>();

            for (int i = 0; i < list.SelectedItems.Count; i++)
            {
                if (this.list.SelectedItems[i] is MediaFile)
                {
                    string path = ((MediaFile)list.SelectedItems[i]).FileName;
                    paths.Add(path);
                }
            }

            DataObject dataObject = null;

            dataObject = new DataObject(DataFormats.FileDrop, paths.ToArray());

            if (dataObject != null)
            {
                var dragEffect = DragDropEffects.Copy;

                if (e.RightButton == MouseButtonState.Pressed)
                {
                    dragEffect = DragDropEffects.All;
                }

                DragDrop.DoDragDrop(list, dataObject, dragEffect);
            }

            // DoDragDrop returns only after the drop finishes or is cancelled, so clearing the
            // flag here ends the drag state.
            isDragging = false;
        }
        #endregion

        /// <summary>
        /// Runs only when the setting is on and something is selected. The first selected item's
        /// file name or folder path is passed to Process.Start.
        /// </summary>
        private void list_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!ServiceBase.Settings.OpenItemInWindowsOnDoubleClick)
            {
                return;
            }

            if (list.SelectedItem == null)
            {
                return;
            }

            FileSystemItem targetItem = list.SelectedItems[0] as FileSystemItem;

            if (targetItem is MediaFile)
            {
                MediaFile file = targetItem as MediaFile;
                Process.Start(file.FileName);
            }
            else if (targetItem is Folder)
            {
                if (ServiceBase.Settings.OpenItemInWindowsOnDoubleClick)
                {
                    Process.Start(((Folder)targetItem).Path);
                }
            }
        }
        #endregion

        #region Methods

        private void CopyPath()
        {
            if (Context.CurrentFile != null)
            {
                System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, Context.CurrentFile.FileName);
                Workspace.ShowStatusMessage("Path copied");
            }
        }

        private void GoUp()
        {
            Context.CurrentFolder = Context.CurrentFolder.ParentFolder;
        }

        /// <summary>
        /// Places the shell menu at the screen position of the list's ContextMenu origin. The WPF
        /// point is converted to System.Drawing.Point by truncating it. Shell menu failures are
        /// reported in a message box.
        /// </summary>
        private void contextMenuPlaceholder_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem == null)
            {
                return;
            }

            var p = ElementPointToScreenPoint(list.ContextMenu, new Point(0, 0));

            var p2 = new System.Drawing.Point((int)p.X, (int)p.Y + 0);

            try
            {
                shellContextMenu.ShowContextMenu(new DirectoryInfo[] { new DirectoryInfo(SelectedItem.Path) }, p2);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Can not open Windows context menu. An error has occured.\r\n" + ex.Message, ServiceBase.Settings.ProductName);
            }
        }

        private Point ElementPointToScreenPoint(UIElement element, Point pointOnElement)
        {
            return element.PointToScreen(pointOnElement);
        }

        /// <summary>
        /// Setting an empty value also collapses the bar, but SearchBarVisible is not changed.
        /// </summary>
        private string SearchFor
        {
            get
            {
                return searchBox.Text;
            }
            set
            {
                searchBox.Text = value;

                if (value.Length == 0)
                    searchBar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Resets the count, stores the text, then highlights across the list's visual tree. A
        /// total of 3 shows "3 matches", 1 shows "One match", and 0 shows "Not found".
        /// </summary>
        public void Search(string text)
        {
            searchCount = 0;
            SearchFor = text;
            FindListViewItem(list);

            if (searchCount > 1)
            {
                searchCountLabel.Text = searchCount + " matches";
            }
            else if (searchCount == 1)
            {
                searchCountLabel.Text = "One match";
            }
            else
            {
                searchCountLabel.Text = "Not found";
            }
        }

        /// <summary>
        /// Recursive walk over the visual children that highlights the text of each ListViewItem it
        /// reaches.
        /// </summary>
        private void FindListViewItem(DependencyObject obj)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var item = obj as ListViewItem;

                if (item != null)
                {
                    HighlightText(item);
                }

                FindListViewItem(VisualTreeHelper.GetChild(obj, i));
            }
        }

        /// <summary>
        /// Recurses until it reaches a TextBlock, then rebuilds that block's inlines. Regex.Escape
        /// makes the search text literal, and the capture group makes Split keep the matched
        /// pieces. For example, "Drum Loop" searched for "loo" splits into "Drum ", "Loo" and "p",
        /// and only "Loo" gets the highlighted, underlined run. An empty search puts back plain
        /// text, which removes earlier highlights.
        /// </summary>
        private void HighlightText(object itx)
        {
            if (itx == null)
            {
                return;
            }

            if (itx is TextBlock)
            {
                searchRegEx = new Regex("(" + Regex.Escape(SearchFor) + ")", RegexOptions.IgnoreCase);

                var objText = itx as TextBlock;
                var text = "";

                if (SearchFor.Length == 0)
                {
                    text = objText.Text;
                    objText.Inlines.Clear();
                    objText.Inlines.Add(text);
                    return;
                }

                string[] substrings = searchRegEx.Split(objText.Text);

                objText.Inlines.Clear();

                foreach (string item in substrings)
                {
                    if (searchRegEx.Match(item).Success)
                    {
                        var run = new Run(item)
                                      {
                                          Background = Brushes.Bisque
                                      };
                        run.TextDecorations.Add(TextDecorations.Underline);

                        objText.Inlines.Add(run);
                        if (searchCount == 0)
                        {
                            list.ScrollIntoView(itx);
                        }
                        searchCount++;
                    }
                    else
                    {
                        objText.Inlines.Add(item);
                    }
                }
            }
            else
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount((DependencyObject)itx); i++)
                {
                    HighlightText(VisualTreeHelper.GetChild((DependencyObject)itx, i));
                }
            }
        }

        public bool SearchBarVisible
        {
            get { return (bool)GetValue(SearchBarVisibleProperty); }
            set { SetValue(SearchBarVisibleProperty, value); }
        }

        /// <summary>
        /// Set to true by ShowSearchBar and to false by HideSearchBar.
        /// </summary>
        public static readonly DependencyProperty SearchBarVisibleProperty =
            DependencyProperty.Register("SearchBarVisible", typeof(bool), typeof(FileView), new UIPropertyMetadata(false));

        private void HideSearchBar()
        {
            searchBar.Visibility = Visibility.Collapsed;
            SearchBarVisible = false;
        }

        private void ShowSearchBar()
        {
            // Searching with empty text clears every highlight before the bar opens.
            ShowSearchBar(string.Empty, false);
        }

        /// <summary>
        /// With append set, typed text extends the current search; otherwise it replaces it. Focus
        /// then moves to the search box so further keystrokes go there.
        /// </summary>
        private void ShowSearchBar(string text, bool append)
        {
            Search(append ? SearchFor + text : text);
            SearchBarVisible = true;
            searchBar.Visibility = Visibility.Visible;
            searchBox.Focus();
        }

        #region ListViewToCSV

        /// <summary>
        /// The row counter advances for every list item, folders included, so numbers skip folder
        /// positions: a folder followed by two files gives rows 2 and 3. Most fields are
        /// single-quoted, and a footer with the current time follows one blank line. A write
        /// failure is shown in a message box and not rethrown.
        /// </summary>
        private void ListViewToCSV(string filePath)
        {
            var sb = new StringBuilder();
            int local_counter = 0;
            sb.AppendLine("#,Name,Length, Channels, Samples per second, Bits, Size");

            foreach (var media in list.Items)
            {
                local_counter++;
                var m = media as MediaFile;
                if (m != null)
                    sb.AppendFormat("{0},'{1}','{2}',{3},'{4}',{5},'{6}'\r\n", local_counter, m.Name, m.LenghtAsString, m.Channels, m.SamplesPerSecond, m.BitsPerSample, m.SizeAsString);
            }

            sb.AppendLine();
            sb.AppendFormat("Generated by Ixnerix Breezer on {0}", DateTime.Now);

            try
            {
                File.WriteAllText(filePath, sb.ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error has occurred. Error detail:\r\n" + ex.Message, ServiceBase.Settings.ProductName);
            }
        }
        #endregion

        #endregion
    }
}
