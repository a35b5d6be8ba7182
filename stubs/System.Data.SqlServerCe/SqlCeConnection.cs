// Stand-in for SQL Server Compact's SqlCeConnection: a connection to a SQLite file through
// Mono.Data.Sqlite. Only "Data Source" is read from the connection string; the file is created on Open.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDbConnection
    {
        private string connectionString;
        private SqliteConnection inner;

        public SqlCeConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public int ConnectionTimeout
        {
            get { return 0; }
        }

        public string Database
        {
            get { return DataSource; }
        }

        public string DataSource
        {
            get
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                object value;
                return builder.TryGetValue("Data Source", out value) ? (string)value : null;
            }
        }

        public ConnectionState State
        {
            get { return inner == null ? ConnectionState.Closed : inner.State; }
        }

        internal SqliteConnection Inner
        {
            get
            {
                if (State != ConnectionState.Open)
                    throw new InvalidOperationException("The connection is not open.");
                return inner;
            }
        }

        public void Open()
        {
            if (State == ConnectionState.Open)
                throw new InvalidOperationException("The connection is already open.");
            string file = DataSource;
            if (string.IsNullOrEmpty(file))
                throw new SqlCeException("The connection string has no Data Source.");
            try
            {
                // A missing file is created here. SQL Server Compact throws instead and needs
                // SqlCeEngine to create the file first.
                inner = new SqliteConnection("Data Source=" + file + ";Version=3;");
                inner.Open();
            }
            catch (SqliteException e)
            {
                inner = null;
                throw new SqlCeException(e.Message, e);
            }
        }

        public void Close()
        {
            if (inner != null)
            {
                inner.Dispose();
                inner = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(this, Inner.BeginTransaction());
        }

        public SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            // SQLite transactions are serializable whatever level is asked for.
            return BeginTransaction();
        }

        IDbTransaction IDbConnection.BeginTransaction()
        {
            return BeginTransaction();
        }

        IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il)
        {
            return BeginTransaction(il);
        }

        public void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(null, this);
        }

        IDbCommand IDbConnection.CreateCommand()
        {
            return CreateCommand();
        }
    }

    public sealed class SqlCeTransaction : IDbTransaction
    {
        private readonly SqlCeConnection connection;
        private readonly SqliteTransaction inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            this.inner = inner;
        }

        internal SqliteTransaction Inner
        {
            get { return inner; }
        }

        public IDbConnection Connection
        {
            get { return connection; }
        }

        public IsolationLevel IsolationLevel
        {
            // Always Serializable here, whatever level was asked for. SQL Server Compact reports
            // the level the transaction was begun with, which is Read Committed by default.
            get { return IsolationLevel.Serializable; }
        }

        public void Commit()
        {
            inner.Commit();
        }

        public void Rollback()
        {
            inner.Rollback();
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    [Serializable]
    public class SqlCeException : DbException
    {
        public SqlCeException(string message)
            : base(message)
        {
        }

        public SqlCeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
