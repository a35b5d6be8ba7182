using System;
using System.Runtime.InteropServices;

namespace Ixnerix.Shared.Shell
{
    /// <summary>
    /// Copies, moves or deletes files through the Windows shell (SHFileOperation), which shows
    /// its own progress, confirmation and conflict dialogs.
    /// </summary>
    public class ShellFileOperation
    {
        public enum FileOperations : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003
        }

        [Flags]
        public enum ShellFileOperationFlags : ushort
        {
            FOF_MULTIDESTFILES = 0x0001,
            FOF_RENAMEONCOLLISION = 0x0008,
            FOF_NOCONFIRMATIONS = 0x0010,
            FOF_ALLOWUNDO = 0x0040,
            FOF_FILESONLY = 0x0080,
            FOF_SIMPLEPROGRESS = 0x0100
        }

        // The shell declares the structure packed to one byte in 32 bit processes only.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FileOperations wFunc;
            public string pFrom;
            public string pTo;
            public ShellFileOperationFlags fFlags;
            public int fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct SHFILEOPSTRUCT32
        {
            public IntPtr hwnd;
            public FileOperations wFunc;
            public string pFrom;
            public string pTo;
            public ShellFileOperationFlags fFlags;
            public int fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHFileOperation")]
        private static extern int SHFileOperation32(ref SHFILEOPSTRUCT32 lpFileOp);

        public ShellFileOperation()
        {
            // Deleted files go to the recycle bin unless the caller sets other flags.
            this.OperationFlags = ShellFileOperationFlags.FOF_ALLOWUNDO;
        }

        public FileOperations Operation { get; set; }

        public ShellFileOperationFlags OperationFlags { get; set; }

        /// <summary>
        /// Title of the progress dialog; when set, the dialog shows it in place of file names.
        /// </summary>
        public string ProgressTitle { get; set; }

        public string[] SourceFiles { get; set; }

        /// <summary>
        /// One target folder for all sources, or one target path per source.
        /// </summary>
        public string[] DestFiles { get; set; }

        /// <summary>
        /// Runs the operation and waits for it.
        /// </summary>
        /// <returns>True when it succeeded and the user did not cancel any part of it.</returns>
        public bool DoOperation()
        {
            string from = ToMultiString(this.SourceFiles);
            string to = ToMultiString(this.DestFiles);
            ShellFileOperationFlags flags = this.OperationFlags;

            if (this.DestFiles != null && this.DestFiles.Length > 1)
            {
                flags |= ShellFileOperationFlags.FOF_MULTIDESTFILES;
            }

            if (this.ProgressTitle != null)
            {
                flags |= ShellFileOperationFlags.FOF_SIMPLEPROGRESS;
            }

            int result;
            bool aborted;
            if (IntPtr.Size == 4)
            {
                var op = new SHFILEOPSTRUCT32 { wFunc = this.Operation, pFrom = from, pTo = to, fFlags = flags, lpszProgressTitle = this.ProgressTitle };
                result = SHFileOperation32(ref op);
                aborted = op.fAnyOperationsAborted != 0;
            }
            else
            {
                var op = new SHFILEOPSTRUCT { wFunc = this.Operation, pFrom = from, pTo = to, fFlags = flags, lpszProgressTitle = this.ProgressTitle };
                result = SHFileOperation(ref op);
                aborted = op.fAnyOperationsAborted != 0;
            }

            return result == 0 && !aborted;
        }

        /// <summary>
        /// The shell's list form: each path ends with a null, and the list with a second one. Null
        /// entries are left out.
        /// </summary>
        private static string ToMultiString(string[] paths)
        {
            if (paths == null)
            {
                return null;
            }

            var text = new System.Text.StringBuilder();
            foreach (string path in paths)
            {
                if (path != null)
                {
                    text.Append(path).Append('\0');
                }
            }

            return text.Append('\0').ToString();
        }
    }
}
