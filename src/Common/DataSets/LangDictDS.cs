using System;
using System.Data;

namespace Common
{
	public class LangDictDS : DataSet
	{
		public LangDictDS()
		{
			DataSetName = "LangDictDS";
			DataSetTables.addLogMast(this);
		}
	}
}
