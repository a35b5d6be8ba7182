using System;
using System.Xml;
using System.Xml.Serialization;

using Ixnerix.Solvorix.Core.Metadata.Serialization;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// A class to describe the one to one unidirectional association.
	/// </summary>
	[Serializable]
	public class ParentChildRelation  : RelationBase
	{
		#region Fields and consts
        private bool @virtual = false;
        /// <summary>
        /// "Id" survives only with the parameterless constructor. DomainSerializer overwrites it
        /// with the property name and then with any 'column' attribute.
        /// </summary>
        private string columnName = "Id";
        #endregion

		#region Properties
		/// <summary>
		/// True if the relation is virtual
		/// </summary>
		public bool Virtual
		{
			get {return @virtual;}
			set {@virtual = value;}
		}

		/// <overloads>Gets or sets the name of the foreign column</overloads>
		/// <summary>
		/// Gets or sets the name of the foreign column.
		/// </summary>
		/// <value>The name of the column.</value>
		[XmlAttribute("columnName")]
		public string ColumnName
		{
			// The XmlAttribute name matters only to XmlSerializer. DomainSerializer reads this
			// value from 'column' and rejects a 'columnName' attribute.
			get { return columnName; }
			set { columnName = value; }
		}

		/// <summary>
		/// Gets the type of the relation object.
		/// </summary>
		/// <returns>A RelationType value indicating the type of the relation between the business entities</returns>
		[XmlAttribute("type")]
		public override RelationType RelationType
		{
			// Fixed to OneToOne. DomainSerializer maps this value to the "parentChild" type
			// attribute.
			get { return RelationType.OneToOne; }
		}
        #endregion

        #region Constructors
		/// <summary>
		/// Creates a new instance of the ParentChildRelation class
		/// </summary>
		public ParentChildRelation()
		{
		}

		/// <summary>
		/// Creates a new instance of the ParentChildRelation class specifying only property name
		/// </summary>
		/// <param name="propertyName">The name of the Property of the parent object referring the related child object</param>
		public ParentChildRelation(string propertyName) : base (propertyName)
		{
			// The column defaults to the property name. The two-argument overload then replaces
			// it.
			this.columnName = propertyName;
		}

		/// <overloads>Creates a new instance of the ParentChildRelation class</overloads>
		/// <summary>
		/// Creates a new instance of the ParentChildRelation class specifying both property and column names
		/// </summary>
		/// <param name="propertyName">The name of the Property of the parent object referring the related child object</param>
		/// <param name="columnName">The name of the foreign column in the table where is persisted the related child entity</param>
		public ParentChildRelation(string propertyName, string columnName) : this(propertyName)
		{
			this.columnName = columnName;
		}

		/// <summary>
		/// Creates a new instance of the ParentChildRelation class specifying property name, column name and persistence order
		/// </summary>
		/// <param name="propertyName">The name of the Property of the parent object referring the related child object</param>
		/// <param name="columnName">The name of the foreign column in the table where is persisted the related child entity</param>
		/// <param name="persist">Determines if the related child entity needs to be persisted before or after the client entity being saved</param>
		public ParentChildRelation(string propertyName, string columnName, bool persist) : this(propertyName, columnName)
		{
			this.Persistent = persist;
		}
		#endregion

		#region Overridden methods

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object</returns>
		public override String ToString()
		{
			// Doubled braces are literal braces for string.Format. For example, property "Owner"
			// with column "OwnerId" gives {ParentChildRelation: Property='Owner',
			// Column='OwnerId'}.
			return string.Format(
				"{{ParentChildRelation: Property='{0}', Column='{1}'}}",
				PropertyName,
				columnName);
		}
		#endregion
	}
}
