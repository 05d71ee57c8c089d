/*
 * Holds a DOMast header and its DODet lines. DODet also carries DOMastId, so
 * DataBase.FillDatasetByID with DOMastId loads both tables for one entry. LogMast takes the change
 * record.
 */
using System;
using System.Data;

namespace Common
{
	public class DODS : DataSet
	{
		public DODS()
		{
			DataSetName = "DODS";
			DataSetTables.add(this, "DOMast", "DOMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, VcTypeId, VcTypeSubId, AcMastId, AcSubId, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "DODet", "DODetId, DOMastId, SlNo:i, ItMastId, ItSubId, UnitId, AcHeadId, AcSubId, Qty:n, Rate:n, Amount:n, DisRate:n, Discount:n, TaxRate:n, Tax:n, T:i, R:i");
			DataSetTables.addLogMast(this);
		}
	}
}
