/*
 * Static wrappers that add a path to, or clear, the Windows shell's recent-documents list.
 */
using System;

namespace Ixnerix.Shared.Shell
{
    public class ShellAddRecent
    {
        public static void AddToList(string path)
        {
            // The flag 3 equals SHARD_PATHW below, so the path is passed as a Unicode string.
            ShellApi.SHAddToRecentDocs(3, path);
        }

        public static void ClearList()
        {
            ShellApi.SHAddToRecentDocs(1, IntPtr.Zero);
        }
            
        public enum ShellAddRecentDocs
        {
            SHARD_PIDL = 0x00000001,
            SHARD_PATHA = 0x00000002,
            SHARD_PATHW = 0x00000003
        }
    }
}
