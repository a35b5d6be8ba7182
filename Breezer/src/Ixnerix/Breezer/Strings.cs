namespace Ixnerix.Breezer
{
    /// <summary>
    /// The program's user interface texts. A name ending in _s takes format arguments in that
    /// place.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The two line breaks leave a blank line before whatever follows.
        /// </summary>
        internal const string AnErrorOccurredDuringSoftwareConfiguration = "An error occurred during the software configuration.\r\n\r\n";
        internal const string AnUpdateIsAvailableRelease_s = "An update is available (release {0}).";
        /// <summary>
        /// Takes the date, then the days left; the trailing space keeps any text appended after it
        /// apart.
        /// </summary>
        internal const string BetaTheBetaExpiresOnDate_s_Close_s_Days_Left = "Beta: the beta expires on {0}, {1} days left. ";
        internal const string ClickToRenew = "Click to renew.";
        internal const string DetailsEllipsis = "Details...";
        internal const string Download = "Download";
        internal const string ErrorLoadingFirstRun = "Error loading the first run setup: ";
        internal const string ErrorMessageFormat = "Error: {0}: {1}\r\n";
        internal const string ErrorStackTraceFormat = "Stack trace:\r\n{0}";
        internal const string ExceptionServicingLicense = "An exception occurred while servicing the license.";
        internal const string ExtendWithACoupon = "Extend it with a coupon.";
        internal const string FailedToInitialize = "Failed to initialize";
        internal const string FeedItemFromPubDate_s_Title_s = "From {0}: {1}";
        internal const string FilesView_CTXMenu_MoreTags = "More tags...";
        internal const string FilesView_CTXMenu_NoTags = "No tags";
        internal const string FilesView_PasteCompletedMultiple = "Pasted {0} files.";
        internal const string FilesView_PasteCompletedSingle = "Pasted one file.";
        internal const string FilesView_SetupControlCaption = "{0} items";
        /// <summary>
        /// The filter texts begin with a space because they are appended straight after the item
        /// count caption.
        /// </summary>
        internal const string FilesView_SetupControlCaptionFilterMultiple = " tagged with the tags {0}";
        internal const string FilesView_SetupControlCaptionFilterMultipleAndChildTagsOR = " or their child tags";
        internal const string FilesView_SetupControlCaptionFilterSearchText = " matching the search";
        /// <summary>
        /// Closes the quote opened by the search-mode texts above it, so it must be appended after
        /// the search text whenever one of them is used.
        /// </summary>
        internal const string FilesView_SetupControlCaptionFilterSearchTextClosingQuote = "\"";
        /// <summary>
        /// With the closing quote and the search text rain, this gives ` matching exactly "rain"`.
        /// </summary>
        internal const string FilesView_SetupControlCaptionFilterSearchTextModeFullMatch = " matching exactly \"";
        internal const string FilesView_SetupControlCaptionFilterSearchTextModeUncompleteANDSearch = " matching all the words of \"";
        internal const string FilesView_SetupControlCaptionFilterSearchTextModeUncompleteORSearch = " matching any word of \"";
        internal const string FilesView_SetupControlCaptionFilterSingle = " tagged with the tag {0}";
        internal const string FilesView_SetupControlCaptionFilterSingleAndChildTagsOR = " or its child tags";
        internal const string FilesView_SetupControlCaptionSingle = "1 item";
        /// <summary>
        /// The captions cover zero, one and many items separately.
        /// </summary>
        internal const string FilesView_SetupControlCaptionZero = "No items";
        internal const string FilesView_SetupControlFolderPathOpen = " in ";
        internal const string FilesView_TODO_Shortcuts = "Shortcuts are not available yet.";
        internal const string FilesView_TsvExport_Error_Message = "The list could not be exported.";
        internal const string FilesView_TsvExport_Foot = "Exported on {0}\r\n";
        internal const string FilesView_TsvExport_Head = "#\tName\tLength\tChannels\tSample rate\tBits per sample\tSize\r\n";
        /// <summary>
        /// Seven tab-separated arguments, one for each column of the header above; the two must
        /// change together.
        /// </summary>
        internal const string FilesView_TsvExport_Line = "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\r\n";
        internal const string FilesView_TsvExport_Message = "The list has been exported.";
        internal const string InFolder_s = "In folder {0}";
        /// <summary>
        /// Ends in a space because the expiry date follows.
        /// </summary>
        internal const string LicenseExpired = "Your license expired on ";
        internal const string LicenseYouHave10DaysUntilExpires = "You have 10 days until your license expires.";
        internal const string Renew = "Renew";
        internal const string SearchFor_s = "Search for {0}";
        internal const string Tag_s = "{0}";
        /// <summary>
        /// Writing each tag but the last with this and the last with Tag_s gives "a, b, c".
        /// </summary>
        internal const string Tag_s_ = "{0}, ";
        internal const string Tag_s_In_s = "Tags {0} in {1}";
    }

    /// <summary>
    /// File names the program keeps its data in.
    /// </summary>
    internal static class CONST
    {
        /// <summary>
        /// The feed items the user has read.
        /// </summary>
        internal const string FEED_READ_FILE = "BreezerFeedsRead.txt";

        /// <summary>
        /// The feeds the news service reads, one address a line.
        /// </summary>
        internal const string IXNERIX_FEEDS_FILE = "BreezerFeeds.txt";
    }
}
