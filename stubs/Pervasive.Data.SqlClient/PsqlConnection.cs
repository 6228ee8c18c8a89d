// Stand-in for the Pervasive PSQL ADO.NET provider (Pervasive.Data.SqlClient), which no registry
// serves and whose server can't run here. It hands every call on to Npgsql and the local
// PostgreSQL: "Server Name" becomes Host and "Database Name" becomes Database. User and password
// come from the standard PGUSER and PGPASSWORD variables, which Npgsql reads itself.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Pervasive.Data.SqlClient
{
    public class PsqlConnection : DbConnection
    {
        private readonly string _connectionString;
        private readonly NpgsqlConnection _connection;

        public PsqlConnection(string connectionString)
        {
            _connectionString = connectionString;
            var psql = new DbConnectionStringBuilder { ConnectionString = connectionString };
            _connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
            {
                Host = (string)psql["Server Name"],
                Database = (string)psql["Database Name"],
                // Close really closes, as the caller expects before it opens a second connection.
                Pooling = false
            }.ConnectionString);
        }

        public override string ConnectionString
        {
            get => _connectionString;
            set => throw new NotSupportedException();
        }

        public override string Database => _connection.Database;
        public override string DataSource => _connection.DataSource;
        public override string ServerVersion => _connection.ServerVersion;
        public override ConnectionState State => _connection.State;

        public override void Open() => _connection.Open();
        public override void Close() => _connection.Close();
        public override void ChangeDatabase(string databaseName) => _connection.ChangeDatabase(databaseName);
        protected override DbCommand CreateDbCommand() => _connection.CreateCommand();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _connection.BeginTransaction(isolationLevel);
    }
}
