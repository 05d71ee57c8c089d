/*
 * Builds one PLCodeMast table keyed by PLCodeMastId, with the int columns IntCode, IsAllow and
 * Type and a decimal DecValue, plus LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class PlCodeMastDS : DataSet
	{
		public PlCodeMastDS()
		{
			DataSetName = "PlCodeMastDS";
			DataSetTables.add(this, "PLCodeMast", "PLCodeMastId, PLCodeName, PLParentId, PLEntityId, PLCode, IntCode:i, StrCode, DecValue:n, NameK, IsAllow:i, Type:i, Remark, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
