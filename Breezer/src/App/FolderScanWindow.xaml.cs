/*
 * Indexes a folder tree on a background task: each file with a supported extension is looked up in
 * the database, and each folder's distinct tags go as one indented line into a log that the UI
 * thread copies into the log box. Progress reaches the status text through dispatcher posts.
 * Folder must be set before Loaded, where _load reads it once. Closing is refused until the task
 * ends, and the cancel button signals the token before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.IO;
using Ixnerix.Shared;
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
namespace App
{
    /// <summary>
    /// Scans a folder and reports the tags found in its files.
    /// </summary>
    public sealed partial class FolderScanWindow : Window
    {
        private int _counterFiles;
        private int _counterTags;
        private long _sizeInBytes;
        /// <summary>
        /// Built by the worker and read by the UI thread; once the task has started, every access
        /// holds a lock on this instance.
        /// </summary>
        private StringBuilder _txb = new StringBuilder();
        private CancellationToken _ct;
        private Task _oTask;
        private CancellationTokenSource _oTaskCancelationSource;
        private bool _isError = false;
        /// <summary>
        /// Current recursion depth in _loadFolder; the root folder is logged at depth one.
        /// </summary>
        private int _iPadding = 0;

        /// <summary>
        /// Defines the Folder dependency property.
        /// </summary>
        public static readonly DependencyProperty FolderProperty =
            DependencyProperty.Register(
            StringTable.dz(-1674154867),
            typeof(string),
            typeof(FolderScanWindow),
            new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets a value representing the Folder property.
        /// The folder which will have is content (including S.F.) indexed.
        /// </summary>
        public string Folder
        {
            get { return (string)GetValue(FolderProperty); }
            set { SetValue(FolderProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of FolderScanWindow class.
        /// </summary>
        public FolderScanWindow()
        {
            this.InitializeComponent();
        }

        void _loaded(object sender, RoutedEventArgs e)
        {
            // In the designer no scan starts and no handlers are attached.
            if (DesignerDetector.IsDesignMode)
                return;

            _attachEvents();

            // The token source must exist before _load, which hands its token to the task.
            _oTaskCancelationSource = new CancellationTokenSource();
            _ct = _oTaskCancelationSource.Token;

            _load();

            if (SharedMethods.IsVistaOrHigher)
                Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance.SetProgressState(Microsoft.WindowsAPICodePack.Taskbar.TaskbarProgressBarState.Indeterminate);
        }

        void _attachEvents()
        {
            this.Closing += new CancelEventHandler(_closing);
            this.cancelButton.Click += new RoutedEventHandler(_cancel);
            this.Closed += new EventHandler(_closed);
            this.copyButton.Click += new RoutedEventHandler(_btnCopyLog_Click);
        }

        void _btnCopyLog_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(this.logBox.Text);
            ServiceLocator.GetUIService().ShowInfoBox(StringTable.dz(-1674139760), new object[0]);
        }

        void _closed(object sender, EventArgs e)
        {
            _sharedCounter--;

            if (SharedMethods.IsVistaOrHigher)
                Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance.SetProgressState(Microsoft.WindowsAPICodePack.Taskbar.TaskbarProgressBarState.Normal);
        }

        void _cancel(object sender, RoutedEventArgs e)
        {
            // The worker stops at its next per-file check; until the task has ended, _closing
            // turns this Close back, so the window stays open.
            _oTaskCancelationSource.Cancel();
            this.Close();
        }

        void _closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while the scan is still running. The user then sees the summary
            // text and the cancel button instead.
            if (!_oTask.IsCompleted)
            {
                e.Cancel = true;

                this.summaryText.Text = StringTable.dz(-1674154818);
                this.cancelButton.Visibility = Visibility.Visible;
            }
        }

        static int _sharedCounter = 0;

        private void _load()
        {
            string folder = Folder;

            _txb.AppendLine(StringTable.dz(-1674139730) + folder);
            _txb.AppendLine(StringTable.dz(-1674139712) + DateTime.Now);
            _txb.AppendLine(StringTable.dz(-1674139652));
            _txb.AppendLine();

            // If the token is already cancelled when StartNew runs, the delegate never executes.
            _oTask = Task.Factory.StartNew(() =>
            {
                _loadFolder(new DirectoryInfo(folder));
            }, _ct);

            _oTask.ContinueWith((o) =>
            {
            },
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void _loadFolder(DirectoryInfo d)
        {
            // Replaces the status text; the file count is boxed into the params array now, not
            // when the UI thread formats it.
            this._updateUI(StringTable.dz(-1674140656), SharedMethods.TruncatePath(d.FullName, 80), _counterFiles);

            _iPadding++;

            try
            {
                List<Tag> tagsFolder = new List<Tag>();
                FileInfo[] arrFiles = d.GetFiles();

                for (int i = 0; i < arrFiles.Length; i++)
                {
                    FileInfo fi = arrFiles[i];

                    // Returning from inside the try means neither this folder's log line nor its
                    // subfolders are written.
                    if (_ct.IsCancellationRequested)
                        return;

                    if (Context.Settings.SupportedExtensions.Contains(fi.Extension))
                    {
                        try
                        {
                            _counterFiles++;
                            _sizeInBytes += fi.Length;
                            this._appendUI(StringTable.dz(-1674154715), _counterFiles, _counterTags, SharedMethods.SizeToString(_sizeInBytes));

                            FileSystemItemShadow fsi = ServiceLocator.GetDatabase().GetOrCreateFileShadow(d.FullName, fi.Name);

                            // Contains uses Tag's equality, so a tag found on several files is
                            // listed once for the folder.
                            foreach (Tag tag in fsi.Tags)
                                if (!tagsFolder.Contains(tag))
                                    tagsFolder.Add(tag);
                        }
                        catch (Exception ex)
                        {
                            // A failing file is reported in the status text and flagged, and the
                            // loop moves on.
                            this._updateUI(StringTable.dz(-1674154663), ex.Message);
                            _isError = true;
                        }
                    }
                }

                // The UI thread reads the log while it grows, so both hold its lock.
                lock (_txb)
                {
                    // One padding string per level, so a subfolder of the root gets two.
                    for (int i = 0; i < _iPadding; i++)
                        _txb.AppendFormat(StringTable.dz(-1674140637));

                    if (tagsFolder.Count == 0)
                    {
                        _txb.AppendFormat(StringTable.dz(-1674140631), d.Name);
                    }
                    else
                    {
                        _txb.AppendFormat(StringTable.dz(-1674140605), d.Name);
                        foreach (Tag tag in tagsFolder)
                            _txb.AppendFormat(StringTable.dz(-1674140556), tag.Name);
                    }

                    // Trims the last two characters just appended before the line ends; the check
                    // keeps Remove off a near-empty log.
                    if (_txb.Length > 2)
                        _txb.Remove(_txb.Length - 2, 2);

                    _txb.AppendLine();
                }

                // The post does not wait, so the worker carries on while the UI copies the log.
                Dispatcher.BeginInvoke((Action)_Dispatcher_output);
            }
            catch
            {
                // If listing the files throws, for example on a folder without access, nothing is
                // logged for it and its subfolders are skipped.
                return;
            }

            // Recursion!
            foreach (DirectoryInfo folder in d.GetDirectories())
                this._loadFolder(folder);

            // Subfolders are walked depth first, so each one's line follows its parent's; this
            // restores the depth afterwards.
            _iPadding--;
        }

        void _Dispatcher_output()
        {
            // The lock keeps the copy from being taken midway through a folder's line.
            lock (_txb)
                this.logBox.Text = _txb.ToString();
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="args">The args.</param>
        private void _updateUI(string header, params object[] args)
        {
            Dispatcher.BeginInvoke((Action)delegate
            {               
                this.statusText.Text = string.Format(header, args);
            });
        }

        /// <summary>
        /// Appends the UI.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="args">The args.</param>
        private void _appendUI(string header, params object[] args)
        {
            Dispatcher.BeginInvoke((Action)delegate
            {
                // Appends to the text set by the last _updateUI, so a folder's line is followed by
                // a running tally per counted file.
                this.statusText.Text += string.Format(header, args);
            });
        }
    }
}
