using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Res = Breezer.Resources.Localization;

namespace Ixnerix.Breezer.Services
{
    [Serializable]
    public class FileSystemItem : DependencyObject
    {
        public Folder ParentFolder
        {
            get { return (Folder)GetValue(ParentFolderProperty); }
            set { SetValue(ParentFolderProperty, value); }
        }

        public String Name
        {
            get
            {
                // Dispatch wraps each read and write of these properties, so they can be called
                // from threads other than the one that owns the object.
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
        /// DateTime.Now is read once, when the type is first used, so every item without a set date
        /// shares that same moment, not its own creation time.
        /// </summary>
        public static readonly DependencyProperty ModifiedProperty = DependencyProperty.Register("Modified", typeof(DateTime), typeof(FileSystemItem), new UIPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty CreatedProperty = DependencyProperty.Register("Created", typeof(DateTime), typeof(FileSystemItem), new UIPropertyMetadata(DateTime.Now));

        public FileSystemItem()
        {

        }

        public FileSystemItem(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The value is scaled to the largest unit it strictly exceeds. For example, 1572864 bytes
        /// is more than 1 MB but not 1 GB, so it prints "1.5 MB".
        /// </summary>
        protected String SizeToString(long bytes)
        {
            string[] suffix = { "GB", "MB", "KB", "Bytes"
                              };
            long v = (long)Math.Pow(1024, suffix.Length - 1);
            foreach (string s in suffix)
            {
                // The comparison is strict, so exactly 1024 bytes prints "1024 Bytes". Zero or
                // negative input falls through every unit and prints "0 Bytes".
                if (bytes > v)
                    return string.Format("{0:##.##} {1}", decimal.Divide(bytes, v), s);
                v /= 1024;
            }
            return "0 Bytes";
        }
    }
}
