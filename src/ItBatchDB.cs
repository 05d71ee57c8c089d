using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	public class ItBatchDB
	{
		#region class constructor
		public ItBatchDB()
		{}

		#endregion

		#region public methods

		/// <summary>
		/// Returns true only when the commit succeeds; any failure is rethrown as a DALException
		/// that carries the dataset, with " [Updatefailure]" appended to the message, so callers
		/// never get false.
		/// </summary>
		public bool post(ItBatchDS ds, EntryEnum entry)
		{
			DataBase db = new DataBase();
			IDbTransaction dbTranaction=null;
			try
			{
				// Only a save gets a new transaction number in TNo, and it is written into the
				// first ItSub row before the rows are prepared for update.
				if (entry == EntryEnum.save)
				replanceTranNo(ds);
				db.prepareDsForUpdation(ds, "ItSub", entry);			
				using (IDbConnection conn = db.GetConnection())
				{
					dbTranaction = conn.BeginTransaction(IsolationLevel.ReadCommitted);
			
					// TrackUpdate and UpdateDataset share one ReadCommitted transaction, so they
					// commit together or not at all.
					db.TrackUpdate(ds, entry, dbTranaction, "ItSub", "ItSubId");
					// Copies the first ItSub row's BatchNo into the first LogMast row's LogDesc
					// before the update runs, so both tables must hold at least one row.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["ItSub"].Rows[0]["BatchNo"];
					db.UpdateDataset(ds, entry, dbTranaction, "ItSub", "ItSubId");
					dbTranaction.Commit();
					return (true);
				}
			}
			catch(Exception err)
			{
				throw new DALException(err.Message + " [Updatefailure]", err, ds);
			}
			finally
			{
				// The finally block disposes the transaction whether it was committed or an
				// exception skipped the commit.
				if (dbTranaction != null)
					dbTranaction.Dispose(); 
			}

		}

		/// <summary>
		/// This method uses to fill the dataset with the batch of the given id
		/// </summary>
		public void fillByID(ItBatchDS ds, string itSubId)
		{
			DataBase db = new DataBase();

            using (IDbConnection conn = db.GetConnection())
            {
				db.FillDatasetByID(ds, conn, "ItSubId", itSubId);		
			}
		}

		private void replanceTranNo(ItBatchDS ds)
		{
			string tranNo=TranDB.getTranNo();
			ds.Tables["ItSub"].Rows[0]["TNo"] = tranNo;
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
		/// O'Brien becomes O''Brien; null becomes an empty string.
		/// </summary>
		private static string escape(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}

		/// <summary>
		/// This method uses to query batch list from database
		/// </summary>
		/// <returns>DataSet containing the batches</returns>
		public DataSet getItBacthList()
        {
			DataBase db = new DataBase();
			string sqlCommand = "SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 ";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
		}

		/// <summary>
		/// The condition is spliced in unchanged after AND, so it must be a complete SQL boolean
		/// expression. Unlike the plain list, this query returns T, does not filter on T, and sorts
		/// by TNO descending.
		/// </summary>
		public DataSet getItBacthListByCondi(string condition)
		{
			DataBase db = new DataBase();
			string sqlCommand = "SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt,T FROM ItSub WHERE ItSub.R = 0 AND " + condition + " order BY TNO desc";
			using (IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn, CommandType.Text, sqlCommand);
			}
		}
		public DataSet getItBatchNoList()
		{
			DataBase db = new DataBase();
			string sqlCommand = "SELECT ItSub.ItSubId,ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T = 0";
			using (IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn, CommandType.Text, sqlCommand);
			}
		}
		public string getByBatchNo(string batchno)
		{
			DataBase db = new DataBase();
			string sqlCommand = "SELECT ItSub.ItSubId FROM ItSub WHERE ItSub.R = 0 AND ItSub.BatchNo ='" + escape(batchno) + "'";
			object o;
			using (IDbConnection conn = db.GetConnection())
			{
				o= db.ExecuteScalar(conn, CommandType.Text, sqlCommand);
			}
			// The first column of the first row is returned as text; when there is no result, the
			// caller gets an empty string instead of null.
			return o == null ? string.Empty : o.ToString();
		}
		public DataSet getBatchListByItMastId(string itMastId)
		{
			DataBase db = new DataBase();
			string sqlCommand = "SELECT ItSub.ItSubId, ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 AND ItSub.ItMastID ='" + escape(itMastId) + "'";
			using (IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn, CommandType.Text, sqlCommand);
			}
		}

        public DataSet getentityproperty(string itSubID)
        {
            DataBase db = new DataBase();
            string sqlCommand = "SELECT ItSub.ItMastID, ItSub.BatchNo, ItSub.ExpDt FROM ItSub " +
                     "WHERE (ItSub.R = 0) AND " +
                     "ItSub.ItSubId='" + escape(itSubID) + "'";


            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
        }

		#endregion
    }
}
