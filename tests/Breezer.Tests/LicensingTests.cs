using System;
using System.Globalization;
using System.IO;
using GatewayServer;
using Ixnerix.Shared.Licensing;
using Xunit;

namespace Breezer.Tests
{
    /// <summary>
    /// Licence engine and gateway client. The engine keeps its state on the machine, so each test
    /// starts with the installation date and the stored licence cleared, and puts the machine's
    /// own back after it: the tests restart no trial. Tests that set the gateway address share
    /// the "Gateway" collection, so they don't run at once.
    /// </summary>
    [Collection("Gateway")]
    public class LicensingTests : IDisposable
    {
        /// <summary>
        /// The machine's own installation date and licence file. licenceBefore is null when there
        /// was no file, and then nothing is written back.
        /// </summary>
        private readonly string installedBefore;
        private readonly byte[] licenceBefore;

        public LicensingTests()
        {
            // Read before Clear, which would otherwise wipe them.
            installedBefore = FileManager.ReadLicenseFile(LicenseManager.GetInstallationDateKey());
            licenceBefore = FileManager.TimerFileExists() ? File.ReadAllBytes(LicenseManager.GetLicenseFilePath()) : null;
            Clear();
        }

        public void Dispose()
        {
            Clear();
            if (!string.IsNullOrEmpty(installedBefore))
                FileManager.WriteLicenseFile(LicenseManager.GetInstallationDateKey(), installedBefore);
            if (licenceBefore != null)
                File.WriteAllBytes(LicenseManager.GetLicenseFilePath(), licenceBefore);
            // Every change to the stored values is followed by ResetStatus, so the next read
            // doesn't reuse the status of the previous state.
            LicenseManager.ResetStatus();
        }

        private static void Clear()
        {
            Settings.ClearValue(LicenseManager.GetInstallationDateKey());
            Settings.ClearValue(LicenseManager.GetLicenseKey());
            LicenseManager.ResetStatus();
        }

        private static void Installed(int daysAgo)
        {
            // Round-trip "o" format in the invariant culture. Installed(5) stores the moment five
            // days before now.
            FileManager.WriteLicenseFile(LicenseManager.GetInstallationDateKey(), DateTime.Now.AddDays(-daysAgo).ToString("o", CultureInfo.InvariantCulture));
            LicenseManager.ResetStatus();
        }

        [Fact]
        public void TrialDaysAreCountedFromTheStoredInstallationDate()
        {
            // With no stored date the full trial is left, and the first day already counts as
            // running day 1.
            Assert.Equal(License.TrialDays, LicenseManager.GetDaysLeft());
            Assert.Equal(1, LicenseManager.GetRunningDays());

            Installed(5);
            // Five days ago gives TrialDays - 5 days left and 6 running days; the gateway reports
            // the same count as the engine.
            Assert.Equal(License.TrialDays - 5, Gateway.GetTrialDaysRemaining());
            Assert.Equal(6, LicenseManager.GetRunningDays());
        }

        [Fact]
        public void AnEndedTrialGivesTheExpiredStatus()
        {
            // Three days past the trial gives 0 days left, not -3.
            Installed(License.TrialDays + 3);
            Assert.Equal(0, LicenseManager.GetDaysLeft());
            Assert.Equal(LicenseStatus.Expired, LicenseManager.LicenseStatus);
            Assert.False(Gateway.IsActivated());
        }

        [Fact]
        public void ATrialPastTheKillDateGivesTheSoftwareHasExpiredStatus()
        {
            Assert.Equal(License.TrialDays, LicenseManager.GetDaysLeft());
            // Precondition: the kill date has already passed. The status is then
            // SoftwareHasExpired even with the whole trial left.
            Assert.True(DateTime.Now > License.KillAfter);
            Assert.Equal(LicenseStatus.SoftwareHasExpired, LicenseManager.LicenseStatus);
        }

        [Fact]
        public void AMadeUpLicenceFileIsRefused()
        {
            string file = Path.GetTempFileName();
            // A licence with the right product name but encrypted with a key of its own; the
            // engine must reject it on identity.
            File.WriteAllText(file, SSTCryptographer.Encrypt("Serial=1\nOwner=me\nProduct=" + License.ProductName, "made-up key"));
            try
            {
                // Puts the file where the engine reads its licence.
                FileManager.CopyToTimerFile(file);
                Assert.False(LicenseManager.ValidateLicense());
                Assert.NotEmpty(LicenseManager.ValidationMessage);
                Assert.False(License.Activated);
                Assert.Equal(LicenseStatus.IdentityInvalid, LicenseManager.LicenseStatus);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void HasUpdateIsTrueOnlyForAReleaseNewerThanThisBuild()
        {
            // A unique folder per run, deleted in the finally block.
            string data = Path.Combine(Path.GetTempPath(), "gateway-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "files"));
            // "update" is 6 bytes, which is the Size expected below.
            File.WriteAllText(Path.Combine(data, "files", "update.bin"), "update");
            using (var host = new GatewayHost(data))
            {
                host.Start();
                // Points the client at the local host. It is reset in finally so later tests don't
                // reach a stopped host.
                Settings.GatewayAddress = host.Address;
                try
                {
                    // One day after this build's timestamp counts as newer.
                    Release(data, LicenseManager.AssemblyCompilationTimestamp.AddDays(1));
                    Assert.True(Updater.HasUpdate());
                    UpdateInfo info = Updater.GetUpdateInfo();
                    Assert.Equal(6, info.Size);

                    // Rewrites releases.xml with a release a day older than the build: no update,
                    // and GetUpdateInfo returns null.
                    Release(data, LicenseManager.AssemblyCompilationTimestamp.AddDays(-1));
                    Assert.False(Updater.HasUpdate());
                    Assert.Null(Updater.GetUpdateInfo());
                }
                finally
                {
                    Settings.GatewayAddress = null;
                    Directory.Delete(data, true);
                }
            }
        }

        /// <summary>
        /// Writes a single release of this product's family whose file is update.bin.
        /// </summary>
        private static void Release(string data, DateTime date)
        {
            File.WriteAllText(Path.Combine(data, "releases.xml"),
                "<releases><release family=\"" + License.ProductFamily + "\" date=\"" + date.ToString("o", CultureInfo.InvariantCulture) +
                "\" file=\"update.bin\"><readme>notes</readme></release></releases>");
        }
    }
}
