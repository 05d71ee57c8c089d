/*
 * Builds one PlaceMast table keyed by PlaceMastId, with PlaceName, PlaceParentId and LocId, plus
 * LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class PlaceMastDS : DataSet
	{
		public PlaceMastDS()
		{
			DataSetName = "PlaceMastDS";
			DataSetTables.add(this, "PlaceMast", "PlaceMastId, PlaceName, PlaceParentId, LocId, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
