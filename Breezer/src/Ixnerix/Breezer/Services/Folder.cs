/*
 * A directory entry that tracks the loading of its children through the IsLoading, IsCancelled,
 * IsLoaded and HasErrors flags, all dependency properties defaulting to false. For a folder, Path
 * holds the full directory path itself, so FullName, FileName, Exists and ToString all work from
 * Path alone. Name is only the last segment, derived in the path constructor. Setting IsLoaded
 * through the property also raises IsLoadedChanged for listeners outside the binding system.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Ixnerix.Shared;

namespace Ixnerix.Breezer.Services
{
    [Serializable]
    public class Folder : FileSystemItem
    {
        public static readonly DependencyProperty ShowIconProperty = DependencyProperty.Register("ShowIcon", typeof(bool), typeof(Folder), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool),
            typeof(Folder), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCancelledProperty = DependencyProperty.Register("IsCancelled", typeof(bool),
            typeof(Folder), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsLoadedProperty = DependencyProperty.Register("IsLoaded", typeof(bool),
            typeof(Folder), new UIPropertyMetadata(false));
        public static readonly DependencyProperty HasErrorsProperty = DependencyProperty.Register("HasErrors", typeof(bool),
            typeof(Folder), new UIPropertyMetadata(false));

        #region Properties

        public bool ShowIcon
        {
            get { return (bool)GetValue(ShowIconProperty); }
            set { SetValue(ShowIconProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public bool IsCancelled
        {
            get { return (bool)GetValue(IsCancelledProperty); }
            set { SetValue(IsCancelledProperty, value); }
        }

        public bool IsLoaded
        {
            get { return (bool)GetValue(IsLoadedProperty); }
            set
            {
                SetValue(IsLoadedProperty, value);
                // The event fires on every assignment through this setter, even when the value is
                // unchanged; a value set via SetValue or a binding does not raise it.
                var handler = isLoadedChangedHandler;
                if (handler != null)
                    handler.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set when loading the folder's children failed.
        /// </summary>
        public bool HasErrors
        {
            get { return (bool)GetValue(HasErrorsProperty); }
            set { SetValue(HasErrorsProperty, value); }
        }

        public override String FullName
        {
            // Replaces the base's Path-plus-Name combination, since Path is already the full
            // directory path.
            get { return Path; }
        }

        public override bool Exists
        {
            // Checks only for a directory, so a file at the same path makes this false.
            get { return Directory.Exists(Path); }
        }

        public String FileName
        {
            get { return Path; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Private backing delegate for IsLoadedChanged; the explicit accessors below add and
        /// remove handlers on it.
        /// </summary>
        event EventHandler isLoadedChangedHandler;
        public event EventHandler IsLoadedChanged
        {
            add { isLoadedChangedHandler += value; }
            remove { isLoadedChangedHandler -= value; }
        }

        #endregion

        #region ctor

        public Folder() 
            : base()
        {
        }

        public Folder(string path) 
            :this()
        {
            Path = path;
            // Example: "C:\Music\Live" gives Name "Live"; a path ending in a separator, or a drive
            // root, gives an empty Name.
            Name = System.IO.Path.GetFileName(path);
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return Path;
        }

        #endregion
    }
}
