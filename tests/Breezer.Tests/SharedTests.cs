using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Ixnerix.Shared;
using Ixnerix.Shared.Licensing.IxnerixWebGateway;
using Xunit;

namespace Breezer.Tests
{
    // Shares the static gateway address setting with the licensing tests, so never runs beside them.
    [Collection("Gateway")]
    public class SharedTests
    {
        private const string CrashLog = "IxnerixBreezerLogs[crash].txt";

        private static string DataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixnerix Software", "Breezer"); }
        }

        [Fact]
        public void FileCheckerCreatesAListedFileInItsFolderAsFilesXmlSays()
        {
            ApplicationFileChecker.SetProductPath("Files.xml");
            string expected = Path.Combine(DataFolder, "Logs", CrashLog);
            bool existed = File.Exists(expected);
            try
            {
                Assert.Equal(expected, ApplicationFileChecker.GetFinalPath(CrashLog, false));
                Assert.Equal(expected, ApplicationFileChecker.CreateFile(CrashLog, false, true));
                Assert.True(File.Exists(expected));
            }
            finally
            {
                if (!existed) File.Delete(expected);
            }
        }

        [Fact]
        public void FileCheckerPlacesUnlistedNamesInTheRootAndOverwritesOnlyWhenAsked()
        {
            ApplicationFileChecker.SetProductPath("Files.xml");
            string name = "SharedTests-" + Guid.NewGuid().ToString("N") + ".txt";
            string path = Path.Combine(DataFolder, name);
            try
            {
                Assert.Equal(path, ApplicationFileChecker.GetFinalPath(name, false));
                Assert.False(File.Exists(path));

                Assert.Equal(path, ApplicationFileChecker.GetFinalPath(name));
                File.WriteAllText(path, "kept");
                ApplicationFileChecker.CreateFile(name, false, false);
                Assert.Equal("kept", File.ReadAllText(path));
                ApplicationFileChecker.CreateFile(name);
                Assert.Equal(0, new FileInfo(path).Length);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AnExceptionReportSentThroughTheGatewayClientIsStoredByTheGateway()
        {
            ApplicationFileChecker.SetProductPath("Files.xml");
            string reportPath = new GlobalExceptionHandler(false).WriteExceptionReport(new InvalidOperationException("loop scan failed"));
            string folder = Path.Combine(Path.GetTempPath(), "SharedTests-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var host = new GatewayServer.GatewayHost(folder))
                {
                    host.Start();
                    Ixnerix.Shared.Licensing.Settings.GatewayAddress = host.Address;

                    // As ErrorReportingView.SendMessage builds and calls the client.
                    var service = new GatewaySoapClient(new BasicHttpBinding
                        {
                            Name = "binding",
                            HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                            Security = { Mode = Ixnerix.Shared.Licensing.Settings.GatewaySecurityMode },
                        },
                        new EndpointAddress(Ixnerix.Shared.Licensing.Settings.GatewayAddress));
                    string ticket = service.GetAuth("key", "challenge", "ninja", DateTime.UtcNow.ToString("u"));
                    string result = service.ReportError(ticket, File.ReadAllText(reportPath), "it stopped", new byte[] { 0xFF, 0xD8, 0xFF }, true, "user@example.org");

                    Assert.Contains("received", result);
                    string stored = File.ReadAllText(Directory.GetFiles(host.ReportsFolder, "ReportError-*.txt").Single());
                    Assert.Contains("loop scan failed", stored);
                    Assert.Contains("user@example.org", stored);
                    Assert.Single(Directory.GetFiles(host.ReportsFolder, "ReportError-*.jpg"));
                }
            }
            finally
            {
                Ixnerix.Shared.Licensing.Settings.GatewayAddress = null;
                File.Delete(reportPath);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
