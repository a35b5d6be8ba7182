/*
 * Backs the preferences window: the constructor binds the ASIO and WASAPI device lists, then the
 * Loaded handler fills the driver radios, path boxes, status runs and license text from
 * Context.Settings and other services. The radio, checkbox and path-box choices are written back
 * only when OK calls ApplyChanges, which saves the settings. Most other handlers act at once, such
 * as resetting or reloading settings, clearing the database, opening folders or showing dialogs.
 * The requestRestart field is state shared between handlers: the database-file picker and a failed
 * driver reset set it, and ApplyChanges reads it at its end.
 */
using Microsoft.Win32;
using NAudio.Wave;
using Ixnerix.Breezer;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using Ixnerix.Shared.Licensing;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Ixnerix.Solvorix.Core;
using Ixnerix.Breezer.Decoders;

namespace App
{
    /// <summary>
    /// Defines the preferences window.
    /// </summary>
    public sealed partial class OptionsWindow : Window
    {
        /// <summary>
        /// Set to true by btnSituateFolder_Click after a file is chosen and by ApplyChanges when
        /// reconfiguring the player throws; never cleared, so once set it makes every later
        /// ApplyChanges call open the support page.
        /// </summary>
        bool requestRestart;

        /// <summary>
        /// Creates a new instance of this window.
        /// </summary>
        public OptionsWindow()
        {
            InitializeComponent();
            // The driver names are bound as items, so IndexOf below compares the stored name
            // against those same strings.
            asioDriverList.ItemsSource = AudioPlayer.AsioDrivers;
            if (AudioPlayer.AsioDrivers.Length > 0)
            {
                // IndexOf gives -1 when the stored name is not in the list, which then falls back
                // to the first driver.
                int index = asioDriverList.Items.IndexOf(Context.Settings.LastAsioDriverUsed);

                if (index > -1)
                    asioDriverList.SelectedIndex = index;
                else
                    asioDriverList.SelectedIndex = 0;
            }
            // With no ASIO drivers the notice panel is shown and the ASIO radio is disabled, so
            // ApplyChanges cannot pick ASIO from this window.
            asioUnavailablePanel.Visibility = (AudioPlayer.AsioDrivers.Length == 0) ? Visibility.Visible : Visibility.Collapsed;
            asioRadio.IsEnabled = AudioPlayer.AsioDrivers.Length > 0;
            wasapiDeviceList.ItemsSource = AudioPlayer.WasapiDevices;
            statusTextBox.Text = Context.Css.SkinName;
        }

        private void PreferencesWindowLoaded(object sender, RoutedEventArgs e)
        {
            // In the designer the settings and services are not read, so the window opens with its
            // XAML defaults.
            if (DesignerDetector.IsDesignMode) return;
            string driver = Context.Settings.AudioDriver;
            // Each stored driver constant checks one radio, following the same pairs that
            // ApplyChanges uses when writing back, so opening and pressing OK keeps the driver as
            // it was. A value matching no case leaves every radio unchecked.
            switch (driver)
            {
                case Constants.IxnerixAsio:
                    asioRadio.IsChecked = true;
                    break;
                case Constants.IxnerixNAudioDirectSound:
                    waveRadio.IsChecked = true;
                    break;
                case Constants.IxnerixNAudioWasapi:
                    directSoundRadio.IsChecked = true;
                    break;
                case Constants.IxnerixNAudioWaveOut:
                    wasapiRadio.IsChecked = true;
                    break;
            }
            exclusiveModeCheck.IsChecked = Context.Settings.EnableWaspiExclusiveMode;

            // Each path is written on its own line ending in a newline; ApplyChanges later splits
            // the text back into lines.
            foreach (string path in Context.Settings.BannedPaths)
            {
                bannedPathsBox.Text += path + Environment.NewLine;
            }

            foreach (string path in Context.Settings.PinnedFolders)
            {
                pinnedFoldersBox.Text += path + Environment.NewLine;
            }

            LoadTheme();
            AssociateCommands();
            versionStatusRun.Text = AppHelpers.GetFileVersionInfo(Constants.ApplicationTempDatabase);
            try
            {
                // Reading RexLibraryLoaded is inside the try so that any exception raised while
                // checking the library becomes status text instead of stopping the Loaded handler.
                rexLibraryStatusRun.Text = REXFileReader.RexLibraryLoaded ? LocalizedStrings.Global.Notifications[14] : LocalizedStrings.Global.Notifications[0];
            }
            catch (Exception ex)
            {
                rexLibraryStatusRun.Text = "Error: " + ex.Message;
            }

            databaseStatusRun.Text = AppHelpers.GetFileVersionInfo(LocalizedStrings.Global.Notifications[2]);

            // Without an activated license the advanced tab is hidden, and the license text box is
            // left empty.
            if (License.Activated)
            {
                licenseInfoBox.Text = AppHelpers.GetLicenseInfo();
            }
            else
            {
                advancedTab.Visibility = Visibility.Collapsed;
            }
        }

        private void LoadTheme()
        {
            // The buttons are wired here in code and not in XAML; each click handler is named as
            // it stands, e.g. the UI-scale reset button runs lnkLoadProcessingDefaults_Click.
            resetUiScaleButton.Click += new RoutedEventHandler(lnkLoadProcessingDefaults_Click);
            resetWorkspaceButton.Click += new RoutedEventHandler(lnkLoadUIDefaults_Click);
            exportTableButton.Click += new RoutedEventHandler(lnkCopyResults_Click);
            recheckLicenseButton.Click += new RoutedEventHandler(LicenseButtonClick);
        }

        private void lnkCopyResults_Click(object sender, RoutedEventArgs e)
        {
            // GetTempFileName creates an empty file; the table text is then written over it and
            // the file is opened in Notepad.
            string tempFile = Path.GetTempFileName();
            WriteDataTableToFile(Ixnerix.Solvorix.Core.Gateway.RequestDataTable(StoredProceduresLibrary.USP_LISTCOMPONENTS), tempFile);
            Process.Start("notepad.exe", tempFile);
        }

        /// <summary>
        /// Writes the table as fixed-width text: a header line with the column names, then one line
        /// per row, each cell padded to its column's width plus two spaces.
        /// </summary>
        static void WriteDataTableToFile(DataTable dt, string filePath)
        {
            // First pass: each column's width is the longest of its name and its non-null values.
            // Example: a column "Name" holding "Kick" and "Snare" gets width 5, so every cell in
            // it takes 7 characters.
            int[] maxColumnsWidth = new int[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                maxColumnsWidth[i] = dt.Columns[i].ColumnName.Length;
                foreach (DataRow row in dt.Rows)
                {
                    // Null cells do not count toward the width; the second pass writes them as
                    // blanks of the same padded width, so later columns stay aligned.
                    if (row.IsNull(i))
                        continue;

                    var fieldValue = row[i].ToString();

                    int fieldWidth = fieldValue.Length;

                    if (fieldWidth > maxColumnsWidth[i])
                        maxColumnsWidth[i] = fieldWidth;
                }
            }

            // The false argument makes the writer overwrite the file instead of appending to it. A
            // table with no rows still gets its header line.
            using (StreamWriter sw = new StreamWriter(filePath, false))
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sw.Write(dt.Columns[i].ColumnName.PadRight(maxColumnsWidth[i] + 2));
                }

                sw.WriteLine();

                foreach (DataRow row in dt.Rows)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (!row.IsNull(i))
                            sw.Write(row[i].ToString().PadRight(maxColumnsWidth[i] + 2));

                        else
                            sw.Write(new string(' ', maxColumnsWidth[i] + 2));

                    }

                    sw.WriteLine();
                }

                sw.Close();
            }
        }

        private void lnkLoadUIDefaults_Click(object sender, RoutedEventArgs e)
        {
            // Brightness, saturation and contrast all go back to 1 at once, with no confirmation.
            Context.Settings.WorkspaceBrightness = 1;
            Context.Settings.WorkspaceSaturation = 1;
            Context.Settings.WorkspaceContrast = 1;
        }

        private void lnkLoadProcessingDefaults_Click(object sender, RoutedEventArgs e)
        {
            Context.Settings.UIScale = 1.0;
        }

        private void AssociateCommands()
        {
            CommandBindings.Add(new CommandBinding(CommandLibrary.GoToSection, new ExecutedRoutedEventHandler(ExecGoToSection)));
        }

        void ExecGoToSection(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is turned into a string and compared with each tab's header text;
            // every tab whose header matches is selected, and with no match the selection stays
            // unchanged. This relies on advancedTab sitting directly inside a TabControl.
            string section = Convert.ToString(e.Parameter);
            // The sections are the tabs, named by their headers.
            foreach (TabItem tab in ((TabControl)advancedTab.Parent).Items)
                if (Convert.ToString(tab.Header) == section)
                    tab.IsSelected = true;
        }

        private void LicenseButtonClick(object sender, RoutedEventArgs e)
        {
            // The window is hidden while CheckLicense(true) runs and is shown again after that
            // call returns.
            Hide();
            LicenseManager.CheckLicense(true);
            Show();
        }

        private void SupportButtonClick(object sender, RoutedEventArgs e)
        {
            AppHelpers.OpenSupportPage(true);
        }

        private void lnkAsioDriverPanel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds a driver from the selected name only to show its control panel; the using
                // block disposes it right after. Any exception, for example when no driver is
                // selected, is shown in an error box.
                using (AsioOut driver = new AsioOut(asioDriverList.SelectedItem as string))
                {
                    driver.ShowControlPanel();
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowErrorBox(LocalizedStrings.Global.General[2], ex);
            }
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // ApplyChanges runs before Close, so the settings are saved before the main window
            // redraws its background.
            ApplyChanges();
            this.Close();
            ServiceLocator.GetUIService().MainWindow.UpdateWindowBackground();
        }

        private void btnDbInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SharedMethods.OpenDatabaseTools();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowErrorBox(LocalizedStrings.Global.Notifications[19], ex);
            }
        }

        /// <summary>
        /// Cancel reloads the stored settings, discarding values changed while the dialog was open,
        /// and puts back the main window's stored background.
        /// </summary>
        private void lnkReloadUserSettings_Click(object sender, RoutedEventArgs e)
        {
            Context.Settings.Reload();
            Close();
            ServiceLocator.GetUIService().MainWindow.UpdateWindowBackground();
        }

        private void lnkResetUserSettings_Click(object sender, RoutedEventArgs e)
        {
            Context.Settings.Reset();
            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[10]);
        }

        private void btnOpenLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(LicenseManager.GetLicenseFilePath());
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowErrorBox(LocalizedStrings.Global.Notifications[12], ex);
            }
        }

        private void lnkOpenFileLocation_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Environment.CurrentDirectory);
        }

        private void btnTEST_Click(object sender, RoutedEventArgs e)
        {
            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[18]);
            throw new AppException(LocalizedStrings.Global.Notifications[20]);
        }

        private void lnkDeleteRecentSearches_Click(object sender, RoutedEventArgs e)
        {
            Context.Settings.RecentSearches.Clear();
            Context.Settings.Save();
            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[11], Context.BrandingOptions.ProductName);
        }

        private void lnkOpensDocLocation_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow w = new AboutWindow();
            w.ShowDialog();
        }

        private void btnSwapWelcome_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without changing anything when AskForConfirmation returns true; otherwise the
            // next start is flagged as a first run.
            if (ServiceLocator.GetUIService().AskForConfirmation(LocalizedStrings.Global.Notifications[13]))
                return;
            Context.Settings.FirstRun = true;
            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[3]);
        }

        private void btnDeleteAllMessages_Click(object sender, RoutedEventArgs e)
        {
            if (ServiceLocator.GetUIService().AskForConfirmation(LocalizedStrings.Global.Notifications[16]))
                return;

            // The notifications file is deleted only if it exists.
            if (File.Exists(DataAccess.NotificationsFileName))
                File.Delete(DataAccess.NotificationsFileName);

            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[15]);
        }

        private void lnkOpenFileFolder_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder that holds the database file, taken from its normalized file name.
            string databaseFolder = Path.GetDirectoryName(ServiceLocator.GetDatabase().NormalizedDbFileName);
            Process.Start(databaseFolder);
        }

        private void lnkActivateProgram_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            LicenseManager.CheckLicense(true);
            Show();
        }

        private void lnkOnlineSampleStore_Click(object sender, RoutedEventArgs e)
        {
            // Opens the hyperlink's NavigateUri through the shell.
            Process p = Process.Start(((Hyperlink)sender).NavigateUri.ToString());
        }

        private void optWASAPI_Checked(object sender, RoutedEventArgs e)
        {
            // A major OS version below 6 shows an error here; for example version 5.1 takes this
            // branch and 6.1 does not.
            if (Environment.OSVersion.Version.Major < 6)
            {
                ServiceLocator.GetUIService().ShowErrorBox(LocalizedStrings.Global.Notifications[21]);
                wasapiRadio.IsChecked = true;
                return;
            }
        }

        private void btnRebuildDb_Click(object sender, RoutedEventArgs e)
        {
            if (!ServiceLocator.GetUIService().AskForConfirmation(LocalizedStrings.Global.Notifications[22]))
                return;

            // ResetDatabase gets true here and false in btnResetDb_Click; each runs only after the
            // user confirms.
            ServiceLocator.GetTagService().ResetDatabase(true);
            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[23]);
        }

        private void btnResetDb_Click(object sender, RoutedEventArgs e)
        {
            if (!ServiceLocator.GetUIService().AskForConfirmation(LocalizedStrings.Global.Notifications[24]))
                return;

            ServiceLocator.GetTagService().ResetDatabase(false);
            // After the reset, the tag service's RootTags collection is emptied as well.
            ServiceLocator.GetTagService().RootTags.Clear();

            ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[25]);
        }

        private void btnSituateFolder_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = LocalizedStrings.Global.Notifications[26];
            // The localized description is joined with "*.db", so the dialog lists only files with
            // the .db extension.
            fileDialog.Filter = LocalizedStrings.Global.Notifications[27] + "|*.db";
            fileDialog.FileName = Constants.ApplicationTempDatabase;

            if (fileDialog.ShowDialog() != true)
                return;

            requestRestart = true;
        }

        private void situateBackgroundImage_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = LocalizedStrings.Global.Notifications[28];
            fileDialog.Filter = LocalizedStrings.Global.Notifications[29];

            if (fileDialog.ShowDialog() != true)
                return;

            // Storing the image path takes effect in the UI at once through the brush below; it is
            // saved only when ApplyChanges calls Save, and Cancel reloads the stored value.
            Context.Settings.WindowBackgroundImage = fileDialog.FileName;

            var imageBrush = new ImageBrush();
            // With Stretch.None, Tile mode and an absolute viewport the size of the image, the
            // picture repeats at its own size. A 200 by 100 image gives 200 by 100 tiles.
            imageBrush.Stretch = Stretch.None;
            imageBrush.TileMode = TileMode.Tile;
            imageBrush.ViewportUnits = BrushMappingMode.Absolute;
            imageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileDialog.FileName));
            imageBrush.Viewport = new Rect(0, 0, imageBrush.ImageSource.Width, imageBrush.ImageSource.Height);
            // The brush replaces the main window's BackgroundImageUri resource.
            ServiceLocator.GetUIService().MainWindow.Resources["BackgroundImageUri"] = imageBrush;
        }

        private void ApplyChanges()
        {
            // The old driver is kept so the player is reconfigured only when the choice really
            // changed.
            string currentAudioDriver = Context.Settings.AudioDriver;
            // Each radio maps to one driver constant, the pairs that PreferencesWindowLoaded uses
            // when reading. With no radio checked, AudioDriver stays as it was.
            if (asioRadio.IsChecked == true && asioRadio.IsChecked == true)
            {
                Context.Settings.AudioDriver = Constants.IxnerixAsio;
                // The ASIO driver name is saved only when ASIO is chosen, so the constructor can
                // select it again next time.
                Context.Settings.LastAsioDriverUsed = asioDriverList.SelectedItem as string;
            }
            else if (waveRadio.IsChecked == true && waveRadio.IsChecked == true)
            {
                Context.Settings.AudioDriver = Constants.IxnerixNAudioDirectSound;
            }
            else if (wasapiRadio.IsChecked == true && wasapiRadio.IsChecked == true)
            {
                Context.Settings.AudioDriver = Constants.IxnerixNAudioWaveOut;
            }
            else if (directSoundRadio.IsChecked == true && directSoundRadio.IsChecked == true)
            {
                Context.Settings.AudioDriver = Constants.IxnerixNAudioWasapi;
            }

            if (currentAudioDriver != Context.Settings.AudioDriver)
            {
                ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[17]);
                try
                {
                    // External settings are configured before the player is reset; if either step
                    // throws, the error is shown and requestRestart is set, but the new driver
                    // value is still saved below.
                    Context.ConfigureExternalSettings();
                    Context.Player.TryReset();
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetUIService().ShowErrorBox(LocalizedStrings.Global.Notifications[4], ex);
                    requestRestart = true;
                }
            }

            // This only applies when directSoundRadio is checked and exclusive mode is on:
            // confirming the prompt turns exclusive mode off, and declining keeps it on.
            if (directSoundRadio.IsChecked == true)
            {
                if (exclusiveModeCheck.IsChecked == true)
                {
                    if (ServiceLocator.GetUIService().AskForConfirmation(LocalizedStrings.Global.Notifications[5]))
                    {
                        exclusiveModeCheck.IsChecked = false;
                    }
                    else
                    {
                        exclusiveModeCheck.IsChecked = true;
                    }
                }
            }
            Context.Settings.EnableWaspiExclusiveMode = exclusiveModeCheck.IsChecked == true;

            // When the driver is IxnerixNAudioWaveOut, a requested latency under 20 is raised to
            // 20 after a notice; for example 10 becomes 20, while 20 and above are kept.
            if (Context.Settings.AudioDriver == Constants.IxnerixNAudioWaveOut
                && Context.Settings.RequestedLatency < 20)
            {
                ServiceLocator.GetUIService().ShowInfoBox(LocalizedStrings.Global.Notifications[9]);
                Context.Settings.RequestedLatency = 20;
            }

            // The banned-path list is rebuilt from the text box, one entry per line. Each line is
            // trimmed, so a line of spaces becomes an empty entry, while a final newline adds no
            // entry because ReadLine returns null at the end of the text.
            Context.Settings.BannedPaths.Clear();
            var lines = new StringReader(bannedPathsBox.Text);
            string readLineResult = string.Empty;
            do
            {
                readLineResult = lines.ReadLine();
                if (readLineResult != null)
                    Context.Settings.BannedPaths.Add(readLineResult.Trim());
            } while (readLineResult != null);
            lines.Dispose();

            // The pinned folders get a new collection instead of being cleared, and are then
            // filled the same way as the banned paths.
            Context.Settings.PinnedFolders = new StringCollection();
            lines = new StringReader(pinnedFoldersBox.Text);
            readLineResult = string.Empty;
            do
            {
                readLineResult = lines.ReadLine();
                if (readLineResult != null)
                    Context.Settings.PinnedFolders.Add(readLineResult.Trim());
            } while (readLineResult != null);
            lines.Dispose();

            // Save runs after every change above, so a driver-reset failure does not stop the
            // other choices from being stored.
            Context.Settings.Save();

            if (requestRestart)
                AppHelpers.OpenSupportPage(true);
        }

        private void lnkBreezerFeaturesPage_Click(object sender, RoutedEventArgs e)
        {
            // This window closes first; the wizard then goes online only if the user confirms, and
            // opens as a modal dialog either way.
            Close();
            SetupWizard features = new SetupWizard();

            if (ServiceLocator.GetUIService().AskForConfirmation(LocalizedStrings.Global.Notifications[6]))
                features.GoOnline(true);

            features.ShowDialog();
        }
    }
}
