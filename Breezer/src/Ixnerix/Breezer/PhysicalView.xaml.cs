/*
 * Browses folders and files. A tree and a list are two-way bound to the CurrentFolder and
 * CurrentFile of Engine.Context, so a selection in either control updates the shared context and
 * the other control follows it. On first load the view registers the PlayAll command on the main
 * window, restores the context settings and syncs the tree. Selections also retitle the main
 * window. The tree column collapses when the view is 400 units wide or less.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Ixnerix.Breezer.Controls;
using Ixnerix.Shared;

namespace Ixnerix.Breezer
{
	public partial class PhysicalView
	{
		/// <summary>
		/// The width above which the 250-wide tree column is shown.
		/// </summary>
		private double treeViewVisibilityMargin = 400;

		public PhysicalView()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// In design mode nothing is wired and the handler stays attached.
			if (DesignerDetector.IsDesignMode) return;
			// Detaching makes the wiring run only once, even though Loaded fires again whenever
			// the control re-enters the visual tree.
			this.Loaded -= UserControl_Loaded;
			WireEvents();
			WireCommands();

			var folderBinding = new Binding("CurrentFolder")
							{
								Source = Engine.Context,
								Mode = BindingMode.TwoWay
							};

			var fileBinding = new Binding("CurrentFile")
							{
								Source = Engine.Context,
								Mode = BindingMode.TwoWay
							};

			tree.SetBinding(FolderView.SelectedFolderProperty, folderBinding);
			// The same folderBinding instance serves both the tree and the list.
			list.SetBinding(FileView.SelectedFolderProperty, folderBinding);
			list.SetBinding(FileView.SelectedFileProperty, fileBinding);

			// The bindings are set before this call, so folder and file values it restores into
			// the context can reach the controls.
			Engine.Context.RestoreSettings();
			tree.SyncView(Engine.Context.CurrentFolderPath);
		}

		private void WireCommands()
		{
			Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.PlayAll,
																				 PlayAll_Executed,
																				 PlayAll_CanExecute));
		}

		private void PlayAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Play all is enabled only when the current file view holds two or more items.
			e.CanExecute = (Engine.Context.CurrentFileView.Count > 1);
		}

		private void PlayAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Engine.Context.StartBatchPlayOnCurrentView();
		}

		private void WireEvents()
		{
			tree.FolderSelected += tree_FolderSelected;
			list.FileSelected += list_FileSelected;
			SizeChanged += PhysicalView_SizeChanged;
		}

		private void list_FileSelected(object sender, EventArgs e)
		{
			if (list.SelectedFile == null) return;
			Workspace.Instance.Title = String.Format(Properties.Settings.Default.MainWindowTitleString, list.SelectedFile.FileName);
		}

		private void tree_FolderSelected(object sender, EventArgs e)
		{
			// A tree selection retitles the window only when the list also has a selected file.
			if (list.SelectedFile == null || tree.SelectedFolder == null) return;
			Workspace.Instance.Title = String.Format(Properties.Settings.Default.MainWindowTitleString, tree.SelectedFolder.FileName);
		}

		private void PhysicalView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// For example, at an ActualWidth of 400 the tree collapses and column 0 becomes 0
			// wide, while at 401 the tree is visible and the column is 250 wide.
			tree.Visibility = ActualWidth > treeViewVisibilityMargin ? Visibility.Visible : Visibility.Collapsed;
			mainGrid.ColumnDefinitions[0].MinWidth = (ActualWidth > treeViewVisibilityMargin ? 250 : 0);
			mainGrid.ColumnDefinitions[0].Width = ActualWidth > treeViewVisibilityMargin ? new GridLength(250) : new GridLength(0);
		}
	}
}
