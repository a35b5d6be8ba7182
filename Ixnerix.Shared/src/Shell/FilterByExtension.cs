/*
 * Implements the shell's IFolderFilter so a folder browser lists only folders and files whose
 * parsing name ends in one of the configured extensions. ShouldShow reads the item's full parsing
 * name and tests its folder attribute before comparing extensions case-insensitively; it returns 0
 * to show an item and 1 to hide it.
 */
using System;
using System.Runtime.InteropServices;
using Ixnerix.Shared.Shell;

namespace Ixnerix.Shared.Shell
{
    [ComVisible(true), Guid("3766C955-DA6F-4fbc-AD36-311E342EF180")]
    public class FilterByExtension : IFolderFilter
    {
        /// <summary>
        /// Extensions without the leading dot, so "txt" matches "A.TXT"; it must be set before
        /// filtering, because ShouldShow reads it for every non-folder item.
        /// </summary>
        public string[] ValidExtension;

        public int ShouldShow(object psf, IntPtr pidlFolder, IntPtr pidlItem)
        {
            IShellFolder shellFolder = (IShellFolder)psf;

            ShellApi.STRRET fileNameStr;
            shellFolder.GetDisplayNameOf(pidlItem, (uint)ShellApi.SHGDN.FORPARSING, out fileNameStr);
            string fileName;
            ShellApi.StrRetToBSTR(ref fileNameStr, IntPtr.Zero, out fileName);

            IntPtr[] pidl = new IntPtr[1];
            pidl[0] = pidlItem;
            uint dwAttr = (uint)ShellApi.SFGAOF.FOLDER;
            shellFolder.GetAttributesOf(1, pidl, ref dwAttr);
            if ((dwAttr & (uint)ShellApi.SFGAOF.FOLDER) == (uint)ShellApi.SFGAOF.FOLDER)
            {
                return 0; // Folder zeigen
            }

            for (int i = 0; i < ValidExtension.Length; i++)
            {
                if (fileName.ToUpper().EndsWith("." + ValidExtension[i].ToUpper()))
                {
                    return 0; // Datei zeigen
                }
            }

            return 1; // Datei nicht zeigen
        }

        public int GetEnumFlags(object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags)
        {
            pgrfFlags = 96;
            return 0;
        }
    }
}
