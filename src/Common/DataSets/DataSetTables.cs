using System;
using System.Data;

namespace Common
{
	/// <summary>
	/// Builds the tables of the typed DataSets from a column list such as "UnitId, UnitName, ConvQty:n":
	/// the first column is the primary key; a column is text unless it says :i (int), :n (decimal)
	/// or :d (date and time).
	/// </summary>
	public class DataSetTables
	{
		public static DataTable add(DataSet ds, string tableName, string columns)
		{
			DataTable table = ds.Tables.Add(tableName);
			foreach (string column in columns.Split(','))
			{
				string[] parts = column.Trim().Split(':');
				Type type = typeof(string);
				if (parts.Length > 1)
					type = parts[1] == "i" ? typeof(int) : parts[1] == "n" ? typeof(decimal) : typeof(DateTime);
				table.Columns.Add(parts[0], type);
			}
			table.PrimaryKey = new DataColumn[] { table.Columns[0] };
			return table;
		}

		public static void addLogMast(DataSet ds)
		{
			add(ds, "LogMast", "LogMastId, FactId, TableName, Entry, TNO, EDT:d, LocId, LogDesc");
		}
	}
}
