using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents the T-SQL insert/update statement
	/// </summary>
	[Serializable]
	public class SaveCommand
		: Query, IFragment
	{
		private Dictionary<string, object> values;
		private Dictionary<string, object> whereExpressionParameters;
		private bool forUpdate;
        /// <summary>
        /// Defaults to true. On SQL CE the property getter reports false regardless of this field.
        /// </summary>
        private bool outputInserted = true;
		private bool primaryKeyIsUniqueIdentifier;
		private Guid uniqueIdentifier;
		private bool useScopeIdentityForPrimaryKeyRetrieval;
		private bool withRowLock;

        /// <summary>
        /// When a command is executed against a database in which the primary key is an
        /// identity and the current connection affects or not a table having an identity primary key
        /// whose values have not been defined, this flag indicates whether the current driver will
        /// request to have the identity after update/inserts executed through the current connection
        /// </summary>
		public bool UseScopeIdentityForPrimaryKeyRetrieval
		{
			get => useScopeIdentityForPrimaryKeyRetrieval;
			set => useScopeIdentityForPrimaryKeyRetrieval = value;
		}

		public bool WithRowLock
		{
			get => withRowLock;
			set => withRowLock = value;
		}

		public bool PrimaryKeyIsUniqueIdentifier
		{
			get { return primaryKeyIsUniqueIdentifier; }
			set { primaryKeyIsUniqueIdentifier = value; }
		}

		internal bool ForUpdate
		{
			get { return forUpdate; }
			set { forUpdate = value; }
		}

		/// <summary>
		/// Gets or sets whether an output INSERTED or @@IDENTITY is returned
		/// </summary>
		[XmlAttribute("outputInserted")]
		public bool OutputInserted
		{
			// On SQL CE the getter always returns false, and the setter rejects true.
			get
			{
				if (Rosetta.RunsOnSQLCe) return false;
				return outputInserted;
			}
			set
			{
				if (Rosetta.RunsOnSQLCe && value)
					throw new SolvorixException("When running on SQLCe the output inserted clause is not supported.");
				outputInserted = value;
			}
		}

		/// <summary>
		/// Gets a collection of name/value pair representing the table fields and value to be written
		/// into the database
		/// </summary>
		[XmlIgnore]
		public Dictionary<string,object> Values
		{
			get {
				if (values == null)
					values = new Dictionary<string, object>();
				return values;
			}
			set { values = value; }
		}

		/// <summary>
		/// Gets or sets the collection of parameters used in the Where clause expression
		/// </summary>
		[XmlIgnore]
		public Dictionary<string,object> WhereExpressionParameters
		{
			get {
				if (whereExpressionParameters == null)
					whereExpressionParameters = new Dictionary<string, object>();
				return whereExpressionParameters;
			}
			set { whereExpressionParameters = value; }
		}

		private static string uniqueIdentifierUndefinedWrapper = 
			"DECLARE @solvorix_guid uniqueidentifier\r\n SELECT @solvorix_guid = NEWID()\r\n {0}SELECT @solvorix_guid AS [SolvorixIdentity]\r\n";

		private static string uniqueIdentifierDefinedWrapper = 
			"DECLARE @solvorix_guid uniqueidentifier\r\n SELECT @solvorix_guid = '{0}'\r\n {1}SELECT @solvorix_guid AS [SolvorixIdentity]\r\n";

		public string Text
		{
			get { return ToString(); }
		}

		public SaveCommand()
		{
		}
		
		public SaveCommand(string table)
			: base(table)
		{
		}

        public SaveCommand(string table, bool outputInserted)
            : this(table)
        {
            this.OutputInserted = outputInserted;
        }

		public SaveCommand(bool outputInserted)
			: this(string.Empty, outputInserted)
        {
        }


		public SaveCommand(string table, string name)
			: base(table, name)
		{
        }

		public SaveCommand(string table, WherePredicate predicate, bool forUpdate)
			: base(table)
		{
			WhereExpression.Conditions.Add(predicate);
			this.forUpdate = forUpdate;
		}

		public SaveCommand(WherePredicate predicate, bool outputInserted)
			: this(string.Empty, predicate, false)
		{
			this.OutputInserted = outputInserted;
		}

		/// <summary>
		/// PrimaryKeyIsUniqueIdentifier must be set first, otherwise this throws.
		/// </summary>
		public void SetUniqueIdentifier(Guid uniqueIdentifier)
		{
			if (!primaryKeyIsUniqueIdentifier) throw new SolvorixException();
			this.uniqueIdentifier = uniqueIdentifier;
		}

		/// <summary>
		/// Clears Values as well as the where parameters.
		/// </summary>
		public void ClearWhereParameters()
		{
			if (values != null) values.Clear();
			if (whereExpressionParameters != null) whereExpressionParameters.Clear();
		}

		public override string ToString()
		{
			string fields = string.Empty;
			string valueList = string.Empty;
			string builtString;
			
			int parametersCounter = 0;

			//Build an SqlCommand based on the collection of values provided (assuming it will act as an insert)
			if (!ForUpdate)
			{
				builtString = OutputInserted ? "INSERT INTO {0} ({1})\r\n OUTPUT INSERTED.*\r\n VALUES ({2});\r\n" : "INSERT INTO {0} ({1})\r\n VALUES ({2});\r\n ";

				// Locks the field directly, so Values must have been read or assigned before
				// ToString.
				lock (values)
				{
					foreach (KeyValuePair<string, object> pair in values)
					{
						// The first column gets a leading space, later ones ", ". Keys Name and
						// Age give " [Name], [Age]" and " @0, @1".
						if (parametersCounter != 0 && parametersCounter < values.Count)
						{
							fields += ", ";
							valueList += ", ";
						}
						else
						{
							fields += " ";
							valueList += " ";
						}

						if (!pair.Key.StartsWith("[")) fields += '[';
						fields += pair.Key;
						if (!pair.Key.EndsWith("]")) fields += ']';

						// A value equal to the guid parameter name is written as that parameter.
						// The counter still advances, so the following column gets @1, not @0.
						if ((pair.Value as string) == SqlConstants.SolvorixGuidParameterDefaultName) valueList += SqlConstants.SolvorixGuidParameterDefaultName;
						else valueList += '@' + parametersCounter.ToString();
						parametersCounter++;
					}
				}

				builtString = string.Format(builtString, Table, fields, valueList);
				//if primary key is a unique identifier then build it prior to the command built so far by using the query string defined here
				//else assure to retrieve the latest value generated, that is assume the table has an identity which is the primary key

				if ( primaryKeyIsUniqueIdentifier )
				{
					// The Guid is inserted as quoted text ahead of the insert; one that was never
					// set is generated with NEWID(). No scope-identity query is added in this branch.
					if (uniqueIdentifier == Guid.Empty)
						return string.Format(uniqueIdentifierUndefinedWrapper, builtString);
					return string.Format(uniqueIdentifierDefinedWrapper, uniqueIdentifier,  builtString);
				}
				else
				{
					// Reads the field, not OutputInserted. On SQL CE the scope-identity query is
					// therefore appended only if OutputInserted was explicitly set to false.
					if (!primaryKeyIsUniqueIdentifier && !outputInserted)
					{
						if (UseScopeIdentityForPrimaryKeyRetrieval) builtString += SqlConstants.ScopeIdentityRetrievalQuery;
					}
				}
				return builtString;
			}
			else //builds an update command
			{
				// The WHERE text follows OUTPUT INSERTED.*. When WithRowLock is set, "WITH
				// (NOWAIT, ROWLOCK)" is placed right after the table name.
				builtString = OutputInserted ? "UPDATE {0}\r\n SET {1}\r\n OUTPUT INSERTED.*\r\n {2};" :
					"UPDATE {0}\r\nSET {1}\r\n {2};\r\n ";
				// Outside SQL CE, a parameter named @PK_0 must be bound, and it is returned as
				// SolvorixIdentity. The appended text has no braces, so the later Format is
				// unaffected.
				if ( !Rosetta.RunsOnSQLCe ) builtString += "SELECT @PK_0 AS [SolvorixIdentity]";

				// Produces " [Name] = @0, [Age] = @1" for keys Name and Age.
				foreach (KeyValuePair<string, object> pair in values)
				{
					if (parametersCounter != 0 && parametersCounter < values.Count)
					{
						valueList += ", ";
					}
					else
					{
						valueList += " ";
					}

					string key = string.Empty;
					if (!pair.Key.StartsWith("[")) key += '[';
					key += pair.Key;
					if (!pair.Key.EndsWith("]")) key += ']';

					valueList += string.Format("{0} = @{1:N0}",key, parametersCounter);
					
					parametersCounter++;
				}
				//if WithRowLock is true append the ability to determine the row lock as well

				if (withRowLock)
					return string.Format(builtString, Table + " WITH (NOWAIT, ROWLOCK) ", valueList, WhereExpression);
				else
					return string.Format(builtString, Table, valueList, WhereExpression);
			}
		}

		public override QueryType QueryType 
		{ 
			get
			{ 
				return QueryType.Save; 
			} 
		}
	}
}
