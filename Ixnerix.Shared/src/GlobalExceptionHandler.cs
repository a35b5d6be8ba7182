using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Catches the exceptions nothing else handles, writes a report of each, and lets the user
    /// send it (<see cref="ErrorReportingView"/>). An exception of the UI thread shows the report
    /// window, which shuts the program down; one of another thread raises
    /// <see cref="BackgroundExceptionDetected"/>.
    /// </summary>
    public class GlobalExceptionHandler
    {
        private readonly bool showBackgroundReport;

        /// <param name="showBackgroundReport">Whether an exception of a background thread also shows
        /// the report window rather than only raising <see cref="BackgroundExceptionDetected"/>.</param>
        public GlobalExceptionHandler(bool showBackgroundReport)
        {
            this.showBackgroundReport = showBackgroundReport;
        }

        /// <summary>
        /// Raised, on the thread that failed, once the report of a background exception is written.
        /// </summary>
        public event EventHandler<BackgroundExceptionDetectedEventArgs> BackgroundExceptionDetected;

        /// <summary>
        /// Hooks the application's dispatcher, the app domain and the task scheduler.
        /// </summary>
        public void Initialize()
        {
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += this.OnDispatcherUnhandledException;
            }

            AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;
            TaskScheduler.UnobservedTaskException += this.OnUnobservedTaskException;
        }

        /// <summary>
        /// Writes a report of the exception into the program's data folder.
        /// </summary>
        /// <returns>The report's path.</returns>
        public string WriteExceptionReport(Exception exception)
        {
            DateTime now = DateTime.Now;
            string name = "ExceptionReport[" + now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + "].txt";
            string path = ApplicationFileChecker.GetFinalPath(name, false);

            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var report = new StringBuilder();
            report.AppendLine("Time: " + now.ToString("u", CultureInfo.InvariantCulture));
            report.AppendLine("Product: " + entry.GetName().Name + " " + entry.GetName().Version);
            report.AppendLine("OS: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64 bit" : " 32 bit"));
            report.AppendLine("CLR: " + Environment.Version);
            report.AppendLine();
            report.AppendLine(exception.ToString());

            File.WriteAllText(path, report.ToString());
            return path;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            ErrorReportingView.ShowErrorReport(this.WriteExceptionReport(e.Exception));
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            this.HandleBackgroundException(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)));
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            this.HandleBackgroundException(e.Exception);
        }

        private void HandleBackgroundException(Exception exception)
        {
            string path = this.WriteExceptionReport(exception);

            EventHandler<BackgroundExceptionDetectedEventArgs> handler = this.BackgroundExceptionDetected;
            if (handler != null)
            {
                handler(this, new BackgroundExceptionDetectedEventArgs(path));
            }

            if (this.showBackgroundReport && Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => ErrorReportingView.ShowErrorReport(path)));
            }
        }
    }
}
