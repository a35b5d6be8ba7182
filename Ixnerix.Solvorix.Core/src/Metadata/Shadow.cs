using System;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;

using Ixnerix.Solvorix.Core.Metadata.Serialization;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// A class that stores and manipulate the information needed to map a business entity to a table.
	/// </summary>
	[Serializable]
	public class Shadow : MetadataBase
	{
		#region Fields and consts
		/// <summary>
		/// Shadow maps one business entity to one database object. Its collections are created on
		/// first access, so the public getters never return null.
		/// </summary>
		private PropertyMapCollection	propertiesMap;
		private PropertyMapCollection	extendedProperties;
		private RelationsBag			relations;
		private string					identityColumnName;
		private string					identityPropertyName;
		private string					databaseObjectName;
		private bool					isPrimaryKeyAnUniqueIdentifier;
		private List<Index>				indexes;

		/// <summary>
		/// The default lifetime of 30 seconds applies when an entity's configuration has no caching
		/// element.
		/// </summary>
		private TimeSpan				lifeTime = TimeSpan.FromSeconds(30.0);

		private bool delayRelationsLoad = false;
		/// <summary>
		/// An entity attribute can override either default: supportsClrSerialization starts true
		/// and delayRelationsLoad starts false.
		/// </summary>
		private bool supportsClrSerialization = true;
        #endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether this object supports CLR serialization.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if CLR serialized object; otherwise, <c>false</c>.
		/// </value>
		public bool SupportsClrSerialization
		{
			get { return supportsClrSerialization; }
			set { supportsClrSerialization = value; }
		}

		/// <summary>
		/// If true, each relation load will be delayed until requested by the user
		/// </summary>
		/// <value></value>
		public bool DelayRelationsLoad
		{
			get { return delayRelationsLoad; }
			set { delayRelationsLoad = value; }
		}

		/// <summary>
		/// Gets the database objects indexes crated by framework.
		/// </summary>
		/// <returns></returns>
		public List<Index> Indexes
		{
			get
			{
				if (indexes == null)
					indexes = new List<Index>();
				return indexes;
			}
		}

		/// <summary>
		/// Gets the name of the timestamp field, if present, for this shadow.
		/// </summary>
		/// <value>The name of the timestamp field or <see cref="string.Empty"/> if no timestamp fields have been defined.</value>
		public string TimestampFieldName
		{
			get
			{
				// HasTimestamp gates the search. When it is false, the result is empty even if a
				// property is flagged. When it is true, the first flagged property wins and its
				// property name is returned, not its column name.
				if (!HasTimestamp) return string.Empty;

				foreach (PropertyMap pm in PropertiesMap)
					if (pm.Timestamp) return pm.PropertyName;
				return string.Empty;
			}
		}

		bool hasTimestamp; // Indicates if this business entity has a time stamp column

		/// <summary>
		/// Returns if the supported class has a timestamp column in if's data base table
		/// </summary>
		/// <value></value>
		public bool HasTimestamp
		{
			get { return hasTimestamp; }
			set { hasTimestamp = value; }
		}

		/// <summary>
		/// A property indicating that the primary key of the target database object is a Global Unique Identifier
		/// </summary>
		/// <remarks>Internal property, set by the Virtual DataBase Engine</remarks>
		public bool KeyIsGuid
		{
			get { return isPrimaryKeyAnUniqueIdentifier; }
			internal set { isPrimaryKeyAnUniqueIdentifier = value; }
		}

		/// <summary>
		/// A property indicating the cached object default life time
		/// </summary>
		/// <remarks>Internal property, set by the domain loader</remarks>
		public TimeSpan LifeTime
		{
			get { return lifeTime; }
			set { lifeTime = value; }
		}

		string friendlyName; // Gets or sets the friendlyname for this business entity.

		/// <summary>
		/// Gets or sets the friendly-name for the business entity.
		/// </summary>
		/// <value>The friendly name</value>
		public string FriendlyName
		{
			get { return friendlyName; }
			set { friendlyName = value; }
		}

		string name; // Gets or sets the name of this entity.

		/// <summary>
		/// Gets or sets the name of the entity
		/// </summary>
		/// <value></value>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The name of the physical database object on which stands the Shadowed entity
		/// </summary>
		public string DatabaseObjectName
		{
			get { return databaseObjectName; }
			// The setter is internal, so only code in this assembly, such as DomainSerializer,
			// fills in the table and key names.
			internal set { databaseObjectName = value; }
		}

		/// <summary>
		/// The name of the column that, univocally, identifies the mapped object
		/// </summary>
		public string IdentityColumnName
		{
			get { return identityColumnName; }
			internal set { identityColumnName = value; }
		}

		/// <summary>
		/// The name of the property that uniquely identifies the object
		/// </summary>
		public string IdentityPropertyName
		{
			get { return identityPropertyName; }
			internal set { identityPropertyName = value; }
		}

		/// <summary>
		/// A collection of relations keyed after the exposed properties name that stands for the data relations 
		/// of the shadowed entity with other entities on the underlying database.
		/// </summary>
		internal RelationsBag Relations
		{
			get
			{
				// The bag is created with this shadow as its owner.
				if(relations == null)
					relations = new RelationsBag(this);
				return relations;
			}
		}

		/// <summary>
		/// A collection of extended properties related with the database physical object
		/// </summary>
		public PropertyMapCollection ExtendedProperties
		{
			get { 
				if(extendedProperties == null)
					extendedProperties = new PropertyMapCollection();

				return extendedProperties;
			}
		}

		/// <summary>
		/// A collection of mapped properties that stands for the data properties of the shadowed entity
		/// </summary>
		public PropertyMapCollection PropertiesMap
		{
			get { 
				if(propertiesMap == null)
					propertiesMap = new PropertyMapCollection();

				return propertiesMap;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of the Shadow class supporting a specific type (class) of the business entity
		/// </summary>
		public Shadow()
		{
		}

		/// <summary>
		/// Creates a new instance of the Shadow class supporting a specific type (class) of the business entity 
		/// mapping the database object a well.
		/// </summary>
		/// <param name="entityName">The name of the entity being shadowed</param>
		public Shadow(string entityName) : base(entityName) { }

		/// <overloads>
		/// Creates a new instance of the Shadow class supporting a specific type (class) of the business entity 
		/// mapping the database object a well.
		/// </overloads>
		/// <summary>
		/// Creates a new instance of the Shadow class supporting a specific type (class) of the business entity 
		/// supplying the name of the database physical object.
		/// </summary>
		/// <param name="entityName">The name of the entity being shadowed</param>
		/// <param name="databaseObjectName">The name of the database physical object on which stands the Shadowed entity</param>
		public Shadow(string entityName, string databaseObjectName) : base(entityName)
		{
			this.databaseObjectName = databaseObjectName;
		}
        #endregion

		#region Data retrieval methods
        /// <summary>
        /// Returns a string collection of all the column names.
        /// </summary>
        /// <param name="fullyQualifiedTableName">Indicates if the column names must be returned using the "table.column" syntax</param>
        /// <returns>A string collection of column names</returns>
        public string[] ColumnsNamesToStringArray(bool fullyQualifiedTableName)
        {
            // The field is read directly instead of through PropertiesMap, so the collection must
            // already have been created. For example, table "Customer" and column "Name" give
            // "Customer.Name" when qualified. Entries follow the collection's enumeration order.
            string[] values = new string[propertiesMap.Count];

            int i = 0;
            foreach (PropertyMap pm in propertiesMap)
            {
				values[i] = fullyQualifiedTableName ? string.Format(CultureInfo.InvariantCulture, "{0}.{1}",
																	DatabaseObjectName, pm.ColumnName) : pm.ColumnName;
                i++;
            }

            return values;
        }

        /// <summary>
        /// Returns a string collection of all the column names using the logical table name (business entity name).
        /// </summary>		
        /// <returns>A string collection of column names</returns>
        /// <seealso cref="ColumnsNamesToStringArray(bool)"/>
        public string[] ColumnsNamesToStringArray()
        {
            return ColumnsNamesToStringArray(false);
        }

        /// <summary>
        /// Gets the name of the property from which comes the column with the supplied name in the target database physical object mapped.
        /// </summary>
        /// <param name="columnName">The name of the column in the database</param>
        /// <returns>The name of the mapped property from which comes the column</returns>
        public string GetPropertyNameFromColumnName(string columnName)
        {
            // Same precondition on the field. Matching uses ==, so it is ordinal and
            // case-sensitive.
            foreach (PropertyMap pm in propertiesMap)
                if (pm.ColumnName == columnName)
                    return pm.PropertyName;
            // Thrown when no mapped property uses the column.
            throw new SolvorixException(Messages.ToBeSupplied);
        }

        /// <summary>
        /// Gets the name of the target database physical object column from which comes the property with the supplied name.
        /// </summary>
        /// <param name="propertyName">The name of the mapped property</param>
        /// <returns>The name of the database column on which rest the mapped property</returns>
        public string GetColumnNameFromPropertyName(string propertyName)
        {
            foreach (PropertyMap pm in propertiesMap)
                if (pm.PropertyName == propertyName)
                    return pm.ColumnName;
            throw new SolvorixException(Messages.ToBeSupplied);
        }
		#endregion
	}
}
