using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixnerix.Breezer
{
    internal static class SharedFunctions
    {
        #region Statics

        private static System.Reflection.Assembly licensingAssembly;
        private static Type licenseType;

        [DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx")]
        private static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, before the first use of any member, so a load failure here surfaces before
        /// any license query.
        /// </summary>
        static SharedFunctions()
        {
            try
            {
                // Resolved against the current working directory, not the executable's folder, so
                // starting from another directory changes which file is loaded.
                var sf = System.IO.Path.GetFullPath("Ixnerix.Licensing.dll");
                licensingAssembly = System.Reflection.Assembly.LoadFile(sf);
                // GetType returns null rather than throwing when the type is absent; each method
                // below then fails inside its own try and takes its catch path.
                licenseType = licensingAssembly.GetType("Ixnerix.Shared.Licensing.Gateway");
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not load the license file please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                // Shutdown only queues the exit, so the methods below still return their fallback
                // values to the caller after calling it.
                System.Windows.Application.Current.Shutdown();
            }
        }

        #endregion

        internal static void ShowErrorBox(string message)
        {
            System.Windows.MessageBox.Show(message, Services.ServiceBase.Settings.ProductName,
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        #region Public Methods

        /// <summary>
        /// The result is at most length - 1 characters, because cchMax counts the terminating null;
        /// for example, length 20 gives up to 19.
        /// </summary>
        public static string TruncatePath(string path, int length)
        {
            var pszOut = new StringBuilder(length);
            PathCompactPathEx(pszOut, path, length, 0);
            return pszOut.ToString();
        }

        #endregion

        internal static int GetTrialDays()
        {
            try
            {
                var meth = licenseType.GetMethod("GetTrialDaysRemaining",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // Exceptions thrown by the invoked method arrive wrapped in
                // TargetInvocationException, so e.Message is the wrapper's text.
                return Convert.ToInt32(meth.Invoke(null, null));
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not get the trial days counter. Please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                System.Windows.Application.Current.Shutdown();

                return 0;
            }
        }

        internal static void CheckLicense(bool forceDialogAlsoIfInGracePeriod = false)
        {
            try
            {
                var meth = licenseType.GetMethod("CheckLicense",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // The target must take exactly one bool parameter, since the argument is passed by
                // position.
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

        /// <summary>
        /// Unlike the other queries, a failure here shows no dialog and does not shut down.
        /// </summary>
        internal static string GetIdentityUri()
        {
            try
            {
                var meth = licenseType.GetMethod("GetIdentityUri",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                return meth.Invoke(null, null) as string;
            }
            catch (Exception)
            {
                return "?uri_e";
            }
        }

        /// <summary>
        /// A failure here shows an error but does not shut down. The confirmation appears only
        /// after Send returns without throwing.
        /// </summary>
        internal static void GenerateDebugStream()
        {
            try
            {
                string stream;
                var meth = licenseType.GetMethod("GenerateDebugStream",
                   System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                stream = meth.Invoke(null, null) as string;

                var d = Ixnerix.Shared.MailDaemon.GetDaemon();

                d.Subject = "Ixnerix Breezer - Product Key debug stream";
                d.Body = stream;
                d.DestinationAddess = "support@vendor.example";
                d.EmptyLogSend = true;
                d.Send();

                System.Windows.MessageBox.Show("Product key support sent", Services.ServiceBase.Settings.ProductName , 
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception e)
            {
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

                return "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
            }
        }

        internal static int GetLicenseStatus()
        {
            try
            {
                var meth = licenseType.GetMethod("GetLicenseStatus",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                // An unboxing cast, unlike Convert.ToInt32 in GetTrialDays, so a boxed long or
                // string throws and takes the catch path.
                return (int)meth.Invoke(null,null);
            }
            catch (Exception e)
            {
                ShowErrorBox("Can not determine the license state. Please contact Ixnerix Software for assistance. The application will now quit. " + e.Message);
                System.Windows.Application.Current.Shutdown();

                return 3;
            }
        }

        /// <summary>
        /// A failure returns DateTime.MinValue silently, with no dialog or shutdown.
        /// </summary>
        public static DateTime GetCompilationTimestamp()
        {
            try
            {
                var meth = licenseType.GetMethod("GetCompilationTimestamp",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);

                return (DateTime) meth.Invoke(null, null);
            }
            catch (Exception)
            {
                return DateTime.MinValue;  
            }   
        }
    }
}
