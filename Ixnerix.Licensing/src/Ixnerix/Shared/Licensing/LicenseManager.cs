using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Ixnerix.Shared.Licensing.WhyYouDoNot;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Breezer.Tests")]

namespace Ixnerix.Shared.Licensing
{
    /// <summary>
    /// The license engine: works out the license status from the stored license file and the
    /// trial's installation date, and shows the license dialog when the status needs it.
    /// </summary>
    public static class LicenseManager
    {
        #region variables

        private const string InstallationDateKey = "install.st";

        private static LicenseStatus? _status;
        private static string _validationMessage = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// The license status, worked out on first use and again after <see cref="ResetStatus"/>.
        /// </summary>
        public static LicenseStatus LicenseStatus
        {
            get
            {
                if (!_status.HasValue)
                    _status = EvaluateStatus();
                return _status.Value;
            }
        }

        /// <summary>
        /// Why the last <see cref="ValidateLicense"/> refused the license file or did not activate it.
        /// </summary>
        public static string ValidationMessage
        {
            get { return _validationMessage; }
        }

        /// <summary>
        /// Version of the running application.
        /// </summary>
        public static string AssemblyVersion
        {
            get { return ProductAssembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// When the licensed binaries were built: the write time of this assembly's file.
        /// </summary>
        public static DateTime AssemblyCompilationTimestamp
        {
            get { return File.GetLastWriteTimeUtc(typeof(LicenseManager).Assembly.Location); }
        }

        private static Assembly ProductAssembly
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(LicenseManager).Assembly; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Works out the status and shows the license dialog unless the product is activated or,
        /// without <paramref name="forceDialogAlsoIfInGracePeriod"/>, still within its trial.
        /// </summary>
        public static void CheckLicense(bool forceDialogAlsoIfInGracePeriod)
        {
            ResetStatus();
            LicenseStatus status = LicenseStatus;
            if (status == LicenseStatus.Full || (status == LicenseStatus.Trial && !forceDialogAlsoIfInGracePeriod))
                return;

            using (var dialog = new TrialDialog(GetDaysLeft(), GetRunningDays(), GetLicenseFilePath()))
            {
                dialog.ShowDialog();
            }

            // The dialog may have stored a license file; without one, an ended trial leaves no
            // identity to run with.
            ResetStatus();
            if (LicenseStatus == LicenseStatus.Expired)
                _status = LicenseStatus.IdentityMissing;
        }

        /// <summary>
        /// Forgets the status, so the next read works it out again.
        /// </summary>
        public static void ResetStatus()
        {
            _status = null;
            License.SetActivated(false);
        }

        public static LicenseStatus GetStatus()
        {
            return LicenseStatus;
        }

        public static bool IsApplicationActivated()
        {
            return LicenseStatus == LicenseStatus.Full && License.Activated;
        }

        /// <summary>
        /// Days left of the trial, counted from the installation date that FileManager keeps. The
        /// first call on a machine stores today as the installation date.
        /// </summary>
        public static int GetDaysLeft()
        {
            DateTime installed;
            if (!TryGetInstallationDate(out installed))
                return 0;

            int daysUsed = (DateTime.Today - installed.Date).Days;
            if (daysUsed < 0)
                return 0;
            return Math.Max(0, License.TrialDays - daysUsed);
        }

        /// <summary>
        /// Days the software has run, the installation day counting as the first.
        /// </summary>
        public static int GetRunningDays()
        {
            DateTime installed;
            if (!TryGetInstallationDate(out installed))
                return 0;
            return (DateTime.Today - installed.Date).Days + 1;
        }

        /// <summary>
        /// Path of the stored license file.
        /// </summary>
        public static string GetLicenseFilePath()
        {
            return FileManager.GetTimerFilePath();
        }

        /// <summary>
        /// Validates the stored license file: it must decrypt, name this product and this
        /// machine, and be serviceable for this build. On success the <see cref="License"/> takes
        /// its values and is activated, unless this release is past its kill date.
        /// </summary>
        public static bool ValidateLicense()
        {
            License.SetActivated(false);
            if (!FileManager.TimerFileExists())
                return Refuse("No license file is installed.");

            Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                string text = SSTCryptographer.Decrypt(FileManager.ReadTimerFile().Trim(), new FuckYou().MasterKey);
                foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        fields[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            catch (Exception)
            {
                return Refuse("The license file can not be read.");
            }

            string serial, owner, product, machine, serviceable;
            DateTime serviceableTill;
            if (!fields.TryGetValue("Serial", out serial) || !fields.TryGetValue("Owner", out owner) ||
                !fields.TryGetValue("Product", out product) || !fields.TryGetValue("MachineId", out machine) ||
                !fields.TryGetValue("ServiceableTill", out serviceable) ||
                !DateTime.TryParse(serviceable, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out serviceableTill))
                return Refuse("The license file is incomplete.");
            if (product != License.ProductName)
                return Refuse("The license is for another product.");
            if (machine != GetMachineId())
                return Refuse("The license belongs to another machine.");
            if (serviceableTill.ToUniversalTime() < AssemblyCompilationTimestamp)
                return Refuse("The license does not cover this version.");

            string value;
            DateTime generated;
            License.SetSerial(serial);
            License.SetOwner(owner);
            License.SetLicensedProductName(product);
            License.SetServiceableTill(serviceableTill);
            if (fields.TryGetValue("OwnerEmail", out value))
                License.OwnerEmail = value;
            if (fields.TryGetValue("ProductFamily", out value))
                License.SetProductFamily(value);
            if (fields.TryGetValue("GeneratedOn", out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out generated))
                License.SetLicenseGeneratedOn(generated);
            License.SetActivated(DateTime.Now <= License.KillAfter);
            _validationMessage = License.Activated ? string.Empty : "This release is past its kill date.";
            return true;
        }

        /// <summary>
        /// The id of this machine that a license file must name.
        /// </summary>
        public static string GetMachineId()
        {
            return SSTCryptographer.CalculateMD5Hash(Environment.MachineName.ToUpperInvariant() + GetProductInstance().ProductCode);
        }

        /// <summary>
        /// Query that names this installation, appended to the installation page's address.
        /// </summary>
        public static string GetIdentityUri()
        {
            return "?product=" + Uri.EscapeDataString(GetProductInstance().ProductCode) + "&machine=" + GetMachineId();
        }

        public static ProductInstance GetProductInstance()
        {
            return new ProductInstance(GuidRegistry.GetRegisteredGuids()[0].ToString());
        }

        public static DateTime GetCompilationTimestamp()
        {
            return AssemblyCompilationTimestamp;
        }

        /// <summary>
        /// Settings key of the trial's installation date.
        /// </summary>
        public static string GetInstallationDateKey()
        {
            return InstallationDateKey;
        }

        /// <summary>
        /// Settings key of the stored license file.
        /// </summary>
        public static string GetLicenseKey()
        {
            return License.TimerFilename;
        }

        /// <summary>
        /// Describes the activation state, for support.
        /// </summary>
        public static string GenerateActivationStateStreamForDebugging()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Product: " + License.ProductName + " (" + GetProductInstance().ProductCode + ")");
            sb.AppendLine("Version: " + AssemblyVersion + ", built " + AssemblyCompilationTimestamp.ToString("u", CultureInfo.InvariantCulture));
            sb.AppendLine("Status: " + LicenseStatus);
            sb.AppendLine("Machine: " + GetMachineId());
            sb.AppendLine("Trial days left: " + GetDaysLeft() + ", days run: " + GetRunningDays());
            sb.AppendLine("License file: " + GetLicenseFilePath() + (FileManager.TimerFileExists() ? string.Empty : " (none)"));
            sb.AppendLine("Serial: " + License.Serial + ", owner: " + License.Owner + ", serviceable till: " + License.ServiceableTill.ToShortDateString());
            if (_validationMessage.Length > 0)
                sb.AppendLine("Validation: " + _validationMessage);
            return sb.ToString();
        }

        private static LicenseStatus EvaluateStatus()
        {
            LicenseStatus status;
            if (FileManager.TimerFileExists())
                status = ValidateLicense() ? LicenseStatus.Full : LicenseStatus.IdentityInvalid;
            else
                status = GetDaysLeft() > 0 ? LicenseStatus.Trial : LicenseStatus.Expired;

            if ((status == LicenseStatus.Full || status == LicenseStatus.Trial) && DateTime.Now > License.KillAfter)
                status = LicenseStatus.SoftwareHasExpired;
            return status;
        }

        private static bool TryGetInstallationDate(out DateTime installed)
        {
            string stored = FileManager.ReadLicenseFile(InstallationDateKey);
            if (string.IsNullOrEmpty(stored))
            {
                installed = DateTime.Now;
                FileManager.WriteLicenseFile(InstallationDateKey, installed.ToString("o", CultureInfo.InvariantCulture));
                return true;
            }
            return DateTime.TryParse(stored, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out installed);
        }

        private static bool Refuse(string message)
        {
            _validationMessage = message;
            return false;
        }

        #endregion
    }

    /// <summary>
    /// The licensed product of this installation.
    /// </summary>
    public sealed class ProductInstance
    {
        public ProductInstance(string productCode)
        {
            ProductCode = productCode;
        }

        public string ProductCode { get; private set; }
    }
}
