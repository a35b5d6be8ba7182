namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// The entry at the top of a folder's file list that leads to the parent folder.
    /// </summary>
    public class GoUpNode : Folder
    {
        public GoUpNode(string path) : base(path)
        {
        }
    }

    /// <summary>
    /// A folder that a text search found; it is listed with the matching files.
    /// </summary>
    public class FolderAsSearchResultNode : Folder
    {
        public FolderAsSearchResultNode(string path) : base(path)
        {
        }
    }
}
