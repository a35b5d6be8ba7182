using System.Diagnostics;
using System.Windows;
using Ixnerix.Breezer.Services;

namespace App
{
    /// <summary>
    /// The features window that the options window opens.
    /// </summary>
    public sealed class SetupWizard : Window
    {
        public SetupWizard()
        {
            Title = Context.BrandingOptions.ProductName;
            Width = 500;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// With online true the product's page opens in the browser.
        /// </summary>
        public void GoOnline(bool online)
        {
            if (online)
                Process.Start(Context.BrandingOptions.ProductSupportUrl);
        }
    }
}
