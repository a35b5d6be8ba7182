using System.Collections.Generic;

namespace Ixnerix.Solvorix.Core.Metadata
{
    /// <summary>
    /// Collection of relations under a parent shadow instance.
    /// </summary>
    internal sealed class RelationsBag : List<RelationBase> {
        /// <summary>
        /// This is set once in the constructor. Every relation added through Add(RelationBase) is
        /// given this shadow as its parent.
        /// </summary>
        private readonly Shadow parentShadow;

        /// <summary>
        /// Gets the parent shadow.
        /// </summary>
        /// <value>The parent shadow.</value>
        public Shadow ParentShadow {
            get { return parentShadow; }
        }

        /// <summary>
        /// Gets the <see cref="RelationBase"/> by name.
        /// </summary>
        /// <value>The relation base.</value>
        [System.Runtime.CompilerServices.IndexerName("FindByRelationName")]
        public RelationBase this[string relationName] {
            // IndexerName only changes the indexer name other .NET languages see; C# still uses
            // bag["x"]. Inside the loop, this[i] resolves to the List int indexer. The search
            // compares Name, not PropertyName, and an unknown name throws.
            get {
                for(int i = 0; i < this.Count; i++) {
                    if(this[i].Name == relationName)
                        return this[i];
                }

                throw new SolvorixException(Messages.CanNotFindRelationError, relationName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationsBag"/> class.
        /// </summary>
        /// <param name="parentShadow">The parent shadow.</param>
        public RelationsBag(Shadow parentShadow) {
            this.parentShadow = parentShadow;
        }

        /// <summary>
        /// Adds a specialized instance of the <see cref="RelationBase"/> class.
        /// </summary>
        /// <param name="relation">The relation.</param>
        public void Add(RelationBase relation) {
            // Set the parent shadow reference.
            relation.ParentShadow = this.parentShadow;
            // This Add hides List.Add instead of overriding it. Items added through a
            // List<RelationBase> reference, Insert or AddRange do not get ParentShadow set. A null
            // relation throws before anything is stored.
            base.Add(relation);
        }

        /// <summary>
        /// Adds the specified property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void Add(string propertyName) {
            this.Add(new ParentChildRelation(propertyName));
        }

        /// <summary>
        /// Adds the specified column name.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="propertyName">Name of the property.</param>
        public void Add(string columnName, string propertyName) {
            // The arguments are swapped on purpose: this overload takes the column first, while
            // ParentChildRelation takes the property first.
            this.Add(new ParentChildRelation(propertyName, columnName));
        }

        /// <summary>
        /// Adds a ParentChild relation.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        public void Add(string columnName, string propertyName, bool persist) {
            this.Add(new ParentChildRelation(propertyName, columnName, persist));
        }

        /// <summary>
        /// Adds a Bridged relation.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="linkTableName">Name of the link table.</param>
        /// <param name="parentObjectColumnName">Name of the parent object column.</param>
        /// <param name="childObjectColumnName">Name of the child object column.</param>
        public void Add(string propertyName, string linkTableName, string parentObjectColumnName, string childObjectColumnName) {
            this.Add(new BridgedRelation(propertyName, linkTableName, parentObjectColumnName, childObjectColumnName));
        }

        /// <summary>
        /// Sets the relation names from the metadata relations names
        /// </summary>
        /// <param name="names">The relation names.</param>
        public void SetRelationNames(string[] names) {
            // Names are matched to relations by position, in insertion order. An array longer than
            // Count throws ArgumentOutOfRangeException. A shorter array leaves the later relations
            // unchanged.
            for(int i = 0; i < names.Length; i++)
                this[i].Name = names[i];
        }

        /// <summary>
        /// Determines whether this collection contains the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        ///   <c>true</c> if this collection contains the specified property; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsProperty(string propertyName) {
            // This matches on PropertyName, not on the relation Name used by the indexer.
            foreach(RelationBase relation in this) {
                if(relation.PropertyName == propertyName)
                    return true;
            }

            return false;
        }
    }
}
