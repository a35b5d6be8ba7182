using System;
using System.Collections.Generic;

using Ixnerix.Solvorix.Core.Sql;

namespace Ixnerix.Solvorix.Core.Metadata
{
	/// <summary>
	/// Object that is hold in the <see cref="ProjectMetadata"/>
	/// </summary>
	[Serializable]
	public class QueryBag : MetadataBase
	{
		#region Attributes
		private List<SelectQuery> selectQueries;
		private DeleteCommand deleteCommand;
		private SaveCommand updateCommand;
		private SaveCommand insertCommand;
		private string table;
		#endregion
		#region Properties
		/// <summary>
		/// DefaultSelect is always index 0 of SelectQueries. The getter throws SolvorixException on
		/// an empty list; the setter throws ArgumentOutOfRangeException there.
		/// </summary>
		public SelectQuery DefaultSelect {
			get {
				if (SelectQueries.Count == 0)
					throw new SolvorixException("The query store select queries property is empty.");
				return SelectQueries[0];
			}
			set {
				SelectQueries[0] = value;
			}
		}
		public string Table {
			get {
				return table;
			}
		}
		/// <summary>
		/// Gets or sets the insert command.
		/// </summary>
		/// <value>The insert command.</value>
		public SaveCommand InsertCommand {
			// Created lazily on first read and bound to this bag's table, so the getter never
			// returns null.
			get {
				if(insertCommand==null)
					this.insertCommand = new SaveCommand(this.table);
				return insertCommand;
			}
			set {
				// Assigning null is ignored and keeps the current command.
				if (value == null)
					return;
				if (String.IsNullOrEmpty(value.Table))
					value.Table = this.table;
				insertCommand = value;
			}
		}
		/// <summary>
		/// Gets or sets the update command.
		/// </summary>
		/// <value>The update command.</value>
		public SaveCommand UpdateCommand {
			// Unlike InsertCommand, no default is created, so this is null until set.
			get { return updateCommand; }
			set {
				// A command with no table takes the bag's table; the passed object itself is
				// changed. A null value throws here.
				if (String.IsNullOrEmpty(value.Table))
					value.Table = this.table;
				updateCommand = value;
			}
		}
		/// <summary>
		/// Gets or sets the delete command.
		/// </summary>
		/// <value>The delete command.</value>
		public DeleteCommand DeleteCommand {
			get { return deleteCommand; }
			set {
				if (String.IsNullOrEmpty(value.Table))
					value.Table = this.table;
				deleteCommand = value;
			}
		}
		public List<SelectQuery> SelectQueries {
			get {
				if (selectQueries == null)
					selectQueries = new List<SelectQuery>();
				return selectQueries;
			}
		}
		#endregion
		public QueryBag()
			: base() {
		}
		public QueryBag(String name)
			: base(name) {
		}
		public QueryBag(String name, string tableName)
			: this(name) {
			// Only this constructor sets table; the other constructors leave it null.
			table = tableName;
		}
		public override string ToString() {
			// Doubled braces are literal, giving e.g. "{EntityName=Order, TableName=Orders}".
			return String.Format("{{EntityName={0}, TableName={1}}}", EntityName, table);
		}
	}
}
