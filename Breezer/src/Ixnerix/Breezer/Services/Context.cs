using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Ixnerix.Breezer.AudioKernel;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// The program's shared state, created by ServiceLocator.Initialize: the settings, the player,
    /// and what the user is looking at (folder, tags, file list, current file).
    /// </summary>
    public class Context : DependencyObject
    {
        #region Static state

        public static readonly DependencyProperty CurrentFileProperty = DependencyProperty.Register("CurrentFile", typeof(MediaFile), typeof(Context), new UIPropertyMetadata(null, OnCurrentFileChanged));
        public static readonly DependencyProperty CurrentFolderProperty = DependencyProperty.Register("CurrentFolder", typeof(Folder), typeof(Context), new UIPropertyMetadata(null, OnCurrentFolderChanged));
        public static readonly DependencyProperty CurrentFolderPathProperty = DependencyProperty.Register("CurrentFolderPath", typeof(string), typeof(Context), new UIPropertyMetadata(string.Empty, OnCurrentFolderPathChanged));

        private static AudioPlayer player;

        /// <summary>
        /// The user settings.
        /// </summary>
        public static Properties.Settings Settings
        {
            get { return Properties.Settings.Default; }
        }

        /// <summary>
        /// The branding of this edition (product name, window title, links).
        /// </summary>
        internal static Ixnerix.Breezer.Settings.Branding BrandingOptions
        {
            get { return Ixnerix.Breezer.Settings.Branding.Default; }
        }

        /// <summary>
        /// The network shaping options of folder scans.
        /// </summary>
        internal static Ixnerix.Breezer.Settings.NetworkShaping NetworkShapingOptions
        {
            get { return Ixnerix.Breezer.Settings.NetworkShaping.Default; }
        }

        /// <summary>
        /// The program's player; it is created on first use with the audio settings applied.
        /// </summary>
        public static AudioPlayer Player
        {
            get
            {
                if (player == null)
                {
                    player = new AudioPlayer("Breezer");
                    ConfigureExternalSettings();
                    player.InitializeVisualizationEngine();
                }
                return player;
            }
        }

        /// <summary>
        /// The look the program runs with.
        /// </summary>
        public static class Css
        {
            public static string SkinName
            {
                get { return "Default"; }
            }
        }

        /// <summary>
        /// Applies the audio settings to the player; a driver the player refuses leaves its
        /// current driver in place.
        /// </summary>
        public static void ConfigureExternalSettings()
        {
            AudioPlayer target = Player;
            target.RequestedLatency = Settings.RequestedLatency;
            target.LastAsioDriverUsed = Settings.LastAsioDriverUsed;
            target.UseWaspiEventSync = Settings.UseWaspiEventSync;
            target.EnableWaspiExclusiveMode = Settings.EnableWaspiExclusiveMode;
            target.TryToKeepRepeatRangeOnFileLoad = Settings.TryToKeepRepeatRangeOnFileLoad;
            target.ReuseSoundDevice = Settings.ReuseSoundDevice;
            target.Volume = Settings.PlaybackVolume;
            try
            {
                target.AudioDriver = Settings.AudioDriver;
            }
            catch (ApplicationException)
            {
                Settings.AudioDriver = target.AudioDriver;
            }
        }

        #endregion

        #region Fields

        private readonly ObservableCollection<FileSystemItem> currentFileView = new ObservableCollection<FileSystemItem>();
        private readonly ObservableCollection<Tag> currentTags = new ObservableCollection<Tag>();
        private readonly DispatcherTimer drivesTimer;
        private Tag currentTag;
        private string drivesSignature;
        private bool batchPlaying;

        #endregion

        public Context()
        {
            Synchronizer.Dispatcher = Dispatcher;
            this.drivesSignature = GetDrivesSignature();
            this.drivesTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(3) };
            this.drivesTimer.Tick += (sender, e) =>
            {
                string signature = GetDrivesSignature();
                if (signature == drivesSignature) return;
                drivesSignature = signature;
                var handler = SystemDrivesListChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            };
            this.drivesTimer.Start();
        }

        #region Events

        public event EventHandler CurrentFolderChanged;
        public event EventHandler CurrentFileChanged;
        public event EventHandler BatchPlayerStarted;
        public event EventHandler BatchPlayerStopped;
        public event EventHandler SystemDrivesListChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The items the file list shows.
        /// </summary>
        public ObservableCollection<FileSystemItem> CurrentFileView
        {
            get { return currentFileView; }
        }

        /// <summary>
        /// The tags the view is filtered by.
        /// </summary>
        public ObservableCollection<Tag> CurrentTags
        {
            get { return currentTags; }
        }

        /// <summary>
        /// The tag selected in the tag library.
        /// </summary>
        public Tag CurrentTag
        {
            get { return currentTag; }
            set { currentTag = value; }
        }

        /// <summary>
        /// The folder the user browses; setting it also sets CurrentFolderPath.
        /// </summary>
        public Folder CurrentFolder
        {
            get { return (Folder)GetValue(CurrentFolderProperty); }
            set { SetValue(CurrentFolderProperty, value); }
        }

        /// <summary>
        /// The path of the current folder; setting a new path makes a folder for it.
        /// </summary>
        public string CurrentFolderPath
        {
            get { return (string)GetValue(CurrentFolderPathProperty); }
            set { SetValue(CurrentFolderPathProperty, value); }
        }

        /// <summary>
        /// The file the player and the file panels follow.
        /// </summary>
        public MediaFile CurrentFile
        {
            get { return (MediaFile)GetValue(CurrentFileProperty); }
            set { SetValue(CurrentFileProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the new current file into the player; it starts playing when files are
        /// previewed on selection.
        /// </summary>
        private static void OnCurrentFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = (Context)d;
            var media = e.NewValue as MediaFile;
            if (media != null && !context.batchPlaying)
            {
                Player.Load(media, Settings.PreviewOnFileSelection);
                if (Settings.PreviewOnFileSelection)
                    Player.Play();
            }
            var handler = context.CurrentFileChanged;
            if (handler != null) handler(d, EventArgs.Empty);
        }

        private static void OnCurrentFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = (Context)d;
            var folder = e.NewValue as Folder;
            if (folder != null && context.CurrentFolderPath != folder.Path)
                context.CurrentFolderPath = folder.Path;
            if (folder != null && !string.IsNullOrEmpty(folder.Path))
                Settings.LastFolderPath = folder.Path;
            var handler = context.CurrentFolderChanged;
            if (handler != null) handler(d, EventArgs.Empty);
        }

        private static void OnCurrentFolderPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var context = (Context)d;
            string path = e.NewValue as string;
            Folder folder = context.CurrentFolder;
            if (folder == null || folder.Path != path)
                context.CurrentFolder = string.IsNullOrEmpty(path) ? null : new Folder(path);
        }

        private static string GetDrivesSignature()
        {
            try
            {
                return string.Join("|", DriveInfo.GetDrives().Select(drive => drive.Name));
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Brings back the folder the user browsed last, when it still exists.
        /// </summary>
        public void RestoreSettings()
        {
            string path = Settings.LastFolderPath;
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                CurrentFolderPath = path;
        }

        /// <summary>
        /// Called on every user action; it ends a running batch play.
        /// </summary>
        public void SignalUserInteraction()
        {
            if (batchPlaying)
                StopBatchPlayer();
        }

        /// <summary>
        /// Makes the next media file of the view the current file; returns false at the end.
        /// </summary>
        public bool MoveNext()
        {
            return MoveBy(1);
        }

        /// <summary>
        /// Makes the previous media file of the view the current file; returns false at the start.
        /// </summary>
        public bool MovePrevious()
        {
            return MoveBy(-1);
        }

        private bool MoveBy(int step)
        {
            int index = CurrentFile == null ? (step > 0 ? -1 : currentFileView.Count) : currentFileView.IndexOf(CurrentFile);
            for (int i = index + step; i >= 0 && i < currentFileView.Count; i += step)
            {
                var media = currentFileView[i] as MediaFile;
                if (media != null)
                {
                    CurrentFile = media;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Plays every media file of the view in turn, from the current file on.
        /// </summary>
        public void StartBatchPlayOnCurrentView()
        {
            if (batchPlaying) return;
            batchPlaying = true;
            if (CurrentFile == null && !MoveNext())
            {
                batchPlaying = false;
                return;
            }
            Player.PlaybackStopped += OnBatchPlaybackStopped;
            var handler = BatchPlayerStarted;
            if (handler != null) handler(this, EventArgs.Empty);
            Player.Load(CurrentFile, true);
            Player.Play();
        }

        /// <summary>
        /// Ends the batch play and stops the player.
        /// </summary>
        public void StopBatchPlayer()
        {
            if (!batchPlaying) return;
            batchPlaying = false;
            Player.PlaybackStopped -= OnBatchPlaybackStopped;
            Player.Stop(true);
            var handler = BatchPlayerStopped;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnBatchPlaybackStopped(object sender, PlayerEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A stop raised by loading the next file finds the player playing again.
                if (!batchPlaying || Player.IsPlaying) return;
                if (MoveNext())
                {
                    Player.Load(CurrentFile, true);
                    Player.Play();
                }
                else
                    StopBatchPlayer();
            }));
        }

        #endregion
    }
}
