using System;
using System.Data;

namespace Common
{
	public class OrderDS : DataSet
	{
		public OrderDS()
		{
			DataSetName = "OrderDS";
			DataSetTables.addLogMast(this);
		}
	}
}
