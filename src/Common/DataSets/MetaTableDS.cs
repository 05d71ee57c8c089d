using System;
using System.Data;

namespace Common
{
	public class MetaTableDS : DataSet
	{
		public MetaTableDS()
		{
			DataSetName = "MetaTableDS";
			DataSetTables.addLogMast(this);
		}
	}
}
