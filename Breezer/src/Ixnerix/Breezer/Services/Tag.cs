using System.ComponentModel;
using System.Windows.Media;
using Ixnerix.Solvorix.Core;
using System;
using System.Collections.Specialized;

namespace Ixnerix.Breezer.Services
{
    public sealed class Tag : Entity
    {
        private const string rootName = "Library";

        #region Fields
        int identity;
        string tag;
        object parent;
        SolidColorBrush[] shades;
        Color color;
        RelationList<Tag> childs;
        int position;
        string description;
        bool systemTag;
        DateTime createdOn;
        DateTime timestamp;
        int systemId;
        #endregion
        public int Depth
        {
            get
            {
                // Counts ancestors: a tag with no parent is 0, its child 1. Each step may load a
                // parent from the Gateway.
                int result = 0;
                Tag tag = Parent;
                while (tag != null)
                {
                    tag = tag.Parent;
                    result++;
                }
                return result;
            }
        }
        public int SystemId
        {
            get { return systemId; }
            set { systemId = value; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
        public DateTime CreatedOn
        {
            get { return createdOn; }
            set { createdOn = value; }
        }
        public bool SystemTag
        {
            get { return systemTag; }
            set { systemTag = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        
        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets a RelationList containing all child tags of this instance
        /// </summary>
        public RelationList<Tag> Childs
        {
            get { return childs; }
        }

        /// <summary>
        /// Gets or sets a color based on this tags hierarcy, somewhat obscure to explain though.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged("Color");
                // Brush is derived from Color, so both are announced together.
                OnPropertyChanged("Brush");
            }
        }

        /// <summary>
        /// Gets a solid color brushusing the Color property, conviened method.
        /// <example>
        /// ForegroundBrush = MyTag.Brush
        /// is easier to read than
        /// ForegroundBrush = new SolidColorBrush(MyTag.Color)
        /// even though they are the same.
        /// </example>
        /// </summary>
        public SolidColorBrush Brush
        {
            // A new brush is created on every read.
            get { return new SolidColorBrush(Color); }
        }

        public SolidColorBrush TransparentBrush
        {
            get
            {
                // Color is a struct, so changing the alpha of this copy leaves the tag's color
                // unchanged. 64 of 255 is about 25 % opacity.
                Color color = this.color;
                color.A = 64;
                return new SolidColorBrush(color);
            }
        }

        public SolidColorBrush TransparentBrush2
        {
            get
            {
                Color color = this.color;
                // An alpha of 16 of 255 is about 6 % opacity.
                color.A = 16;
                return new SolidColorBrush(color);
            }
        }
        /// <summary>
        /// The same as TransparentBrush but in color format.
        /// </summary>
        public Color TransparentBrushColor
        {
            get
            {
                Color color = this.color;
                color.A = 64;
                return color;
            }
        }

        /// <summary>
        /// The same as TransparentBrush2 but in color format.
        /// </summary>
        public Color TransparentBrush2Color
        {
            get
            {
                Color color = this.color;
                color.A = 16;
                return color;
            }
        }

        /// <summary>
        /// Gets or sets parent tag of this instance.
        /// A parent stored as an identity is loaded on first access.
        /// </summary>
        public Tag Parent
        {
            get
            {
                // The field holds either an int identity or a Tag. The first read of an int
                // resolves it through the Gateway and replaces it with the entity. Any other type,
                // or a result that is not a Tag, reads as null.
                if (parent != null && parent.GetType() == typeof(int))
                {
                    parent = Gateway.RequestEntity<Tag>(parent, false);
                }
                return this.parent as Tag;
            }
            set
            {
                // Reference comparison of the raw field: an unresolved int identity never equals a
                // Tag, so assigning its loaded parent still raises the events.
                if (this.parent != (object)value)
                {
                    OnPropertyChanging("Parent");
                    // Lineage is built from the parent chain, so it is announced along with
                    // Parent.
                    OnPropertyChanging("Lineage");
                    this.parent = value;
                    OnPropertyChanged("Parent");
                    OnPropertyChanged("Lineage");
                }
            }
        }

        /// <summary>
        /// Gets or sets the tag name of this instance
        /// </summary>
        public string Name
        {
            get { return tag; }
            set
            {
                OnPropertyChanging("Name");
                this.tag = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the identity of this instance
        /// </summary>
        public int Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        /// <summary>
        /// Gets a value indicating how many child tags this instance holds
        /// </summary>
        public int ChildTagsCount
        {
            get { return childs.Count; }
        }

        /// <summary>
        /// Gets a value indicating how many files this tag is linked to
        /// </summary>
        public int FileCount
        {
            get
            {
                // Runs a database query on every read. The unboxing cast requires the scalar to
                // come back as an Int32.
                return (int)Gateway.ExecuteScalarCommand("SELECT COUNT (*) FROM TagsForFile WHERE Tag=@0", new object[] { this.Identity });
            }
        }

        /// <summary>
        /// Primary constructor, subscribes to changes of the child tag relationlist
        /// </summary>
        public Tag()
        {
            // Entity's constructor makes the list from the Childs relation of the loaded mapping;
            // without a mapping there is no list to follow.
            if (this.childs != null)
                this.childs.CollectionChanged += new NotifyCollectionChangedEventHandler(childs_ListChanged);
        }
        void childs_ListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Child list changes are reported as a FileCount change so bindings query the count
            // again.
            OnPropertyChanged("FileCount");   
        }

        /// <summary>
        /// Tag constructor calling the default constructor.
        /// </summary>
        /// <param name="name">string Name</param>
        public Tag(string name) : this()
        {
            Name = name;
        }
        /// <summary>
        /// Tag constructor calling the string constructor.
        /// </summary>
        /// <param name="name">string</param>
        /// <param name="color">Color</param>
        public Tag(string name, Color color) : this (name)
        {
            this.Color = color;
        }
        public override string ToString()
        {
            return string.Format("{0} - Id: {1}", Name, Identity);
        }

        protected override void OnAfterSave()
        {
            base.OnAfterSave();
        }

        public string Lineage
        {
            get
            {
                string lineage = string.Empty;

                if (Parent != null)
                {
                    // Each ancestor is put in front, so the nearest parent ends up last. Drums
                    // under Percussion gives "Library › Percussion › Drums".
                    for (Tag tag = Parent; tag != null; tag = tag.Parent)
                    {
                        lineage = tag.Name + " › " + lineage;
                    }
                }
                lineage = "Library › " + lineage + Name;

                // Keeps the first 7 characters ("Library"), an ellipsis and the last 67, so a
                // shortened lineage is 75 characters long.
                if (lineage.Length > 70)
                    lineage = lineage.Substring(0, 7) + "…" + lineage.Substring(lineage.Length - 67, 67);

                return lineage;
            }
        }

    }
}
