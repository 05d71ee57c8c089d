using System;
using System.Data;

namespace DataAccess
{
	public class LocDB
	{
		public LocDB()
		{
		}

		/// <summary>
		/// The branch prefix of a location or section (LocSec row); empty when it has none.
		/// </summary>
		public string getBrPfix(string locSecId)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				object val = dataBase.ExecuteScalar(conn, null, "SELECT BrPfix FROM LocSec WHERE LocSecId = @p0", locSecId);
				return (val == null || val == DBNull.Value) ? string.Empty : val.ToString().Trim();
			}
		}
	}
}
