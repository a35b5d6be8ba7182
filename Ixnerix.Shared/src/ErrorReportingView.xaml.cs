/*
 * Shows a single reused WPF error-report dialog, then sends the report to a SOAP gateway and shuts
 * the application down. ShowErrorReport sets the report path on the static instance and blocks in
 * ShowDialog. Each time the window becomes visible it captures the screen into the shared static
 * bitmap and shows it as a preview. Send builds a message from user input and environment details,
 * then runs the upload on a background task. A continuation on the UI thread shows the result and
 * closes the window, which hides it, ends ShowDialog and leads to shutdown with exit code -1.
 */
using System.ServiceModel;
using System.Windows;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Controls;
using Ixnerix.Shared.Licensing.IxnerixWebGateway;

namespace Ixnerix.Shared
{
    public partial class ErrorReportingView
    {
        #region Private Fields

        /// <summary>
        /// Static, so the last capture outlives each showing of the dialog and is reused for both
        /// the preview and the upload.
        /// </summary>
        private static Bitmap screenshot = null;

        private string filePath;

        /// <summary>
        /// Set by Loaded and cleared by Closed; it is separate from instanceShown, which guards
        /// ShowErrorReport.
        /// </summary>
        private static bool shown = false;
        private static ErrorReportingView instance = null;
        private static bool instanceShown = false;
        private static object syncLock = new object();

        #endregion Private Fields

        #region Public Properties

        public string FilePath
        {
            get
            {
                return this.filePath;
            }
        }

        public static ErrorReportingView Instance
        {
            get
            {
                return ErrorReportingView.instance;
            }
            set
            {
                ErrorReportingView.instance = value;
            }
        }

        public static bool Shown
        {
            get
            {
                return ErrorReportingView.shown;
            }
            set
            {
                ErrorReportingView.shown = value;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Builds the single dialog when the type is first used, so every caller of ShowErrorReport
        /// shares one window and its field values.
        /// </summary>
        static ErrorReportingView ()
        {
            ErrorReportingView.instance = new ErrorReportingView ();
        }

        private ErrorReportingView()
        {
            InitializeComponent();
            WireEvents();
            this.userAdditionalInfoTBox.Focus();
        }

        private void WireEvents()
        {
            this.Closed += ErrorReportingView_Closed;
            this.Closing += ErrorReportingView_Closing;
            this.Loaded += ErrorReportingView_Loaded;
            this.IsVisibleChanged += this.ErrorReportingView_IsVisibleChanged;
        }

        /// <summary>
        /// Fires on both show and hide; only showing takes a new capture, and on hide the brush is
        /// rebuilt from the previous capture.
        /// </summary>
        private void ErrorReportingView_IsVisibleChanged (object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                ErrorReportingView.screenshot = ScreenCapturer.Capture (enmScreenCaptureMode.Screen);
            }

            // GetHbitmap creates a GDI bitmap that is turned into a WPF BitmapSource; Uniform
            // stretch keeps the capture's aspect ratio inside the border.
            var brush = new ImageBrush (Imaging.CreateBitmapSourceFromHBitmap (ErrorReportingView.screenshot.GetHbitmap (), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions ()));
            brush.TileMode = TileMode.None;
            brush.Stretch = Stretch.Uniform;
            brush.AlignmentX = AlignmentX.Center;
            brush.AlignmentY = AlignmentY.Center;
            this.screenshotBorder.Background = brush;
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps the static instance usable for a later
        /// ShowErrorReport; hiding also ends the modal ShowDialog loop.
        /// </summary>
        private void ErrorReportingView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        private void ErrorReportingView_Loaded(object sender, RoutedEventArgs e)
        {
            ErrorReportingView.shown = true;
        }

        private void ErrorReportingView_Closed(object sender, EventArgs e)
        {
            ErrorReportingView.shown = false;
        }

        /// <summary>
        /// Only exceptions thrown before the background task starts arrive here, such as a JPEG
        /// encode failure; errors inside the task are handled there.
        /// </summary>
        void OnSendButtonClick(object sender, EventArgs e)
        {
            try
            {
                SendMessage();
            }
            catch (Exception)
            {
                MessageBox.Show("An error has occurred. I can not send the report. That may be a problem with a firewall or other security suite which prevents any HTTP traffic from the application to the outside.", "Error reporting");
                // Puts the button back into its ready state so the user can try sending again.
                this.sendButton.IsEnabled = true;
                this.sendButton.Content = "Send";
            }
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// The lock is reentrant on the same thread, so a nested call made while the dialog's
        /// message loop runs takes the instanceShown branch and returns without opening a second
        /// dialog.
        /// </summary>
        public static void ShowErrorReport(string reportPath, string message = "")
        {
            lock (syncLock)
            {
                try
                {
                    if (instanceShown)
                    {
                        return;
                    }

                    instanceShown = true;
                    // The path is read later by the view-report link and by the upload, so it must
                    // be set before ShowDialog.
                    instance.filePath = reportPath;
                    instance.ShowDialog();
                }
                finally
                {
                    instanceShown = false;
                }

                if (message == string.Empty)
                {
                    message = "The application ran into a problem that it couldn't handle, and now it needs to shutdown.";
                }

                // Runs once ShowDialog returns, whether the user sent the report or declined, so
                // showing the report always ends the application.
                Application.Current.Shutdown (-1);
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void SendMessage ()
        {
            this.progressPanel.Visibility = Visibility.Visible;
            string result = string.Empty;
            string message = this.userAdditionalInfoTBox.Text;
            // A null IsChecked (indeterminate checkbox) is treated as unchecked.
            bool hasScreenshot = this.sendScreenShot.IsChecked.HasValue ? this.sendScreenShot.IsChecked.Value : false;
            string email = this.emailTextBox.Text;
            // The capture is encoded even when it will not be sent, so a missing screenshot throws
            // here on the UI thread.
            byte[] rawImage = ErrorReportingView.ImageToByteArray (ErrorReportingView.screenshot);
            message += "\r\n";
            message += "\r\n";
            message += "User name: " + System.Environment.UserName + " ";
            message += "OS: " + System.Environment.OSVersion + " ";
            message += "\r\n";
            message += "Culture Thread/OS: " + System.Globalization.CultureInfo.CurrentCulture.Name + " " + "OS: " + System.Globalization.CultureInfo.CurrentUICulture.Name + " ";
            // Subtracting the process start time from the local clock gives a TimeSpan, written in
            // its default d.hh:mm:ss form.
            message += "App up time: " + (DateTime.Now - Process.GetCurrentProcess().StartTime) + " ";

            if (!hasScreenshot)
            {
                rawImage = null;
            }
            
            // The SOAP calls and the file read run off the UI thread. The result string is written
            // by the task and read only by the continuation, which starts after the task ends.
            Task.Factory.
                StartNew (() =>
                         {
                             var service = new GatewaySoapClient (new BasicHttpBinding ()
                             {
                                 Name = "binding",
                                 HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                                 Security = {Mode = Ixnerix.Shared.Licensing.Settings.GatewaySecurityMode},
                             },
                                 new EndpointAddress (Ixnerix.Shared.Licensing.Settings.GatewayAddress));
                             try
                             {
                                 // GetAuth receives four encrypted strings, the last a UTC
                                 // timestamp in the invariant "u" pattern (yyyy-MM-dd HH:mm:ssZ);
                                 // its return value authorises the ReportError call.
                                 var message2 = service.GetAuth (Crypt ("Send error report"), Crypt ("GATEWAY_USER_PLACEHOLDER"), Crypt ("GATEWAY_PASSWORD_PLACEHOLDER"), Crypt (DateTime.UtcNow.ToString ("u", CultureInfo.InvariantCulture)));
                                 result = service.ReportError (message2, File.ReadAllText (this.filePath), message, rawImage, hasScreenshot, email);
                             }
                             catch (Exception)
                             {
                                 // Any failure, including a missing report file or a network
                                 // error, is replaced with this text, so the continuation always
                                 // has a message to show.
                                 result = "Error report saved locally, when possible I'll send it. Thank you for your feedback.";
                             }
                         })
                         .ContinueWith (t =>
                                       {
                                           this.progressPanel.Visibility = Visibility.Collapsed;
                                           MessageBox.Show (result, "Ixnerix Software web services", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                           this.Close ();
                                       }, TaskScheduler.FromCurrentSynchronizationContext ());
        }

        private void OnDontSendButtonClick (object sender, EventArgs e)
        {
            this.Close ();
        }

        private void OnPrivacyPolicyClick (object sender, RoutedEventArgs e)
        {
            Process.Start ("http://www.vendor.example/support/privacy");
        }

        private void OnFeedbackPageClick (object sender, RoutedEventArgs e)
        {
            Process.Start ("http://www.vendor.example/feedbacks/home");
        }

        private void OnViewReportClick (object sender, RoutedEventArgs e)
        {
            // Turned off so the editor can appear above this window.
            this.Topmost = false;
            Process.Start ("notepad.exe", this.filePath);
        }

        /// <summary>
        /// Writes the capture as JPEG into a memory buffer and returns its bytes.
        /// </summary>
        private static byte[] ImageToByteArray (System.Drawing.Image imageIn)
        {
            var ms = new MemoryStream ();
            imageIn.Save (ms, ImageFormat.Jpeg);
            return ms.ToArray ();
        }

        private static string Crypt (string data)
        {
            return Encrypt (data, "CRYPT_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// MD5 of the ASCII password yields 16 bytes, so AES runs with a 128-bit key. ECB mode uses
        /// no IV, so the same input and password always give the same output. With the default
        /// PKCS7 padding, the 17-byte "Send error report" becomes 32 bytes of ciphertext, which is
        /// 44 Base64 characters. Characters outside ASCII are encoded as '?'.
        /// </summary>
        private static string Encrypt (string clearText, string pass)
        {
            try
            {
                AesCryptoServiceProvider aesCsp = new AesCryptoServiceProvider ();
                MD5CryptoServiceProvider md5Csp = new MD5CryptoServiceProvider ();
                byte[] sharedKey = md5Csp.ComputeHash (Encoding.ASCII.GetBytes (pass));
                md5Csp = null;
                aesCsp.Key = sharedKey;
                aesCsp.Mode = CipherMode.ECB;

                byte[] cleanMessage = Encoding.ASCII.GetBytes (clearText);
                ICryptoTransform cryptoTransform = aesCsp.CreateEncryptor ();
                return Convert.ToBase64String  (cryptoTransform.TransformFinalBlock (cleanMessage, 0, cleanMessage.Length));
            }
            catch (Exception exc)
            {
                // Wraps any crypto failure and keeps the original as the inner exception.
                throw new ApplicationException ("Can not encrypt. " + exc.Message, exc);
            }
        }

        #endregion Private Methods
    }
}
