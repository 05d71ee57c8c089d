using System;
using System.Data;

namespace Common
{
	public class ProvTrDS : DataSet
	{
		public ProvTrDS()
		{
			DataSetName = "ProvTrDS";
			DataSetTables.addLogMast(this);
		}
	}
}
