using System.Drawing;

namespace Ixnerix.Shared.Licensing
{
    /// <summary>
    /// Strings and images of the licensing dialogs. The vendor's art is not part of the source:
    /// each image is a blank placeholder of the size the dialogs lay out.
    /// </summary>
    internal static class ImageResources
    {
        /// <summary>
        /// The spaces on both sides matter because TrialDialog puts this between two numbers,
        /// giving "12 days out of 30".
        /// </summary>
        internal const string DAYSOUTOF = " days out of ";
        internal const string DAYSRUNNING = " days";
        internal const string UNDEFINED = "Undefined";
        internal const string VERSION = "Version: ";
        internal const string PURCHASE_ONLINE = "http://www.player-vendor.example/purchase";
        internal const string ERROR = "Error";
        internal const string OVERWRITE = "Overwrite";
        internal const string SELECT_LICENSE_FILE = "Please select a license file first.";
        internal const string INVALID_LICENSE_FILE = "Invalid license file: ";
        /// <summary>
        /// Starts with a line break because it is appended after another message.
        /// </summary>
        internal const string PLEASE_RUN_KIPS_TO_GENERATE_LICENSE_FILE = "\r\nPlease run Kips to generate your license file.";
        internal const string PLEASE_OBTAIN_NEW_STYLISH_LICENSE_FILE = "\r\nPlease obtain a new license file.";
        internal const string THIS_LICENSE_ALREADY_EXIST = "A license file is already installed. Do you want to overwrite it?";
        internal const string LICENSE_FILE_RELEASE = "The license file was not accepted: ";

        internal static Image icons_globe
        {
            // Each read builds a new bitmap, so every caller gets its own image to keep or
            // dispose.
            get { return new Bitmap(16, 16); }
        }

        internal static Image icons_edit
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Image Logo
        {
            get { return new Bitmap(178, 38); }
        }

        internal static Image GetLogo()
        {
            return Logo;
        }
    }
}
