/*
 * Runs ClickOnce update checks and installs through a single shared window created by the static
 * constructor. CheckForUpdates allows at most one check per day, based on the LastUpdateCheck
 * setting, shows the window and starts an asynchronous check on ApplicationDeployment. Progress
 * events are marshalled through the Dispatcher into StatusText and Progress. When the check
 * completes, the window hides, errors are reported, and the user is either asked to update or told
 * a mandatory update will run. BeginUpdate then installs asynchronously, and its completion
 * handler reports the outcome and records the check time. Closing only hides the window, so the
 * shared instance stays reusable.
 */
namespace Ixnerix.Breezer {
    using System;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Deployment.Application;


    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window {
        #region Fields
        /// <summary>
        /// The one window every static method works on.
        /// </summary>
        private static UpdateWindow instance;
        /// <summary>
        /// Shortcut used for the product name in message box titles.
        /// </summary>
        private Properties.Settings Settings => Properties.Settings.Default;
        /// <summary>
        /// Percentage taken from deployment progress events.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(int), typeof(UpdateWindow), new UIPropertyMetadata(0));
        /// <summary>
        /// Starts as "Ready" and is replaced through UpdateStatus.
        /// </summary>
        public static readonly DependencyProperty StatusTextProperty =
            DependencyProperty.Register("StatusText", typeof(string), typeof(UpdateWindow), new UIPropertyMetadata("Ready"));
        #endregion

        #region Ctors
        /// <summary>
        /// Runs on first use of any static member. The owner is whatever
        /// Application.Current.MainWindow is at that moment.
        /// </summary>
        static UpdateWindow() {
            instance = new UpdateWindow();
            instance.Owner = Application.Current.MainWindow;
        }

        public UpdateWindow() {
            this.InitializeComponent();
        }
        #endregion

        #region Methods and functions

        public int Progress {
            get {
                return (int)this.GetValue(ProgressProperty);
            }
            set {
                this.SetValue(ProgressProperty, value);
            }
        }

        public string StatusText {
            get {
                return (string)this.GetValue(StatusTextProperty);
            }
            set {
                this.SetValue(StatusTextProperty, value);
            }
        }

        private void myself_Loaded(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps the static instance alive. A real close
        /// would leave every later Show call working on a closed window.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            e.Cancel = true;
            UpdateWindow.HideWindow();
            base.OnClosing(e);
        }

        public static void ToggleVisibility() {
            if(instance.Visibility == Visibility.Visible)
                UpdateWindow.HideWindow();
            else UpdateWindow.ShowWindow();
        }

        /// <summary>
        /// The check is skipped when the last recorded check is less than one day old. For example,
        /// 20 hours ago returns at once, while 25 hours ago proceeds. This class writes
        /// LastUpdateCheck only after a successful update in ad_UpdateCompleted.
        /// </summary>
        public static void CheckForUpdates() {
            var diff = DateTime.Now - Properties.Settings.Default.LastUpdateCheck;
            if(diff < TimeSpan.FromDays(1)) {
                return;
            }
            UpdateWindow.ShowWindow();
            instance.UpdateStatus("Checking for updates...");
            instance.UpdateApplication();
        }

        public static void ShowWindow() {
            instance.Show();
        }

        public static void HideWindow() {
            instance.Hide();
        }

        #endregion

        #region Dialog handling
        /// <summary>
        /// Outside a network deployment there is nothing to check, so the window that
        /// CheckForUpdates just showed is hidden again.
        /// </summary>
        private void UpdateApplication() {
            if(ApplicationDeployment.IsNetworkDeployed) {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
                // Handlers are detached before being added, so repeated checks within one
                // process keep a single attachment and each event fires them once.
                ad.CheckForUpdateCompleted -=
                    new CheckForUpdateCompletedEventHandler(ad_CheckForUpdateCompleted);
                ad.CheckForUpdateProgressChanged -=
                    new DeploymentProgressChangedEventHandler(ad_CheckForUpdateProgressChanged);
                ad.CheckForUpdateCompleted +=
                    new CheckForUpdateCompletedEventHandler(ad_CheckForUpdateCompleted);
                ad.CheckForUpdateProgressChanged +=
                    new DeploymentProgressChangedEventHandler(ad_CheckForUpdateProgressChanged);

                ad.CheckForUpdateAsync();
            } else {
                UpdateWindow.HideWindow();
            }
        }

        /// <summary>
        /// Bytes are turned into Kb by integer division. For example, 1,500,000 bytes shows as
        /// 1464Kb.
        /// </summary>
        private void ad_CheckForUpdateProgressChanged(object sender, DeploymentProgressChangedEventArgs e) {
            UpdateStatus(
                 String.Format(
                     "Downloading: {0}\r\n{1:D}Kb of {2:D}Kb downloaded.",
                     GetProgressString(e.State),
                     e.BytesCompleted / 1024,
                     e.BytesTotal / 1024));
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                Progress = e.ProgressPercentage;
            }));
        }

        /// <summary>
        /// Any state other than the two named ones is reported as "Deployment information".
        /// </summary>
        private string GetProgressString(DeploymentProgressState state) {
            if(state == DeploymentProgressState.DownloadingApplicationFiles)
                return "Application files";
            else if(state == DeploymentProgressState.DownloadingApplicationInformation)
                return "Application information";
            else
                return "Deployment information";
        }

        /// <summary>
        /// The window hides first. An error shows a message and stops there. The cancellation
        /// branch does not return, so execution continues to the UpdateAvailable check. An optional
        /// update asks with Yes/No, while a required one shows a notice and then updates without
        /// asking.
        /// </summary>
        private void ad_CheckForUpdateCompleted(object sender, CheckForUpdateCompletedEventArgs e) {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                HideWindow();

                if(e.Error != null) {
                    SharedFunctions.ShowErrorBox(
                        "Could not retrieve new version of the application.\n" + e.Error.Message);
                    return;
                }

                if(e.Cancelled) {
                    SharedFunctions.ShowErrorBox("The update was cancelled.");
                }

                // Ask the user if they want to download the update.
                if(e.UpdateAvailable) {
                    this.sizeOfUpdate = e.UpdateSizeBytes;
                    if(!e.IsUpdateRequired) {
                        MessageBoxResult choice = MessageBox.Show("An update is available. Would you like to update the application now?", Settings.ProductName, MessageBoxButton.YesNo);
                        if(choice == MessageBoxResult.Yes) {
                            BeginUpdate();
                        }
                    } else {
                        // Display a message that the app must be restarted after the update.
                        MessageBox.Show("A mandatory update is available for your application. We will install the update now. After you will need to restart the application.", Settings.ProductName);
                        BeginUpdate();
                    }
                }
            }));
        }

        /// <summary>
        /// Holds UpdateSizeBytes from the last check that found an update.
        /// </summary>
        private long sizeOfUpdate;

        /// <summary>
        /// Shows the window for progress and starts the asynchronous install. Exceptions thrown
        /// while wiring up or starting the install are shown in an error box instead of
        /// propagating.
        /// </summary>
        private void BeginUpdate() {
            ShowWindow();
            try {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
                ad.UpdateCompleted +=
                    new System.ComponentModel.AsyncCompletedEventHandler(
                        ad_UpdateCompleted);
                ad.UpdateProgressChanged +=
                    new DeploymentProgressChangedEventHandler(
                        ad_UpdateProgressChanged);
                ad.UpdateAsync();
            } catch(Exception ex) {
                SharedFunctions.ShowErrorBox(ex.Message);
            }
        }

        /// <summary>
        /// For example, 2,048,000 of 4,096,000 bytes at 50 percent gives "2000Kb out of 4000Kb
        /// downloaded - 50% complete".
        /// </summary>
        private void ad_UpdateProgressChanged(object sender, DeploymentProgressChangedEventArgs e) {
            UpdateStatus(
                String.Format(
                    "{0:D}Kb out of {1:D}Kb downloaded - {2:D}% complete",
                    e.BytesCompleted / 1024,
                    e.BytesTotal / 1024,
                    e.ProgressPercentage));
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                Progress = e.ProgressPercentage;
            }));
        }

        /// <summary>
        /// Cancellation and error each return before the success path. Only success saves
        /// LastUpdateCheck, which starts the one-day wait enforced by CheckForUpdates.
        /// </summary>
        private void ad_UpdateCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            HideWindow();
            if(e.Cancelled) {
                MessageBox.Show("The update of the application's latest version was cancelled.", Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if(e.Error != null) {
                SharedFunctions.ShowErrorBox("Could not install the latest version of the application. Reason: \n" +
                    e.Error.Message +
                    "\nPlease report this error to the system administrator.");
                return;
            }
            MessageBox.Show("The application has been updated. It's strongly suggested that you restart the application.", Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            Properties.Settings.Default.LastUpdateCheck = DateTime.Now;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Marshals through Dispatcher.Invoke so the status can be set from any deployment event
        /// handler.
        /// </summary>
        private void UpdateStatus(string status) {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                StatusText = status;
            }));
        }
        #endregion
    }
}
