namespace App
{
    /// <summary>
    /// Plain texts of the options window, grouped in indexed lists.
    /// </summary>
    public sealed class LocalizedStrings
    {
        public static readonly LocalizedStrings Global = new LocalizedStrings();

        public readonly string[] General =
        {
            "Error",
            "Warning",
            "The control panel of the ASIO driver could not be opened.",
        };

        public readonly string[] Notifications =
        {
            "not loaded",
            "loaded",
            "System.Data.SqlServerCe.dll",
            "The welcome screen will be shown at the next start.",
            "The audio driver could not be changed; restart the program to use it.",
            "Exclusive mode stops other programs from playing sound while this player runs. Turn it off?",
            "Open the product's page in the browser as well?",
            "",
            "",
            "WaveOut needs a latency of at least 20 ms; the latency is set to 20 ms.",
            "The user settings were reset.",
            "The recent searches of {0} were deleted.",
            "The licence file could not be opened.",
            "Keep the welcome screen off?",
            "loaded",
            "All messages were deleted.",
            "Keep the messages?",
            "The audio driver changes now.",
            "A test error is raised now.",
            "The database tools could not be opened.",
            "Test error",
            "This audio driver needs Windows Vista or later; WaveOut is used instead.",
            "Rebuild the database? All tags and annotations are deleted and the first tags are created again.",
            "The database was rebuilt.",
            "Reset the database? All tags and annotations are deleted.",
            "The database was reset.",
            "Choose a database file",
            "Database files",
            "Choose a background image",
            "Image files|*.jpg;*.jpeg;*.png;*.bmp",
        };
    }
}
