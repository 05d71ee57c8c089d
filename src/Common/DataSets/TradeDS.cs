/*
 * Holds a bill: the BillMast header and nine more tables, each carrying BillMastId, so filling by
 * BillMastId loads all ten, while LogMast is skipped. BillMast, Narration, GoodsMast, ItRefMast
 * and ItRefDet use the shared column lists, so their columns match the same tables in ProvTrDS and
 * GoodsDS.
 */
using System;
using System.Data;

namespace Common
{
	public class TradeDS : DataSet
	{
		public TradeDS()
		{
			DataSetName = "TradeDS";
			// This table is added first, so UpdateDataset given "BillMast" writes it before the
			// nine tables that refer to it, and deletes it after them.
			DataSetTables.add(this, "BillMast", DataSetTables.BillMast);
			DataSetTables.add(this, "BillDet", "BillDetId, BillMastId, SlNo:i, Dt:d, ItMastId, ItSubId, UnitId, AcHeadId, AcSubId, Qty:n, MQty:n, TQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Rate:n, StdRate:n, Amount:n, DisRate:n, Discount:n, SdRate:n, Sd:n, EdRate:n, EdAmount:n, CessRate:n, CessAmt:n, OtherAmt:n, TaxRate:n, Tax:n, TD:n, Remark, T:i, R:i");
			DataSetTables.add(this, "BillAdd", "BillAddId, BillMastId, Name, Add1, Add2, Add3, Post, PinCode, TinNo, PartyBillNo, PartyDt:d, DeliName, DeliAdd1, DeliAdd2, DeliAdd3, VehicleNo, TotQty:n, TotMQty:n, TotTQty:n, TotNetAmt:n, T:i, R:i");
			DataSetTables.add(this, "Narration", DataSetTables.Narration);
			DataSetTables.add(this, "BillOrder", "BillOrderId, BillMastId, OrderMastId, T:i, R:i");
			DataSetTables.add(this, "BillGoods", "BillGoodsId, BillMastId, GoodsMastId, T:i, R:i");
			// GoodsMast carries BillMastId here, so filling by BillMastId also loads the goods
			// entries tied to this bill.
			DataSetTables.add(this, "GoodsMast", DataSetTables.GoodsMast);
			DataSetTables.add(this, "ItRefMast", DataSetTables.ItRefMast);
			DataSetTables.add(this, "ItRefDet", DataSetTables.ItRefDet);
			DataSetTables.add(this, "AcRefMast", "AcRefMastId, BillMastId, AcMastId, AcSubId, LocId, RefNo, Dt:d, Amount:n, RefType:i, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
