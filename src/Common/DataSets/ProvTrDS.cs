/*
 * Holds a ProvTrMast header and its ProvTrDet lines, together with a BillMast and a Narration
 * table. These last two are built from the same shared column lists that TradeDS uses. LogMast
 * takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class ProvTrDS : DataSet
	{
		public ProvTrDS()
		{
			DataSetName = "ProvTrDS";
			DataSetTables.add(this, "ProvTrMast", "ProvTrMastId, VcTypeId, FromDt:d, ToDt:d, LocId, SecId, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "ProvTrDet", "ProvTrDetId, ProvTrMastId, SlNo:i, BalsheetAcMastId, BalsheetAcSubId, IncomeExpAcMastId, IncomeExpAcSubId, Amount:n, T:i, R:i");
			DataSetTables.add(this, "BillMast", DataSetTables.BillMast);
			DataSetTables.add(this, "Narration", DataSetTables.Narration);
			DataSetTables.addLogMast(this);
		}
	}
}
