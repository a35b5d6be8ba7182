/*
 * Fills an About window when it loads. The version label comes from ClickOnce deployment data plus
 * a build timestamp, and the license label from SharedFunctions status, trial-day and product-code
 * queries. The close button is wired in code, and hyperlinks open through an external process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using Ixnerix.Shared;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WireEvents();

            #region check if network deployed - get version info
            // Only a ClickOnce network deployment exposes a version. The {1:u} format prints the
            // timestamp in universal sortable form, yyyy-MM-dd HH:mm:ssZ.
            if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
            {
                var v = System.Deployment.Application.ApplicationDeployment.CurrentDeployment;

                versionLabel.Text = string.Format("{0} - Compiled on {1:u}",
                    v.CurrentVersion, SharedFunctions.GetCompilationTimestamp());
            }
            else
            {
                versionLabel.Text = "No version information available";
            }
            #endregion

            #region days left and license info
            // GetLicenseStatus may be called twice. Status 0 shows the remaining trial days, 1
            // shows the product code, and any other value shows the expired text. Any exception
            // from these calls replaces the text with the not-valid message.
            try
            {
                if (SharedFunctions.GetLicenseStatus() == 0)
                {
                    tryoutDaysLeftLabel.Text = string.Format("Trial days left: {0}",
                        SharedFunctions.GetTrialDays());
                }
                else if (SharedFunctions.GetLicenseStatus() == 1)
                {
                    tryoutDaysLeftLabel.Text = string.Format("Product activated - Code: {0}",
                        SharedFunctions.GetProductCode());
                }
                else
                {
                    tryoutDaysLeftLabel.Text = "License expired";
                }
            }
            catch
            {
                tryoutDaysLeftLabel.Text = "License not valid.";
            }
            #endregion
        }

        private void WireEvents()
        {
            closeButton.Click += this.closeButton_Click;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Passes the link's URI string to a new process, so the shell opens it with the default
        /// handler for that scheme.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo = new System.Diagnostics.ProcessStartInfo(e.Uri.ToString());
            p.Start();
        }
    }
}
