using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    public sealed partial class FileBrowserView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Lazy expression which will return an IEnumerable of all FileSystemItems which are selected in the filelist
        /// </summary>
        private IEnumerable<Ixnerix.Breezer.Services.FileSystemItem> SelectedFileSystemItems
        {
            // Entries that are not FileSystemItem come out as null rather than being skipped, so
            // callers must check.
            get
            {
                // Runs each time the sequence is enumerated, so it reflects the selection at that
                // moment.
                foreach (var v in ((System.Windows.Controls.ListBox)fileList).SelectedItems)
                    yield return v as Ixnerix.Breezer.Services.FileSystemItem;
            }
        }
    }
}
