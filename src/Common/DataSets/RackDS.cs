/*
 * Builds one Rack table keyed by RackId, with an int Type, plus LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class RackDS : DataSet
	{
		public RackDS()
		{
			DataSetName = "RackDS";
			DataSetTables.add(this, "Rack", "RackId, Name, Type:i, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
