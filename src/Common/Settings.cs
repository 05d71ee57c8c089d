using System;

namespace Common
{
	/// <summary>
	/// Application settings the data-access layer reads: SQL dialect pieces, the current location and
	/// language, and the provider and connection string that DataBase() uses.
	/// </summary>
	public class Settings
	{
		public static string dbNoLockString = " WITH (NOLOCK) ";
		public static string dbFuncPfix = "dbo.";
		public static string dbProviderName = "System.Data.SqlClient";
		public static string dbConnectionString = string.Empty;
		public static GeneralSetting generalSetting = new GeneralSetting();
		public static LocationInfo locationInfo = new LocationInfo();

		public class GeneralSetting
		{
			public string lang = "English";
		}

		public class LocationInfo
		{
			public string locationID = string.Empty;
			public string yearStartDt = string.Empty;
			public string yearEndDt = string.Empty;
		}
	}
}
