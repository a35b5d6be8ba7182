using System.Collections.Generic;
using System;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// Keeps pinned favourite folders as plain strings in the persisted settings. Matching is by
    /// exact, case-sensitive string equality.
    /// </summary>
    public class MetadataServices : ServiceBase
    {
        public MetadataServices()
        {
            // If the user does not have a set of pinned favorites, start with an empty one
            if (ServiceBase.Settings.PinnedFolders == null)
            {
                ServiceBase.Settings.PinnedFolders = new System.Collections.Specialized.StringCollection();
            }
        }

        public void PinFolder(string folder)
        {            
            // Duplicates are skipped, so each path is stored at most once.
            if (ServiceBase.Settings.PinnedFolders.Contains(folder))
                return;           

            ServiceBase.Settings.PinnedFolders.Add(folder);
                    
        }

        public void UnPinfolder(string folder)
        {
            // Unpinning a folder that isn't pinned does nothing.
            if (!ServiceBase.Settings.PinnedFolders.Contains(folder))
                return;

            ServiceBase.Settings.PinnedFolders.Remove(folder);
        }

        /// <summary>
        /// Adds the folder if it isn't in the pinned collection already
        /// removes it if it is in the pinned collection.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns>True if the folder was pinned..False if it was unpinned</returns>
        public bool TogglePinnedFolder(string folder)
        {            
            if (IsFolderPinned(folder))
            {
                UnPinfolder(folder);
                return false;
            }
            else
            {
                PinFolder(folder);
                return true;
            }
        }

        /// <summary>
        /// Builds new Folder objects on every call, in pinned order. Changing the returned list
        /// does not change the settings.
        /// </summary>
        public List<Folder> GetPinnedFolders()
        {
            List<Folder> pinnedFolders = new List<Folder>();
            foreach (String f in ServiceBase.Settings.PinnedFolders)
            {
                pinnedFolders.Add(new Folder(f));
            }
            return pinnedFolders;
        }

        /// <summary>
        /// Paths that differ only in case or by a trailing separator count as different folders.
        /// </summary>
        public bool IsFolderPinned(String p)
        {
            foreach(String f in ServiceBase.Settings.PinnedFolders)
            {
                if (f == p)
                    return true;                
            }
            return false;
        }
    }
}
