using System;
using System.Collections.Generic;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// Describes an index of the database object a shadow maps.
	/// </summary>
	[Serializable]
	public class Index
	{
		private string indexName;
		private bool unique;
		private readonly List<string> columns = new List<string>();

		public string IndexName
		{
			get { return indexName; }
			set { indexName = value; }
		}

		public bool Unique
		{
			get { return unique; }
			set { unique = value; }
		}

		public List<string> Columns
		{
			get { return columns; }
		}
	}
}
