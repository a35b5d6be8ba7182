using System;
using System.ComponentModel;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// The metadata read from a domain configuration: the shadows of the business entities and their queries.
	/// </summary>
	public class MetadataStore : ISupportInitialize
	{
		private SolvorixServer container;
		private string name;
		private string description;
		private string connectionString;
		private readonly ShadowListDictionary shadows = new ShadowListDictionary();
		private readonly QueryStoreCollection queries = new QueryStoreCollection();

		/// <summary>
		/// Gets or sets the server the store belongs to.
		/// </summary>
		public SolvorixServer Container
		{
			get { return container; }
			set { container = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Gets or sets the connection string. Once the container server has a connection string
		/// of its own, the store follows it; the configuration's value is the default.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				if (container != null && !string.IsNullOrEmpty(container.ConnectionString))
					return container.ConnectionString;
				return connectionString;
			}
			set { connectionString = value; }
		}

		/// <summary>
		/// Gets the shadows keyed by entity name.
		/// </summary>
		public ShadowListDictionary Shadows
		{
			get { return shadows; }
		}

		/// <summary>
		/// Gets the query bags of the entities.
		/// </summary>
		public QueryStoreCollection Queries
		{
			get { return queries; }
		}

		/// <summary>
		/// Returns the shadow of the supplied entity's type.
		/// </summary>
		public Shadow GetShadowFor(Entity entity)
		{
			if (entity == null)
				throw new SolvorixException("Can not get the shadow of a null entity.");
			Shadow shadow;
			if (!shadows.TryGetValue(entity.GetType().Name, out shadow))
				throw new SolvorixException(Messages.CanNotFoundTheRequestedEntityShadow, entity.GetType().Name);
			return shadow;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
