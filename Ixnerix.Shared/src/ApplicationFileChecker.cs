using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Places the program's data files (databases, feed lists, logs) in its data folder, as the
    /// product's file list (Files.xml) describes them:
    /// <code>
    /// &lt;Files Folder="Ixnerix Software\Breezer"&gt;
    ///   &lt;File Name="Breezer.sqlite" Folder="Databases" /&gt;
    /// &lt;/Files&gt;
    /// </code>
    /// The root Folder lies under the user's application data folder (or is an absolute path);
    /// a File's Folder is a subfolder of it. A name the list does not hold goes into the root folder.
    /// </summary>
    public static class ApplicationFileChecker
    {
        private static string dataFolder;
        private static readonly Dictionary<string, XElement> files = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the product's file list. A relative path is taken from the program's folder.
        /// </summary>
        public static void SetProductPath(string path)
        {
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }

            XElement root = XDocument.Load(path).Root;

            files.Clear();
            foreach (XElement file in root.Elements("File"))
            {
                files[(string)file.Attribute("Name")] = file;
            }

            dataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                (string)root.Attribute("Folder") ?? string.Empty);
        }

        /// <summary>
        /// Where the file belongs; neither the file nor its folder is checked.
        /// </summary>
        public static string GetFilePath(string fileName)
        {
            if (dataFolder == null)
            {
                throw new InvalidOperationException("SetProductPath has not been called.");
            }

            XElement file;
            string folder = dataFolder;
            if (files.TryGetValue(fileName, out file) && file.Attribute("Folder") != null)
            {
                folder = Path.Combine(folder, (string)file.Attribute("Folder"));
            }

            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// The path of a file ready for use: its folder exists, and with
        /// <paramref name="createMissing"/> a missing file is created.
        /// </summary>
        public static string GetFinalPath(string fileName, bool createMissing = true)
        {
            string path = GetFilePath(fileName);

            if (createMissing && !File.Exists(path))
            {
                return CreateFile(fileName, false);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>
        /// Creates the file, empty, in its place.
        /// An existing file is replaced only with <paramref name="overwrite"/>. Without
        /// <paramref name="throwOnError"/> a failure leaves the file missing and the path is
        /// returned all the same.
        /// </summary>
        /// <returns>The file's path.</returns>
        public static string CreateFile(string fileName, bool overwrite = true, bool throwOnError = true)
        {
            string path = GetFilePath(fileName);

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                if (overwrite || !File.Exists(path))
                {
                    File.WriteAllBytes(path, new byte[0]);
                }
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
            }

            return path;
        }
    }
}
