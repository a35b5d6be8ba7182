using System;
using Ixnerix.Solvorix.Core;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// The database record of a file or folder (table FileSystemItems): where it is, its content
    /// hash, its rating, its tags (bridged through TagsForFile) and its annotations.
    /// </summary>
    public class FileSystemItemShadow : Entity
    {
        #region Fields
        int identity;
        string folder;
        string filename;
        string hash;
        bool isFolder;
        bool fromRemovableStorage;
        bool fromNetworkDrive;
        int rating;
        BridgeRelationList<Tag> tags;
        RelationList<Annotation> annotations;
        #endregion

        public FileSystemItemShadow()
        {
        }

        public FileSystemItemShadow(string folder, string filename) : this()
        {
            this.folder = folder;
            this.filename = filename;
            this.isFolder = string.IsNullOrEmpty(filename);
        }

        public int Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        public string Folder
        {
            get { return folder; }
            set
            {
                OnPropertyChanging("Folder");
                folder = value;
                OnPropertyChanged("Folder");
            }
        }

        public string Filename
        {
            get { return filename; }
            set
            {
                OnPropertyChanging("Filename");
                filename = value;
                OnPropertyChanged("Filename");
            }
        }

        public string Hash
        {
            get { return hash; }
            set
            {
                OnPropertyChanging("Hash");
                hash = value;
                OnPropertyChanged("Hash");
            }
        }

        public bool IsFolder
        {
            get { return isFolder; }
            set { isFolder = value; }
        }

        public bool FromRemovableStorage
        {
            get { return fromRemovableStorage; }
            set { fromRemovableStorage = value; }
        }

        public bool FromNetworkDrive
        {
            get { return fromNetworkDrive; }
            set { fromNetworkDrive = value; }
        }

        public int Rating
        {
            get { return rating; }
            set
            {
                OnPropertyChanging("Rating");
                rating = value;
                OnPropertyChanged("Rating");
            }
        }

        /// <summary>
        /// The tags linked to this item.
        /// </summary>
        public BridgeRelationList<Tag> Tags
        {
            get { return tags; }
        }

        /// <summary>
        /// The annotations placed on this item.
        /// </summary>
        public RelationList<Annotation> Annotations
        {
            get { return annotations; }
        }

        /// <summary>
        /// Folder and Filename joined; the folder itself for a folder record.
        /// </summary>
        public string FullPath
        {
            get { return string.IsNullOrEmpty(filename) ? folder : System.IO.Path.Combine(folder, filename); }
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
