using System;
using System.Data;

namespace Common
{
	public class QuotationDS : DataSet
	{
		public QuotationDS()
		{
			DataSetName = "QuotationDS";
			DataSetTables.addLogMast(this);
		}
	}
}
