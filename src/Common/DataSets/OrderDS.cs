/*
 * Holds OrderMast with its OrderDet lines and OrdTrackMast rows. All three carry OrderMastId, so
 * DataBase.FillDatasetByID loads them together. Here PrdTypeId is an int column, unlike the text
 * ids around it.
 */
using System;
using System.Data;

namespace Common
{
	public class OrderDS : DataSet
	{
		public OrderDS()
		{
			DataSetName = "OrderDS";
			DataSetTables.add(this, "OrderMast", "OrderMastId, NoMastId, PrdTypeId:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, VcTypeId, VcTypeSubId, AcMastId, AcSubId, PartyBillNo, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "OrderDet", "OrderDetId, OrderMastId, SlNo:i, ItMastId, ItSubId, UnitId, Qty:n, Rate:n, Amount:n, T:i, R:i");
			DataSetTables.add(this, "OrdTrackMast", "OrdTrackMastId, OrderMastId, OrderDetId, ItMastId, ItBatchMastId, UnitId, Qty:n, VcTypeId, AcMastId, AcSubId, TrackNo, PartyBillNo, Dt:d, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
