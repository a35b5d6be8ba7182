using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Ixnerix.Shared.Controls
{
	/// <summary>
	/// Interaction logic for FolderView.xaml
	/// </summary>
	public partial class FolderView
	{
		private TreeView treeView;

		#region Public Properties

		public string SelectedPath
		{
			get { return (string)GetValue( SelectedPathProperty ); }
			set { SetValue( SelectedPathProperty, value ); }
		}
		public static readonly DependencyProperty SelectedPathProperty =
				DependencyProperty.Register( "SelectedPath", typeof( string ), typeof( FolderView ), new UIPropertyMetadata( string.Empty ) );

		#endregion

		public FolderView()
		{
			InitializeComponent();
		}

		private void myself_Loaded( object sender, RoutedEventArgs e )
		{
			// Removing the event handler stops the routed event from being handled more than once
			// The Loaded event is apparently fired when changing window locations
			Loaded -= myself_Loaded;

			// As we're using a scroll viewer, we need to search us out
			treeView = scroller.Content as TreeView;

			// Now we can happily add to it
			treeView.Items.Add( CreateRoot() );

			// Check for design mode
			if( DesignerDetector.IsDesignMode ) return;

			SetupEvents();
			
			// We'll rebuild the tree every five seconds to keep it up to date
			DispatcherTimer timer = new DispatcherTimer( TimeSpan.FromSeconds( 5.0 ), DispatcherPriority.Background, TreeView_Update, this.Dispatcher );
			Unloaded += ( s, args ) => timer.Stop();
			Loaded += ( s, args ) => timer.Start();
		}

		private void SetupEvents()
		{
			treeView.SelectedItemChanged += treeView_SelectedItemChanged;
		}

		private void treeView_SelectedItemChanged( object sender, RoutedPropertyChangedEventArgs<object> e )
		{
			// Selecting the Computer root sets SelectedPath to null, because the root has no Tag.
			if( treeView.SelectedItem != null )
				SelectedPath = ( treeView.SelectedItem as TreeViewItem ).Tag as string;
		}

		private void TreeView_Update( object sender, EventArgs e )
		{
			// Can't just check for node counts as files can be added, so we create a new tree and
			// merge the changes into it then we'll remain selected and expanded where necessary
			TreeView clone = CloneUsingXaml( treeView ) as TreeView;

			// The snapshot must be taken before this clear, because the clone is the only record
			// left of which branches were open and which item was selected.
			treeView.Items.Clear();
			// Create the 'Computer' entry
			treeView.Items.Add( CreateRoot() );

			TreeViewItem newItem = treeView.Items[0] as TreeViewItem;
			TreeViewItem oldItem = clone.Items[0] as TreeViewItem;

			// Set inital folder properties
			newItem.IsExpanded = oldItem.IsExpanded;
			newItem.IsSelected = oldItem.IsSelected;

			// Dive in and set folder properties
			foreach( TreeViewItem childNewItem in ( treeView.Items[0] as TreeViewItem ).Items )
			{
				// We only need to go any further if null is a child - if we're selected and our parents aren't selected
				// our children won't be selected
				if( childNewItem.Items.Contains( null ) )
				{
					foreach( TreeViewItem childOldItem in oldItem.Items )
					{
						if( ( childOldItem.Tag as string ) == ( childNewItem.Tag as string ) )
						{
							childNewItem.IsSelected = childOldItem.IsSelected;

							// There is no point trying to dive into this folder - it isn't expanded
							if( childOldItem.IsExpanded == false ) break;

							// Clear the items in the current non-expanded folder ready for the new data
							childNewItem.Items.Clear();
							TreeView_AddDirectoryItems( childOldItem, childNewItem );
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// This is only reached for an old item that was expanded. It recurses only into branches
		/// that were open, and every other branch gets a null marker so that TreeViewItem_Expanded
		/// loads it on demand.
		/// </summary>
		private void TreeView_AddDirectoryItems( TreeViewItem oldItem, TreeViewItem newItem )
		{
			// Set the data for the provided
			newItem.IsExpanded = oldItem.IsExpanded;
			newItem.IsSelected = oldItem.IsSelected;

			// Remote folders are slow. Really slow. So it's worth saving this state till the last minute
			string[] subDirs;

			try
			{
				subDirs = Directory.GetDirectories( newItem.Tag as string );
			}
			catch
			{
				// If the folder can't be read, newItem keeps no children.
				return;
			}

			TreeViewItem newSubItem;

			// Rebuild the list of directories - will notice new ones that have appeared
			foreach( string subDir in subDirs )
			{
				newSubItem = new TreeViewItem();
						
				newSubItem.Header = new DirectoryInfo( subDir ).Name;
				newSubItem.Tag = subDir;

				// A folder whose subfolders can't be listed is still shown, but without an
				// expander.
				try
				{
					// Check to see if folders exist below - have we got a plus sign to draw or not?
					if( Directory.GetDirectories( subDir ).Length > 0 )
					{
						bool found = false;

						// Loop through the old items to see how we should build the new items
						foreach( TreeViewItem childOldItem in oldItem.Items )
						{
							// Old and new items are matched by full path, so a renamed folder
							// comes back collapsed.
							if( ( childOldItem.Tag as string ) == subDir )
							{
								found = true;

								if( childOldItem.IsExpanded )
								{
									// Add in the children for this node
									TreeView_AddDirectoryItems( childOldItem, newSubItem );
								}
								else
								{
									// Add a null marker so we know there are more items to come
									newSubItem.Items.Add( null );
								}

								break;
							}
						}

						// A folder that has just appeared still needs its marker
						if( !found )
							newSubItem.Items.Add( null );
					}
				}
				catch { }

				// These are new items, so each one needs the handler again to load its subfolders
				// lazily.
				newSubItem.Expanded += TreeViewItem_Expanded;

				// Add the new item into the collection
				newItem.Items.Add( newSubItem );
			}
		}

		private TreeViewItem CreateRoot()
		{
			TreeViewItem rootItem = new TreeViewItem() { Header = @"Computer", IsExpanded = true };
			TreeViewItem subItem;

			foreach( DriveInfo drive in DriveInfo.GetDrives() )
			{
				subItem = new TreeViewItem();

				if( drive.IsReady )
				{
					// For example, label "System" and Name "C:\" give "System (C:)".
					subItem.Header = string.Format( "{0} ({1}:)", drive.VolumeLabel, drive.Name[0] );

					try
					{
						if( Directory.GetDirectories( drive.Name ).Length > 0 )
							// Insert a null child item which will be replaced when the parent node is expanded
							subItem.Items.Add( null );
					}
					catch { }
				}
				else
				{
					subItem.Header = string.Format( "{0} ({1}:)", drive.DriveType, drive.Name[0] );
				}

				// The Tag holds the full path used for matching and for SelectedPath. The Computer
				// root has no Tag.
				subItem.Tag = drive.Name;
				subItem.Expanded += TreeViewItem_Expanded;

				rootItem.Items.Add( subItem );
			}

			return rootItem;
		}

		/// <summary>
		/// A single null child means the branch has not been loaded yet, and it is what makes the
		/// expander arrow appear. Expanded bubbles up from nested items, so the marker check also
		/// keeps already loaded ancestors from reloading.
		/// </summary>
		private void TreeViewItem_Expanded( object sender, RoutedEventArgs e )
		{
			// We got here when a node is expanded

			TreeViewItem parentItem = (TreeViewItem)sender;

			// If we've already added the child nodes there is nothing to do
			// If we only have one child node that has a value of null we need to replace it
			if( parentItem.Items.Count == 1 && parentItem.Items[0] == null )
			{
				// We can safely zap our unwanted null marker node
				parentItem.Items.Clear();

				// Get a list of available sub directories
				string[] subDirs;

				try
				{
					subDirs = Directory.GetDirectories( (string)parentItem.Tag );
				}
				catch
				{
					// The marker has already been cleared, so a folder that can't be read stays
					// open with no children.
					return;
				}

				TreeViewItem subItem;

				// Create new entries for any sub directories
				foreach( string subDir in subDirs )
				{
					subItem = new TreeViewItem();
					
					subItem.Header = new DirectoryInfo( subDir ).Name;
					subItem.Tag = subDir;

					try
					{
						// Only add the dummy null item if this node contains subnodes because it provides the little
						// arrow that allows the user to expand the node
						if( Directory.GetDirectories( subDir ).Length > 0 )
							subItem.Items.Add( null );
					}
					catch { }

					subItem.Expanded += TreeViewItem_Expanded;

					parentItem.Items.Add( subItem );
				}
			}
		}

		/// <summary>
		/// Obtains an independent copy of a WPF object using the XAML Serialisation mechanism.
		/// </summary>
		/// <param name="obj">Any valid WPF Object.</param>
		/// <returns>An independent copy of the WPF Object.</returns>
		private object CloneUsingXaml( object obj )
		{
			// The saved XAML keeps each item's Header, Tag, IsExpanded and IsSelected, but not its
			// event handlers, so the clone is used only to read that state.
			string savedObject = XamlWriter.Save( obj );

			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader( new StringReader( savedObject ) );

			return XamlReader.Load( reader );
		}
	}
}
