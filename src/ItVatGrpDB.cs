using System;
using System.Data;

namespace DataAccess
{
	public class ItVatGrpDB
	{
		public ItVatGrpDB()
		{
		}

		/// <summary>
		/// The trade accounts (AcmastId, AcSubId) configured per ItVatGrpId, VcTypeId and VcTypeSubId.
		/// </summary>
		public DataSet getTradeItConfigByCondi(string condi)
		{
			DataBase dataBase = new DataBase();
			string sqlString = "SELECT TradeItConfig.ItVatGrpId, TradeItConfig.VcTypeId, TradeItConfig.VcTypeSubId, TradeItConfig.AcmastId, TradeItConfig.AcSubId FROM TradeItConfig WHERE TradeItConfig.R = 0 AND " + condi;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
		}
	}
}
