/*
 * Captures one navigation state: the folder, the search text and the tags in use, plus the local
 * time of capture. It renders that state as a display line for the history list. The kind of state
 * is set after construction through SetEntryType, and ToString uses it to choose which stored
 * values to show.
 */
namespace Ixnerix.Breezer.Services
{
    using System;
    using System.Text;

    public sealed class HistoryEntry
    {
        private readonly Folder folder;
        private readonly string query;
        private readonly Tag[] tags;
        private readonly DateTime timestamp;
        private HistoryEntryType entry;

        public HistoryEntry(Folder folder, string query, Tag[] tags)
        {
            this.folder = folder;
            this.query = query;
            // The array is kept as passed, and the Tags getter hands back that same array, so
            // changes made to it show up in this entry.
            this.tags = tags;
            this.timestamp = DateTime.Now;
        }

        public DateTime Timestamp
        {
            get { return this.timestamp; }
        }

        public Folder Folder
        {
            get { return this.folder; }
        }

        public string Query
        {
            get { return this.query; }
        }

        public Tag[] Tags
        {
            get { return this.tags; }
        }

        internal HistoryEntryType Entry
        {
            get { return entry; }
        }

        public void SetEntryType(HistoryEntryType entry)
        {
            this.entry = entry;
        }

        public string TagEntriesAsString()
        {
            StringBuilder entriesAsString = new StringBuilder();
            // Every tag but the last is formatted with Tag_s_ and the last with Tag_s. With tags
            // A, B and C, A and B use Tag_s_ and C uses Tag_s. An empty array yields an empty
            // string.
            for (int i = 0; i < tags.Length; i++)
            {
                if (i == tags.Length - 1)
                {
                    entriesAsString.AppendFormat(Strings.Tag_s, tags[i].Name);
                }
                else
                {
                    entriesAsString.AppendFormat(Strings.Tag_s_, tags[i].Name);
                }
            }

            return entriesAsString.ToString();
        }

        public override string ToString()
        {
            string display = string.Empty;

            // A type with no case here leaves display as the empty string.
            switch (this.entry)
            {
                case HistoryEntryType.FullTextSearch:
                    display = string.Format(Strings.SearchFor_s, this.query);
                    break;
                case HistoryEntryType.Tag:
                    // The setting is read when the text is built, not when the entry was captured,
                    // so changing it changes how existing entries display.
                    if (ServiceLocator.GetSearchService().LimitTagSearchToFolder)
                    {
                        display = string.Format(Strings.Tag_s_In_s, this.TagEntriesAsString(), this.folder.FullName);
                    }
                    else
                    {
                        display = string.Format(Strings.Tag_s_, this.TagEntriesAsString());
                    }

                    break;
                case HistoryEntryType.FileSystemBrowsing:
                    display = string.Format(Strings.InFolder_s, this.folder.FullName);
                    break;
            }

            return display;
        }
    }
}
