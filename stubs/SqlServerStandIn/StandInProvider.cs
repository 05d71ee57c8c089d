// Stand-in for Microsoft SQL Server over PostgreSQL (Npgsql), used because SQL Server cannot run here.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace SqlServerStandIn
{
    /// <summary>The provider factory: register it with DbProviderFactories.RegisterFactory(ProviderName, Instance).</summary>
    public sealed class StandInFactory : DbProviderFactory
    {
        public const string ProviderName = "SqlServerStandIn";
        public static readonly StandInFactory Instance = new StandInFactory();

        private StandInFactory() { }

        public override DbConnection CreateConnection() { return new StandInConnection(); }
        public override DbCommand CreateCommand() { return new StandInCommand(); }
        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
        /// <summary>
        /// Parameters are NpgsqlParameter, not SqlParameter, so there is no SqlDbType to set.
        /// </summary>
        public override DbParameter CreateParameter() { return new NpgsqlParameter(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new NpgsqlConnectionStringBuilder(); }
    }

    /// <summary>A connection; ConnectionString is an Npgsql connection string.</summary>
    public sealed class StandInConnection : DbConnection
    {
        // What no rewrite can do, installed once per database: SQL Server's + between texts.
        private const string InstallSql = @"DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
    CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = pg_catalog.textcat);
  END IF;
EXCEPTION WHEN duplicate_function OR duplicate_object OR unique_violation THEN NULL;
END $$";
        private static readonly HashSet<string> Installed = new HashSet<string>();
        private readonly NpgsqlConnection inner;

        public StandInConnection() { inner = new NpgsqlConnection(); }

        public NpgsqlConnection Inner { get { return inner; } }
        public override string ConnectionString { get { return inner.ConnectionString; } set { inner.ConnectionString = value; } }
        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        protected override DbProviderFactory DbProviderFactory { get { return StandInFactory.Instance; } }

        /// <summary>
        /// Open also runs InstallSql the first time a connection string is opened in the process, a
        /// query SqlConnection.Open never sends.
        /// </summary>
        public override void Open() { inner.Open(); Install(); }
        public override void Close() { inner.Close(); }
        /// <summary>
        /// ChangeDatabase runs the same install check, keyed by the connection string, not by the
        /// new database name.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); Install(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StandInTransaction(this, inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            StandInCommand cmd = new StandInCommand();
            cmd.Connection = this;
            return cmd;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }

        private void Install()
        {
            string key = inner.ConnectionString;
            lock (Installed) { if (Installed.Contains(key)) return; }
            using (NpgsqlCommand cmd = new NpgsqlCommand(InstallSql, inner)) cmd.ExecuteNonQuery();
            lock (Installed) Installed.Add(key);
        }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;
        private readonly NpgsqlTransaction inner;

        internal StandInTransaction(StandInConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            this.inner = inner;
        }

        public NpgsqlTransaction Inner { get { return inner; } }
        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return inner.IsolationLevel; } }
        public override void Commit() { inner.Commit(); }
        public override void Rollback() { inner.Rollback(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A data adapter whose commands are StandInCommands (Fill maps PostgreSQL's lower-case names onto typed columns case-insensitively).</summary>
    public sealed class StandInDataAdapter : DbDataAdapter
    {
        public StandInDataAdapter() { }

        public new StandInCommand SelectCommand
        {
            get { return base.SelectCommand as StandInCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
