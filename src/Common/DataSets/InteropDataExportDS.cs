using System;
using System.Data;

namespace Common
{
	public class InteropDataExportDS : DataSet
	{
		public InteropDataExportDS()
		{
			DataSetName = "InteropDataExportDS";
			DataSetTables.addLogMast(this);
		}
	}
}
