using System;
using System.Data;

namespace Common
{
	public class CompanyDS : DataSet
	{
		public CompanyDS()
		{
			DataSetName = "CompanyDS";
			DataSetTables.addLogMast(this);
		}
	}
}
