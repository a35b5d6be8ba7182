using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using Ixnerix.Shared.Shell;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace App
{
    /// <summary>
    /// Interaction logic for FolderView.xaml
    /// </summary>
    public sealed partial class FolderTreeView
    {

        #region Members and properties

        private ShellContextMenu shellContextMenu;
        private static FolderTreeView firstInstance;

        private TreeViewItem desktopItem;

        private TreeViewItem favoritesItem;

        private EventHandler selectedFolderChanged;

        private Point dragStartPoint;

        /// <summary>
        /// Changes to this property notify subscribers through OnSelectedFolderChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedFolderProperty =
            DependencyProperty.Register(StringTable.dz(-1674181337),
                                        typeof(Folder),
                                        typeof(FolderTreeView),
                                        new UIPropertyMetadata(null, OnSelectedFolderChanged));

        public TreeViewItem GetDesktopItem()
        {
            return this.desktopItem;
        }

        public bool HasSelectedFolder()
        {
            return SelectedFolder != null;
        }

        public Folder SelectedFolder
        {
            get
            {
                return (Folder)GetValue(SelectedFolderProperty);
            }
            set
            {
                SetValue(SelectedFolderProperty, value);
            }
        }

        private static void OnSelectedFolderChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            var handler = ((FolderTreeView)owner).selectedFolderChanged;

            // The sender passed to subscribers is the first FolderTreeView ever constructed, not
            // necessarily the instance whose property changed.
            if (handler != null)
                handler(firstInstance, EventArgs.Empty);
        }

        public Context GetAppContext()
        {
            return ServiceLocator.GetContext();
        }

        public void AddSelectedFolderChangedHandler(EventHandler value)
        {
            EventHandler handler, previous;
            handler = selectedFolderChanged;

            do
            {
                previous = handler;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                // This is a lock-free add. If another thread replaced the field between the read
                // and the swap, CompareExchange returns the newer delegate and the loop combines
                // again from that value.
                handler = Interlocked.CompareExchange(ref selectedFolderChanged, combined, previous);
            }
            while (handler != previous);
        }

        public void RemoveSelectedFolderChangedHandler(EventHandler value)
        {
            EventHandler handler, previous;
            handler = selectedFolderChanged;

            do
            {
                previous = handler;
                EventHandler remaining = (EventHandler)Delegate.Remove(previous, value);
                // This is the lock-free counterpart of the add. The loop repeats until the field
                // still held the delegate the removal was computed from.
                handler = Interlocked.CompareExchange(ref selectedFolderChanged, remaining, previous);
            }
            while (handler != previous);
        }

        #endregion

        #region Events window

        public FolderTreeView()
        {
            InitializeComponent();

            if (firstInstance == null)
                firstInstance = this;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
                return;

            // The handler detaches itself after its first run, so events are hooked and roots are
            // built once, even if the control is loaded again.
            Loaded -= OnLoaded;

            HookEvents();
            // Root items are built only once the tree is visible. The visibility handler removes
            // itself after that first load.
            if (!FolderTree.IsVisible)
                FolderTree.IsVisibleChanged += OnFolderTreeIsVisibleChanged;
            else
                LoadRootItems();

            shellContextMenu = new ShellContextMenu();
        }

        private void HookEvents()
        {
            this.FolderTree.SelectedItemChanged += OnFolderTreeSelectedItemChanged;
            this.FolderTree.ContextMenu.Opened += OnContextMenuOpened;
            GetAppContext().CurrentFolderChanged += OnCurrentFolderChanged;
            LimitSearchButton.Click += OnLimitSearchClick;
            RenameForm.AddOkHandler(OnRenameOk);
            RenameForm.AddCancelHandler(OnRenameCancel);
            ServiceLocator.GetContext().SystemDrivesListChanged += OnSystemDrivesListChanged;
        }

        private void OnSystemDrivesListChanged(object sender, EventArgs e)
        {
            if (desktopItem != null)
            {
                if (desktopItem.Header is Folder)
                {
                    // Collapsing the item, clearing IsLoaded and expanding it again makes the
                    // Expanded handler re-fetch the drive list.
                    desktopItem.IsExpanded = false;
                    ((Folder)desktopItem.Header).IsLoaded = false;
                    desktopItem.IsExpanded = true;
                    // CurrentFolder is cleared first so that setting it back to the same Folder
                    // object still counts as a change for listeners.
                    GetAppContext().CurrentFolder = null;
                    GetAppContext().CurrentFolder = desktopItem.Header as Folder;
                }
            }
        }

        private void OnScanFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            new FolderScanWindow() { Folder = SelectedFolder.Path }.Show();
        }

        private void OnRemoveTagsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ServiceLocator.GetUIService().AskForConfirmation(StringTable.dz(-1674179471), SelectedFolder.Path))
            {
                ServiceLocator.GetTagService().RemoveAnyTagFromFolder(SelectedFolder.Path, true);
            }
        }

        private void OnSwitchViewModeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // View mode toggles only between the two listed pairs. Any other value is left
            // unchanged, and the tip is shown regardless.
            if (Context.Settings.ViewMode == StringTable.dz(-1674179386))
                Context.Settings.ViewMode = StringTable.dz(-1674179381);
            else if (Context.Settings.ViewMode == StringTable.dz(-1674179334))
                Context.Settings.ViewMode = StringTable.dz(-1674179352);

            ServiceLocator.GetUIService().ShowTip(StringTable.dz(-1674179304));
        }

        private void CanCopyPath(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedFolder != null;
        }

        private void OnCopyPathExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CopySelectedPath();
        }

        private void OnRenameExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RenameForm.OldName = SelectedFolder.Name;
            RenamePopup.PlacementTarget = AppHelpers.FindTreeViewItem(FolderTree, FolderTree.SelectedItem);
            RenamePopup.IsOpen = true;
        }

        private void CanExecuteForSelectedFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedFolder != null;
        }

        private void OnExcludeFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Context.Settings.BannedPaths.Add(SelectedFolder.Path);
            ServiceLocator.GetUIService().ShowInfoBarMessage(StringTable.dz(-1674179257), 10000);
        }

        private void OnAnalyzeFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // When this check returns 3, analysis is refused with an error and no window opens.
            if (FolderAnalysisWindow.os() == 3)
            {
                ServiceLocator.GetUIService().ShowErrorBox(StringTable.dz(-1674179190));
                return;
            }

            new FolderAnalysisWindow() { Folder = SelectedFolder.Path }.Show();
        }

        private void OnCopyFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard.SetFileDropList(new StringCollection() { SelectedFolder.Path });
        }

        private void CanCopyFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedFolder != null;
        }

        private void OnCutFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The drop effect marks the folder as cut, so the paste moves it.
            var data = new DataObject();
            data.SetFileDropList(new StringCollection() { SelectedFolder.Path });
            data.SetData("Preferred DropEffect", new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Move)));
            Clipboard.SetDataObject(data, true);
        }

        private void OnPasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var oFiles = new string[Clipboard.GetFileDropList().Count];
            var oDestFiles = new string[Clipboard.GetFileDropList().Count];

            Clipboard.GetFileDropList().CopyTo(oFiles, 0);

            for (var i = 0; i < oFiles.Length; i++)
            {
                // Each target is the selected folder joined with the source's last path segment.
                // For example, C:\a\b.txt pasted into D:\x becomes D:\x\b.txt.
                oDestFiles[i] = Path.Combine(SelectedFolder.Path, System.IO.Path.GetFileName(oFiles[i]));
            }

            var dropEffect = Clipboard.GetData("Preferred DropEffect") as MemoryStream;
            bool move = dropEffect != null && (dropEffect.ReadByte() & (int)DragDropEffects.Move) != 0;

            var job = new PasteJob() { SourcePaths = oFiles, DestinationPaths = oDestFiles, Move = move };
            // The paste runs off the UI thread on its own thread, which is set to a
            // single-threaded apartment before it starts.
            var thread = new Thread(job.Run);

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

		private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
		{
			// Paste is enabled only when a folder is selected and the clipboard holds at least one file-drop entry.
			if(SelectedFolder == null || System.Windows.Clipboard.GetFileDropList().Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}

		private void OnDeleteFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var operation = new ShellFileOperation();
                operation.Operation = ShellFileOperation.FileOperations.FO_DELETE;
                operation.SourceFiles = new[] { SelectedFolder.Path };
                operation.OperationFlags = ShellFileOperation.ShellFileOperationFlags.FOF_FILESONLY;
                operation.ProgressTitle = StringTable.dz(-1674178025);
                if (operation.DoOperation())
                {
                    // The parent is selected before the refresh, so the selection no longer rests
                    // on the folder that was just deleted.
                    SelectParentItem();
                    ServiceLocator.GetUIService().ShowInfoBarMessage(StringTable.dz(-1674178036), 4000);
                    Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, StringTable.dz(-1674181172));
            }
            finally
            {
                // RefreshView runs on success, failure and cancel alike. On success it therefore
                // runs twice.
                Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
            }
        }

        private void CanDeleteFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedFolder != null;
        }

        private void CanTogglePin(object sender, CanExecuteRoutedEventArgs e)
        {
            // Pinning acts on the context's CurrentFolder, not on SelectedFolder, so its
            // availability follows CurrentFolder.
            e.CanExecute = GetAppContext().CurrentFolder != null;
        }

        private void OnTogglePinExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (GetAppContext().CurrentFolder == null)
                return;

            try
            {
                string path = GetAppContext().CurrentFolder.Path;
                ServiceLocator.GetTagService().TogglePinnedFolder(path);
                RefreshFavoritesItem();
                if (ServiceLocator.GetTagService().IsFolderPinned(path))
                {
                    int i = ServiceLocator.GetTagService().GetPinnedFolderIndex(path);
                    // The confirmation message appears only for pinned indexes below 10.
                    if (i < 10)
                        ServiceLocator.GetUIService().ShowInfoBarMessage(string.Format(StringTable.dz(-1674177961), path, i), 4000);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, StringTable.dz(-1674173327));
            };
        }

        private void OnRefreshFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (GetAppContext().CurrentFolder != null)
            {
                TreeViewItem tvi = AppHelpers.FindTreeViewItem(FolderTree, GetAppContext().CurrentFolder);

                if (tvi != null)
                {
                    if (tvi.Header is Folder)
                    {                     
                        // The Favorites root has its own reload path through RefreshFavoritesItem
                        // instead of the generic collapse and expand.
                        if (((Folder)tvi.Header).Path == Environment.GetFolderPath(Environment.SpecialFolder.Favorites))
                        {
                            RefreshFavoritesItem();
                            return;
                        }

                        if (Directory.Exists(GetAppContext().CurrentFolder.Path))
                        {
                            tvi.IsExpanded = false;
                            ((Folder)tvi.Header).IsLoaded = false;
                            tvi.IsExpanded = true;
                            // Clearing CurrentFolder first makes re-assigning the same Folder
                            // raise the change notification.
                            GetAppContext().CurrentFolder = null;
                            GetAppContext().CurrentFolder = tvi.Header as Folder;
                        }
                        else
                        {
                            // When the folder no longer exists on disk, its parent is marked
                            // unloaded and collapsed, then made current.
                            TreeViewItem tviParent = AppHelpers.FindTreeViewItem(FolderTree, GetAppContext().CurrentFolder.ParentFolder);
                            ((Folder)tviParent.Header).IsLoaded = false;
                            tviParent.IsExpanded = false;
                            GetAppContext().CurrentFolder = null;
                            GetAppContext().CurrentFolder = tviParent.Header as Folder;
                        }
                    }
                }
            }
        }

        private void CanRefreshFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetAppContext().CurrentFolder != null;
        }

        private void OnFolderTreeIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (FolderTree.IsVisible)
            {
                LoadRootItems(); FolderTree.IsVisibleChanged -= OnFolderTreeIsVisibleChanged;
            }
        }

        private void OnRenameCancel(object sender, EventArgs e)
        {
            RenamePopup.IsOpen = false;
        }

        private void OnRenameOk(object sender, EventArgs e)
        {
            RenamePopup.IsOpen = false;

            try
            {
                Directory.Move(SelectedFolder.Path, Path.Combine(Path.GetDirectoryName(SelectedFolder.Path), RenameForm.NewName));
                Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, "Rename failed");
            }
        }

        private void OnLimitSearchClick(object sender, RoutedEventArgs e)
        {
            Context.Settings.LimitTagSearchToFolder = true;
        }

        private void OnCurrentFolderChanged(object sender, EventArgs e)
        {
            bool isCurrent = SelectedFolder == GetAppContext().CurrentFolder;
        }
        #endregion

        #region Event handlers

        private void OnFolderTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tv = sender as TreeView;
            // SelectedFolder is assigned only when it actually differs, which avoids a redundant
            // change callback. A non-Folder item sets it to null.
            if (tv.SelectedItem != null)
                if (this.SelectedFolder != tv.SelectedItem as Folder)
                    this.SelectedFolder = tv.SelectedItem as Folder;
        }

        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu is attached to the TreeView, so PlacementTarget is the tree and the folder
            // comes from its selected item.
            var tv = (sender as ContextMenu).PlacementTarget as TreeView;
            Folder folder = tv.SelectedItem as Folder;
            ContextMenu cm = e.Source as ContextMenu;
            MenuItem mi = null;
            foreach (object o in cm.Items)
            {
                if (o is MenuItem && ((MenuItem)o).Name == StringTable.dz(-1674177889))
                {
                    mi = (MenuItem)o;
                    break;
                }
            }

            // With no folder selected, the pin item shows as unchecked. Its header text follows
            // the checked state.
            if (folder == null)
                mi.IsChecked = false;
            else
                mi.IsChecked = ServiceLocator.GetTagService().IsFolderPinned(folder.Path);
            if (mi.IsChecked)
                mi.Header = StringTable.dz(-1674177876);
            else
                mi.Header = StringTable.dz(-1674177907);
        }

        private void OnShellMenuClick(object sender, RoutedEventArgs e)
        {
            DirectoryInfo[] selectedDirs;
            if (!HasSelectedFolder())
                return;
            // The code walks up from the clicked menu item to its ContextMenu. The shell menu is
            // shown at that menu's top-left corner in screen coordinates.
            for (DependencyObject element = VisualTreeHelper.GetParent(sender as DependencyObject); element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element is ContextMenu)
                {
                    var screenPoint = ToScreenPoint(element as UIElement, new Point(0, 0));
                    System.Drawing.Point contextMenuPoint = new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y);
                    selectedDirs = new DirectoryInfo[1];

                    try
                    {
                        // Only the selected folder is passed to the shell menu. Failures to build
                        // or show it are reported in an error box, not thrown.
                        selectedDirs[0] = new DirectoryInfo(SelectedFolder.Path);
                        shellContextMenu.ShowContextMenu(selectedDirs, contextMenuPoint);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetUIService().ShowErrorBox(StringTable.dz(-1674177845), ex);
                    }
                }
            }
        }

        private void OnDesktopItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            Folder folder = tvi.Header as Folder;
            ServiceLocator.GetSearchService().RunSystemDrivesRetrieval(folder, FolderTree);
        }

        private void OnFavoritesItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            Folder folder = tvi.Header as Folder;
            ServiceLocator.GetSearchService().RunPinnedFoldersRetrieval(folder, FolderTree);
        }

        private void OnTreeItemMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ServiceLocator.GetContext().SignalUserInteraction();
            (sender as TreeViewItem).IsSelected = true;
            e.Handled = true;
        }

        private void OnTreeItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The drag start is recorded in window coordinates (GetPosition(null)), matching the
            // coordinates MouseMove compares against.
            dragStartPoint = e.GetPosition(null);
            ServiceLocator.GetContext().SignalUserInteraction();

            if (e.ChangedButton == MouseButton.Left)
            {
                DependencyObject parent = FolderTree.InputHitTest(Mouse.GetPosition(FolderTree)) as DependencyObject;

                // The code climbs from the hit-tested element to its TreeViewItem. The walk stops
                // at a non-Visual element, such as a text run.
                while (parent != null && parent is Visual && !(parent is TreeViewItem))
                    parent = VisualTreeHelper.GetParent(parent);

                if (parent == null)
                    return;

                TreeViewItem item = parent as TreeViewItem;

                // A left click on an item that is already selected and expanded collapses it
                // instead.
                if (item.IsSelected && item.IsExpanded)
                {
                    item.IsExpanded = false;
                    return;
                }

                if (Context.Settings.AutoExpandFolderViewNodeOnSelection)
                    item.IsExpanded = true;
            }
        }

        private void OnTreeItemMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnTreeItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point currentPosition = e.GetPosition(null);
                // A drag begins only once the pointer moves further than the system drag threshold
                // on either axis.
                if ((Math.Abs(currentPosition.X - dragStartPoint.X) > (SystemParameters.MinimumHorizontalDragDistance)) ||
                    (Math.Abs(currentPosition.Y - dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    StartDrag(e); return;
                }
            }
        }

        #endregion

        #region Drag and drop

        private void StartDrag(MouseEventArgs e)
        {
            if (Context.Settings.StopPlayerOnDragStart)
            {
                Context.Player.Stop(false);
            }

            // The dragged item is found by hit-testing the current mouse position, not from the
            // event sender.
            DependencyObject sender = FolderTree.InputHitTest(Mouse.GetPosition(FolderTree)) as DependencyObject;

            while (sender != null && sender is Visual && !(sender is TreeViewItem))
                sender = VisualTreeHelper.GetParent(sender);

            if (sender == null)
                return;

            Folder source = (Folder)((TreeViewItem)sender).DataContext;
            DragDropEffects dde = DragDropEffects.Move;

            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                dde = DragDropEffects.Copy;
            }
            else if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) > 0)
            {
                dde = DragDropEffects.Link;
            }
            else if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                dde = DragDropEffects.Move;
            }

            DataObject dataObject = null;

            dataObject = new DataObject(DataFormats.FileDrop, new[] { source.Path });
            // The Folder is carried both as a file drop and as a Serializable object. Drop checks
            // FileDrop first, so drags from this tree take the file-drop path.
            dataObject.SetData(DataFormats.Serializable, source);

            if (dataObject != null)
            {
                // Copy is the effect offered here. Holding the right button offers every effect.
                dde = DragDropEffects.Copy;
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    dde = DragDropEffects.All;
                }

                // DoDragDrop blocks until the drop completes or is cancelled.
                DragDrop.DoDragDrop(FolderTree, dataObject, dde); // Begin dragdrop operation
            }
        }

        private void OnTreeItemQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Pressing Escape cancels the drag. Otherwise the default continue-or-drop decision
            // applies.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
            }
        }

        private void OnTreeItemDragOver(object sender, DragEventArgs e)
        {
            try
            {
                TreeViewItem tvi = this.FindContainingTreeViewItem(e.OriginalSource as UIElement);

                if (tvi == null)
                    return;

                // Every effect is allowed for file drops and Serializable data. Any other format
                // is refused with None.
                e.Effects = DragDropEffects.All;

                Folder f = tvi.Header as Folder;

                // The status text follows the held modifier: Alt, Ctrl, Shift, or none. No
                // modifier shows the same text as Ctrl.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674177781) + f.Name);
                    }
                    else if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674177734) + f.Name);
                    }
                    else if ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey)
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674177747) + f.Name);
                    }
                    else
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674177734) + f.Name);
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.Serializable))
                {
                    if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey)
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674177700) + f.Name);
                    }
                    else
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674177673) + f.Name);
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                e.Handled = true;
            }
            catch(Exception)
            {
            }
        }

        private void OnTreeItemDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            TreeViewItem tvi = this.FindContainingTreeViewItem(e.Source as UIElement);

            if (!(tvi.Header is Folder))
                return;

            Folder target = tvi.Header as Folder;

            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    ShellFileOperation operation = new ShellFileOperation();
                    string[] source = (string[])e.Data.GetData(DataFormats.FileDrop);
                    string[] dest = new[] { target.Path };

                    // Dropping a folder onto itself does nothing. Only the first dragged path is
                    // compared.
                    if (source[0] == dest[0])
                        return;

                    operation.SourceFiles = source;
                    operation.DestFiles = dest;
                    operation.Operation = ShellFileOperation.FileOperations.FO_COPY;
                    operation.OperationFlags = ShellFileOperation.ShellFileOperationFlags.FOF_FILESONLY;

                    operation.ProgressTitle = StringTable.dz(-1674180456);

                    // Shift turns the copy into a move. Alt performs no operation and only shows a
                    // status message. Any other combination copies.
                    if ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey)
                    {
                        operation.Operation = ShellFileOperation.FileOperations.FO_MOVE;
                        operation.ProgressTitle = StringTable.dz(-1674180471);
                    }
                    else if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                    {
                        Workspace.ShowStatusMessage(StringTable.dz(-1674180423));
                        return;
                    }

                    if (operation.DoOperation())
                    {
                        Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.Serializable) && target != null)
                {
                    object source = e.Data.GetData(DataFormats.Serializable);

                    if (source is Folder)
                    {
                        ShellFileOperation operation = new ShellFileOperation();
                        string[] slSource = new[] { ((Folder)source).Path };
                        string[] slDestination = new[] { target.Path };

                        operation.SourceFiles = slSource;
                        operation.DestFiles = slDestination;
                        operation.Operation = ShellFileOperation.FileOperations.FO_COPY;
                        operation.ProgressTitle = StringTable.dz(-1674180456);

                        if ((e.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey)
                        {
                            operation.Operation = ShellFileOperation.FileOperations.FO_MOVE;
                            operation.ProgressTitle = StringTable.dz(-1674180471);
                        }
                        else if ((e.KeyStates & DragDropKeyStates.AltKey) == DragDropKeyStates.AltKey)
                        {
                            Workspace.ShowStatusMessage(StringTable.dz(-1674180423));
                            return;
                        }

                        if (operation.DoOperation())
                        {
                            Ixnerix.Breezer.CommandLibrary.RefreshView.Execute(null, this);
                        }
                    }
                    else if (source is Tag)
                    {
                        var bControlMod = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;

                        Tag t = source as Tag;
                        string msg = bControlMod ?
                            StringTable.dz(-1674177627) + t.Name + StringTable.dz(-1674177585) + target + StringTable.dz(-1674177664) :
                            StringTable.dz(-1674177691) + t.Name + StringTable.dz(-1674177633) + target + StringTable.dz(-1674177664);

                        // When confirmation is turned off, the result stays Yes and the tag change
                        // goes ahead without asking.
                        MessageBoxResult result = MessageBoxResult.Yes;

                        if (Context.Settings.AskForTagOperationConfirmation)
                            result = MessageBox.Show(msg, Context.BrandingOptions.ProductName, MessageBoxButton.OKCancel, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Cancel)
                            return;

                        // Holding Ctrl removes the dropped tag from the target folder. Otherwise
                        // the tag is added.
                        if (bControlMod)
                            ServiceLocator.GetTagService().RemoveTagFromFolder(target.Path, t, true);
                        else
                            ServiceLocator.GetTagService().AddTagToFolder(target.Path, t, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError(ex.Message, StringTable.dz(-1674181172));
            }
            finally
            {
                // The drop is marked handled even after an error, so it does not bubble to parent
                // items.
                e.Handled = true;
            }
        }

        /// <summary>
        /// This builds a recursive copy of the item containers under the target. The new items
        /// share the source headers rather than copying them.
        /// </summary>
        public void CopyTreeItem(TreeViewItem sourceItem, TreeViewItem targetItem)
        {
            TreeViewItem dropChild = null;

            TreeViewItem tvi = new TreeViewItem();
            tvi.Header = sourceItem.Header;

            targetItem.Items.Add(tvi);

            foreach (TreeViewItem s in sourceItem.Items)
            {
                dropChild = s;
                CopyTreeItem(dropChild, tvi);
            }
        }

        #endregion

        #region Tree helpers

        /// <summary>
        /// Collapsing, clearing IsLoaded and re-expanding makes the Expanded handler reload the
        /// pinned folders.
        /// </summary>
        public void RefreshFavoritesItem()
        {
            favoritesItem.IsExpanded = false;
            ((Folder)favoritesItem.Header).IsLoaded = false;
            favoritesItem.IsExpanded = true;
        }

        public void RefreshTreeForPath(string path)
        {
            // The tree is resynced to the path first, then the roots are rebuilt.
            ResyncFolderTree(path);
            LoadRootItems();
        }

        public void ResyncFolderTree(string path)
        {
            ServiceLocator.GetSearchService().ResyncFolderTreeView(path, FolderTree);
        }

        private void CopySelectedPath()
        {
            if (SelectedFolder != null)
            {
                Clipboard.SetData(StringTable.dz(-1674178802),
                                  SelectedFolder.Path);


                Workspace.ShowStatusMessage(StringTable.dz(-1674177538));
            }
        }

        private void SelectParentItem()
        {
            var selectedItem = AppHelpers.FindTreeViewItem(FolderTree, FolderTree.SelectedItem);
            // For a top-level item, the owning control is the TreeView itself, so the cast to
            // TreeViewItem yields null and the selection stays.
            var parentItem = ItemsControl.ItemsControlFromItemContainer(selectedItem) as TreeViewItem;

            if (parentItem != null)
                parentItem.IsSelected = true;
        }

        private TreeViewItem FindContainingTreeViewItem(UIElement element)
        {
            // The element itself counts as a match. Otherwise the code walks visual parents until
            // it finds a TreeViewItem or reaches the top.
            TreeViewItem r = element as TreeViewItem;

            while (r == null && element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                r = element as TreeViewItem;
            }

            return r;
        }

        private void LoadRootItems()
        {
            // Favorites is added before Desktop. Each container is looked up right after its item
            // is added, so its Expanded handler is attached before IsExpanded triggers the first
            // load.
            FolderTree.Items.Clear();

            Folder f = new Folder(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            FolderTree.Items.Add(f);

            Folder desktop = new Folder(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            FolderTree.Items.Add(desktop);
            desktopItem = AppHelpers.FindTreeViewItem(FolderTree, desktop);
            desktopItem.Expanded += OnDesktopItemExpanded;
            desktopItem.IsExpanded = true;
            // The thick coloured left border marks the two root items apart from ordinary folders.
            desktopItem.BorderThickness = new Thickness(6, 0, 0, 0);
            desktopItem.Padding = new Thickness(3, 0, 0, 0);
            desktopItem.BorderBrush = Brushes.LightSteelBlue;

            favoritesItem = AppHelpers.FindTreeViewItem(FolderTree, f);
            favoritesItem.Expanded += OnFavoritesItemExpanded;
            favoritesItem.IsExpanded = true;
            favoritesItem.BorderThickness = new Thickness(6, 0, 0, 0);
            favoritesItem.Padding = new Thickness(3, 0, 0, 0);
            favoritesItem.BorderBrush = Brushes.LightCoral;
        }

        private Point ToScreenPoint(UIElement element, Point point)
        {
            return element.PointToScreen(point);
        }

        #endregion

        private sealed partial class PasteJob
        {
            public string[] SourcePaths;
            public string[] DestinationPaths;
            public bool Move;

            /// <summary>
            /// Copies each source to its destination, or moves it after a cut, through the shell,
            /// which shows its own progress and conflict dialogs.
            /// </summary>
            public void Run()
            {
                var operation = new ShellFileOperation();
                operation.Operation = Move ? ShellFileOperation.FileOperations.FO_MOVE : ShellFileOperation.FileOperations.FO_COPY;
                operation.SourceFiles = SourcePaths;
                operation.DestFiles = DestinationPaths;
                operation.DoOperation();
            }
        }
    }
}
