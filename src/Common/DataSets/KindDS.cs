/*
 * Builds one LocKind table keyed by LocKindId, plus LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class KindDS : DataSet
	{
		public KindDS()
		{
			DataSetName = "KindDS";
			DataSetTables.add(this, "LocKind", "LocKindId, Name, MId, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
