/*
 * Gathers the application's shared helpers: path shortening through the Windows shell API,
 * dispatcher pumping, size and time formatting, file hashing, random colours and a
 * database-manager dialog. Most of the file forwards licensing queries by reflection to a Gateway
 * type in a licensing assembly that the static constructor loads. Each licensing wrapper looks up
 * a public static method by name, invokes it with no target, and on any exception shows an error
 * box, usually asks the application to shut down, and returns a fallback value.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixnerix.Breezer
{
    internal static class SharedMethods
    {
        #region Statics

        /// <summary>
        /// Set once by the static constructor; if loading fails, these stay null and every later
        /// reflection call throws into its own catch block.
        /// </summary>
        private static System.Reflection.Assembly licensingAssembly;
        private static Type licenseType;

        [DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx")]
        private static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);

        #endregion

        #region Constructor

        /// <summary>
        /// Runs before the first use of any member, so even calling SizeToString or TruncatePath
        /// loads the licensing assembly.
        /// </summary>
        static SharedMethods()
        {
            try
            {
                // GetFullPath resolves against the current working directory, not the executable's
                // folder; LoadFile needs the absolute path this produces.
                var sf = System.IO.Path.GetFullPath("Ixnerix.Licensing.dll");
                licensingAssembly = System.Reflection.Assembly.LoadFile(sf);
                // GetType returns null rather than throwing when the type name is missing, which
                // leaves licenseType null with no error shown here.
                licenseType = licensingAssembly.GetType("Ixnerix.Shared.Licensing.Gateway");
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not load the license file please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                // Shutdown only queues the application's exit; the constructor still finishes
                // normally.
                System.Windows.Application.Current.Shutdown();
            }
        }

        #endregion

        /// <summary>
        /// Uses the branded product name as the caption and the Hand (error) icon.
        /// </summary>
        internal static void ShowErrorBox(string message)
        {
            System.Windows.MessageBox.Show(message, Services.Context.BrandingOptions.ProductName,
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        #region Public Methods

        /// <summary>
        /// PathCompactPathEx counts the terminating null in cchMax, so the result holds at most
        /// length - 1 characters; its return value is ignored.
        /// </summary>
        public static string TruncatePath(string path, int length = 60)
        {
            var pszOut = new StringBuilder(length);
            PathCompactPathEx(pszOut, path, length, 0);
            return pszOut.ToString();
        }

        /// <summary>
        /// Lets the dispatcher run the work queued so far before returning.
        /// </summary>
        public static void DoEvents()
        {
            // Pushes a nested frame that runs until the Background-priority callback clears
            // Continue, so every queued item of higher priority runs first.
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => frame.Continue = false));
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        public static bool IsVistaOrHigher
        {
            // Major version 6 is the first NT release at Vista level; later versions report 6 or
            // above.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        public static String SizeToString(long bytes)
        {
            string[] suffix = { "GB", "MB", "KB", "Bytes"
                              };
            // Starts at 1024^3 for "GB" and divides by 1024 per suffix. For 1536: 1536 > 1024, so
            // it returns 1536/1024 = 1.5 as "1.5 KB"; exactly 1024 fails the strict test and shows
            // "1024 Bytes".
            long v = (long)Math.Pow(1024, suffix.Length - 1);
            foreach (string s in suffix)
            {
                if (bytes > v)
                    return string.Format("{0:##.##} {1}", decimal.Divide(bytes, v), s);
                v /= 1024;
            }
            // Zero and negative counts never pass a test and fall through to here.
            return "0 Bytes";
        }

        /// <summary>
        /// Minutes, seconds and milliseconds, e.g. 01:05.250; hours are shown too when the
        /// ShowHoursInLabels setting is on.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan time)
        {
            if (Services.Context.Settings.ShowHoursInLabels)
                return string.Format("{0:00}:{1:00}:{2:00}.{3:000}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds);
            // TotalMinutes is not reduced by hours, so 1 h 5 min 3.25 s prints "65:03.250".
            return string.Format("{0:00}:{1:00}.{2:000}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
        }

        /// <summary>
        /// True when the file's extension is one of the SupportedExtensions setting.
        /// </summary>
        public static bool IsFileTypeSupported(string filename)
        {
            // GetExtension includes the leading dot and yields an empty string when there is none,
            // so entries must be lower-case, dotted extensions to match.
            return Services.Context.Settings.SupportedExtensions.Contains(System.IO.Path.GetExtension(filename).ToLowerInvariant());
        }

        /// <summary>
        /// The MD5 hash of the file's content as 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5HashFromFile(string filename)
        {
            using (var stream = System.IO.File.OpenRead(filename))
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // BitConverter gives upper-case pairs joined by dashes; stripping the dashes and
                // lower-casing leaves the 32 digits.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Shared by all callers; Random is not thread-safe, hence the lock below.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// An opaque colour of random hue, light enough to read dark text on.
        /// </summary>
        public static System.Windows.Media.Color GetRandomColor()
        {
            lock (random)
            {
                // Next's upper bound is exclusive, so each channel is 96–255.
                return System.Windows.Media.Color.FromRgb((byte)random.Next(96, 256), (byte)random.Next(96, 256), (byte)random.Next(96, 256));
            }
        }

        /// <summary>
        /// Opens the database manager in a window of its own.
        /// </summary>
        internal static void OpenDatabaseTools()
        {
            // ShowDialog blocks the caller until the window closes; Owner keeps it above the main
            // window.
            new global::App.WidgetHostWindow()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                Title = "Database manager",
                Content = new global::App.DatabaseManager()
            }.ShowDialog();
        }

        #endregion

        internal static int GetTrialDays()
        {
            try
            {
                var meth = licenseType.GetMethod("GetTrialDaysRemaining",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // Convert.ToInt32 turns a null result into 0; a missing method makes meth null and
                // lands in the catch.
                return Convert.ToInt32(meth.Invoke(null, null));
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not get the trial days counter. Please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                System.Windows.Application.Current.Shutdown();

                // Shutdown does not stop this method, so callers still receive 0.
                return 0;
            }
        }

        internal static void CheckLicense(bool forceDialogAlsoIfInGracePeriod = false)
        {
            try
            {
                var meth = licenseType.GetMethod("CheckLicense",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // The flag is passed as the Gateway method's only argument.
                meth.Invoke(null, new Object[] { forceDialogAlsoIfInGracePeriod });
            }
            catch (Exception)
            {
                ShowErrorBox("Can not check the license. Please contact Ixnerix Software for assistance. The application will now quit. ");
                System.Windows.Application.Current.Shutdown();
            }
        }

        internal static bool IsActivated()
        {
            try
            {
                var meth = licenseType.GetMethod("IsActivated",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                return Convert.ToBoolean(meth.Invoke(null, new Object[] {}));
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not check if the program is activated. Please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                System.Windows.Application.Current.Shutdown();

                return false;
            }
        }

        internal static string GetIdentityUri()
        {
            try
            {
                var meth = licenseType.GetMethod("GetIdentityUri",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // Returns null if the Gateway result is not a string.
                return meth.Invoke(null, null) as string;
            }
            catch (Exception)
            {
                // Unlike most wrappers, failure here neither shows an error nor shuts down.
                return "?uri_e";
            }
        }

        internal static void GenerateDebugStream()
        {
            try
            {
                string stream;
                var meth = licenseType.GetMethod("GenerateDebugStream",
                   System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // The Gateway's text becomes the mail body as is, even when null.
                stream = meth.Invoke(null, null) as string;

                var d = Ixnerix.Shared.MailDaemon.GetDaemon();

                d.Subject = "Ixnerix Breezer - Product Key debug stream";
                d.Body = stream;
                d.DestinationAddess = "support@vendor.example";
                d.EmptyLogSend = true;
                d.Send();

                // Reached only after Send returns without throwing.
                System.Windows.MessageBox.Show("Product key support sent", Services.Context.BrandingOptions.ProductName , 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception e)
            {
                // Failure is reported, but the application keeps running.
                ShowErrorBox("Can not generate the license tech support file. Please contact Ixnerix Software for assistance. " 
                    + e.Message);
            }
        }

        internal static string GetProductCode()
        {
            try
            {
                var meth = licenseType.GetMethod("GetProductCode",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                return meth.Invoke(null,null) as string;
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not retrieve the product code. The application will now quit. " + e.Message);
                System.Windows.Application.Current.Shutdown();

                // Returned alongside the queued shutdown so callers still get a string in
                // product-key shape.
                return "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
            }
        }

        internal static int GetLicenseStatus()
        {
            try
            {
                var meth = licenseType.GetMethod("GetLicenseStatus",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // Unboxing requires the Gateway to return an int; a null or other type throws into
                // the catch.
                return (int)meth.Invoke(null,null);
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not determine the license state. Please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                System.Windows.Application.Current.Shutdown();

                // Fallback status returned while shutdown is pending.
                return 3;
            }
        }

        public static DateTime GetCompilationTimestamp()
        {
            try
            {
                var meth = licenseType.GetMethod("GetCompilationTimestamp",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // A null result fails the unboxing and yields DateTime.MinValue, silently, like
                // any other failure.
                return (DateTime) meth.Invoke(null, null);
            }
            catch (Exception)
            {
                return DateTime.MinValue;  
            }   
        }
    }
}
