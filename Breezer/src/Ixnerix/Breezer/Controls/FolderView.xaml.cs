/*
 * Shows a folder tree with two roots, the desktop directory and a pinned-folders node backed by
 * the Favorites folder, whose children are filled by retrieval calls on the shared Context when a
 * node expands. On its first Loaded it wires tree, context-menu and Context events, adds command
 * bindings to the main window and builds the roots. Tree selection is copied into SelectedFolder,
 * whose change callback raises FolderSelected. Pinned and refreshed nodes are reloaded by
 * collapsing them, clearing IsLoaded and expanding them again so Expanded fires anew.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixnerix.Shared;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer;
using System.IO;
using System.Drawing;

namespace Ixnerix.Breezer.Controls
{
    public partial class FolderView : UserControl, IContextedControl
    {
        #region Fields

        /// <summary>
        /// Shows the Windows shell's own context menu for a folder; it is created once per view and
        /// reused for every placeholder click.
        /// </summary>
        ShellContextMenu shellContextMenu;

        /// <summary>
        /// Holds the first FolderView constructed, which later instances never replace; it is the
        /// sender of every FolderSelected event.
        /// </summary>
        static FolderView instance;
        /// <summary>
        /// rootNode and pinnedFoldersNode are the containers of the desktop and Favorites roots;
        /// AddRootNodesToMainView sets them, and they stay null until it has run on Loaded.
        /// </summary>
        TreeViewItem rootNode;
        TreeViewItem pinnedFoldersNode;
        #endregion

        #region Properties

        public TreeViewItem RootNode
        {
            get
            {
                return rootNode;
            }
        }

        public bool IsFolderSelected
        {
            get
            {
                return !(SelectedFolder == null);
            }
        }

        #endregion

        #region Dependency properties

        public Folder SelectedFolder
        {
            get { return (Folder)GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
        }

        public static readonly DependencyProperty SelectedFolderProperty =
               DependencyProperty.Register("SelectedFolder", typeof(Folder), typeof(FolderView),
                   new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedFolderChangedCallback)));

        private static void SelectedFolderChangedCallback(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            // Although obj is the view whose property changed, the event passes the static
            // instance as sender, and it fires on every change, including a change to null.
            FolderView sender = (FolderView)obj;
            if (sender.FolderSelected != null)
                sender.FolderSelected(instance, new EventArgs());
        }

        #endregion

        #region IContextedControl Members

        public Context Context
        {
            get { return Engine.Context; }
        }
        #endregion

        #region Events

        public event EventHandler FolderSelected;
        #endregion

        #region Methods

        public FolderView()
        {
            InitializeComponent();

            if (instance == null)
                instance = this;

            shellContextMenu = new ShellContextMenu();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
                return;

            // Unsubscribing makes setup run once, because Loaded fires again whenever the control
            // re-enters the visual tree and would otherwise add duplicate handlers and command
            // bindings and rebuild the tree.
            Loaded -= UserControl_Loaded;

            WireEvents();
            RegisterCommands();

            AddRootNodesToMainView();
        }

        private void WireEvents()
        {
            mainTree.SelectedItemChanged += treeView_SelectedItemChanged;
            mainTree.PreviewMouseDown += tree_PreviewMouseDown;
            mainTree.ContextMenu.Opened += ContextMenu_Opened;
            Context.CurrentFolderChanged += Context_CurrentFolderChanged;
        }

        private void RegisterCommands()
        {
            // The bindings go on the main window so these commands run when invoked from elements
            // anywhere inside it, not only within this tree.
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(
                    CommandLibrary.LocateInFolderBrowser,
                    LocateInFolderBrowser_Executed));

            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(
                    CommandLibrary.PinFolder,
                    PinFolder_Executed,
                    PinFolder_CanExecute));
        }

        private void PinFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Context.CurrentFolder != null;
        }

        private void PinFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Context.CurrentFolder == null) return;
            // Acts on the Context's current folder rather than on the tree selection; toggling
            // unpins a folder that is already pinned, and the pinned node is then reloaded to show
            // the change.
            Engine.Metadata.TogglePinnedFolder(Context.CurrentFolder.Path);
            UpdatePinnedFolders();
        }

        private void LocateInFolderBrowser_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedFolder == null) return;
            LocatePath(SelectedFolder.Path);
        }

        private void Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Context.CurrentFolder != null)
            {
                TreeViewItem node = Context.FindTreeViewItem(mainTree, Context.CurrentFolder);

                if (node != null && node.Header is Folder)
                {
                    // The Favorites folder is the pinned-folders root, so it is reloaded through
                    // UpdatePinnedFolders; the two paths must match as exact strings.
                    if (((Folder)node.Header).Path == Environment.GetFolderPath(Environment.SpecialFolder.Favorites))
                    {
                        UpdatePinnedFolders();
                        return;
                    }

                    // Collapsing first makes the later expand a real change that raises Expanded,
                    // and IsLoaded is cleared so the folder is no longer marked loaded when that
                    // happens.
                    node.IsExpanded = false;
                    ((Folder)node.Header).IsLoaded = false;
                    node.IsExpanded = true;
                }
            }
        }

        private void Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Context.CurrentFolder != null;
        }

        private void Context_CurrentFolderChanged(object sender, EventArgs e)
        {
            Folder oldFolder = SelectedFolder;
            Folder newFolder = Context.CurrentFolder;
        }

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView control = sender as TreeView;

            //expand last selected folder
            if (control.SelectedItem != null
                && ServiceBase.Settings.AutoExpandFolderViewNodeOnSelection)
            {
                // SelectedItem is the Folder data item, so its TreeViewItem container has to be
                // looked up before it can be expanded.
                TreeViewItem selectedTVI = Context.FindTreeViewItem(mainTree, control.SelectedItem);
                selectedTVI.IsExpanded = true;
            }

            // Any selected item that is not a Folder sets SelectedFolder to null.
            SelectedFolder = control.SelectedItem as Folder;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var treeView = (sender as ContextMenu).PlacementTarget as TreeView;
            var selectedFolder = treeView.SelectedItem as Folder;

            //get pin menu item
            var source = e.Source as ContextMenu;
            MenuItem pinMenu = null;
            // The pin item is found by its Name among the menu's top-level items only.
            foreach (object obj in source.Items)
            {
                if (obj is MenuItem && (obj as MenuItem).Name == "pinMenuItem")
                {
                    pinMenu = (MenuItem)obj;
                    break;
                }
            }

            if (selectedFolder == null)
            {
                pinMenu.IsChecked = false;
                return;
            }

            pinMenu.IsChecked = Engine.Metadata.IsFolderPinned(selectedFolder.Path);
        }

        private void tree_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TreeView tree = sender as TreeView;
            Engine.Context.SignalUserInteraction();

            //on right-click, select corresponding tree node
            if (e.ChangedButton == MouseButton.Right)
            {
                System.Windows.Point position = Mouse.GetPosition(tree);
                // The hit element is usually a part inside an item, such as its text, so the walk
                // climbs visual parents to the enclosing TreeViewItem; a click on empty space ends
                // at null and selects nothing.
                var hovered = tree.InputHitTest(position) as DependencyObject;
                while (hovered != null && !(hovered is TreeViewItem))
                {
                    hovered = VisualTreeHelper.GetParent(hovered);
                }

                if (hovered == null) return;

                TreeViewItem node = hovered as TreeViewItem;
                // Selecting the node before the context menu opens makes the menu act on the
                // right-clicked folder.
                node.IsSelected = true;
            }
        }

        private void btnCancelLoad_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.OriginalSource as Button;
            if (btn == null) return;

            // The Folder to act on comes from the button's Tag; OriginalSource is used because the
            // click can be routed from a button nested below sender.
            Folder folder = btn.Tag as Folder;

            Context.CancelLoad(folder);
        }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.OriginalSource as Button;
            if (btn == null) return;

            Folder folder = btn.Tag as Folder;
            if (folder != null)
            {
                // Collapsing and expanding again raises Expanded, which reruns retrieval for that
                // folder; IsLoaded is left unchanged here.
                TreeViewItem item = Context.FindTreeViewItem(null, folder);
                item.IsExpanded = false;
                item.IsExpanded = true;
            }
        }

        private void contextMenuPlaceholder_Click(object sender, RoutedEventArgs e)
        {
            if (!IsFolderSelected)
            {
                return;
            }

            var frameworkElement = sender as DependencyObject;

            // Walks up the clicked item's visual parents looking for a ContextMenu ancestor, whose
            // top-left corner anchors the shell menu.
            while (frameworkElement != null)
            {
                frameworkElement = VisualTreeHelper.GetParent(frameworkElement);

                if (frameworkElement is ContextMenu)
                {
                    System.Windows.Point contextMenuLocation = ElementPointToScreenPoint((UIElement)frameworkElement as ContextMenu, new System.Windows.Point(0, 0));
                    // Screen coordinates are truncated to integers for System.Drawing, so 120.7
                    // becomes 120.
                    System.Drawing.Point point = new System.Drawing.Point((int)contextMenuLocation.X, (int)contextMenuLocation.Y);

                    try
                    {
                        shellContextMenu.ShowContextMenu(new DirectoryInfo[] { new DirectoryInfo(SelectedFolder.Path) }, point);
                    }
                    catch (Exception ex)
                    {
                        // Shell menu failures are reported in a message box captioned with the
                        // product name instead of propagating.
                        MessageBox.Show("Can not open Windows context menu. An error has occured.\r\n" + ex.Message, ServiceBase.Settings.ProductName);
                    }
                }
            }
        }

        /// <summary>
        /// Call retrieval service as soon as root nodes are being expanded.
        /// </summary>
        private void RootNodes_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles, so a handler on the root also sees every descendant expanding;
            // OriginalSource is the node that actually expanded, and its folder is the one
            // retrieved.
            TreeViewItem node = e.OriginalSource as TreeViewItem;
            Folder nodeFolder = node.Header as Folder;
            Context.RunSystemDrivesRetrieval(nodeFolder, mainTree);
        }

        private void PinnedFoldersNode_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem node = e.OriginalSource as TreeViewItem;
            Folder nodeFolder = node.Header as Folder;
            // Works like RootNodes_Expanded, but folders under the Favorites root are filled by
            // the pinned-folders retrieval.
            Context.RunPinnedFoldersRetrieval(nodeFolder, mainTree);
        }

        public void UpdatePinnedFolders()
        {
            // Requires the roots to exist; collapsing, resetting IsLoaded and expanding makes
            // Expanded fire so PinnedFoldersNode_Expanded fills the list again.
            pinnedFoldersNode.IsExpanded = false;
            ((Folder)pinnedFoldersNode.Header).IsLoaded = false;
            pinnedFoldersNode.IsExpanded = true;
        }

        public void LocatePath(string path)
        {
            // Rebuilding clears the whole tree first, so the Context walks toward path from
            // freshly expanded roots.
            AddRootNodesToMainView();
            SyncView(path);
        }

        /// <summary>
        /// Synchronize main tree with the root tree. 
        /// </summary>
        /// <param name="path">Synchronization target path.</param>
        public void SyncView(string path)
        {
            Context.ResyncFolderTreeView(path, mainTree);
        }

        private void AddRootNodesToMainView()
        {
            // Clearing drops every existing node along with its loaded children; each root is then
            // added as a Folder item and its container is looked up from that item.
            mainTree.Items.Clear();

            var desktopNode = new Folder(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            mainTree.Items.Add(desktopNode);
            rootNode = Context.FindTreeViewItem(mainTree, desktopNode);
            // The handler is attached before IsExpanded is set, so this first expansion already
            // starts retrieval.
            rootNode.Expanded += RootNodes_Expanded;
            rootNode.IsExpanded = true;

            // This local Folder has the same name as the field, so the field is reached through
            // this.
            var pinnedFoldersNode = new Folder(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            mainTree.Items.Add(pinnedFoldersNode);
            this.pinnedFoldersNode = Context.FindTreeViewItem(mainTree, pinnedFoldersNode);
            this.pinnedFoldersNode.Expanded += PinnedFoldersNode_Expanded;
            this.pinnedFoldersNode.IsExpanded = true;
        }

        private System.Windows.Point ElementPointToScreenPoint(UIElement element, System.Windows.Point pointOnElement)
        {
            return element.PointToScreen(pointOnElement);
        }
        
        #endregion
    }
}
