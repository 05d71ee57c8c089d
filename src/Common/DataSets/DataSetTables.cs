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
		// The columns of the tables that more than one DataSet holds.
		public const string BillMast = "BillMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, RefNo, VcTypeId, VcTypeSubId, AcMastId, AcSubId, TotDr:n, TotCr:n, MId, T:i, R:i, TNO, EDT:d";
		public const string GoodsMast = "GoodsMastId, BillMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, RefNo, VcTypeId, VcTypeSubId, AcMastId, AcSubId, AcHeadId, TotAmt:n, Remark, MId, T:i, R:i, TNO, EDT:d";
		public const string ItRefDet = "ItRefDetId, ItRefMastId, ItRefBaseId, EntryRefId, GoodsMastId, GoodsDetId, BillMastId, BillDetId, MandiMastId, MandiDetId, ItMastId, VcTypeId, AcMastId, AcSubId, LocId, RackId, WorkId, TUnitId, Dt:d, SlNo:i, Rate:n, Amount:n, Qty:n, MQty:n, TQty:n, EntryTQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Flag:i, RefType:i, T:i, R:i, TNO";
		public const string ItRefMast = "ItRefMastId, ItRefBaseId, GoodsMastId, BillMastId, MandiMastId, ItMastId, ItBatchMastId, UnitId, StockBookId, VcTypeId, AcMastId, AcSubId, LocId, TrackNo, PartyBillNo, Dt:d, AgeDt:d, RefType:i, T:i, R:i, TNO, EDT:d";
		public const string Narration = "NarrationId, BillMastId, Narration, T:i, R:i";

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
