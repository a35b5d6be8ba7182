// Stand-in for SQL Server Compact's SqlCeCommand, SqlCeParameter(Collection) and SqlCeDataAdapter.
// Commands run on SQLite through Mono.Data.Sqlite. The SQL Compact dialect the ORM writes is turned
// into SQLite's (table hints, TOP n, @@IDENTITY, + joining strings, INFORMATION_SCHEMA key views and TABLES),
// results are read at once and handed back with SQL Compact's value types (declared INT is Int32, COUNT
// is Int32), and SQL Compact's lack of stored procedures is made up for: "CREATE PROCEDURE name AS
// statement" stores the statement in the table __procedures, and a command whose whole text is that
// name runs it.
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : IDbCommand
    {
        private const string proceduresTable = "__procedures";
        private static readonly Regex procedureCall = new Regex(@"^\s*\[?([A-Za-z_][\w.]*)\]?\s*;?\s*$");
        private static readonly Regex procedureCreation = new Regex(@"^\s*CREATE\s+PROC(EDURE)?\s+\[?([A-Za-z_][\w.]*)\]?\s+AS\s+(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex tableHints = new Regex(@"\bWITH\s*\(\s*(NOLOCK|ROWLOCK|NOWAIT)(\s*,\s*(NOLOCK|ROWLOCK|NOWAIT))*\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex top = new Regex(@"^(\s*SELECT\s+(DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?(\s+WITH\s+TIES)?", RegexOptions.IgnoreCase);
        private static readonly Regex identity = new Regex(@"@@IDENTITY\b", RegexOptions.IgnoreCase);
        private static readonly Regex concatenation = new Regex(@"(?<=')\s*\+\s*(?=@\w|')|(?<=@\w+)\s*\+\s*(?=')");
        private static readonly Regex keyColumnUsage = new Regex(@"INFORMATION_SCHEMA\.(KEY|CONSTRAINT)_COLUMN_USAGE", RegexOptions.IgnoreCase);
        private static readonly Regex tableConstraints = new Regex(@"INFORMATION_SCHEMA\.TABLE_CONSTRAINTS", RegexOptions.IgnoreCase);
        private static readonly Regex tables = new Regex(@"INFORMATION_SCHEMA\.TABLES\b", RegexOptions.IgnoreCase);
        private const string keyColumnUsageView = "(SELECT NULL AS CONSTRAINT_CATALOG, NULL AS CONSTRAINT_SCHEMA, 'PK_' || m.name AS CONSTRAINT_NAME, NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.pk AS ORDINAL_POSITION FROM sqlite_master AS m, pragma_table_info(m.name) AS p WHERE m.type = 'table' AND p.pk > 0)";
        private const string tableConstraintsView = "(SELECT NULL AS CONSTRAINT_CATALOG, NULL AS CONSTRAINT_SCHEMA, 'PK_' || m.name AS CONSTRAINT_NAME, NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, m.name AS TABLE_NAME, 'PRIMARY KEY' AS CONSTRAINT_TYPE, 'NO' AS IS_DEFERRABLE, 'NO' AS INITIALLY_DEFERRED FROM sqlite_master AS m WHERE m.type = 'table' AND EXISTS (SELECT 1 FROM pragma_table_info(m.name) AS p WHERE p.pk > 0))";
        private const string tablesView = "(SELECT m.name AS TABLE_NAME, upper(m.type) AS TABLE_TYPE FROM sqlite_master AS m WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite_%' AND m.name <> '" + proceduresTable + "')";

        private string commandText;
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
            : this(commandText, connection)
        {
            this.transaction = transaction;
        }

        public string CommandText
        {
            get { return commandText; }
            set { commandText = value; }
        }

        public int CommandTimeout { get; set; }

        /// <summary>
        /// Only Text is accepted here, and the getter always returns Text. SQL Compact's
        /// SqlCeCommand also takes TableDirect.
        /// </summary>
        public CommandType CommandType
        {
            get { return CommandType.Text; }
            set
            {
                if (value != CommandType.Text)
                    throw new NotSupportedException("Only text commands are supported.");
            }
        }

        public SqlCeConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        IDbConnection IDbCommand.Connection
        {
            get { return connection; }
            set { connection = (SqlCeConnection)value; }
        }

        public SqlCeParameterCollection Parameters
        {
            get { return parameters; }
        }

        IDataParameterCollection IDbCommand.Parameters
        {
            get { return parameters; }
        }

        public SqlCeTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; }
        }

        IDbTransaction IDbCommand.Transaction
        {
            get { return transaction; }
            set { transaction = (SqlCeTransaction)value; }
        }

        public UpdateRowSource UpdatedRowSource { get; set; }

        public void Cancel()
        {
        }

        public void Prepare()
        {
        }

        public void Dispose()
        {
        }

        public SqlCeParameter CreateParameter()
        {
            return new SqlCeParameter();
        }

        IDbDataParameter IDbCommand.CreateParameter()
        {
            return CreateParameter();
        }

        public int ExecuteNonQuery()
        {
            int affected;
            Run(out affected);
            return affected;
        }

        public object ExecuteScalar()
        {
            int affected;
            DataTable result = Run(out affected);
            if (result == null || result.Rows.Count == 0 || result.Columns.Count == 0)
                return null;
            return result.Rows[0][0];
        }

        public IDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// The behavior is ignored here, and the rows come back as a DataTableReader over a table
        /// read whole. SQL Compact gives a SqlCeDataReader.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            int affected;
            DataTable result = Run(out affected) ?? new DataTable();
            return result.CreateDataReader();
        }

        /// <summary>
        /// Runs every statement of the command text and returns the first result set, read whole,
        /// so no SQLite statement stays open behind a reader.
        /// </summary>
        internal DataTable Run(out int affected)
        {
            if (connection == null)
                throw new InvalidOperationException("The command has no connection.");
            SqliteConnection sqlite = connection.Inner;
            SqliteTransaction sqliteTransaction = transaction == null ? null : transaction.Inner;
            DataTable result = null;
            affected = 0;
            try
            {
                // SQL Compact takes one statement per command. Here every statement split from the
                // text runs in turn with the same parameters.
                foreach (string statement in Split(ResolveProcedure(sqlite, sqliteTransaction, commandText)))
                {
                    Match creation = procedureCreation.Match(statement);
                    if (creation.Success)
                    {
                        StoreProcedure(sqlite, sqliteTransaction, creation.Groups[2].Value, creation.Groups[3].Value);
                        continue;
                    }
                    using (SqliteCommand command = new SqliteCommand(Translate(statement), sqlite))
                    {
                        command.Transaction = sqliteTransaction;
                        foreach (SqlCeParameter parameter in parameters)
                            command.Parameters.Add(new SqliteParameter(parameter.ParameterName, ToSqlite(parameter.Value)));
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            DataTable table = Read(reader);
                            if (result == null && table != null)
                                result = table;
                            if (reader.RecordsAffected > 0)
                                affected += reader.RecordsAffected;
                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
            return result;
        }

        private static string ResolveProcedure(SqliteConnection sqlite, SqliteTransaction sqliteTransaction, string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new InvalidOperationException("The command text is empty.");
            Match call = procedureCall.Match(text);
            if (!call.Success)
                return text;
            using (SqliteCommand command = new SqliteCommand("SELECT body FROM sqlite_master, " + proceduresTable + " WHERE sqlite_master.type = 'table' AND sqlite_master.name = '" + proceduresTable + "' AND " + proceduresTable + ".name = @name", sqlite))
            {
                command.Transaction = sqliteTransaction;
                command.Parameters.Add(new SqliteParameter("@name", call.Groups[1].Value));
                object body;
                try
                {
                    body = command.ExecuteScalar();
                }
                catch (SqliteException)
                {
                    // No procedure has been created in this database yet.
                    return text;
                }
                return body as string ?? text;
            }
        }

        private static void StoreProcedure(SqliteConnection sqlite, SqliteTransaction sqliteTransaction, string name, string body)
        {
            using (SqliteCommand command = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + proceduresTable + " (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT NOT NULL)", sqlite))
            {
                command.Transaction = sqliteTransaction;
                command.ExecuteNonQuery();
                command.CommandText = "INSERT OR REPLACE INTO " + proceduresTable + " (name, body) VALUES (@name, @body)";
                command.Parameters.Add(new SqliteParameter("@name", name));
                command.Parameters.Add(new SqliteParameter("@body", body.Trim()));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Splits the text on the semicolons that stand outside literals, quoted names and comments.
        /// </summary>
        private static List<string> Split(string text)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            char closing = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (closing != '\0')
                {
                    current.Append(c);
                    if (closing == '*' ? (c == '/' && text[i - 1] == '*') : c == closing)
                        closing = '\0';
                    continue;
                }
                if (c == ';')
                {
                    Add(statements, current);
                    continue;
                }
                current.Append(c);
                if (c == '\'' || c == '"')
                    closing = c;
                else if (c == '[')
                    closing = ']';
                else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                    closing = '\n';
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    current.Append('*');
                    i++;
                    closing = '*';
                }
            }
            Add(statements, current);
            return statements;
        }

        private static void Add(List<string> statements, StringBuilder current)
        {
            string statement = current.ToString().Trim();
            current.Length = 0;
            if (statement.Length > 0)
                statements.Add(statement);
        }

        private static string Translate(string statement)
        {
            statement = tableHints.Replace(statement, string.Empty);
            statement = identity.Replace(statement, "last_insert_rowid()");
            statement = concatenation.Replace(statement, " || ");
            statement = keyColumnUsage.Replace(statement, keyColumnUsageView);
            statement = tableConstraints.Replace(statement, tableConstraintsView);
            statement = tables.Replace(statement, tablesView);
            Match limit = top.Match(statement);
            if (limit.Success)
                statement = statement.Substring(0, limit.Index) + limit.Groups[1].Value + statement.Substring(limit.Index + limit.Length) + " LIMIT " + limit.Groups[3].Value;
            return statement;
        }

        private static object ToSqlite(object value)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (value is SqlDateTime)
                return ((SqlDateTime)value).IsNull ? (object)DBNull.Value : ((SqlDateTime)value).Value;
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            return value;
        }

        private static DataTable Read(SqliteDataReader reader)
        {
            if (reader.FieldCount == 0)
            {
                while (reader.Read()) { }
                return null;
            }
            DataTable table = new DataTable();
            table.Locale = CultureInfo.InvariantCulture;
            Type[] types = new Type[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                types[i] = ClrType(reader.GetDataTypeName(i));
                string name = reader.GetName(i);
                if (table.Columns.Contains(name))
                    name = name + "_" + i.ToString(CultureInfo.InvariantCulture);
                table.Columns.Add(name, types[i] ?? typeof(object));
            }
            object[] values = new object[reader.FieldCount];
            while (reader.Read())
            {
                for (int i = 0; i < values.Length; i++)
                    values[i] = ToSqlCe(reader.IsDBNull(i) ? null : reader.GetValue(i), types[i]);
                table.Rows.Add(values);
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// The CLR type SQL Compact gives a column of the declared type; null when nothing is
        /// declared (an expression).
        /// </summary>
        private static Type ClrType(string declared)
        {
            string d = (declared ?? string.Empty).ToUpperInvariant();
            if (d.Contains("BIGINT")) return typeof(long);
            if (d.Contains("SMALLINT")) return typeof(short);
            if (d.Contains("TINYINT")) return typeof(byte);
            if (d.Contains("INT")) return typeof(int);
            if (d.Contains("BIT") || d.Contains("BOOL")) return typeof(bool);
            if (d.Contains("UNIQUEIDENTIFIER") || d.Contains("GUID")) return typeof(Guid);
            if (d.Contains("DATE") || d.Contains("TIME")) return typeof(DateTime);
            if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB")) return typeof(string);
            if (d.Contains("BINARY") || d.Contains("IMAGE") || d.Contains("BLOB")) return typeof(byte[]);
            if (d.Contains("REAL")) return typeof(float);
            if (d.Contains("FLOA") || d.Contains("DOUB")) return typeof(double);
            if (d.Contains("NUMERIC") || d.Contains("DECIMAL") || d.Contains("MONEY")) return typeof(decimal);
            return null;
        }

        private static object ToSqlCe(object value, Type type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (type == null)
            {
                // Expressions such as COUNT(*) are Int32 on SQL Compact.
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                    return (int)(long)value;
                return value;
            }
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (type == typeof(byte[]) && value is string)
                return Encoding.UTF8.GetBytes((string)value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    public sealed class SqlCeParameter : IDbDataParameter
    {
        public SqlCeParameter()
        {
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        public SqlCeParameter(string parameterName, object value)
            : this()
        {
            ParameterName = parameterName;
            Value = value;
        }

        public DbType DbType { get; set; }
        public ParameterDirection Direction { get; set; }
        /// <summary>
        /// This is always true here. SQL Compact's SqlCeParameter lets it be set and starts at
        /// false.
        /// </summary>
        public bool IsNullable { get { return true; } }
        public string ParameterName { get; set; }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; }
        public object Value { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public int Size { get; set; }
    }

    public sealed class SqlCeParameterCollection : ArrayList, IDataParameterCollection
    {
        internal SqlCeParameterCollection()
        {
        }

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            SqlCeParameter parameter = new SqlCeParameter(parameterName, value);
            Add(parameter);
            return parameter;
        }

        public override int Add(object value)
        {
            if (!(value is SqlCeParameter))
                throw new InvalidCastException("Only SqlCeParameter objects can be added.");
            return base.Add(value);
        }

        public object this[string parameterName]
        {
            get { return this[IndexOf(parameterName)]; }
            set { this[IndexOf(parameterName)] = value; }
        }

        public bool Contains(string parameterName)
        {
            return IndexOf(parameterName) >= 0;
        }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < Count; i++)
                if (string.Equals(((SqlCeParameter)this[i]).ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        public void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOf(parameterName));
        }
    }

    public sealed class SqlCeDataAdapter
    {
        private readonly SqlCeCommand selectCommand;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Adds the rows of the select command's first result set to the table.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            int before = dataTable.Rows.Count;
            using (IDataReader reader = selectCommand.ExecuteReader())
                dataTable.Load(reader);
            return dataTable.Rows.Count - before;
        }
    }
}
