using System;
using System.Data;

namespace Common
{
	public class TradeDS : DataSet
	{
		public TradeDS()
		{
			DataSetName = "TradeDS";
			DataSetTables.add(this, "BillMast", "BillMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, RefNo, VcTypeId, VcTypeSubId, AcMastId, AcSubId, TotDr:n, TotCr:n, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "BillDet", "BillDetId, BillMastId, SlNo:i, Dt:d, ItMastId, ItSubId, UnitId, AcHeadId, AcSubId, Qty:n, MQty:n, TQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Rate:n, StdRate:n, Amount:n, DisRate:n, Discount:n, SdRate:n, Sd:n, EdRate:n, EdAmount:n, CessRate:n, CessAmt:n, OtherAmt:n, TaxRate:n, Tax:n, TD:n, Remark, T:i, R:i");
			DataSetTables.add(this, "BillAdd", "BillAddId, BillMastId, Name, Add1, Add2, Add3, Post, PinCode, TinNo, PartyBillNo, PartyDt:d, DeliName, DeliAdd1, DeliAdd2, DeliAdd3, VehicleNo, TotQty:n, TotMQty:n, TotTQty:n, TotNetAmt:n, T:i, R:i");
			DataSetTables.add(this, "Narration", "NarrationId, BillMastId, Narration, T:i, R:i");
			DataSetTables.add(this, "BillOrder", "BillOrderId, BillMastId, OrderMastId, T:i, R:i");
			DataSetTables.add(this, "BillGoods", "BillGoodsId, BillMastId, GoodsMastId, T:i, R:i");
			DataSetTables.add(this, "GoodsMast", "GoodsMastId, BillMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, RefNo, VcTypeId, VcTypeSubId, AcMastId, AcSubId, AcHeadId, TotAmt:n, Remark, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "ItRefMast", "ItRefMastId, ItRefBaseId, GoodsMastId, BillMastId, MandiMastId, ItMastId, ItBatchMastId, UnitId, StockBookId, VcTypeId, AcMastId, AcSubId, LocId, TrackNo, PartyBillNo, Dt:d, AgeDt:d, RefType:i, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "ItRefDet", "ItRefDetId, ItRefMastId, ItRefBaseId, EntryRefId, GoodsMastId, GoodsDetId, BillMastId, BillDetId, MandiMastId, MandiDetId, ItMastId, VcTypeId, AcMastId, AcSubId, LocId, RackId, WorkId, TUnitId, Dt:d, SlNo:i, Rate:n, Amount:n, Qty:n, MQty:n, TQty:n, EntryTQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Flag:i, RefType:i, T:i, R:i, TNO");
			DataSetTables.add(this, "AcRefMast", "AcRefMastId, BillMastId, AcMastId, AcSubId, LocId, RefNo, Dt:d, Amount:n, RefType:i, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
