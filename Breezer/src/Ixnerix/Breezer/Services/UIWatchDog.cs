namespace Ixnerix.Breezer.Services
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Threading;

    using Ixnerix.Shared;

    /// <summary>
    /// Monitors the main application thread to see if it's hung/locked and writes a crash log file in that case.
    /// </summary>
    internal class UIWatchDog : DispatcherObject, IDisposable
    {
        /// <summary>
        /// How often do we perform a responsiveness test of the UI thread
        /// </summary>
        private static readonly TimeSpan TestUIThreadInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// How long do we wait for the background watchdog thread to receive a response from the main UI thread before we freak out? 
        /// This can actually be somewhat long because Visual Studio likes to lock us up a lot when debugging (stop on unhandled exception) 
        /// and it will look like the UI thread is hung. 
        /// This application is a Media player that's why initial setting is kinda high. If it were something else, we'd use way shorter stuff.
        /// </summary>
        private static readonly TimeSpan maxUIThreadHangTime = TimeSpan.FromMilliseconds(10000);

        public static TimeSpan MaxUIThreadHangTime
        {
            get { return maxUIThreadHangTime; }
        }

        private ManualResetEvent stopWatchdogEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIWatchDog" /> class. 
        /// Initializes the worker thread and starts it up.
        /// </summary>
        public UIWatchDog()
        {
            this.stopWatchdogEvent = new ManualResetEvent(false);

            // The thread is not marked as background and is stopped only through Dispose.
            var watchdogThread = new Thread(StartUIThreadTest)
            {
                Name = "SYSTEM: Main UI Thread watchdog to detect unresponsive UI",
            };

            watchdogThread.Start();
        }

        /// <summary>
        /// Signals the watchdog thread to stop.
        /// </summary>
        public void Dispose()
        {
            // tell the UI watcher thread to stop running
            this.stopWatchdogEvent.Set();
        }

        /// <summary>
        /// Checks that a block of code is being run on the UI thread and logs a failure otherwise.
        /// </summary>
        public void VerifyOnUIThread()
        {
            // Dispatcher belongs to the thread that created this object, so that thread counts as
            // the UI thread.
            if (System.Threading.Thread.CurrentThread != Dispatcher.Thread)
            {
                ValidationFailure("Critical software error #101.");
            }
        }

        /// <summary>
        /// Checks that a block of code is NOT being run on the UI thread and logs a failure otherwise.
        /// </summary>
        public void VerifyOnBackgroundThread()
        {
            if (System.Threading.Thread.CurrentThread == Dispatcher.Thread)
            {
                ValidationFailure("Critical software error #102.");
            }
        }

        private void ValidationFailure(string message)
        {
            // Each failure overwrites the crash log, so it keeps only the latest entry.
            string crashPath = ApplicationFileChecker.GetFinalPath("IxnerixBreezerLogs[crash].txt", false);
            message = string.Format(
                "WatchDog:{0} - {1} - Stack: {2}",
                message,
                DateTime.Now,
                Environment.StackTrace);
            File.WriteAllText(crashPath, message);
        }

        /// <summary>
        /// Runs on the worker thread and is responsible for testing the UI thread.
        /// </summary>
        private void StartUIThreadTest()
        {
            // The first check runs immediately. After that, checks are spaced one second apart by
            // the wait on the stop event, and Dispose ends the loop within a second.
            do
            {
                this.TestUIThreadForHang();
            }
            while (!this.stopWatchdogEvent.WaitOne(TestUIThreadInterval));
        }

        /// <summary>
        /// Does the actual test by using Dispatcher.BeginInvoke and waits for a response.
        /// </summary>
        private void TestUIThreadForHang()
        {
            // if this ever fails to complete, we've got a job to do
            var waitForUiThreadResponseOp = this.Dispatcher.BeginInvoke(new Action(this.TestUIThreadWorker), DispatcherPriority.Send);

            // delay for response with no use of flags, an amusing thing to do
            var testUiThreadBeginTime = DateTime.Now;
            // This is a busy loop with no sleep, so it keeps one CPU core spinning until the UI
            // thread answers, ten seconds pass, or a stop is signalled.
            while (!(waitForUiThreadResponseOp.Status == DispatcherOperationStatus.Completed) && !this.stopWatchdogEvent.WaitOne(0))
            {
                var elapsed = DateTime.Now - testUiThreadBeginTime;
                // One failure is logged per check. If the UI thread stays hung, a new check is
                // queued a second later, and it logs again ten seconds after that.
                if (elapsed >= UIWatchDog.MaxUIThreadHangTime)
                {
                    ValidationFailure("WatchDog timer has expired. Looks like the application is hung or locked up.");
                    return;
                }
            }
        }

        /// <summary>
        /// A symbolically named method so we can spot our watchdog when it shows up in our Dispatcher queue.
        /// </summary>
        private void TestUIThreadWorker()
        {
            // do nothing
        }
    }
}
