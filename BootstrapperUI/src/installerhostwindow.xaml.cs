/*
 * Drives a WiX Burn bootstrapper run from a WPF window. On load it wires engine events, fits the
 * buttons to the launch action and starts detection; an Install or Uninstall click then asks the
 * engine to plan. When planning completes, the handler applies the plan, or sends a failed plan
 * straight into the apply-complete handler, so both paths end by showing Done and setting
 * Successful. Engine callbacks touch controls only through Dispatcher.Invoke, and the progress
 * callbacks read the shared cancelWork flag to cancel the engine's work. Engine and
 * BootstrapperApplication must be assigned before the window loads, because loading reads both.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Interop;
namespace BootstrapperUI
{
    /// <summary>
    /// Interaction logic for InstallerHostWindow.xaml
    /// </summary>
    public partial class InstallerHostWindow : Window
    {
        /// <summary>
        /// used to exposed information to the main application window.
        /// True indicates success
        /// </summary>
        public bool Successful { get; set; }
        /// <summary>
        /// True once the user has confirmed Cancel; the host then quits the engine with a cancel's
        /// result.
        /// </summary>
        public bool Cancelled { get { return cancelWork; } }

        const string productName="Ixnerix Breezer 2013";
        /// <summary>
        /// Written by the Cancel confirmation and read by the Progress and MSI message callbacks;
        /// it is never reset, so once set every later callback answers Cancel.
        /// </summary>
        bool cancelWork;
        /// <summary>
        /// Parent window that Install or Uninstall chose for the Apply that follows a completed Plan.
        /// </summary>
        IntPtr applyWindowHandle;
        Engine engine;
        BootstrapperApplication bootstrapperApplication;

        /// <summary>
        /// Launch action the engine was started with, read from the bootstrapper application's
        /// command; reading it while BootstrapperApplication is null throws.
        /// </summary>
        LaunchAction Action
        {
            get
            {
                return BootstrapperApplication.Command.Action;
            }
        }

        public Engine Engine
        {
            get { return engine; }
            set { engine = value; }
        }
        public BootstrapperApplication BootstrapperApplication
        {
            get { return bootstrapperApplication; }
            set { bootstrapperApplication = value; }
        }

        /// <summary>
        /// A new interop helper is made on each read; the handle is IntPtr.Zero until the window's
        /// native source exists, so reading it before the window is shown gives Apply no parent.
        /// </summary>
        IntPtr WindowHandle
        {
            get
            {
                return (new WindowInteropHelper(this)).Handle;
            }
        }
        public InstallerHostWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Plan and apply events are wired first, so they are in place before any button can start
        /// a plan; for an action other than Install or Uninstall both buttons stay visible and the
        /// message keeps its XAML text.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WireEvents();
            //Let the user know if this is an install or uninstall
            if (Action==LaunchAction.Uninstall)//Uninstall
            {
                installButton.Visibility = System.Windows.Visibility.Collapsed;
                actionMessage.Text = "You are now ready to uninstall Ixnerix Breezer 2013 from your computer.";
            }
            else if(Action==LaunchAction.Install)
            {
                uninstallButton.Visibility = System.Windows.Visibility.Collapsed;
                actionMessage.Text = "You are now ready to install Ixnerix Breezer 2013 onto your computer.";
            }

            //Determine if the product is already present on the machine
            DetectPresentState();

            //display the version
            versionLabel.Text = Engine.VersionVariables["WixBundleVersion"].ToString();
        }

        /// <summary>
        /// Nothing changes unless the user answers Yes.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure?", "Ixnerix breezer 2013", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                cancelWork = true;
                // cancelWork is set before the window closes so that engine callbacks still
                // arriving see it and return Cancel. Closing ends Run, which quits the engine once.
                Close();
            }
        }

        #region Event Handlers
        /// <summary>
        /// Hook up all engine events
        /// </summary>
        void WireEvents()
        {
            // ApplyComplete is later removed with a new delegate, which still matches this one
            // because delegate equality compares target and method.
            BootstrapperApplication.ApplyComplete += new EventHandler<ApplyCompleteEventArgs>(BootstrapperApplication_ApplyComplete);
            BootstrapperApplication.PlanBegin += new EventHandler<PlanBeginEventArgs>(BootstrapperApplication_PlanBegin);
            BootstrapperApplication.PlanComplete += new EventHandler<PlanCompleteEventArgs>(BootstrapperApplication_PlanComplete);
            BootstrapperApplication.PlanRelatedBundle += new EventHandler<PlanRelatedBundleEventArgs>(BootstrapperApplication_PlanRelatedBundle);
            BootstrapperApplication.Progress += new EventHandler<ProgressEventArgs>(BootstrapperApplication_Progress);
            BootstrapperApplication.ApplyBegin += new EventHandler<ApplyBeginEventArgs>(BootstrapperApplication_ApplyBegin);
            BootstrapperApplication.ExecuteMsiMessage += new EventHandler<ExecuteMsiMessageEventArgs>(BootstrapperApplication_ExecuteMsiMessage);
        }
        void BootstrapperApplication_ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            UpdateProgressMessage("Applying changes to the system...");
        }
        /// <summary>
        /// Status follows the HRESULT convention: zero or positive means success, negative means
        /// failure.
        /// </summary>
        void BootstrapperApplication_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            UpdateProgressMessage("Action planned");
            // Only a plan that succeeded is applied; a failed one ends as a failed Apply does.
            if (e.Status >= 0)
                Engine.Apply(applyWindowHandle);
            else
                BootstrapperApplication_ApplyComplete(sender, new ApplyCompleteEventArgs(e.Status, ApplyRestart.None));
        }
        /// <summary>
        /// Leaves the arguments untouched, so the result the engine set in them stands.
        /// </summary>
        void BootstrapperApplication_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {

        }
        void BootstrapperApplication_ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // Invoke blocks this callback until the UI thread shows the message; the flag check
            // then lets a confirmed Cancel stop the MSI step.
            Dispatcher.Invoke(new Action(() => msiProgressText.Text = e.Message));
            if (cancelWork) e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
        }
        /// <summary>
        /// The overall percentage drives the bar; setting Result to Cancel asks the engine to stop
        /// once the user has confirmed Cancel.
        /// </summary>
        void BootstrapperApplication_Progress(object sender, ProgressEventArgs e)
        {
            UpdateProgressBar(e.OverallPercentage);
            if (cancelWork) e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
        }
        void BootstrapperApplication_PlanBegin(object sender, PlanBeginEventArgs e)
        {
            UpdateProgressMessage("Planning installation");
        }
        void BootstrapperApplication_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Unsubscribes first, so a later ApplyComplete event does not repeat this work;
            // PlanComplete's direct call for a failed plan still reaches this code, because it
            // calls the method rather than raising the event.
            BootstrapperApplication.ApplyComplete -= new EventHandler<ApplyCompleteEventArgs>(BootstrapperApplication_ApplyComplete);

            UpdateProgressBar(100);
            //Don't let the user undo the operation
            Dispatcher.Invoke(new Action(() =>
            {
                doneButton.Visibility = System.Windows.Visibility.Visible;
                installButton.Visibility = uninstallButton.Visibility = cancelButton.Visibility = System.Windows.Visibility.Collapsed;
            }));
            
            // Example: a status of -1 fails this test and is shown as 0xFFFFFFFF, since X8 prints
            // the eight hex digits of the 32-bit value.
            if (e.Status >= 0)
            {
                Successful = true;
                UpdateProgressMessage("All done without errors");
            }
            else
            {
                Successful = false;
                UpdateProgressMessage("Failed with error 0x" + e.Status.ToString("X8"));
            }
        }
        /// <summary>
        /// Done is made visible only by ApplyComplete, so this close follows a finished or failed
        /// apply.
        /// </summary>
        private void doneButton_Click(object sender, RoutedEventArgs e)
        {
            Quit();
        }

        private void uninstallButton_Click(object sender, RoutedEventArgs e)
        {
            Uninstall();
        }

        private void installButton_Click(object sender, RoutedEventArgs e)
        {
            Install();
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Only starts the work: the log line after Plan is written when Plan returns, and the
        /// outcome arrives later through PlanComplete and ApplyComplete.
        /// </summary>
        public void Install()
        {
            try
            {
                Engine.Log(LogLevel.Standard, "UI install begin...");
                installButton.IsEnabled = false;
                
                //Display the progress
                progressGrid.Visibility = System.Windows.Visibility.Visible;
                UpdateProgressMessage("Starting up...");
                
                //Install
                // PlanComplete applies it, passing this window as the parent for anything the
                // engine shows, unlike Uninstall, which passes IntPtr.Zero.
                applyWindowHandle = WindowHandle;
                Engine.Plan(LaunchAction.Install);

                Engine.Log(LogLevel.Standard, "UI install end...");
            }
            catch (Exception ex)
            {
                ManageException(ex);
                // The button is re-enabled only when Plan threw, so the user can try
                // again.
                installButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Shows the window, starts the uninstall plan and closes the window as soon as Uninstall
        /// returns.
        /// </summary>
        internal void UninstallSilently()
        {
            Show();
            Uninstall();
            Close();
        }
        /// <summary>
        /// Mirrors Install but gives Apply no parent window; if Plan throws, the Uninstall button
        /// is re-enabled so the user can try again.
        /// </summary>
        public void Uninstall()
        {
            try
            {
                Engine.Log(LogLevel.Standard, "UI uninstall begin...");
                uninstallButton.IsEnabled = false;

                //Display the progress
                progressGrid.Visibility = System.Windows.Visibility.Visible;
                UpdateProgressMessage("Starting up...");

                //Uninstall
                applyWindowHandle = IntPtr.Zero;
                Engine.Plan(LaunchAction.Uninstall);

                Engine.Log(LogLevel.Standard, "UI Uninstall end...");
            }
            catch (Exception ex)
            {
                ManageException(ex);
                uninstallButton.IsEnabled = true;
            }
        }

        public void Quit()
        {
            Close();
        }

        /// <summary>
        /// Detect handlers are added here rather than in WireEvents; only DetectComplete removes
        /// itself, so the others stay attached after detection ends.
        /// </summary>
        public void DetectPresentState()
        {
            BootstrapperApplication.DetectBegin += new EventHandler<DetectBeginEventArgs>(BootstrapperApplication_DetectBegin);
            BootstrapperApplication.DetectRelatedBundle += new EventHandler<DetectRelatedBundleEventArgs>(BootstrapperApplication_DetectRelatedBundle);
            BootstrapperApplication.DetectPackageComplete += new EventHandler<DetectPackageCompleteEventArgs>(BootstrapperApplication_DetectPackageComplete);
            BootstrapperApplication.DetectMsiFeature += new EventHandler<DetectMsiFeatureEventArgs>(BootstrapperApplication_DetectMsiFeature);
            BootstrapperApplication.DetectComplete += new EventHandler<DetectCompleteEventArgs>(BootstrapperApplication_DetectComplete);

            Engine.Detect();
        }

        void BootstrapperApplication_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Each package's detected state overwrites the progress text, so the last one reported
            // is shown until DetectComplete replaces it with Ready.
            UpdateProgressMessage(string.Format("Package {0} state {1}", e.PackageId,e.State));
        }

        void BootstrapperApplication_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
        }

        void BootstrapperApplication_DetectMsiFeature(object sender, DetectMsiFeatureEventArgs e)
        {
        }

        void BootstrapperApplication_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            UpdateProgressMessage("Determining current application state");
        }

        void BootstrapperApplication_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Removing this handler means a later detection's completion no longer runs it.
            BootstrapperApplication.DetectComplete -= new EventHandler<DetectCompleteEventArgs>(BootstrapperApplication_DetectComplete);

            UpdateProgressMessage("Ready");
        }

        /// <summary>
        /// Shows the exception message in a box titled with the product name constant; the
        /// exception is not written to the engine log.
        /// </summary>
        void ManageException(Exception ex)
        {
            MessageBox.Show("An error has occurred. " + ex.Message, productName);
        }
        /// <summary>
        /// Dispatcher.Invoke runs the assignment on the window's UI thread and waits for it, so
        /// these helpers can be called from engine callbacks on any thread.
        /// </summary>
        void UpdateProgressMessage(string message)
        {
            this.Dispatcher.Invoke(new Action(() => { progressText.Text = message; }));
        }

        /// <summary>
        /// progress is the engine's overall percentage, 0 to 100; ApplyComplete forces 100 so the
        /// bar ends full even when the apply fails.
        /// </summary>
        void UpdateProgressBar(int progress)
        {
            this.Dispatcher.Invoke(new Action(() => { progressBar.Value = progress; }));
        }
        #endregion helper methods
    }
}
