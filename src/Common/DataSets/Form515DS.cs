/*
 * Builds one Form515 table keyed by Form515Id, with its number split into Pfix, VcNo and Sfix,
 * plus LogMast for the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class Form515DS : DataSet
	{
		public Form515DS()
		{
			DataSetName = "Form515DS";
			DataSetTables.add(this, "Form515", "Form515Id, GoodsMastId, NoMastId, LocId, SecId, Dt:d, Form515No, Pfix, VcNo, Sfix, Name, Add1, Add2, Add3, Post, PinCode, DcNo, DcDate:d, VehicleNo, GoodsDesc, Remark, Net:n, TotQty:n, TotTQty:n, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
