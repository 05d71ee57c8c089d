/*
 * Holds a QuotMast header and its QuotDet lines. QuotDet carries QuotMastId, so
 * DataBase.FillDatasetByID with that id loads both tables. LogMast takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class QuotationDS : DataSet
	{
		public QuotationDS()
		{
			DataSetName = "QuotationDS";
			DataSetTables.add(this, "QuotMast", "QuotMastId, NoMastId, NoEntryType:i, LocId, SecId, Dt:d, BillNo, Pfix, VcNo, Sfix, VcTypeId, VcTypeSubId, AcMastId, AcSubId, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "QuotDet", "QuotDetId, QuotMastId, SlNo:i, ItMastId, ItSubId, UnitId, AcHeadId, AcSubId, Qty:n, Rate:n, Amount:n, DisRate:n, Discount:n, TaxRate:n, Tax:n, T:i, R:i");
			DataSetTables.addLogMast(this);
		}
	}
}
