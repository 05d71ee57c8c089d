using System;
using System.Data;

namespace Common
{
	public class DODS : DataSet
	{
		public DODS()
		{
			DataSetName = "DODS";
			DataSetTables.addLogMast(this);
		}
	}
}
