using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using Npgsql;
using SqlServerStandIn;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>
	/// The one database fixture: points Settings at the database that db/start.sh loaded, through the
	/// SQL Server stand-in, and inserts the rows a test needs.
	/// </summary>
	public class Db
	{
		public static readonly string ConnectionString = Environment.GetEnvironmentVariable("DATAACCESS_CONNECTION")
			?? "Host=localhost;Username=dal;Password=dal;Database=dataaccess";

		static Db()
		{
			DbProviderFactories.RegisterFactory(StandInFactory.ProviderName, StandInFactory.Instance);
			Common.Settings.dbProviderName = StandInFactory.ProviderName;
			Common.Settings.dbConnectionString = ConnectionString;
			Common.Settings.locationInfo.locationID = "L1";
		}

		/// <summary>
		/// Inserts one row: insert("Unit", "UnitId", "U1", "UnitName", "Kg").
		/// </summary>
		public static void insert(string table, params object[] pairs)
		{
			string cols = "", pars = "";
			using (NpgsqlConnection conn = new NpgsqlConnection(ConnectionString))
			using (NpgsqlCommand cmd = new NpgsqlCommand())
			{
				for (int i = 0; i < pairs.Length; i += 2)
				{
					cols += (i == 0 ? "" : ",") + pairs[i];
					pars += (i == 0 ? "" : ",") + "@p" + i;
					cmd.Parameters.AddWithValue("p" + i, pairs[i + 1] ?? DBNull.Value);
				}
				conn.Open();
				cmd.Connection = conn;
				cmd.CommandText = "INSERT INTO " + table + " (" + cols + ") VALUES (" + pars + ")";
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The values of one column of a query's first table, in its order.
		/// </summary>
		public static object[] col(DataSet ds, string column)
		{
			return col(ds.Tables[0], column);
		}

		/// <summary>
		/// The values of one column of a table, in the order given (its own order when none is).
		/// </summary>
		public static object[] col(DataTable table, string column, string sort = "")
		{
			DataRow[] rows = table.Select("", sort);
			object[] values = new object[rows.Length];
			for (int i = 0; i < values.Length; i++)
				values[i] = rows[i][column];
			return values;
		}

		/// <summary>
		/// The values of col (default idCol) in the rows whose idCol starts with prefix, in row order or sorted.
		/// </summary>
		public static string mine(DataSet ds, string idCol, string prefix, string col = null, bool sort = false)
		{
			var vals = ds.Tables[0].Rows.Cast<DataRow>().Where(r => r[idCol].ToString().StartsWith(prefix)).Select(r => r[col ?? idCol].ToString());
			return string.Join(",", sort ? vals.OrderBy(v => v, StringComparer.Ordinal) : vals);
		}

		/// <summary>
		/// One value read straight from the database.
		/// </summary>
		public static object scalar(string sql, params object[] values)
		{
			using (NpgsqlConnection conn = new NpgsqlConnection(ConnectionString))
			using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
			{
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("p" + i, values[i]);
				conn.Open();
				return cmd.ExecuteScalar();
			}
		}
	}

	[CollectionDefinition("db")]
	public class DbCollection : ICollectionFixture<Db>
	{
	}
}
