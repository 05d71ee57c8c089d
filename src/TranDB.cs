using System;
using System.Data;

namespace DataAccess
{
	public class TranDB
	{
		public TranDB()
		{
		}

		/// <summary>
		/// The next transaction number from the counter in TranCounter, fixed-width so that text order
		/// is creation order.
		/// </summary>
		public static string getTranNo()
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
				dataBase.ExecuteNonQuery(tran, "UPDATE TranCounter SET LastNo = LastNo + 1");
				object lastNo = dataBase.ExecuteScalar(null, tran, "SELECT LastNo FROM TranCounter");
				tran.Commit();
				return Convert.ToInt64(lastNo).ToString("D12");
			}
		}
	}
}
