using System;
using System.Data;

namespace Common
{
	public class PlCodeMastDS : DataSet
	{
		public PlCodeMastDS()
		{
			DataSetName = "PlCodeMastDS";
			DataSetTables.addLogMast(this);
		}
	}
}
