using System;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Raised by <see cref="GlobalExceptionHandler"/> for an exception of a thread other than the
    /// UI thread, once its report is written.
    /// </summary>
    public class BackgroundExceptionDetectedEventArgs : EventArgs
    {
        public BackgroundExceptionDetectedEventArgs(Exception exception, string exceptionReportPath)
        {
            this.Exception = exception;
            this.ExceptionReportPath = exceptionReportPath;
        }

        public Exception Exception { get; private set; }

        /// <summary>
        /// The file the report was written to.
        /// </summary>
        public string ExceptionReportPath { get; private set; }
    }
}
