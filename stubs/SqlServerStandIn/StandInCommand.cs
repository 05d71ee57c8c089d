// Stand-in for Microsoft SQL Server over PostgreSQL (Npgsql), used because SQL Server cannot run here.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>
    /// A command that keeps the caller's T-SQL and runs StandInSql.Rewrite of it; a stored procedure runs as
    /// SELECT * FROM name(parameters in order), a set-returning function. Parameters are Npgsql's ("@x" works as is).
    /// </summary>
    public sealed class StandInCommand : DbCommand
    {
        /// <summary>
        /// A CommandType.StoredProcedure command runs as a SELECT from a set-returning function,
        /// unlike SqlClient, which calls the procedure by name (see ProcedureCall).
        /// </summary>
        private readonly NpgsqlCommand inner = new NpgsqlCommand();
        private string text = string.Empty;
        private CommandType type = CommandType.Text;
        private StandInConnection connection;
        private StandInTransaction transaction;

        public StandInCommand() { }

        public NpgsqlCommand Inner { get { return inner; } }
        public override string CommandText { get { return text; } set { text = value ?? string.Empty; } }
        public override CommandType CommandType { get { return type; } set { type = value; } }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (StandInConnection)value; inner.Connection = connection == null ? null : connection.Inner; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (StandInTransaction)value; inner.Transaction = transaction == null ? null : transaction.Inner; }
        }

        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
        public override void Cancel() { inner.Cancel(); }
        public override void Prepare() { Sync(); inner.Prepare(); }
        public override int ExecuteNonQuery() { Sync(); return inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { Sync(); return inner.ExecuteScalar(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { Sync(); return inner.ExecuteReader(behavior); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }

        private void Sync()
        {
            foreach (NpgsqlParameter p in inner.Parameters)
            {
                // SQL Server's DbType.DateTime has no time zone (Npgsql's is timestamptz); strings convert, as in SqlClient.
                NpgsqlDbType t = p.NpgsqlDbType;
                if (t != NpgsqlDbType.TimestampTz && t != NpgsqlDbType.Timestamp && t != NpgsqlDbType.Date) continue;
                if (p.Value is string) p.Value = DateTime.Parse((string)p.Value, CultureInfo.InvariantCulture);
                if (t == NpgsqlDbType.TimestampTz && p.Value is DateTime && ((DateTime)p.Value).Kind != DateTimeKind.Utc)
                    p.NpgsqlDbType = NpgsqlDbType.Timestamp;
            }
            inner.CommandType = CommandType.Text;
            inner.CommandText = type == CommandType.StoredProcedure ? ProcedureCall() : StandInSql.Rewrite(text);
        }

        private string ProcedureCall()
        {
            string name = text.Trim();
            if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
            List<string> args = new List<string>();
            for (int i = 0; i < inner.Parameters.Count; i++)
            {
                NpgsqlParameter p = inner.Parameters[i];
                // Output and return-value parameters are left out of the call and never filled in,
                // unlike SqlClient, which sets them after the procedure runs.
                if (p.Direction != ParameterDirection.Input && p.Direction != ParameterDirection.InputOutput) continue;
                string pname = p.ParameterName.TrimStart('@', ':');
                // Arguments bind by their position in the parameter collection, whereas SqlClient
                // matches a procedure's parameters by name.
                args.Add(pname.Length == 0 ? "$" + (i + 1) : "@" + pname);
            }
            return "SELECT * FROM " + name + "(" + string.Join(", ", args) + ")";
        }
    }
}
