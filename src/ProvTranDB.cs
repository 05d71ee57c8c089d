/*
 * Saves and queries provision transaction data in a ProvTrDS dataset, choosing the master table by
 * voucher type. post prepares the dataset, opens a connection and starts its own transaction. It
 * records tracking, writes the rows and commits, so callers supply no transaction here. Each query
 * method opens a connection, runs one SELECT built from quoted ids or a caller's condition, and
 * returns a DataSet.
 */
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{

	public class ProvTranDB
	{
		private static string escape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Voucher type #403 saves against BillMast keyed by BillMastId; every other type uses
		/// ProvTrMast and ProvTrMastId. The VcTypeId is read from the first master row, so that row
		/// must exist.
		/// </summary>
		public bool post(ProvTrDS provTrDS, EntryEnum entry)
		{
			string VcTypeId = provTrDS.Tables["ProvTrMast"].Rows[0]["VcTypeId"].ToString();

			string billMastName = "ProvTrMast";
			string billMastId = "ProvTrMastId";
			

			if (VcTypeId == "#403")
			{
				billMastName = "BillMast";
				billMastId = "BillMastId";
			}


			try
			{

				DataBase dataBase = new DataBase();

				// Runs before a connection is opened, on the same master table name as the later
				// updates.
				dataBase.prepareDsForUpdation(provTrDS, billMastName, entry);

				using (IDbConnection con = dataBase.GetConnection())
				{
					// Tracking and the row update share this ReadCommitted transaction, and Commit
					// runs only after both return. Any exception is rethrown as DALException with
					// the dataset attached.
					IDbTransaction tran = con.BeginTransaction(IsolationLevel.ReadCommitted);
					dataBase.TrackUpdate(provTrDS, entry, tran, billMastName, billMastId);
					dataBase.UpdateDataset(provTrDS, entry, tran, billMastName, billMastId);
					tran.Commit();
					return true;
				}

			}

			catch (System.Exception ex)
			{
				throw (new DALException("Updataion failure", ex, provTrDS));
			}

		}

		

		public void fillByID(ProvTrDS provTrDS, string ProvTrMastId)
		{
			DataBase dataBase = new DataBase();

			using (IDbConnection con = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(provTrDS, con, "ProvTrMastId", ProvTrMastId);
			}

		}

		/// <summary>
		/// Same as the overload above, but the caller names the key field used to fill the dataset
		/// instead of ProvTrMastId.
		/// </summary>
		public void fillByID(ProvTrDS provTrDS, string ProvTrMastId, string strFactTableField)
		{
			DataBase dataBase = new DataBase();

			using (IDbConnection con = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(provTrDS, con, strFactTableField, ProvTrMastId);
			}

		}

		public DataSet getentityproperty(string displayId)
		{
			DataBase dataBase = new DataBase();

			string strCommand = "SELECT ProvTrMast.VcTypeId " +
								"FROM ProvTrMast " +
								"WHERE (ProvTrMast.T = 0) AND (ProvTrMast.R = 0) AND ProvTrMast.ProvTrMastID='" + escape(displayId) + "'";



			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con, CommandType.Text, strCommand);
			}

		}

		/// <summary>
		/// Entity #401 lists ProvTrMast rows by FromDt. Any other entity lists BillMast rows joined
		/// to Narration by Dt. dCondi is inserted verbatim after AND, and Settings.dbNoLockString
		/// follows the first table name.
		/// </summary>
		public DataSet getByCondi(string dCondi, string strEntityId)
		{
			string strCommand;

			DataBase dataBase = new DataBase();

			if (strEntityId == "#401")
			{
				strCommand = "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt,ProvTrMast.ToDt  FROM ProvTrMast  " + Settings.dbNoLockString + " WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND " + dCondi + " ORDER BY ProvTrMast.FromDt DESC ";
			}
			else
			{
				strCommand = "SELECT BillMast.BillMastId, BillMast.Dt, Narration.Narration FROM BillMast  " + Settings.dbNoLockString + " inner join Narration on BillMast.BillMastId = Narration.BillMastId WHERE BillMast.R = 0 AND BillMast.T = 0 AND " + dCondi + " ORDER BY BillMast.Dt DESC ";
			}

			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con, CommandType.Text, strCommand);
			}

		}

		/// <summary>
		/// Returns every ProvTrDet column for live details of live masters. dCondi must be a valid
		/// predicate over these two tables.
		/// </summary>
		public DataSet getByCondi(string dCondi)
		{

			string strCommand;
			DataBase dataBase = new DataBase();

			strCommand = "SELECT ProvTrDet.* FROM ProvTrDet " + Settings.dbNoLockString + " inner join  ProvTrMast on ProvTrMast.ProvTrMastId=ProvTrDet.ProvTrMastId " +
				" WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND ProvTrDet.R = 0 AND " + dCondi;

			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con, CommandType.Text, strCommand);
			}

		}

		public DataSet getProvisionMastList(string condi)
		{
			DataBase dataBase = new DataBase();
			string strCommand = "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt, ProvTrMast.ToDt, ProvTrMast.TNo FROM ProvTrMast " +
				" WHERE ProvTrMast.T = 0 and ProvTrMast.R = 0 and " + condi;
			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con, CommandType.Text, strCommand);
			}
		}

		/// <summary>
		/// UNION ALL stacks two lookups, so each live detail can give two rows: one for its
		/// balance-sheet account and one for its income or expense account. AcMastId and AcHeadId
		/// both come from the master account column, while the AcMast join uses the sub-account id.
		/// </summary>
		public DataSet getSubNoValuelistByProvTrMastId(string provTrMastID)
		{

			DataBase dataBase = new DataBase();
			string strCommand;
			strCommand = " SELECT  AcMast.Account, AcMast.Name, ProvTrDet.BalsheetAcMastID as AcMastId, ProvTrDet.BalsheetAcMastID as AcHeadId, ProvTrDet.BalsheetAcSubID as AcSubId FROM AcMast " +
				" INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.BalsheetAcSubID " +
				" WHERE Acmast.R = 0 and (ProvTrDet.R = 0 ) " +
				" and ProvTrDet.ProvTrMastId = '" + escape(provTrMastID) + "' " +
				" union all " +
				" SELECT  AcMast.Account, AcMast.Name, ProvTrDet.IncomeExpAcMastID as AcMastId, ProvTrDet.IncomeExpAcMastID as AcHeadId,  ProvTrDet.IncomeExpAcSubID as AcSubId FROM AcMast " +
				" INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.IncomeExpAcSubID " +
				" WHERE Acmast.R = 0 and (ProvTrDet.R = 0 ) " +
				" and ProvTrDet.ProvTrMastId = '" + escape(provTrMastID) + "'";

			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con, CommandType.Text, strCommand);
			}
		}

	}

}
