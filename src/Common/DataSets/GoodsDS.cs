using System;
using System.Data;

namespace Common
{
	public class GoodsDS : DataSet
	{
		public GoodsDS()
		{
			DataSetName = "GoodsDS";
			DataSetTables.add(this, "GoodsMast", "GoodsMastId, BillMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, RefNo, VcTypeId, VcTypeSubId, AcMastId, AcSubId, AcHeadId, TotAmt:n, Remark, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "GoodsDet", "GoodsDetId, GoodsMastId, SlNo:i, ItMastId, ItSubId, UnitId, Qty:n, MQty:n, TQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Rate:n, Amount:n, DisRate:n, Discount:n, TaxRate:n, Tax:n, T:i, R:i");
			DataSetTables.add(this, "GoodsAdd", "GoodsAddId, GoodsMastId, Name, Add1, Add2, Add3, Post, PinCode, PhoneCode, PhoneNo, PartyBillNo, PartyDt:d, StockAge:i, T:i, R:i");
			DataSetTables.add(this, "ItRefMast", "ItRefMastId, ItRefBaseId, GoodsMastId, BillMastId, MandiMastId, ItMastId, ItBatchMastId, UnitId, StockBookId, VcTypeId, AcMastId, AcSubId, LocId, TrackNo, PartyBillNo, Dt:d, AgeDt:d, RefType:i, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "ItRefDet", "ItRefDetId, ItRefMastId, ItRefBaseId, EntryRefId, GoodsMastId, GoodsDetId, BillMastId, BillDetId, MandiMastId, MandiDetId, ItMastId, VcTypeId, AcMastId, AcSubId, LocId, RackId, WorkId, TUnitId, Dt:d, SlNo:i, Rate:n, Amount:n, Qty:n, MQty:n, TQty:n, EntryTQty:n, PurchQty:n, MPurchQty:n, TPurchQty:n, SalesQty:n, MSalesQty:n, TSalesQty:n, Flag:i, RefType:i, T:i, R:i, TNO");
			DataSetTables.addLogMast(this);
		}
	}
}
