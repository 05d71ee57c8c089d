using System;
using System.Data;

namespace Common
{
	public class PODS : DataSet
	{
		public PODS()
		{
			DataSetName = "PODS";
			DataSetTables.addLogMast(this);
		}
	}
}
