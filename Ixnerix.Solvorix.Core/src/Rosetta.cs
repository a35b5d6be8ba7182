using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Threading;
using System.Transactions;
namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Exposes methods to retrieve ready to use connection, transaction and command
    /// basing on the database engine used.
    /// </summary>
    internal static class Rosetta
    {
        /// <summary>
        /// Defaults to SQL Server Compact until an SolvorixServer constructor assigns the flag.
        /// </summary>
        private static bool runsOnSQLCe = true;
        /// <summary>
        /// A single static connection, opened on the first request and reopened whenever it is
        /// found not open or the connection string has changed.
        /// </summary>
        private static IDbConnection sharedConnection;

        /// <summary>
        /// Get or set whether the application use the SQLCe as the underling database storage system.
        /// </summary>
        internal static bool RunsOnSQLCe
        {
            get { return runsOnSQLCe; }
            set { runsOnSQLCe = value; }
        }

        /// <summary>
        /// Retrieve a transaction instance depending on the database engine in use.
        /// </summary>
        internal static IDbTransaction GetTransaction(IDbConnection connection)
        {
            // The counter is incremented before BeginTransaction, so failed attempts are counted
            // too. A connection of the wrong engine type throws InvalidCastException.
            Interlocked.Increment(ref GatewayMonitor.Transactions);
            if (runsOnSQLCe)
                return ((SqlCeConnection)connection).BeginTransaction();
            else
                return ((SqlConnection)connection).BeginTransaction();
        }
        
        /// <summary>
        /// Retrieve a connection instance depending on the database engine in use.
        /// </summary>
        internal static IDbConnection GetConnection(string connectionString)
        {

            // Counts connection objects created, whether or not they are later opened.
            Interlocked.Increment(ref GatewayMonitor.OpenedConnections);
            if (runsOnSQLCe)
                return new SqlCeConnection(connectionString);
            else
                return new SqlConnection(connectionString);

        }

        /// <summary>
        /// Retrieve a connection instance depending on the database engine in use.
        /// </summary>
        internal static IDbConnection GetSharedConnection()
        {
            // A new connection string (another database) replaces the shared connection.
            if (sharedConnection == null || sharedConnection.ConnectionString != Gateway.MetadataStore.ConnectionString)
            {
                if (sharedConnection != null)
                    sharedConnection.Dispose();
                sharedConnection = GetConnection();
                sharedConnection.Open();
            }

            if (sharedConnection.State != ConnectionState.Open)
                sharedConnection.Open();

            return sharedConnection;
        }

        /// <summary>
        /// Retrieve a connection instance depending on the database engine in use.
        /// </summary>
        internal static IDbConnection GetConnection()
        {

            Interlocked.Increment(ref GatewayMonitor.OpenedConnections);
            if (runsOnSQLCe)
                return new SqlCeConnection(Gateway.MetadataStore.ConnectionString);
            else
                return new SqlConnection(Gateway.MetadataStore.ConnectionString);
            
        }

        /// <summary>
        /// Retrieve a command instance depending on the database engine in use.
        /// </summary>
        internal static IDbCommand GetCommand()
        {
            Interlocked.Increment(ref GatewayMonitor.CommandIssued);
            if (runsOnSQLCe)
                return new SqlCeCommand();
            else
                return new SqlCommand();
        }

        /// <summary>
        /// Retrieve a command instance depending on the database engine in use.
        /// </summary>
        internal static IDbCommand GetCommand(string command, IDbConnection connection)
        {
            Interlocked.Increment(ref GatewayMonitor.CommandIssued);
            // A connection of the wrong type becomes null through "as", giving a command with no
            // connection rather than an exception.
            if (runsOnSQLCe)
                return new SqlCeCommand(command, connection as SqlCeConnection);
            else
                return new SqlCommand(command, connection as SqlConnection);

        }

        /// <summary>
        /// Fill adds rows to the table passed in, which must not be null; the reference itself is
        /// never reassigned.
        /// </summary>
        internal static void FillDataTable(IDbCommand command, ref DataTable table)
        {
            if (runsOnSQLCe)
            {
                SqlCeDataAdapter adp = new SqlCeDataAdapter(command as SqlCeCommand);
                adp.Fill(table);
            }
            else
            {
                SqlDataAdapter adp = new SqlDataAdapter(command as SqlCommand);
                adp.Fill(table);
            }
        }
    }
        
}
