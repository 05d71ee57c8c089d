using System;
using System.Data;

namespace Common
{
	public class ItmastDS : DataSet
	{
		public ItmastDS()
		{
			DataSetName = "ItmastDS";
			DataSetTables.addLogMast(this);
		}
	}
}
