/*
 * Holds an export definition in IntExportMast and its IntExportDet field-to-column rows. The rows
 * carry IntExportMastId and an int ColOrder. LogMast takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class InteropDataExportDS : DataSet
	{
		public InteropDataExportDS()
		{
			DataSetName = "InteropDataExportDS";
			DataSetTables.add(this, "IntExportMast", "IntExportMastId, Name, FileName, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "IntExportDet", "IntExportDetId, IntExportMastId, FieldName, ColName, ColOrder:i, T:i, R:i");
			DataSetTables.addLogMast(this);
		}
	}
}
