/*
 * Starts the WPF application and manages its whole lifetime. The constructor reads command-line
 * switches, shows the splash screen and lets only one instance run at a time, using a named mutex.
 * Main then wires the Startup, Exit and SessionEnding handlers and runs the app. Startup checks
 * the licence and runs first-time setup. Exit and SessionEnding both save state through
 * ShutdownServices. Static fields carry the instance and console flags between the constructor,
 * Main and the shutdown helpers.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using Ixnerix.Shared;
using System.Linq.Expressions;
using System.Globalization;
using Ixnerix.Breezer;
using System.Windows.Threading;
using Ixnerix.Breezer.Services;
using System.ComponentModel;
using System.Windows.Media;
using System.Net.NetworkInformation;
using System.IO.Compression;
using System.Management;
using WPFSoundVisualizationLib;
using NAudio.Wave;
using Ixnerix.Shared.Licensing;
namespace App
{
    using global::System;
    using global::System.Configuration;
    using global::System.Data;
    using global::System.Linq;
    using global::System.Windows;
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public sealed partial class MainApplication : System.Windows.Application
    {
        public MainApplication()
        {
            // Shows a 4x4 borderless form that stays out of the taskbar, then hides and disposes
            // it at once. Any error here is swallowed, so startup carries on regardless.
            try
            {
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                form.BackColor = System.Drawing.Color.BlueViolet;
                form.Size = new System.Drawing.Size(4, 4);
                form.ShowInTaskbar = false;
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                form.Show();
                form.Hide();
                form.Dispose();
            }
            catch { }

            // Application.Current already refers to this object because the base Application
            // constructor has run, so these message-box handlers cover the rest of construction.
            System.Windows.Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // Must run before the splash and instance checks, because it sets consoleMode,
            // doingMaintenanceOnly and possibly FirstRun.
            Initialize();

            if (!consoleMode) { splashScreen = new SplashScreen("Breezer_SplashScreen.png"); splashScreen.Show(false); }

            RenderCapabilityWrapper.EnableUIFx = Context.Settings.EnableUIFx;

            // Only the constructing thread's culture is changed, which fixes number and date
            // formatting on that thread to en-US.
            var culture = new CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;

            // With -maintenance the mutex is never taken and isFirstInstance stays false, so a
            // maintenance run can coexist with a normal instance. It also never releases the mutex
            // on shutdown.
            if (!doingMaintenanceOnly) { PreventMultipleInstance(); if (!isFirstInstance) { ShutdownServices(); return; } }

            ApplicationFileChecker.SetProductPath("Files.xml");

            // On a first run, services start later in Application_Startup, after the setup window
            // closes.
            if (!Context.Settings.FirstRun) { ServiceLocator.Initialize(false); }

            // The temporary handlers are dropped here. Errors after construction go to the global
            // exception handler instead, whose background event is subscribed next.
            System.Windows.Application.Current.DispatcherUnhandledException -= OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;

            globalExceptionHandler.BackgroundExceptionDetected += OnBackgroundExceptionDetected;

            if (Context.Settings.UIWatchDogIsEnabled)
            {
                watchDog = new UIWatchDog();
            }
        }

        static SplashScreen splashScreen;
        bool doingMaintenanceOnly;
        static bool consoleMode = false;
        static bool isFirstInstance;
        bool _contentLoaded;
        /// <summary>
        /// Initialize is called on it only in Application_Startup, so it becomes active once the
        /// app is running.
        /// </summary>
        static GlobalExceptionHandler globalExceptionHandler = new GlobalExceptionHandler(false);
        /// <summary>
        /// A named mutex, created without initial ownership, that every process of this program
        /// opens by the same name; PreventMultipleInstance takes ownership of it.
        /// </summary>
        static System.Threading.Mutex mutex = new System.Threading.Mutex(false, "{9A2B8F42-498D-4884-AFDA-60FD361B8304}");
        UIWatchDog watchDog;
        /// <summary>
        /// Kept in a field so the one-shot identity-page timer stays referenced until it fires.
        /// </summary>
        System.Threading.Timer timer;
        public static SplashScreen GetSplashScreen() { return splashScreen; }
        public static GlobalExceptionHandler GetExceptionHandler() { return globalExceptionHandler; }
        void OnBackgroundExceptionDetected(object sender, BackgroundExceptionDetectedEventArgs e)
        {
            // The UI service can be null before ServiceLocator.Initialize has run, as on a first
            // run before setup finishes.
            if (ServiceLocator.GetUIService() != null)
            {
                ServiceLocator.GetUIService().ShowInfoBarLink("An unhandled exception occurred in a background and was caught by the global exception handler... click here to open the exception log", e.ExceptionReportPath, 10000, "avoid click timeout");
            }
        }

        void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;

            PerformExceptionHandling(exception);
        }

        void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            PerformExceptionHandling(e.Exception);
        }

        /// <summary>
        /// Builds one text from the exception's message, its stack trace and the message of one
        /// level of inner exception, then shows it in a box titled with the product name.
        /// </summary>
        static void PerformExceptionHandling(Exception exception)
        {
            string message = "An exception occurred and may not have been handled... exception type: " + exception.Message +
                        " and stack trace: " + exception.StackTrace;
            if (exception.InnerException != null)
            {
                message += "and inner exception detail: " + exception.InnerException.Message;
            }

            System.Windows.MessageBox.Show(message, Context.BrandingOptions.ProductName);
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            globalExceptionHandler.Initialize();

            // After the licence check has shut the program down, the start goes no further.
            if (!ValidateLicense())
                return;

            if (Context.Settings.FirstRun)
            {
                try
                {
                    FirstRunWindow firstRunWindow = new FirstRunWindow();
                    firstRunWindow.ShowDialog();
                    // Setup is complete: the services the main window uses start now.
                    ServiceLocator.Initialize(false);

                    // Fires OpenIdentityPage once, on a thread-pool thread, 5000 ms after setup; a
                    // period of -1 means it never repeats.
                    timer = new System.Threading.Timer(new TimerCallback(OpenIdentityPage), null, 5000, -1);
                }
                catch (Exception ex)
                {
                    // A failure before or inside ServiceLocator.Initialize leaves no UI service,
                    // so it is created here just to show the error.
                    if (ServiceLocator.GetUIService() == null) ServiceLocator.Initialize(false);
                    ServiceLocator.GetUIService().ShowErrorBox(Strings.ErrorLoadingFirstRun + ex.Message);
                }
            }
        }

        void Application_SessionEnding(object sender, System.Windows.SessionEndingCancelEventArgs e)
        {
            ShutdownServices();
        }

        void Application_Exit(object sender, ExitEventArgs e)
        {
            ShutdownServices();
        }

        /// <summary>
        /// Shuts the application down when the identity is missing or invalid or the software has
        /// expired. Returns true only when the licence is usable.
        /// </summary>
        internal static bool ValidateLicense()
        {
            try
            {
                bool silentCheck = false;
                Ixnerix.Shared.Licensing.LicenseManager.CheckLicense(silentCheck);

                // Missing or invalid identity and expired software all end the same way: a
                // shutdown and a false result, so Application_Startup stops.
                if (Ixnerix.Shared.Licensing.LicenseManager.LicenseStatus == LicenseStatus.IdentityMissing ||
                    Ixnerix.Shared.Licensing.LicenseManager.LicenseStatus == LicenseStatus.IdentityInvalid)
                {
                    System.Windows.Application.Current.Shutdown();
                    return false;
                }

                if (Ixnerix.Shared.Licensing.LicenseManager.LicenseStatus == LicenseStatus.SoftwareHasExpired)
                {
                    System.Windows.Application.Current.Shutdown();
                    return false;
                }

                Context.Settings.LicensedUserName = Ixnerix.Shared.Licensing.License.Owner;
                return true;
            }
            catch (ApplicationException)
            {
                // An ApplicationException from the licence check shuts down silently with exit
                // code -100. Any other exception shows details first and exits with -140. Both
                // fall through to return false.
                System.Windows.Application.Current.Shutdown(-(100));
            }
            catch (Exception ex)
            {
                string message = Strings.AnErrorOccurredDuringSoftwareConfiguration +
                    string.Format(Strings.ErrorMessageFormat, ex.GetType(), ex.Message) +
                    string.Format(Strings.ErrorStackTraceFormat, ex.StackTrace);

                MessageBox.Show(message, Strings.FailedToInitialize, MessageBoxButton.OK, MessageBoxImage.Error);
                System.Windows.Application.Current.Shutdown(-140);
            }

            return false;
        }

        static void PreventMultipleInstance()
        {
            // A zero timeout tests ownership without waiting. The first instance keeps the mutex
            // until it shuts down, so every later instance finds it taken.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                isFirstInstance = true;
                return;
            }
            else
            {
                // The running instance is found by matching process name and excluding this
                // process's Id. Only the first match is brought to the foreground.
                Process currProcess = Process.GetCurrentProcess();
                foreach (Process process in Process.GetProcessesByName(currProcess.ProcessName))
                {
                    if (process.Id != currProcess.Id)
                    {
                        NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                        break;
                    }
                }

                isFirstInstance = false;
            }
        }

        internal static void RestartApplication()
        {
            // This instance releases the mutex before the new process starts, so the new one
            // counts as the first instance.
            ShutdownServices();
            // The new process receives the -logintoken:disabled argument.
            Process.Start(System.Reflection.Assembly.GetEntryAssembly().Location, "-logintoken:disabled");
        }

        internal static void ShutdownServices()
        {
            // Stops playback and saves settings, network-shaping and branding options before the
            // app shuts down, on both normal exit and session end.
            Context.Player.Stop(true);
            Context.Settings.Save();
            Context.NetworkShapingOptions.Save();
            Context.BrandingOptions.Save();

            ReleaseAndShutdown();
        }

        static void ReleaseAndShutdown()
        {
            // Only the first instance holds the mutex; it is released once, on the first of the
            // shutdown calls.
            if (isFirstInstance) { isFirstInstance = false; mutex.ReleaseMutex(); }
            // The proxy process is closed only when it was launched and its process object still
            // exists.
            if (ProxyLauncher.IsLaunched() && ProxyLauncher.GetLaunchedProcess() != null)
                ProxyLauncher.CloseProcess();
            System.Windows.Application.Current.Shutdown();
        }   

        void Initialize()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            // Starts at index 1 because element 0 of GetCommandLineArgs is the program itself.
            // Unknown arguments are ignored and -firstruntest has no effect.
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                if (commandLineArgs[i] == "-maintenance") { doingMaintenanceOnly = true; }
                else if (commandLineArgs[i] == "-console") { consoleMode = true; }
                else if (commandLineArgs[i] == "-firstruntest") { }
                else if (commandLineArgs[i] == "-firstrun")
                {
                    // Prints the message and also forces first-run setup for this start.
                    Console.WriteLine("Function disabled due to security concerns");
                    Context.Settings.FirstRun = true;
                }
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void LoadComponents()
        {
            // Guards against wiring the event handlers twice if this is called again.
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.SessionEnding += new System.Windows.SessionEndingCancelEventHandler(this.Application_SessionEnding);
            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
            this.Exit += new System.Windows.ExitEventHandler(this.Application_Exit);

            // WPF opens MainWindow.xaml as the startup window once the app runs.
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);

            System.Uri resourceLocater = new System.Uri("/Breezer;component/app.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.STAThreadAttribute()]
        public static void Main()
        {
            // All of instance detection happens inside the constructor, so isFirstInstance is
            // known right after it returns.
            MainApplication app = new MainApplication();
            // A second instance has already handed over to the first one and shut down.
            if (!isFirstInstance && !app.doingMaintenanceOnly) return;
            app.LoadComponents();
            app.Run();
        }

        static void OpenIdentityPage(object state)
        {
            try
            {
                // The identity page address is the installation URI followed by the identity path,
                // and Process.Start hands it to the system to open. Any failure is reported
                // through the UI service.
                Process.Start(Context.BrandingOptions.InstallationUri + Ixnerix.Shared.Licensing.LicenseManager.GetIdentityUri());
            }
            catch (Exception ex)
            {
                ServiceLocator.GetUIService().ShowUIError("Error opening identity url: " + ex.Message, "Error");
            }
        }
    }
}
