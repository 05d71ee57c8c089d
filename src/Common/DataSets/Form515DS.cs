using System;
using System.Data;

namespace Common
{
	public class Form515DS : DataSet
	{
		public Form515DS()
		{
			DataSetName = "Form515DS";
			DataSetTables.addLogMast(this);
		}
	}
}
