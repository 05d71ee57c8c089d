using System;
using System.Data;

namespace Common
{
	public class PriceDS : DataSet
	{
		public PriceDS()
		{
			DataSetName = "PriceDS";
			DataSetTables.addLogMast(this);
		}
	}
}
