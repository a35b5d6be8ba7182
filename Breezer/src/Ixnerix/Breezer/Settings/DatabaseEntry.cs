using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// One database file the program knows about (Settings.AvailableDatabases). A relative
    /// Filename names a file in the application's data folder.
    /// </summary>
    [Serializable]
    public class DatabaseEntry
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Filename { get; set; }
        public bool Active { get; set; }
        public bool IsSystemDatabase { get; set; }

        /// <summary>
        /// The connection string for the file, in the form Solvorix takes.
        /// </summary>
        [XmlIgnore]
        public string ConnectionString
        {
            get { return "Data Source=" + Filename; }
        }

        [XmlIgnore]
        public bool Exists
        {
            get { return File.Exists(Filename); }
        }

        /// <summary>
        /// The colour the database list shows the entry in.
        /// </summary>
        public System.Windows.Media.Color Color { get; set; } = System.Windows.Media.Colors.SteelBlue;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The databases the program knows about; exactly one of them is active.
    /// </summary>
    [Serializable]
    public class DatabaseEntryCollection : ObservableCollection<DatabaseEntry>
    {
        /// <summary>
        /// The active entry, or the first one when none is marked active.
        /// </summary>
        [XmlIgnore]
        public DatabaseEntry ActiveDatabase
        {
            get { return this.FirstOrDefault(entry => entry.Active) ?? this.FirstOrDefault(); }
        }

        public bool ContainsDatabase(string filename)
        {
            return Find(filename) != null;
        }

        public void Add(string filename, string description, bool active)
        {
            var entry = new DatabaseEntry
            {
                Name = Path.GetFileNameWithoutExtension(filename),
                Filename = filename,
                Description = description
            };
            Add(entry);
            if (active) SetActiveDatabase(entry);
        }

        public void SetActiveDatabase(string filename)
        {
            SetActiveDatabase(Find(filename));
        }

        public void SetActiveDatabase(DatabaseEntry entry)
        {
            if (entry == null) return;
            foreach (var item in this)
                item.Active = ReferenceEquals(item, entry);
        }

        private DatabaseEntry Find(string filename)
        {
            return this.FirstOrDefault(entry => string.Equals(entry.Filename, filename, StringComparison.OrdinalIgnoreCase));
        }
    }
}
