using System;
using System.Data;

namespace Common
{
	public class TradeDS : DataSet
	{
		public TradeDS()
		{
			DataSetName = "TradeDS";
			DataSetTables.addLogMast(this);
		}
	}
}
