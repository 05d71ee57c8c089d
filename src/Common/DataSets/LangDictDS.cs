/*
 * Builds one LangDict table that pairs EngWord with LangWord for each Lang, plus LogMast.
 */
using System;
using System.Data;

namespace Common
{
	public class LangDictDS : DataSet
	{
		public LangDictDS()
		{
			DataSetName = "LangDictDS";
			DataSetTables.add(this, "LangDict", "LangDictId, EngWord, LangWord, Lang, T:i, R:i, TNO, EDT:d");
			DataSetTables.addLogMast(this);
		}
	}
}
