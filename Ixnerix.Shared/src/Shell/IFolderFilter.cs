using System;
using System.Runtime.InteropServices;

namespace Ixnerix.Shared.Shell
{
    /// <summary>
    /// Lets a shell browse dialog ask which items it shows.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("9CC22886-DC8E-11d2-B1D0-00C04F8EEB3E")]
    public interface IFolderFilter
    {
        [PreserveSig]
        int ShouldShow([MarshalAs(UnmanagedType.IUnknown)] object psf, IntPtr pidlFolder, IntPtr pidlItem);

        [PreserveSig]
        int GetEnumFlags([MarshalAs(UnmanagedType.IUnknown)] object psf, IntPtr pidlFolder, IntPtr phwnd, out uint pgrfFlags);
    }
}
