using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using Ixnerix.Shared.Controls;
using System.Collections.Specialized;

namespace Ixnerix.Breezer
{
    public partial class FirstRunWindow : Window
    {
        /// <summary>
        /// While false, FirstRunWindow_Closing cancels every close, so the window stays up until
        /// setup has finished or the user forces it.
        /// </summary>
        private bool allDone;

        public FirstRunWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
                return;
            WireEvents();
            usernameBox.Text = Environment.UserName;
            usernameBox.Focus();
            usernameBox.SelectAll();
            ShowInTaskbar = true;
            DoFirstRun();
        }

        private void WireEvents()
        {
            Closing += FirstRunWindow_Closing;
            closeButton.Click += closeButton_Click;
        }

        /// <summary>
        /// Before setup ends this is the forced exit: it shuts services down. After setup it closes
        /// and opens the support page.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // we want to make sure this only gets done after we're totes done
            if (!allDone)
            {
                // Set before Close, or FirstRunWindow_Closing would cancel it.
                allDone = true;
                Close(); 
                global::App.MainApplication.ShutdownServices();
            }
            else
            {
                // all done, close things up
                Close();
                AppHelpers.OpenSupportPage(true); 
            }
        }

        private void FirstRunWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!allDone)
            {
                e.Cancel = true;
                progressLabel.Text = "This can take up to a couple of minutes to complete the first time, so don't worry. It only happens once"; 
                // we'll pop this up so if they still try to leave they force quit, but really by now they should be past taskbar icon
                closeButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Test runs on a pool thread. The continuation is scheduled on the UI thread because it
        /// reads usernameBox and changes controls.
        /// </summary>
        private void DoFirstRun()
        {
            var task = Task.Factory.StartNew(Test);
            task.ContinueWith(prevTask =>
            {
                try
                {
                    // thread safety stuff, create controls in main form
                    var temp2 = SystemParameters.FullPrimaryScreenHeight;
                    var temp3 = SystemParameters.FullPrimaryScreenWidth;

                    // Read after Test returns, so any edit to the name made while setup ran is
                    // kept.
                    Context.Settings.LicensedUserName = usernameBox.Text;
                    // Test catches its own errors, so this always runs and FirstRun is cleared
                    // even if setup failed.
                    Context.Settings.FirstRun = false; 
                    Context.Settings.Save();

                    if (SharedMethods.IsVistaOrHigher)
                        sloganText.Text = "Oooooh! Vista or Windows7, eh?\nWe have a couple of performance treats for you!";
                }
                catch (Exception ex)
                {
                    string filename = global::App.MainApplication.GetExceptionHandler().WriteExceptionReport(ex);
                    ErrorReportingView.ShowErrorReport(filename, string.Empty); 
                }
                finally
                {
                    // In finally so the window can always be closed, even if saving settings
                    // threw.
                    allDone = true;
                    closeButton.Visibility = Visibility.Visible;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Errors are reported here and not rethrown, so the continuation in DoFirstRun always
        /// runs. Its questions, the service start and the error report run on the UI thread.
        /// </summary>
        private static void Test()
        {
            try
            {
                // see if the file already exists, if so they have already installed and are just upgrading/switching resets or something
                string databaseFilename = ApplicationFileChecker.GetFinalPath(Context.Settings.DefaultDatabaseName, false);

                // Becomes true only if the user declines to keep an existing database and then
                // confirms. A newly created file is never reset.
                bool overwrite = false;

                if (File.Exists(databaseFilename))
                {
                    // this user already has a database created
                    string message = "Hey, this looks like you've run Breezer before! There is already a database at " + databaseFilename + ". Do you want to keep it, maybe add to it?";
                    
                    if (Ask(message, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        // ask them if they want to burn it down
                        overwrite = false; 

                        // Second confirmation. Answering No here still keeps the database.
                        if (Ask("Are you sure you don't want to keep it???\r\n\r\nF I N A L   C H A N C E - THIS CANNOT BE UNDONE\r\n\r\nAre you really totally sure?", MessageBoxImage.Exclamation) == MessageBoxResult.No)
                            overwrite = false;
                        else
                            overwrite = true;
                            
                    }
                }
                else
                {
                    ApplicationFileChecker.CreateFile(Context.Settings.DefaultDatabaseName, false, false);
                }

                // Skips the add when rerun against a database already listed, so it isn't entered
                // twice.
                if (!Context.Settings.AvailableDatabases.ContainsDatabase(databaseFilename))
                    Context.Settings.AvailableDatabases.Add(new DatabaseEntry()
                        {
                            Name = "Basset Hound",
                            IsSystemDatabase = true,
                            Filename = databaseFilename,
                            Active = true
                        });

                Context.Settings.AvailableDatabases.SetActiveDatabase(databaseFilename);

                // Done after the active database is set, and before ResetDatabase, which needs the
                // services; on the UI thread, which the services' windows and timers belong to.
                Application.Current.Dispatcher.Invoke((Action)(() => ServiceLocator.Initialize(true)));

                // now we load this up and create the tables
                if (overwrite)
                    ServiceLocator.GetTagService().ResetDatabase(true); 

                // Stamped now so no backup is due straight away.
                Context.Settings.LastDatabaseBackup = DateTime.Now; // no need for an immediate backup
                Context.Settings.ShowTagResultsInGroups = false; 

                // create our default collections
                if (Context.Settings.PinnedFolders == null)
                    Context.Settings.PinnedFolders = new StringCollection();
                // Both lists are created before pinning, so neither is null from here on.
                if (Context.Settings.BannedPaths == null)
                    Context.Settings.BannedPaths = new StringCollection();

                // defaults for new folders 
                ServiceLocator.GetTagService().PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                ServiceLocator.GetTagService().PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                ServiceLocator.GetTagService().PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                ServiceLocator.GetTagService().PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic));
                ServiceLocator.GetTagService().PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

                // With a 1920x1040 working area this is a window at (30, 15) sized 1860x1030.
                Context.Settings.WorkspaceWindowBounds = new Rect(30, 15, WpfScreen.Primary.WorkingArea.Width - 60, WpfScreen.Primary.WorkingArea.Height - 10); 

                if (SharedMethods.IsVistaOrHigher)
                    Context.Settings.AudioDriver = Constants.IxnerixNAudioWasapi;
                else
                    Context.Settings.AudioDriver = Constants.IxnerixNAudioDirectSound;
            }
            catch (Exception ex)
            {
                 string filename = global::App.MainApplication.GetExceptionHandler().WriteExceptionReport(ex);
                 Application.Current.Dispatcher.Invoke((Action)(() => ErrorReportingView.ShowErrorReport(filename, string.Empty)));
            }
        }

        /// <summary>
        /// Asks a yes/no question on the UI thread; Test runs on a pool thread.
        /// </summary>
        private static MessageBoxResult Ask(string message, MessageBoxImage image)
        {
            return Application.Current.Dispatcher.Invoke((Func<MessageBoxResult>)(() => MessageBox.Show(message, Context.BrandingOptions.ProductName, MessageBoxButton.YesNo, image)));
        }
    }
}
