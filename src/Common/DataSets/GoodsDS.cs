using System;
using System.Data;

namespace Common
{
	public class GoodsDS : DataSet
	{
		public GoodsDS()
		{
			DataSetName = "GoodsDS";
			DataSetTables.addLogMast(this);
		}
	}
}
