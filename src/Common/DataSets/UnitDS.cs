/*
 * Builds one Unit table keyed by UnitId, with a decimal ConvQty and the ConvUnitId and StockUnitId
 * columns, plus LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class UnitDS : DataSet
	{
		public UnitDS()
		{
			DataSetName = "UnitDS";
			DataSetTables.add(this, "Unit", "UnitId, UnitName, UnitTypeId, ConvQty:n, ConvUnitId, StockUnitId, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
