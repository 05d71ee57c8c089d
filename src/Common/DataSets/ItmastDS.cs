/*
 * Holds an item in ItMast and its units in ItUnit. ItUnit carries ItMastId, so filling by that id
 * loads both tables. LogMast takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class ItmastDS : DataSet
	{
		public ItmastDS()
		{
			DataSetName = "ItmastDS";
			// The list is split on commas, so each joined piece must end with ", ". Without it,
			// two column names would merge into one column.
			DataSetTables.add(this, "ItMast", "ItMastId, ItName, CitCode, ItParentId, Type:i, UnitId, BasicUnitId, StockUnitId, HasMultiUnit:i, HasItSub:i, IsBatch:i, StockCount, "
				+ "ItVatGrpId, TradeCode, RackId, sAcmastId, pAcmastId, tpAcmastId, tsAcmastId, sRtnAcmastId, pRtnAcmastId, PipeProductId, PipeDimId, "
				+ "PipeSizeId, PipeGaugeId, MakeMastId, PipeMtr:n, PipeKg:n, PipeTon:n, LocId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "ItUnit", "ItUnitId, ItMastId, UnitId, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
