using System;

using Ixnerix.Solvorix.Core.Sql;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// Base of the relations a shadow holds between its entity and other entities.
	/// </summary>
	[Serializable]
	public abstract class RelationBase
	{
		private string name;
		private string propertyName;
		private bool persistent = true;
		private Type relatedEntitiesType;
		private SelectQuery selectQuery;
		private Shadow parentShadow;

		/// <summary>
		/// Gets the kind of the relation.
		/// </summary>
		public abstract RelationType RelationType { get; }

		/// <summary>
		/// Gets or sets the name of the relation.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the name of the entity property (and, ignoring case, of its field) that holds the related entities.
		/// </summary>
		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		/// <summary>
		/// Gets or sets whether the relation is written when its entity is saved.
		/// </summary>
		public bool Persistent
		{
			get { return persistent; }
			set { persistent = value; }
		}

		/// <summary>
		/// Gets or sets the CLR type of the related entities.
		/// </summary>
		public Type RelatedEntitiesType
		{
			get { return relatedEntitiesType; }
			set { relatedEntitiesType = value; }
		}

		/// <summary>
		/// Gets or sets the query that reads the related entities, with the owner's identity as @0.
		/// </summary>
		public SelectQuery SelectQuery
		{
			get { return selectQuery; }
			set { selectQuery = value; }
		}

		/// <summary>
		/// Gets the shadow holding this relation.
		/// </summary>
		public Shadow ParentShadow
		{
			get { return parentShadow; }
			internal set { parentShadow = value; }
		}

		protected RelationBase()
		{
		}

		protected RelationBase(string propertyName)
		{
			this.propertyName = propertyName;
		}
	}

	/// <summary>
	/// A one-to-many relation: the related entities are read by the relation's query.
	/// </summary>
	[Serializable]
	public class ListRelation : RelationBase
	{
		public override RelationType RelationType
		{
			get { return RelationType.OneToMany; }
		}

		public ListRelation()
		{
		}

		public ListRelation(string propertyName) : base(propertyName)
		{
		}
	}

	/// <summary>
	/// A many-to-many relation kept in a bridge table holding the parent and the child identities.
	/// </summary>
	[Serializable]
	public class BridgedRelation : RelationBase
	{
		private string bridgeTableName;
		private string parentObjectColumnName;
		private string childObjectColumnName;
		private string sortExpression;
		private string targetTable;

		public override RelationType RelationType
		{
			get { return RelationType.Bridged; }
		}

		public string BridgeTableName
		{
			get { return bridgeTableName; }
			set { bridgeTableName = value; }
		}

		public string ParentObjectColumnName
		{
			get { return parentObjectColumnName; }
			set { parentObjectColumnName = value; }
		}

		public string ChildObjectColumnName
		{
			get { return childObjectColumnName; }
			set { childObjectColumnName = value; }
		}

		public string SortExpression
		{
			get { return sortExpression; }
			set { sortExpression = value; }
		}

		public string TargetTable
		{
			get { return targetTable; }
			set { targetTable = value; }
		}

		public BridgedRelation()
		{
		}

		public BridgedRelation(string propertyName, string linkTableName, string parentObjectColumnName, string childObjectColumnName)
			: base(propertyName)
		{
			this.bridgeTableName = linkTableName;
			this.parentObjectColumnName = parentObjectColumnName;
			this.childObjectColumnName = childObjectColumnName;
		}
	}
}
