/*
 * Saves and reads LocKind records. post stamps a new entry with a transaction number and prepares
 * the DataSet. Inside one ReadCommitted transaction it then calls TrackUpdate, copies the kind's
 * Name into the LogMast description and writes the locKind table before committing, and any
 * failure comes back as a DALException. The two queries return one kind's MId or a list filtered
 * by the caller and ordered by name.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Common;


namespace DataAccess
{
	public class LocKindDB
	{
		public LocKindDB()
		{
		}

		private static string escapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		public void fillByID(KindDS ds, string KindId)
		{
			DataBase sdb = new DataBase();
			using(IDbConnection conn = sdb.GetConnection())
			{
				sdb.FillDatasetByID(ds,conn,"locKindId",KindId);
			}
		}

		private void replanceTranNo(KindDS ds)
		{
			string tNo = TranDB.getTranNo();
			DataRow row = ds.Tables["LocKind"].Rows[0];
			row["TNo"] = tNo;
		}
		
		public  bool  post(KindDS ds, EntryEnum entry)
		{
			try
			{
				DataBase db = new DataBase();
				if(entry == EntryEnum.New)
				{
					// The number is written before prepareDsForUpdation, so that call sees the new
					// TNo.
					replanceTranNo(ds);
				}
				db.prepareDsForUpdation(ds,"LocKind",entry);
				using(IDbConnection conn = db.GetConnection())
				{
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					db.TrackUpdate(ds,entry,tran,"LocKind","locKindId");
					// The log entry is described by the kind's name, so LogMast and locKind must
					// each already hold a first row.
					ds.Tables["LogMast"].Rows[0]["LogDesc"]=ds.Tables["locKind"].Rows[0]["Name"];
					db.UpdateDataset(ds,entry,tran,"locKind","locKindId");
					tran.Commit();
		
				
					return true;

				}
				
			}
			catch(Exception ex)
			{
				throw new DALException(ex.Message+" [Updatefailure]",ex,ds);
			}
		}

		public DataSet getentityproperty(string kindId)
		{    
			DataBase db=new DataBase();
			// A kind with T other than 0 is not found here, although getKindListByCondi still
			// lists it, because that query filters only on R and returns T.
			string sqlstring="SELECT locKind.locKindId,locKind.MId FROM locKind  "+Common.Settings.dbNoLockString+" WHERE (locKind.T = 0) AND (locKind.R = 0) AND locKind.locKindId='" + escapeQuotes(kindId)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		public DataSet getKindListByCondi(string condiString)
		{    
			DataBase db=new DataBase();
			// condiString goes after AND exactly as given; T is returned so the caller can tell
			// the rows apart.
			string sqlstring="SELECT locKindId,Name,T FROM locKind  "+Common.Settings.dbNoLockString+"  WHERE  (R = 0)  AND "+ condiString + " ORDER BY Name";

			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
			
		}
	}

}
