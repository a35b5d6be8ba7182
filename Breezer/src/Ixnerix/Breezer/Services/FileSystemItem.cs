/*
 * Base for files and folders shown in the UI. Path, name and timestamps live in dependency
 * properties, while an optional database record, the shadow, holds the rating. Changes tied to
 * that record are announced through INotifyPropertyChanged rather than the dependency-property
 * system, so SetShadow and the Rating setter raise them by hand. Name, Path, Modified and Created
 * pass each read and write through Dispatch, whereas ParentFolder and the record-backed members do
 * not. Subclasses refine FullName, Exists and Color.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Media;

namespace Ixnerix.Breezer.Services
{
    [Serializable]
    public class FileSystemItem : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized item has no record and Rating reads -1
        /// until SetShadow is called again.
        /// </summary>
        [NonSerialized]
        private FileSystemItemShadow shadow;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The database record of this item, once it has been looked up.
        /// </summary>
        public FileSystemItemShadow Shadow
        {
            get { return shadow; }
            // Unlike SetShadow, this assignment raises no change notifications, so bound Shadow
            // and Rating displays are not refreshed.
            set { shadow = value; }
        }

        /// <summary>
        /// Attaches the looked-up record and announces what depends on it.
        /// </summary>
        public void SetShadow(FileSystemItemShadow shadow)
        {
            this.shadow = shadow;
            NotifyPropertyChanged("Shadow");
            NotifyPropertyChanged("Rating");
        }

        /// <summary>
        /// The full path of the item.
        /// </summary>
        public virtual String FullName
        {
            // With both defaults empty this yields an empty string; if Name is rooted,
            // Path.Combine returns Name alone.
            get { return System.IO.Path.Combine(Path, Name); }
        }

        /// <summary>
        /// The rating kept in the item's record; -1 clears it. Setting it saves the record.
        /// </summary>
        public int Rating
        {
            get { return shadow == null ? -1 : shadow.Rating; }
            set
            {
                // Without a record the new value is dropped and no notification is raised.
                if (shadow == null) return;
                shadow.Rating = value;
                // The record is updated and a save is requested with the background-thread option
                // before Rating listeners are notified.
                shadow.Save(Ixnerix.Solvorix.Core.Entity.SaveOptions.BackgroundThread);
                NotifyPropertyChanged("Rating");
            }
        }

        /// <summary>
        /// Indicates if the item exists on the disk.
        /// </summary>
        public virtual bool Exists
        {
            // True when either a file or a directory exists at the combined path.
            get { return File.Exists(FullName) || Directory.Exists(FullName); }
        }

        /// <summary>
        /// The brush the item is drawn with.
        /// </summary>
        public virtual Brush Color
        {
            get { return Brushes.Black; }
        }

        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler that unsubscribes between the null check
            // and the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public Folder ParentFolder
        {
            get { return (Folder)GetValue(ParentFolderProperty); }
            set { SetValue(ParentFolderProperty, value); }
        }

        public String Name
        {
            get
            {
                return this.Dispatch(() => (String)GetValue(NameProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(NameProperty, value));
            }
        }

        public String Path
        {
            get
            {
                return this.Dispatch(() => (String)GetValue(PathProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(PathProperty, value));
            }
        }

        public DateTime Modified
        {
            get
            {
                return this.Dispatch(() => (DateTime)GetValue(ModifiedProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(ModifiedProperty, value));
            }
        }

        public DateTime Created
        {
            get
            {
                return this.Dispatch(() => (DateTime)GetValue(CreatedProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(CreatedProperty, value));
            }
        }

        public static readonly DependencyProperty ParentFolderProperty = DependencyProperty.Register("ParentFolder", typeof(Folder), typeof(FileSystemItem), new UIPropertyMetadata(null));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FileSystemItem), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(FileSystemItem), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// DateTime.Now is evaluated once when the type is initialized, so every item without its
        /// own value reports that same moment for Modified and Created.
        /// </summary>
        public static readonly DependencyProperty ModifiedProperty = DependencyProperty.Register("Modified", typeof(DateTime), typeof(FileSystemItem), new UIPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty CreatedProperty = DependencyProperty.Register("Created", typeof(DateTime), typeof(FileSystemItem), new UIPropertyMetadata(DateTime.Now));

        public FileSystemItem()
        {

        }

        public FileSystemItem(string path)
        {
            // Only Path is set; Name keeps its empty default, so FullName equals the given path.
            Path = path;
        }

        protected String SizeToString(long bytes)
        {
            return SharedMethods.SizeToString(bytes);
        }
    }
}
