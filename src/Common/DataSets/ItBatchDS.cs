/*
 * Builds one ItSub table keyed by ItSubId, with the date columns ExpDt and ManufactDt, plus
 * LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class ItBatchDS : DataSet
	{
		public ItBatchDS()
		{
			DataSetName = "ItBatchDS";
			DataSetTables.add(this, "ItSub", "ItSubId, ItMastId, BatchNo, ExpDt:d, ManufactDt:d, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
