using System;
using System.Data;

namespace Common
{
	public class ItBatchDS : DataSet
	{
		public ItBatchDS()
		{
			DataSetName = "ItBatchDS";
			DataSetTables.addLogMast(this);
		}
	}
}
