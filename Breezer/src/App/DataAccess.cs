using Ixnerix.Breezer;
using Ixnerix.Shared;

namespace App
{
    /// <summary>
    /// The data files the options window clears.
    /// </summary>
    internal static class DataAccess
    {
        /// <summary>
        /// The file that records which messages (news feed items) were read; without it they show
        /// again.
        /// </summary>
        internal static string NotificationsFileName
        {
            get { return ApplicationFileChecker.GetFinalPath(CONST.FEED_READ_FILE, false); }
        }
    }
}
