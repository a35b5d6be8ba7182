using System;
using System.IO;
using Ixnerix.Shared;
using Xunit;

namespace Breezer.Tests
{
    public class SharedTests
    {
        /// <summary>
        /// Files.xml lists this name under the Logs folder.
        /// </summary>
        private const string CrashLog = "IxnerixBreezerLogs[crash].txt";

        private static string DataFolder
        {
            // %AppData%\Ixnerix Software\Breezer.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixnerix Software", "Breezer"); }
        }

        [Fact]
        public void FileCheckerCreatesAListedFileInItsFolderAsFilesXmlSays()
        {
            ApplicationFileChecker.SetProductPath("Files.xml");
            string expected = Path.Combine(DataFolder, "Logs", CrashLog);
            // A crash log that was already there is kept; only one this test creates is deleted.
            bool existed = File.Exists(expected);
            try
            {
                Assert.Equal(expected, ApplicationFileChecker.GetFinalPath(CrashLog, false));
                // CreateFile returns the same final path it wrote to.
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
            // A fresh name, so it can't be listed in Files.xml or collide with a real file.
            string name = "SharedTests-" + Guid.NewGuid().ToString("N") + ".txt";
            string path = Path.Combine(DataFolder, name);
            try
            {
                // Resolving the path doesn't create the file.
                Assert.Equal(path, ApplicationFileChecker.GetFinalPath(name, false));
                Assert.False(File.Exists(path));

                Assert.Equal(path, ApplicationFileChecker.GetFinalPath(name));
                File.WriteAllText(path, "kept");
                // With these arguments an existing file keeps its content.
                ApplicationFileChecker.CreateFile(name, false, false);
                Assert.Equal("kept", File.ReadAllText(path));
                // The default overload overwrites: the file is left empty.
                ApplicationFileChecker.CreateFile(name);
                Assert.Equal(0, new FileInfo(path).Length);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
