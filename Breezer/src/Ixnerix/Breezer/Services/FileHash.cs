using System;
using Ixnerix.Solvorix.Core;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// A file's content hash kept in the hash backup table (table tblHashCacheEntry), so a moved or
    /// renamed file can be found again.
    /// </summary>
    public class FileHash : Entity
    {
        #region Fields
        int identity;
        string folder;
        string hash;
        string filename;
        #endregion

        public FileHash()
        {
        }

        public FileHash(string folder, string hash, string filename) : this()
        {
            this.folder = folder;
            this.hash = hash;
            this.filename = filename;
        }

        public int Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        public string Hash
        {
            get { return hash; }
            set { hash = value; }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }
    }
}
