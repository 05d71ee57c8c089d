/*
 * Holds a POMast header with its PODet, PoAdd, POOrder, PORefMast and PORefDet rows. Each of these
 * carries POMastId, so filling by POMastId loads all six tables. LogMast takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class PODS : DataSet
	{
		public PODS()
		{
			DataSetName = "PODS";
			// This table is added first, so UpdateDataset given "POMast" inserts in the order
			// POMast, PODet, PoAdd, POOrder, PORefMast, PORefDet, LogMast, and deletes in the
			// reverse order.
			DataSetTables.add(this, "POMast", "POMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, RefNo, VcTypeId, VcTypeSubId, AcMastId, AcSubId, TotAmt:n, Remark, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "PODet", "PODetId, POMastId, SlNo:i, ItMastId, ItSubId, UnitId, AcHeadId, AcSubId, Qty:n, MQty:n, TQty:n, Rate:n, Amount:n, DisRate:n, Discount:n, TaxRate:n, Tax:n, T:i, R:i");
			DataSetTables.add(this, "PoAdd", "PoAddId, POMastId, Name, Add1, Add2, Add3, Post, PinCode, PhoneCode, PhoneNo, PartyBillNo, PartyDt:d, StockAge:i, T:i, R:i");
			// Each row ties this entry to an OrderMastId, the key column of OrderDS's OrderMast.
			DataSetTables.add(this, "POOrder", "POOrderId, POMastId, OrderMastId, T:i, R:i");
			DataSetTables.add(this, "PORefMast", "PORefMastId, PORefBaseId, POMastId, ItMastId, ItSubId, UnitId, StockBookId, VcTypeId, AcMastId, AcSubId, LocId, TrackNo, PartyBillNo, Dt:d, RefType:i, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "PORefDet", "PORefDetId, PORefMastId, PORefBaseId, EntryRefId, POMastId, PODetId, ItMastId, SlNo:i, Dt:d, Rate:n, Qty:n, MQty:n, TQty:n, T:i, R:i, TNO");
			DataSetTables.addLogMast(this);
		}
	}
}
