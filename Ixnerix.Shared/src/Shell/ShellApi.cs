using System;
using System.Runtime.InteropServices;

namespace Ixnerix.Shared.Shell
{
    /// <summary>
    /// Windows shell declarations (shell32, shlwapi) used by the shell wrappers.
    /// </summary>
    public static class ShellApi
    {
        /// <summary>
        /// A display name the shell hands back, as a pointer, an offset or a buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STRRET
        {
            public uint uType;
            public STRRETData data;
        }

        [StructLayout(LayoutKind.Explicit, Size = 260)]
        public struct STRRETData
        {
            [FieldOffset(0)]
            public IntPtr pOleStr;
            [FieldOffset(0)]
            public uint uOffset;
        }

        /// <summary>
        /// IShellFolder.GetDisplayNameOf flags.
        /// </summary>
        [Flags]
        public enum SHGDN : uint
        {
            FORPARSING = 0x8000
        }

        /// <summary>
        /// IShellFolder.GetAttributesOf attributes.
        /// </summary>
        [Flags]
        public enum SFGAOF : uint
        {
            FOLDER = 0x20000000
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBSTR(ref STRRET pstr, IntPtr pidl, [MarshalAs(UnmanagedType.BStr)] out string pbstr);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern void SHAddToRecentDocs(uint uFlags, string pv);

        [DllImport("shell32.dll")]
        public static extern void SHAddToRecentDocs(uint uFlags, IntPtr pv);

        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IShellFolder ppshf);
    }
}
