using System;
using System.Data;

namespace Common
{
	public class KindDS : DataSet
	{
		public KindDS()
		{
			DataSetName = "KindDS";
			DataSetTables.addLogMast(this);
		}
	}
}
