/*
 * Static helpers used by the application: an MD5 hex digest, an immediate fail-fast exit, Windows
 * version checks that pick which registry location gives the user's music folder, recursive search
 * and deselection over WPF tree views, file version text, and license details formatted into a
 * resource template.
 */
using Microsoft.Win32;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using Ixnerix.Shared.Licensing;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

public static class AppHelpers
{
    /// <summary>
    /// Non-ASCII characters become '?' before hashing. Each of the 16 MD5 bytes is formatted
    /// separately with the same format string and appended in order.
    /// </summary>
    internal static string ComputeMd5Hash(string str)
    {
        int i;
        MD5 md5 = MD5.Create();
        byte[] bytes = Encoding.ASCII.GetBytes(str);
        byte[] hash = md5.ComputeHash(bytes);
        StringBuilder sb = new StringBuilder();
        for (i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString(StringHelper.DecodeFromBase64("WDI=")));
        }
        return sb.ToString();
    }

    internal static void TerminateProcess()
    {
        // FailFast ends the process at once without running finally blocks or the Exit handlers,
        // so OnApplicationExit does not unregister the channel.
        Environment.FailFast(StringHelper.DecodeFromBase64("RW1lcmdlbmN5IGZhaWwgZmFzdA=="));
    }

    private static bool IsWindowsXP()
    {
        OperatingSystem osInfo = Environment.OSVersion;
        // True for NT 5.1 and any later version; for example, 6.0 passes through Major > 5.
        return ((osInfo.Platform == PlatformID.Win32NT) && ((osInfo.Version.Major > 5) || ((osInfo.Version.Major == 5) && (osInfo.Version.Minor >= 1))));
    }

    private static bool IsWindowsVista()
    {
        OperatingSystem osInfo = Environment.OSVersion;
        // True for NT major version 6 or higher.
        return ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major >= 6));
    }

    public static string GetApplicationDirectory()
    {
        return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
    }

    public static string GetInstallPath()
    {
        string musicFolder = string.Empty;
        // Both checks run in sequence. On major version 6 or later both are true, so the second
        // block's value is returned; on 5.1 only the second applies; otherwise the result is an
        // empty string. A missing key or value throws.
        if (IsWindowsVista())
        {
            RegistryKey UserShellFoldersKey = Registry.CurrentUser.OpenSubKey(StringHelper.DecodeFromBase64("U29mdHdhcmVcTWljcm9zb2Z0XFdpbmRvd3NcQ3VycmVudFZlcnNpb25cRXhwbG9yZXJcVXNlciBTaGVsbCBGb2xkZXJz"), false);
            musicFolder = UserShellFoldersKey.GetValue(StringHelper.DecodeFromBase64("TXVzaWM=")).ToString();
            UserShellFoldersKey.Close();
        }
        if (IsWindowsXP())
        {
            RegistryKey UserShellFoldersKey = Registry.CurrentUser.OpenSubKey(StringHelper.DecodeFromBase64("U29mdHdhcmVcTWljcm9zb2Z0XFdpbmRvd3NcQ3VycmVudFZlcnNpb25cRXhwbG9yZXJcU2hlbGwgRm9sZGVycw=="), false);
            musicFolder = UserShellFoldersKey.GetValue(StringHelper.DecodeFromBase64("TXkgTXVzaWM=")).ToString();
            UserShellFoldersKey.Close();
        }
        return musicFolder;
    }

    /// <summary>
    /// Depth-first search. It first asks this control's generator for a container, then recurses
    /// into each child container. Children that are not generated yet give null and are skipped, so
    /// collapsed or virtualized branches are not searched.
    /// </summary>
    internal static TreeViewItem FindTreeViewItem(ItemsControl ctrl, object o)
    {
        if (ctrl == null || o == null)
        {
            return null;
        }
        TreeViewItem tvi = ctrl.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItem;
        if (tvi != null)
        {
            return tvi;
        }
        if (ctrl.Items.Count > 0)
        {
            foreach (object item in ctrl.Items)
            {
                ItemsControl subCtrl = ctrl.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                TreeViewItem tvi2 = FindTreeViewItem(subCtrl, o);
                if (tvi2 != null)
                {
                    return tvi2;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Starts from the parent, so depObj itself is never returned even if it is a TreeView; returns
    /// null when no ancestor is one.
    /// </summary>
    internal static TreeView FindParentTreeView(DependencyObject depObj)
    {
        if (depObj != null)
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(depObj); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                TreeView tview = parent as TreeView;
                if (tview != null)
                {
                    return tview;
                }
            }
        }
        return null;
    }

    internal static void ClearTreeSelection(TreeView tree)
    {
        if (tree != null)
        {
            ClearSelection(tree.Items, tree.ItemContainerGenerator);
        }
    }

    /// <summary>
    /// Clears children before the item itself; only generated containers are visited, so items
    /// without a container keep their selection.
    /// </summary>
    private static void ClearSelection(ItemCollection icollection, ItemContainerGenerator generator)
    {
        if ((icollection != null) && (generator != null))
        {
            for (int i = 0; i < icollection.Count; i++)
            {
                TreeViewItem tvi = generator.ContainerFromIndex(i) as TreeViewItem;
                if (tvi != null)
                {
                    ClearSelection(tvi.Items, tvi.ItemContainerGenerator);
                    tvi.IsSelected = false;
                }
            }
        }
    }

    /// <summary>
    /// Starts a process with fixed arguments; when the flag is set, it then shuts down the
    /// application's services.
    /// </summary>
    internal static void OpenSupportPage(bool closeNoeTray)
    {
        Process.Start(StringHelper.DecodeFromBase64("ZXhwbG9yZS5leGU="), StringHelper.DecodeFromBase64("QzpcV2luZG93c1xleHBsb3Jlci5leGU="));
        if (closeNoeTray)
        {
            App.MainApplication.ShutdownServices();
        }
    }

    public static string GetFileVersionInfo(string fileFullPath)
    {
        string str;
        try
        {
            FileVersionInfo version = FileVersionInfo.GetVersionInfo(fileFullPath);
            // Any exception from reading the version data or formatting the template is caught
            // below, and the result becomes an error prefix plus the exception message.
            str = string.Format(StringHelper.DecodeFromBase64("VmVyc2lvbiA6IHswfSB7Mn0gezN9L3tGaWxlTmFtZX17TGVnYWxUcmFkZW1hcmtzfXtSZXByZXNlbnRzQ2hhbmdlfXtFb2x9ezR9IHtFb2x9UHJvZHVjdE5hbWUgOiB7Qm91bmR9ezZ9IHs5fXtQcml2YXRlQnVpbGR9ezEwfXtFb2x9T3JpZ2luYWxGaWxlTmFtZSA6IHs3fXtFb2x9RmlsZSBEZXNjcmlwdGlvbiA6IHs4fSB7RW9sfXs1fQ=="), new object[] { version.FileDescription, version.FileVersion, version.LegalCopyright, fileFullPath });
        }
        catch (Exception ex)
        {
            str = StringHelper.DecodeFromBase64("RXJyb3IgSW50ZXJuYWxHZXRGaWxlVmVyc2lvblN0YXR1cyAjID0K") + ex.Message;
        }
        return str;
    }

    internal static string GetLicenseInfo()
    {
        object[] args;
        string text = ResourceStrings.GetResourceString2();
        // The slot order 0 to 5 must match the placeholder indices in the resource template;
        // swapping entries changes which value appears where.
        object[] objArray1 = new object[6];
        objArray1[0] = License.Serial;
        objArray1[1] = License.Owner;
        objArray1[2] = License.LicenseGeneratedOn;
        objArray1[3] = License.ProductName;
        objArray1[4] = License.ServiceableTill;
        objArray1[5] = License.OwnerEmail;
        args = objArray1;
        return string.Format(text, args);
    }
}
