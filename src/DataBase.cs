/*
 * Runs SQL through the ADO.NET provider named in Settings. It binds call values as @p0, @p1 and so
 * on, in order, and fills DataSets whose tables it maps by name. A save turns blank strings into
 * DBNull unless the DataSet is marked as done. It then builds DELETE, INSERT or UPDATE statements
 * from the table and column names and each row's state. TrackUpdate must run before UpdateDataset
 * for its LogMast row to be written in the same pass. Callers own the connections and transactions
 * they pass in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Common;

namespace DataAccess
{
	/// <summary>
	/// The database gateway of the data-access layer, built on System.Data.Common: the provider is
	/// looked up by name in DbProviderFactories (the application registers the one it uses).
	/// </summary>
	public class DataBase
	{
		/// <summary>
		/// Looked up once per instance and used to create every connection, command, adapter and
		/// parameter.
		/// </summary>
		private DbProviderFactory factory;
		private string connectionString;

		/// <summary>
		/// Settings are read here, so changing them later does not affect this instance. GetFactory
		/// throws ArgumentException when no provider is registered under the name.
		/// </summary>
		public DataBase() : this(getDefaultProviderName(), Settings.dbConnectionString)
		{
		}

		public DataBase(string providerName, string connectionString)
		{
			this.factory = DbProviderFactories.GetFactory(providerName);
			this.connectionString = connectionString;
		}

		public static string getDefaultProviderName()
		{
			return Settings.dbProviderName;
		}

		/// <summary>
		/// An open connection.
		/// </summary>
		public IDbConnection GetConnection()
		{
			// Each call opens a new connection, which the caller disposes, as the callers here do
			// with using.
			DbConnection conn = factory.CreateConnection();
			conn.ConnectionString = connectionString;
			conn.Open();
			return conn;
		}

		private DbCommand newCommand(IDbConnection conn, IDbTransaction tran, CommandType type, string sql, params object[] values)
		{
			DbCommand cmd = factory.CreateCommand();
			// The transaction's own connection wins over conn, which is why callers holding a
			// transaction pass null for conn.
			cmd.Connection = (DbConnection)(tran != null ? tran.Connection : conn);
			cmd.Transaction = (DbTransaction)tran;
			cmd.CommandType = type;
			cmd.CommandText = sql;
			// Binds by position: values[0] becomes @p0 and values[1] becomes @p1. DbType.Object
			// leaves the parameter type to the provider.
			for (int i = 0; i < values.Length; i++)
			{
				addInParameter(cmd, "@p" + i, DbType.Object, values[i]);
			}
			return cmd;
		}

		private DataSet fill(DbCommand cmd, DataSet ds, params string[] tableNames)
		{
			DbDataAdapter adapter = factory.CreateDataAdapter();
			adapter.SelectCommand = cmd;
			for (int i = 0; i < tableNames.Length; i++)
			{
				// The adapter names its result sets Table, Table1, Table2 and so on, and this maps
				// them to the given names. Filling into an existing table keeps its column types
				// and primary key, and rows whose key is already present are refreshed rather than
				// duplicated. With no names given, the result sets land in tables called Table,
				// Table1 and so on.
				adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);
			}
			adapter.Fill(ds);
			return ds;
		}

		public DataSet ExecuteDataset(IDbConnection conn, CommandType type, string sql)
		{
			return fill(newCommand(conn, null, type, sql), new DataSet());
		}

		public DataSet ExecuteDataset(IDbTransaction tran, CommandType type, string sql)
		{
			return fill(newCommand(null, tran, type, sql), new DataSet());
		}

		/// <summary>
		/// The command's connection is replaced, as getStoredProcCommand creates commands without
		/// one.
		/// </summary>
		public DataSet ExecuteDataset(IDbConnection conn, DbCommand cmd)
		{
			cmd.Connection = (DbConnection)conn;
			return fill(cmd, new DataSet());
		}

		internal DataSet ExecuteDataset(IDbTransaction tran, string sql, params object[] values)
		{
			return fill(newCommand(null, tran, CommandType.Text, sql, values), new DataSet());
		}

		internal DataSet ExecuteDataset(IDbConnection conn, string sql, params object[] values)
		{
			return fill(newCommand(conn, null, CommandType.Text, sql, values), new DataSet());
		}

		public object ExecuteScalar(IDbConnection conn, CommandType type, string sql)
		{
			return newCommand(conn, null, type, sql).ExecuteScalar();
		}

		public object ExecuteScalar(IDbTransaction tran, CommandType type, string sql)
		{
			return newCommand(null, tran, type, sql).ExecuteScalar();
		}

		internal object ExecuteScalar(IDbConnection conn, IDbTransaction tran, string sql, params object[] values)
		{
			return newCommand(conn, tran, CommandType.Text, sql, values).ExecuteScalar();
		}

		public int ExecuteNonQuery(IDbConnection conn, CommandType type, string sql)
		{
			return newCommand(conn, null, type, sql).ExecuteNonQuery();
		}

		public int ExecuteNonQuery(IDbTransaction tran, CommandType type, string sql)
		{
			return newCommand(null, tran, type, sql).ExecuteNonQuery();
		}

		internal int ExecuteNonQuery(IDbTransaction tran, string sql, params object[] values)
		{
			return newCommand(null, tran, CommandType.Text, sql, values).ExecuteNonQuery();
		}

		public void FillDataset(IDbConnection conn, CommandType type, string sql, DataSet ds, params string[] tableNames)
		{
			fill(newCommand(conn, null, type, sql), ds, tableNames);
		}

		internal void FillDataset(IDbConnection conn, string sql, DataSet ds, string tableName, params object[] values)
		{
			fill(newCommand(conn, null, CommandType.Text, sql, values), ds, tableName);
		}

		/// <summary>
		/// The first alternative matches a quoted item, allowing doubled quotes inside, and
		/// captures the inner text. The second matches an unquoted item up to the next comma. For
		/// example, "'O''Neil', 12" yields O''Neil and 12.
		/// </summary>
		private static readonly Regex listItem = new Regex("'((?:[^']|'')*)'|[^,\\s'][^,']*");

		/// <summary>
		/// The items of a caller's list of SQL literals ('a','b' or 1,2) as parameters: adds their values
		/// to values and returns their names for an IN (...) list.
		/// </summary>
		internal static string inList(string list, List<object> values)
		{
			string names = string.Empty;
			foreach (Match item in listItem.Matches(list == null ? string.Empty : list))
			{
				// Names start from values.Count, so they follow any parameters already in the
				// list. If values holds one value, the list "'a','b'" returns "@p1, @p2". A null
				// or empty list adds nothing and returns an empty string.
				names += (names.Length == 0 ? "" : ", ") + "@p" + values.Count;
				// Doubled quotes become single quotes, so O''Neil is bound as O'Neil. Unquoted
				// items are trimmed and bound as strings.
				values.Add(item.Groups[1].Success ? item.Groups[1].Value.Replace("''", "'") : item.Value.Trim());
			}
			return names;
		}

		/// <summary>
		/// Fills every table of the DataSet that has the column idField with its rows where idField = id.
		/// </summary>
		public void FillDatasetByID(DataSet ds, IDbConnection conn, string idField, string id)
		{
			foreach (DataTable table in ds.Tables)
			{
				// Tables without the column are skipped. For example, UnitDS filled by UnitId
				// queries only Unit, because LogMast has no UnitId column.
				if (!table.Columns.Contains(idField))
					continue;
				// The column's own name is used, since Contains matches case-insensitively.
				string sql = "SELECT * FROM " + table.TableName + " WHERE " + table.Columns[idField].ColumnName + " = @p0";
				fill(newCommand(conn, null, CommandType.Text, sql, id), ds, table.TableName);
			}
		}

		public DbCommand getStoredProcCommand(string name)
		{
			// The command has no connection, so it goes through ExecuteDataset(conn, cmd).
			DbCommand cmd = factory.CreateCommand();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = name;
			return cmd;
		}

		public void addInParameter(DbCommand cmd, string name, DbType type, object value)
		{
			DbParameter param = cmd.CreateParameter();
			param.ParameterName = name;
			if (type != DbType.Object)
				param.DbType = type;
			// A C# null is sent as DBNull.Value, the ADO.NET value for SQL NULL.
			param.Value = value == null ? DBNull.Value : value;
			cmd.Parameters.Add(param);
		}

		/// <summary>
		/// The server's current time.
		/// </summary>
		public object GetEntrydt()
		{
			using (IDbConnection conn = GetConnection())
			{
				return ExecuteScalar(conn, CommandType.Text, "SELECT CURRENT_TIMESTAMP");
			}
		}

		/// <summary>
		/// Convert Blank String to DbNull in every row that will be written.
		/// </summary>
		public void prepareDsForUpdation(DataSet ds, string table, EntryEnum entry)
		{
			foreach (DataTable dt in ds.Tables)
			{
				foreach (DataRow row in dt.Rows)
				{
					// Only Added and Modified rows are touched, because deleted rows cannot be
					// read and unchanged rows are not written.
					if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Unchanged)
						continue;
					foreach (DataColumn col in dt.Columns)
					{
						// Only string columns are changed. "  " becomes DBNull while "A " is left
						// as it is, so write later leaves the column out of an INSERT.
						if (col.DataType == typeof(string) && row[col] is string && ((string)row[col]).Trim().Length == 0)
							row[col] = DBNull.Value;
					}
				}
			}
		}

		private static DataRow firstRow(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				// Reading the current values of a Deleted row throws, so such rows are skipped.
				if (row.RowState != DataRowState.Deleted)
					return row;
			}
			return null;
		}

		/// <summary>
		/// Records the change in the DataSet's LogMast table: adds its row when it has none.
		/// </summary>
		public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction tran, string table, string idField)
		{
			DataTable log = ds.Tables["LogMast"];
			DataRow master = firstRow(ds.Tables[table]);
			if (log == null || master == null)
				return;
			DataRow row = firstRow(log);
			// One LogMast row serves the DataSet. On a later save the accepted row turns Modified
			// when the fields below are set, so write updates it by LogMastId instead of inserting
			// again.
			if (row == null)
			{
				row = log.NewRow();
				// The "N" format gives 32 hex digits with no hyphens.
				row["LogMastId"] = Guid.NewGuid().ToString("N");
				log.Rows.Add(row);
			}
			row["FactId"] = master[idField];
			row["TableName"] = ds.Tables[table].TableName;
			row["Entry"] = entry.ToString();
			if (master.Table.Columns.Contains("TNO"))
				row["TNO"] = master["TNO"];
			// The time comes from the server, read inside the caller's transaction.
			row["EDT"] = ExecuteScalar(null, tran, "SELECT CURRENT_TIMESTAMP");
			// The master's LocId is used when the column exists and is set, and Settings' location
			// otherwise. UnitDS has no LocId column, so its log row always takes locationID.
			row["LocId"] = master.Table.Columns.Contains("LocId") && master["LocId"] != DBNull.Value ? master["LocId"] : (object)Settings.locationInfo.locationID;
		}

		/// <summary>
		/// Writes every table of the DataSet by row state in the caller's transaction: the named table
		/// first and deletions last to first, so parents come before their children.
		/// </summary>
		public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran, string table, string idField)
		{
			// The named table goes first and the rest follow in DataSet order, compared by
			// reference. For UnitDS with "Unit", the order is [Unit, LogMast].
			List<DataTable> tables = new List<DataTable>();
			tables.Add(ds.Tables[table]);
			foreach (DataTable dt in ds.Tables)
			{
				if (!tables.Contains(dt))
					tables.Add(dt);
			}
			update(ds, entry, tran, tables);
		}

		/// <summary>
		/// Writes that one table by row state in the caller's transaction.
		/// </summary>
		public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran, DataTable table)
		{
			update(ds, entry, tran, new List<DataTable>(new DataTable[] { table }));
		}

		private void update(DataSet ds, EntryEnum entry, IDbTransaction tran, List<DataTable> tables)
		{
			// Only the key's presence matters, not its value. Adding it lets a caller keep blank
			// strings as they are.
			if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
				prepareDsForUpdation(ds, tables[0].TableName, entry);
			// Deletions run from the last table back, so for [Unit, LogMast], LogMast rows are
			// deleted before Unit rows.
			for (int i = tables.Count - 1; i >= 0; i--)
				write(tables[i], tran, DataRowState.Deleted);
			foreach (DataTable dt in tables)
				write(dt, tran, DataRowState.Added | DataRowState.Modified);
			// Row states are accepted only after every statement has succeeded. If one throws, the
			// rows keep their states, so the same DataSet can be posted again after the caller
			// rolls back. AcceptChanges also removes the deleted rows.
			foreach (DataTable dt in tables)
				dt.AcceptChanges();
		}

		private void write(DataTable table, IDbTransaction tran, DataRowState states)
		{
			DataColumn[] key = table.PrimaryKey;
			foreach (DataRow row in table.Rows)
			{
				if ((row.RowState & states) == 0)
					continue;
				List<object> values = new List<object>();
				string sql;
				if (row.RowState == DataRowState.Deleted)
				{
					// A deleted row keeps only its original values, so the key is read from them.
					sql = "DELETE FROM " + table.TableName + " WHERE " + keyCondition(key, row, DataRowVersion.Original, values);
				}
				else if (row.RowState == DataRowState.Added)
				{
					string cols = string.Empty, pars = string.Empty;
					foreach (DataColumn col in table.Columns)
					{
						// DBNull columns are left out. A Unit row holding only UnitId, UnitName,
						// UnitTypeId and ConvQty becomes INSERT INTO Unit (UnitId, UnitName,
						// UnitTypeId, ConvQty) VALUES (@p0, @p1, @p2, @p3).
						if (row[col] == DBNull.Value)
							continue;
						cols += (cols.Length == 0 ? "" : ", ") + col.ColumnName;
						pars += (pars.Length == 0 ? "" : ", ") + "@p" + values.Count;
						values.Add(row[col]);
					}
					sql = "INSERT INTO " + table.TableName + " (" + cols + ") VALUES (" + pars + ")";
				}
				else
				{
					string sets = string.Empty;
					foreach (DataColumn col in table.Columns)
					{
						// Every column is set, including the key and the null columns. For a Rack
						// row this uses @p0 to @p7, and the WHERE that follows takes @p8.
						sets += (sets.Length == 0 ? "" : ", ") + col.ColumnName + " = @p" + values.Count;
						values.Add(row[col]);
					}
					sql = "UPDATE " + table.TableName + " SET " + sets + " WHERE " + keyCondition(key, row, DataRowVersion.Original, values);
				}
				ExecuteNonQuery(tran, sql, values.ToArray());
			}
		}

		private static string keyCondition(DataColumn[] key, DataRow row, DataRowVersion version, List<object> values)
		{
			// A plain DataSet filled by a query has no primary key: its table's own id column is the key.
			if (key.Length == 0 && row.Table.Columns.Contains(row.Table.TableName + "Id"))
				key = new DataColumn[] { row.Table.Columns[row.Table.TableName + "Id"] };
			if (key.Length == 0)
				throw new InvalidOperationException("Table " + row.Table.TableName + " has no primary key");
			string condi = string.Empty;
			foreach (DataColumn col in key)
			{
				condi += (condi.Length == 0 ? "" : " AND ") + col.ColumnName + " = @p" + values.Count;
				// Original values are used, so a row whose key was edited still finds its stored
				// row. For a plain table named Rack, the fallback above picks RackId.
				values.Add(row[col, version]);
			}
			return condi;
		}
	}
}
