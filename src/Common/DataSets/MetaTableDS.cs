/*
 * Holds MetaTable rows and their MetaField rows, linked by MetaTableId and numbered by the int
 * SlNo. LogMast takes the change record.
 */
using System;
using System.Data;

namespace Common
{
	public class MetaTableDS : DataSet
	{
		public MetaTableDS()
		{
			DataSetName = "MetaTableDS";
			DataSetTables.add(this, "MetaTable", "MetaTableId, MetaTableName, FieldListType, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.add(this, "MetaField", "MetaFieldId, MetaTableId, FieldName, DisplayName, FieldType, SlNo:i, T:i, R:i");
			DataSetTables.addLogMast(this);
		}
	}
}
