/*
 * Holds a goods entry: GoodsMast, built from the column list it shares with TradeDS, with its
 * GoodsDet lines, GoodsAdd address and the ItRefMast and ItRefDet rows. All five tables carry
 * GoodsMastId, so filling by that id loads them together, while LogMast is skipped.
 */
using System;
using System.Data;

namespace Common
{
	public class GoodsDS : DataSet
	{
		public GoodsDS()
		{
			DataSetName = "GoodsDS";
			DataSetTables.add(this, "GoodsMast", DataSetTables.GoodsMast);
			DataSetTables.add(this, "GoodsDet", "GoodsDetId, GoodsMastId, SlNo:i, ItMastId, ItSubId, UnitId, Qty:n, MQty:n, TQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Rate:n, Amount:n, DisRate:n, Discount:n, TaxRate:n, Tax:n, T:i, R:i");
			DataSetTables.add(this, "GoodsAdd", "GoodsAddId, GoodsMastId, Name, Add1, Add2, Add3, Post, PinCode, PhoneCode, PhoneNo, PartyBillNo, PartyDt:d, StockAge:i, T:i, R:i");
			DataSetTables.add(this, "ItRefMast", DataSetTables.ItRefMast);
			DataSetTables.add(this, "ItRefDet", DataSetTables.ItRefDet);
			DataSetTables.addLogMast(this);
		}
	}
}
