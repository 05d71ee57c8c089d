using System;
using System.Data;

namespace Common
{
	public class PlaceMastDS : DataSet
	{
		public PlaceMastDS()
		{
			DataSetName = "PlaceMastDS";
			DataSetTables.addLogMast(this);
		}
	}
}
