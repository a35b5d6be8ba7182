/*
 * Lists the databases kept in settings and lets the user recolour, back up, clear or remove the
 * selected one, open its folder, and see its record counts. On load it hooks its event handlers
 * once, wraps Context.Settings.AvailableDatabases in a CollectionView bound to DatabaseList, and
 * selects the active database, which fills the stats through the selection-changed path into
 * UpdateStats. The delete, backup and clear command handlers act on the list's selected item and
 * call RefreshView after they change entries or the collection. OnDeleteCanExecute enables delete
 * only when there are at least two entries, and the delete handler relies on this when it picks a
 * neighbour to make active.
 */
using Microsoft.Win32;
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using Ixnerix.Solvorix.Core;
using Ixnerix.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
namespace App
{
    public sealed partial class DatabaseManager : UserControl, IComponentConnector
    {
        /// <summary>
        /// View over the settings' database collection that the list shows; it is created in
        /// OnLoaded, so RefreshView needs OnLoaded to have run first.
        /// </summary>
        private CollectionView databasesView;
        public DatabaseManager()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns null when nothing is selected or the item is not a DatabaseEntry; the colour
        /// handlers below use the result directly, so they expect a selection.
        /// </summary>
        public DatabaseEntry SelectedEntry()
        {
            return DatabaseList.SelectedItem as DatabaseEntry;
        }
        private void OnLoaded(object d, RoutedEventArgs e)
        {
            // In the designer no handlers are attached and settings are never read.
            if (DesignerDetector.IsDesignMode)
            {
                return;
            }
            // Unsubscribing makes this setup run once even if the control is loaded again, so
            // handlers are not attached twice.
            Loaded -= OnLoaded;
            AttachHandlers();
            // Whatever this selects is replaced once the view is bound and the active database is
            // selected below.
            if (DatabaseList.Items.Count > 0)
            {
                DatabaseList.SelectedIndex = 0;
            }
            databasesView = new CollectionView(Context.Settings.AvailableDatabases);
            DatabaseList.ItemsSource = databasesView;
            // SelectionChanged is already hooked at this point, so selecting the active entry runs
            // UpdateStats and shows its counts.
            DatabaseList.SelectedItem = Context.Settings.AvailableDatabases.ActiveDatabase;
        }
        /// <summary>
        /// SelectionChanged has to be hooked before OnLoaded sets the selection, or the first
        /// entry's stats would stay empty until the user picks another one.
        /// </summary>
        private void AttachHandlers()
        {
            PathLink.RequestNavigate += OnPathLinkRequestNavigate;
            SwatchPanel.PreviewMouseLeftButtonUp += OnSwatchClick;
            RandomColorButton.Click += OnRandomColorClick;
            DatabaseList.SelectionChanged += OnSelectionChanged;
        }
        private void OnSelectionChanged(object d, SelectionChangedEventArgs e)
        {
            OnSelectedEntryChanged();
        }
        /// <summary>
        /// The panel's preview event catches clicks on any child, and only clicks that start on a
        /// Rectangle count; its Fill is cast to SolidColorBrush, so swatches must be painted with
        /// solid brushes.
        /// </summary>
        private void OnSwatchClick(object d, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Rectangle)
            {
                Rectangle rectangle = (Rectangle)e.OriginalSource;
                SelectedEntry().Color = ((SolidColorBrush)rectangle.Fill).Color;
                RefreshView();
            }
        }
        private void OnRandomColorClick(object d, RoutedEventArgs e)
        {
            SelectedEntry().Color = ServiceLocator.GetTagService().GetRandomColor();
            // DatabaseEntry raises no change events, so the list is refreshed to show the colour.
            RefreshView();
        }
        /// <summary>
        /// Opens the folder that holds the file in the link's NavigateUri, e.g. a LocalPath of
        /// C:\Data\main.lidb opens C:\Data; for the System database it only warns.
        /// </summary>
        private void OnPathLinkRequestNavigate(object d, RequestNavigateEventArgs e)
        {
            DatabaseEntry databaseEntry = DatabaseList.SelectedItem as DatabaseEntry;
            if (databaseEntry.IsSystemDatabase)
            {
                ServiceLocator.GetUIService().ShowWarningBox(@"Changing the location of the System database is not supported. If you try that, then Breezer will recreate it for you.");
                return;
            }
            try
            {
                string text = System.IO.Path.GetDirectoryName(PathLink.NavigateUri.LocalPath);
                // Starting a directory path lets the shell open it in Explorer; a bad path or a
                // null NavigateUri throws and is reported by the catch.
                Process.Start(text);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowErrorBox(@"An error occurred while trying to launch the windows explorer.", ex);
            }
        }
        private void OnDeleteExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DatabaseEntry databaseEntry = DatabaseList.SelectedItem as DatabaseEntry;
            // The index is read before anything changes, because removing the entry shifts the
            // items that follow it.
            int selectedIndex = DatabaseList.SelectedIndex;
            if (databaseEntry.IsSystemDatabase)
            {
                ServiceLocator.GetUIService().ShowErrorBox("System database cannot be deleted");
                return;
            }
            // The prompt text depends on whether the entry is the active one; declining ends the
            // command with nothing changed.
            if (!ServiceLocator.GetUIService().AskForConfirmation(databaseEntry.Active ? @"This database is currently active. Deleting it will result in deactivation of this database. Are you sure you want to delete this database?" : @"Are you sure you want to remove this database from the list?"))
            {
                return;
            }
            // The file is deleted only if it exists and the user confirms; either way, and also
            // when the file is in use or read-only and stays, the entry is then dropped from the list.
            if (databaseEntry.Exists && ServiceLocator.GetUIService().AskForConfirmation(@"Do you also want to delete the database file permanently?", new object[]
            {
                databaseEntry.Filename
            }))
            {
                if (databaseEntry.Exists)
                {
                    try
                    {
                        // A failed file delete is only reported; the entry is still removed from
                        // the list below.
                        File.Delete(databaseEntry.Filename);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetUIService().ShowErrorBox(@"The database file could not be deleted.", ex);
                    }
                }
            }
            // With the first entry removed, the one after it becomes active; otherwise the one
            // above the removed one does, e.g. removing index 3 activates index 2. The neighbour is
            // read before the removal; OnDeleteCanExecute ensures at least two entries.
            DatabaseEntry nextActive = DatabaseList.Items[selectedIndex == 0 ? 1 : selectedIndex - 1] as DatabaseEntry;
            Context.Settings.AvailableDatabases.Remove(databaseEntry);
            // The neighbour is made active whether or not the removed entry was the active one.
            Context.Settings.AvailableDatabases.SetActiveDatabase(nextActive);
            RefreshView();
        }
        /// <summary>
        /// Copies the selected database file to a location the user picks and registers the copy as
        /// a new, inactive entry.
        /// </summary>
        private void OnBackupExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DatabaseEntry databaseEntry = DatabaseList.SelectedItem as DatabaseEntry;
            if (!databaseEntry.Exists)
            {
                ServiceLocator.GetUIService().ShowInfoBox(@"The selected database could not be found on the file system. Check to see if the file name has been changed. Here are the details:", new object[]
                {
                    databaseEntry.Filename
                });
                return;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Select the name of the backup file...";
            saveFileDialog.Filter = "Breezer Databases (*.lidb)|*.lidb;*.mdb|All Files|*.*";
            bool? dialogResult = saveFileDialog.ShowDialog();
            // Only an explicit false from the dialog (cancel) returns here.
            if (dialogResult == false)
            {
                return;
            }
            try
            {
                // With overwrite false, an existing target file makes File.Copy throw; the catch
                // reports it and no entry is added.
                File.Copy(databaseEntry.Filename, saveFileDialog.FileName, false);
                ServiceLocator.GetUIService().ShowInfoBox(@"The database file has been successfully backed up and its new location is as follows:", new object[]
                {
                    saveFileDialog.FileName
                });
                // The entry's name comes from the backup file name, e.g. D:\b\old.lidb gives
                // "old", and the description records the source entry and the current time.
                Context.Settings.AvailableDatabases.Add(new DatabaseEntry
                {
                    Name = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName),
                    Filename = saveFileDialog.FileName,
                    Active = false,
                    Description = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + " database is a B recovered backup of the " + databaseEntry.Name + ", recovery performed on " + DateTime.Now + "."
                });
                RefreshView();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowErrorBox(@"An unexpected error occurred:", ex);
            }
        }
        private void OnClearExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DatabaseEntry databaseEntry = DatabaseList.SelectedItem as DatabaseEntry;
            // The active database can't be cleared, so the user must first make another one
            // active.
            if (databaseEntry.Active)
            {
                ServiceLocator.GetUIService().ShowErrorBox("This database is currently active and cannot be cleared. Set another database as active and then come back to clear this one.");
                return;
            }
            // The checks short-circuit in order: first confirmation, then file existence, then the
            // second confirmation. A missing file ends the command silently, without the second
            // prompt.
            if (ServiceLocator.GetUIService().AskForConfirmation(@"Removing all content of the database may result in data loss. Are you sure you want to clear add all items from this file?", new object[]
            {
                databaseEntry.Filename
            }) && databaseEntry.Exists && ServiceLocator.GetUIService().AskForConfirmation("Are you absolutely sure? There is no way to undo this action after it's been executed."))
            {
                try
                {
                    // The wipe goes through the entry's connection string, not its file name.
                    ServiceLocator.GetDatabase().WipeDatabaseFile(databaseEntry.ConnectionString);
                    ServiceLocator.GetUIService().ShowInfoBarMessage("Database records successfully cleared", 4000);
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetUIService().ShowErrorBox("Could not clear the database:", ex);
                }
            }
        }
        private void OnDeleteCanExecute(object d, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Requiring two or more entries guarantees that the delete handler always finds a
            // neighbour to make active.
            e.CanExecute = (DatabaseList.Items.Count > 1);
        }
        private void OnSelectedEntryChanged()
        {
            UpdateStats();
        }
        public void RefreshView()
        {
            // Re-reads the underlying collection so the list shows changed entries and added or
            // removed databases.
            databasesView.Refresh();
        }
        /// <summary>
        /// Shows record counts for the selected database from three scalar count queries on its
        /// connection string. No selection or a missing file clears the text.
        /// </summary>
        internal void UpdateStats()
        {
            DatabaseEntry databaseEntry = DatabaseList.SelectedItem as DatabaseEntry;
            if (databaseEntry == null || !databaseEntry.Exists)
            {
                StatsText.Text = string.Empty;
                return;
            }
            try
            {
                // Each result is cast to int, so any other scalar type throws; that is caught
                // below like a query failure.
                int hashCacheCount = (int)Gateway.ExecuteScalarCommandTo(databaseEntry.ConnectionString, "select count(*) from tblHashCacheEntry", new object[0]);
                int soundCount = (int)Gateway.ExecuteScalarCommandTo(databaseEntry.ConnectionString, "select count(*) from tblSound", new object[0]);
                int aliasCount = (int)Gateway.ExecuteScalarCommandTo(databaseEntry.ConnectionString, "select count (*) from tblSoundAlias", new object[0]);
                // The display order (sounds, hashes, aliases) differs from the order of the
                // queries above.
                StatsText.Text = string.Format("Sounds: {0}\nHashes: {1}\nAliases: {2}", new object[]
                {
                    soundCount,
                    hashCacheCount,
                    aliasCount,
                });
            }
            catch (Exception ex)
            {
                // Any failure replaces all three counts with the exception message.
                StatsText.Text = @"Could not retrieve database statistice: " + ex.Message;
            }
        }
    }
}
