using System;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// Base of the metadata objects (shadows and query bags) that stand for one business entity.
	/// </summary>
	[Serializable]
	public abstract class MetadataBase
	{
		private string entityName;

		/// <summary>
		/// Gets or sets the CLR type name of the business entity this metadata describes.
		/// </summary>
		public string EntityName
		{
			get { return entityName; }
			set { entityName = value; }
		}

		protected MetadataBase()
		{
		}

		protected MetadataBase(string entityName)
		{
			this.entityName = entityName;
		}
	}
}
