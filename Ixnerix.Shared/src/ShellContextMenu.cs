using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ixnerix.Shared.Shell;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Shows the Windows Explorer context menu of files or folders and runs the command the user
    /// picks. The items must share one parent folder, that of the first. Submenus that the shell fills on demand
    /// (Send to, Open with) are not served.
    /// </summary>
    public class ShellContextMenu : NativeWindow
    {
        /// <summary>
        /// The shell numbers its commands from CMD_FIRST up to CMD_LAST. TrackPopupMenuEx returns 0
        /// when nothing is picked, so the range starts at 1 to keep 0 free.
        /// </summary>
        private const uint CMD_FIRST = 1;
        private const uint CMD_LAST = 30000;
        private const uint CMF_EXPLORE = 0x00000004;
        private const uint TPM_RETURNCMD = 0x0100;
        private const int SW_SHOWNORMAL = 1;

        /// <summary>
        /// These are not readonly because they are passed by ref, which C# refuses for a readonly
        /// static field outside the static constructor.
        /// </summary>
        private static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");
        private static Guid IID_IContextMenu = new Guid("000214E4-0000-0000-C000-000000000046");

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214E4-0000-0000-C000-000000000046")]
        private interface IContextMenu
        {
            [PreserveSig]
            int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);

            [PreserveSig]
            int InvokeCommand(ref CMINVOKECOMMANDINFO pici);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct CMINVOKECOMMANDINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public IntPtr lpVerb;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public uint dwHotKey;
            public IntPtr hIcon;
        }

        [DllImport("shell32.dll")]
        private static extern int SHBindToParent(IntPtr pidl, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv, out IntPtr ppidlLast);

        [DllImport("user32.dll")]
        private static extern IntPtr CreatePopupMenu();

        [DllImport("user32.dll")]
        private static extern bool DestroyMenu(IntPtr hMenu);

        [DllImport("user32.dll")]
        private static extern uint TrackPopupMenuEx(IntPtr hmenu, uint flags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        public ShellContextMenu()
        {
            // The menu needs a window of this thread to report to.
            this.CreateHandle(new CreateParams());
        }

        /// <summary>
        /// Shows the menu of <paramref name="items"/> at a screen point.
        /// </summary>
        public void ShowContextMenu(DirectoryInfo[] items, System.Drawing.Point pointScreen)
        {
            IShellFolder desktop;
            Marshal.ThrowExceptionForHR(ShellApi.SHGetDesktopFolder(out desktop));

            IShellFolder parent = null;
            IContextMenu menu = null;
            // The shell allocates each full PIDL, and the finally block frees it. pidls[i] points
            // inside fullPidls[i], so it is never freed on its own and is only valid while the
            // full one lives.
            IntPtr[] fullPidls = new IntPtr[items.Length];
            IntPtr[] pidls = new IntPtr[items.Length];
            IntPtr hMenu = IntPtr.Zero;

            try
            {
                for (int i = 0; i < items.Length; i++)
                {
                    fullPidls[i] = ParseName(desktop, items[i].FullName);

                    // Each item as the last part of its path under its parent; the first parent serves all.
                    object folder;
                    Marshal.ThrowExceptionForHR(SHBindToParent(fullPidls[i], ref IID_IShellFolder, out folder, out pidls[i]));
                    if (parent == null)
                        parent = (IShellFolder)folder;
                    else
                        Marshal.ReleaseComObject(folder);
                }

                object ui;
                // With no items, parent is still null here and this call throws a
                // NullReferenceException.
                Marshal.ThrowExceptionForHR(parent.GetUIObjectOf(this.Handle, (uint)pidls.Length, pidls, ref IID_IContextMenu, IntPtr.Zero, out ui));
                menu = (IContextMenu)ui;

                hMenu = CreatePopupMenu();
                menu.QueryContextMenu(hMenu, 0, CMD_FIRST, CMD_LAST, CMF_EXPLORE);

                // TPM_RETURNCMD makes the call return the chosen id, or 0, instead of posting
                // WM_COMMAND to the window.
                uint selected = TrackPopupMenuEx(hMenu, TPM_RETURNCMD, pointScreen.X, pointScreen.Y, this.Handle, IntPtr.Zero);
                if (selected >= CMD_FIRST)
                {
                    var invoke = new CMINVOKECOMMANDINFO
                    {
                        cbSize = Marshal.SizeOf(typeof(CMINVOKECOMMANDINFO)),
                        hwnd = this.Handle,
                        lpVerb = (IntPtr)(selected - CMD_FIRST),
                        lpDirectory = items[0].Parent != null ? items[0].Parent.FullName : null,
                        nShow = SW_SHOWNORMAL
                    };
                    Marshal.ThrowExceptionForHR(menu.InvokeCommand(ref invoke));
                }
            }
            finally
            {
                // This runs whether or not a command was picked or an HRESULT threw. A PIDL slot
                // still zero was never parsed.
                if (hMenu != IntPtr.Zero) DestroyMenu(hMenu);
                foreach (IntPtr pidl in fullPidls) if (pidl != IntPtr.Zero) Marshal.FreeCoTaskMem(pidl);
                if (menu != null) Marshal.ReleaseComObject(menu);
                if (parent != null) Marshal.ReleaseComObject(parent);
                Marshal.ReleaseComObject(desktop);
            }
        }

        /// <summary>
        /// Returns the PIDL of a full path relative to the folder. The caller owns it and frees it
        /// with Marshal.FreeCoTaskMem.
        /// </summary>
        private static IntPtr ParseName(IShellFolder folder, string name)
        {
            uint eaten = 0, attributes = 0;
            IntPtr pidl;
            Marshal.ThrowExceptionForHR(folder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, name, ref eaten, out pidl, ref attributes));
            return pidl;
        }
    }
}
