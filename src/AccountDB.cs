/*
 * Reads an account's LinkSub flag from AcMast, passing the id as parameter @p0 and counting only
 * rows with R = 0.
 */
using System;
using System.Data;

namespace DataAccess
{
	public class AccountDB
	{
		public AccountDB()
		{
		}

		/// <summary>
		/// Whether the account keeps sub-accounts (its LinkSub flag).
		/// </summary>
		public bool isHasSubAc(string acmastId)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				object val = dataBase.ExecuteScalar(conn, null, "SELECT LinkSub FROM AcMast WHERE AcMastId = @p0 AND R = 0", acmastId);
				// ExecuteScalar gives null when no row matches and DBNull when LinkSub is empty,
				// and both count as false. Only 1 is true, so a stored 2 also gives false.
				return val != null && val != DBNull.Value && Convert.ToInt32(val) == 1;
			}
		}
	}
}
