using System;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Raised by <see cref="GlobalExceptionHandler"/> for an exception of a thread other than the
    /// UI thread, once its report is written.
    /// </summary>
    public class BackgroundExceptionDetectedEventArgs : EventArgs
    {
        public BackgroundExceptionDetectedEventArgs(string exceptionReportPath)
        {
            this.ExceptionReportPath = exceptionReportPath;
        }

        /// <summary>
        /// The file the report was written to.
        /// </summary>
        public string ExceptionReportPath { get; private set; }
    }
}
