using System;
using Ixnerix.Solvorix.Core;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// A note placed at a position (in samples) of a file (table Annotations).
    /// </summary>
    public class Annotation : Entity
    {
        #region Fields
        int identity;
        int position;
        string text;
        string userName;
        DateTime timestamp;
        object fileSystemItem;
        #endregion

        public int Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        public int Position
        {
            get { return position; }
            set
            {
                OnPropertyChanging("Position");
                position = value;
                OnPropertyChanged("Position");
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                OnPropertyChanging("Text");
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// The item the annotation belongs to; a stored identity is loaded on first access.
        /// </summary>
        public FileSystemItemShadow FileSystemItem
        {
            get
            {
                if (fileSystemItem != null && fileSystemItem.GetType() == typeof(int))
                {
                    fileSystemItem = Gateway.RequestEntity<FileSystemItemShadow>(fileSystemItem, false);
                }
                return fileSystemItem as FileSystemItemShadow;
            }
            set
            {
                OnPropertyChanging("FileSystemItem");
                fileSystemItem = value;
                OnPropertyChanged("FileSystemItem");
            }
        }
    }
}
