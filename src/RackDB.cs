/*
 * Reads and saves rack rows. post stamps new racks with a transaction number, prepares the
 * dataset, and then in one transaction tracks the update, sets the log text, writes the dataset
 * and commits. Failures come back as DALException.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
	public class RackDB
	{
		public RackDB()
		{
		}

		private static string sqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		public void fillByID(RackDS ds,string rackId)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			using(dbConn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds,dbConn,"RackId",rackId);
			}
		}

		/// <summary>
		/// Writes a fresh number from TranDB into TNo of the first Rack row. post calls this only
		/// for new entries, before prepareDsForUpdation.
		/// </summary>
		private void replanceTranNo(RackDS ds)
		{
			string tNo = TranDB.getTranNo();
			DataRow dr=ds.Tables["Rack"].Rows[0];
			dr["TNo"]= tNo;
		}

		public bool post(RackDS ds,EntryEnum entry)
		{
			try
			{
				DataBase dataBase=new DataBase();
				if(entry == EntryEnum.New)
				{
					replanceTranNo(ds);
				}
				dataBase.prepareDsForUpdation(ds,"Rack",entry);
				using (IDbConnection dbConn=dataBase.GetConnection())
				{					
					IDbTransaction tran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
					
					dataBase.TrackUpdate(ds, entry,tran,"Rack"
						,"Rackid");

					// "rack" finds the Rack table because DataSet table lookup falls back to a
					// case-insensitive match. The first rows of LogMast and Rack must exist.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["rack"].Rows[0]["Name"];
					dataBase.UpdateDataset(ds,entry,tran,"Rack"
						,"RackID");

					tran.Commit();
					return true;
				}
			}
			catch(Exception ex)
			{
				// The original exception and the dataset travel with the DALException, and "
				// [Updatefailure]" is appended to the message.
				throw new Common.DALException(ex.Message + " [Updatefailure]",ex,ds);
			}
		}

		public DataSet getentityproperty(string rackId)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;

			string sqlCommand  =  "SELECT rack.rackid,rack.MId"                 
				+ " FROM rack WHERE (rack.T = 0) AND (rack.R = 0) AND rack.rackid='" +   sqlText(rackId) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getRackListByCondi(string condiString)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;

			// condiString is spliced in as raw SQL after "(R = 0) AND", so it must be a complete
			// condition. T is returned but not filtered.
			string sqlCommand = "SELECT rackid,Name,T "
				+ "FROM Rack WHERE (R = 0) AND "
				+ condiString
				+ " ORDER BY Name";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public string getRackIDByRackName(string rackName)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand  = " SELECT Rack.rackID FROM rack"
			+ " WHERE rack.Type = 2 AND (Rack.R = 0) and Rack.Name = '" + sqlText(rackName) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(dbConn,System.Data.CommandType.Text,sqlCommand);
				// Only racks with Type 2 match. A null scalar gives string.Empty.
				return (obj == null)? string.Empty : obj.ToString();
			}
		}

	}
}
