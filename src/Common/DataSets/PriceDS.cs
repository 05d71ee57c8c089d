/*
 * Holds a RateMast header and its RateDet lines. RateDet carries RateMastId, so filling by that id
 * loads both tables. LogMast takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class PriceDS : DataSet
	{
		public PriceDS()
		{
			DataSetName = "PriceDS";
			DataSetTables.add(this, "RateMast", "RateMastId, PriceListId, RtNo, Dt:d, UId, LocId, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "RateDet", "RateDetId, RateMastId, PriceListId, Dt:d, SlNo:i, ItMastId, ItSaleUnitId, ItSubId, Rate:n, RatePer:n, RatePerItem:n, DiscountRate:n, DiscountAmt:n, T:i, R:i");
			DataSetTables.addLogMast(this);
		}
	}
}
