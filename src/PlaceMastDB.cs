/*
 * Reads and saves place records: post stores one PlaceMast row in a transaction after a
 * duplicate-name check, and the other public methods run single lookups against placemast and the
 * Village, Taluk, District, State and Country tables. post relies on a fixed order: a new entry
 * first gets a transaction number from TranDB, then prepareDsForUpdation runs, then the name check
 * and both writes share one transaction. Each text query embeds caller values as quoted literals
 * after sqlEscape and inserts Settings.dbNoLockString after its table name. Each public method
 * opens its own DataBase and connection, and nothing is kept between calls.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
	public class PlaceMastDB
	{
		public PlaceMastDB() { }

		#region POST

		/// <summary>
		/// Returns true after Commit; every failure, including a duplicate name, is rethrown as a
		/// DALException carrying the message with " [Updatefailure]" appended, the original
		/// exception and the DataSet. Only Rows[0] of PlaceMast is checked and logged.
		/// </summary>
		public bool post(PlaceMastDS ds, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			IDbTransaction transaction = null;

			try
			{
				// TNO is written into the row before prepareDsForUpdation, so the row already
				// carries it into the preparation and the writes that follow.
				if(entry == EntryEnum.AddNew)
				{
					replanceTranNo(ds);
				}
				dataBase.prepareDsForUpdation(ds, "PlaceMast", entry);

				using(IDbConnection connection = dataBase.GetConnection())
				{
					// BeginTransaction needs an open connection, so GetConnection must return one
					// already open; ReadCommitted covers the name check and both writes.
					transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

					// The check runs inside the transaction and before any write, so a rejected
					// name leaves nothing committed.
					if(!validatePlaceName(ds.Tables["PlaceMast"].Rows[0], entry, transaction, dataBase))
					{
						throw new Exception("DUPLICATE PLACE NAME");
					}
					dataBase.TrackUpdate(ds, entry, transaction, "PlaceMast", "PlaceMastId");
					// LogMast must already hold a row; its LogDesc is set to the place name after
					// TrackUpdate and before UpdateDataset.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["PlaceMast"].Rows[0]["PlaceName"];

                    dataBase.UpdateDataset(ds, entry, transaction, "PlaceMast", "PlaceMastId");
					transaction.Commit();

					return(true);
				}
			}
			catch(Exception ex)
			{
				throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
			}
			finally
			{
				// transaction is still null when the failure came before BeginTransaction, e.g. in
				// replanceTranNo; otherwise it is disposed whether or not Commit ran.
				if(transaction != null)
				{
					transaction.Dispose();
				}
			}
		}

		#endregion POST
		#region fillByID

		/// <summary>
		/// Fills ds through FillDatasetByID, matching PlaceMastId against placeMastId.
		/// </summary>
		public void fillByID(PlaceMastDS ds, string placeMastId)
		{
			DataBase dataBase = new DataBase();

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds, connection, "PlaceMastId", placeMastId);
			}
		}

		#endregion fillByID

		/// <summary>
		/// Overwrites TNO on the first PlaceMast row only, with the value from TranDB.getTranNo.
		/// </summary>
		private void replanceTranNo(PlaceMastDS ds)
		{
			string tranNo = TranDB.getTranNo();

			DataRow myPlaceMastRow =  ds.Tables["PlaceMast"].Rows[0];

			myPlaceMastRow["TNO"] = tranNo;
		}

		/// <summary>
		/// Returns false when another live place under the same parent already has this name.
		/// Example: editing row P1 named Pune, a match on P1 is allowed, a match on P2 is rejected;
		/// in AddNew any match is rejected.
		/// </summary>
		private bool validatePlaceName(DataRow myPlaceMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
		{
			bool retVal = true;
			
			// An empty name skips the lookup and is accepted.
			if(myPlaceMastRow["PlaceName"].ToString() != string.Empty)
			{
				string retStr;

				retStr = getPlaceMastID(myPlaceMastRow, tran, dataBase);

				if(retStr != null && retStr != string.Empty)
				{
					// this means database already has the place
					if(entry == EntryEnum.AddNew)
					{
						retVal = false;
					}
					else
					{
						// for update mode
						// if the Placemstid (row id) found for the above name
						// is same as this row we are updating, then allow
						// else the place name already exists (one) 
						// so return false
						if(retStr != myPlaceMastRow["PlaceMastId"].ToString())
						{
							retVal = false;
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Matches rows with R = 0 under the same PlaceParentId whose name equals the row's
		/// PlaceName after Utility.CleanString; ExecuteScalar yields PlaceMastId of the first
		/// match, and a null result casts to null.
		/// </summary>
		private string getPlaceMastID(DataRow myPlaceMastRow, IDbTransaction tran, DataBase dataBase)
		{
			string placemastID;
			string strCmd;

			strCmd = "SELECT PlaceMastId, PlaceName FROM Placemast " + Settings.dbNoLockString + 
				" WHERE Placemast.PlaceParentId = '" + sqlEscape(myPlaceMastRow["PlaceParentId"].ToString()) + "' " + 
				" AND Placemast.PlaceName ='" + sqlEscape(Utility.CleanString(myPlaceMastRow["PlaceName"].ToString())) + "' AND R = 0"; 

			// Runs on the caller's transaction, so the check uses the same connection as the
			// writes in post.
			placemastID = (string) dataBase.ExecuteScalar(tran, CommandType.Text, strCmd);

			return placemastID;
		}

		/// <summary>
		/// Matches the exact name among rows with T = 0 and R = 0; an empty parentId searches under
		/// every parent, and with several matches the unordered query yields whichever row comes
		/// first.
		/// </summary>
		public string getIdByName(string paraName, string parentId)
		{
			DataBase dataBase = new DataBase();
			string strCmd;
			string retStr;

			strCmd = "SELECT placemast.PlaceMastId FROM placemast " + Settings.dbNoLockString + 
				" WHERE (T = 0) AND (R = 0) AND PlaceName = '" + sqlEscape(paraName) + "'";

			if(parentId != string.Empty)
			{
				strCmd = strCmd + " AND PlaceParentId = '" + sqlEscape(parentId) + "'"; 	
			}
			using(IDbConnection myConnection = dataBase.GetConnection())
			{
				retStr = (string) dataBase.ExecuteScalar(myConnection, CommandType.Text, strCmd);
			}

			return retStr;
		}


		/// <summary>
		/// Lists every Village row sorted by placename.
		/// </summary>
		public DataSet getVillageList()
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT villageId,placename,talukname,districtname,statename, " +
							"countryname FROM village " + Settings.dbNoLockString + " ORDER BY placename ";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// Prefix search: the value is followed by %, and since only apostrophes are escaped, % or
		/// _ typed in the name also act as wildcards.
		/// </summary>
		public DataSet getVillageListByName(string paraVillageName)
		{
			DataSet ds;
			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT placename,talukname,districtname,statename,countryname, " +
							" villageId FROM  Village " + Settings.dbNoLockString +
							"  WHERE placename like '" + sqlEscape(paraVillageName) + "%' ORDER BY placename";


			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// Villages whose locid equals the value, sorted by placename.
		/// </summary>
		public DataSet getVillageListByLocId(string paraLocId)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT placename,talukname,districtname,statename,countryname, " +
							"villageId FROM village " + Settings.dbNoLockString + " WHERE locid = '" + sqlEscape(paraLocId) + "' ORDER BY placename";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}


		/// <summary>
		/// Exact name match; several villages sharing the name each come back as a row.
		/// </summary>
		public DataSet getByVillageName(string paraVillageName)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT placename,talukname,districtname,statename,countryname, " +
							"villageId FROM village " + Settings.dbNoLockString + " WHERE PlaceName = '" + sqlEscape(paraVillageName) + "' ORDER BY placename";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// paraCondi is inserted after WHERE as given, so it must be a complete condition on
		/// Village columns.
		/// </summary>
		public DataSet getVillageListByCondi(string paraCondi)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT talukid,DistrictId,StateId,CountryId,villageId,placename, " +
							"talukname,districtname,statename,countryname FROM village " + Settings.dbNoLockString
							+ " WHERE " + paraCondi + " ORDER BY placename ";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// Returns only id and name of villages whose talukid matches.
		/// </summary>
		public DataSet getVillageListByTalukID(string paraTalukID)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT villageId,placename FROM village " + Settings.dbNoLockString +" WHERE talukid = '" + sqlEscape(paraTalukID) + "' ORDER BY placename ";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// The value is matched against villageId, giving at most the rows with that id.
		/// </summary>
		public DataSet getVillageListByID(string placeMastId)
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT villageId,placename FROM village " + Settings.dbNoLockString + " WHERE villageId = '" + sqlEscape(placeMastId) + "'";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}

			return(dataSet);
		}
		
		/// <summary>
		/// Excludes the row whose countryid is '#ROOT'.
		/// </summary>
		public DataSet getCountryList()
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT countryid,placename FROM Country " + Settings.dbNoLockString +
						" WHERE (countryid <> '#ROOT') ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}

			return dataSet;
		}

		/// <summary>
		/// Lists every State row sorted by placename.
		/// </summary>
		public DataSet getStateList()
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT StateId,placename FROM State " + Settings.dbNoLockString + " ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}

			return dataSet;
		}

		/// <summary>
		/// States link to their country through PlaceParentId, as districts and taluks below link
		/// to their parent.
		/// </summary>
		public DataSet getStateListByCountryID(string paraCountryID)
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT StateId,placename FROM State " + Settings.dbNoLockString 
						+ " WHERE PlaceParentId= '" + sqlEscape(paraCountryID) + "' ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}
			return dataSet;
		}

		/// <summary>
		/// Returns the State row whose StateId matches.
		/// </summary>
		public DataSet getStateListByID(string stateID)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT StateId,placename FROM State " + Settings.dbNoLockString 
							+ " WHERE StateId = '" + sqlEscape(stateID) + "'";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// Lists every District row sorted by placename.
		/// </summary>
		public DataSet getDistrictList()
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT DistrictId,placename FROM District " + Settings.dbNoLockString + " ORDER BY placename";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}
			return dataSet;
		}

		/// <summary>
		/// Districts whose PlaceParentId equals the state id.
		/// </summary>
		public DataSet getDistrictListByStateID(string paraStateID)
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT DistrictId,placename FROM District " + Settings.dbNoLockString 
						+ " WHERE PlaceParentId= '" + sqlEscape(paraStateID) + "' ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}
			return dataSet;
		}

		/// <summary>
		/// Returns the District row whose DistrictId matches.
		/// </summary>
		public DataSet getDistrictListByID(string districtID)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT DistrictId,placename FROM District " + Settings.dbNoLockString 
							+ " WHERE DistrictId= '" + sqlEscape(districtID) + "'";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// Lists every Taluk row sorted by placename.
		/// </summary>
		public DataSet getTalukList()
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString + " ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}
			return dataSet;
		}

		/// <summary>
		/// Prefix LIKE search, with the same wildcard behaviour as getVillageListByName.
		/// </summary>
		public DataSet getTalukListByName(string strPlaceName)
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString
						+ " where placename like '" + sqlEscape(strPlaceName) + "%' ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}
			return dataSet;
		}

		/// <summary>
		/// Taluks whose PlaceParentId equals the district id.
		/// </summary>
		public DataSet getTalukListByDistrictID(string paraDistID)
		{
			DataBase dataBase =  new DataBase();
			DataSet dataSet;
			string strCmd;

			strCmd = "SELECT talukid,placename FROM Taluk " + Settings.dbNoLockString 
						+ " WHERE PlaceParentId= '" + sqlEscape(paraDistID) + "' ORDER BY placename ";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}
			return dataSet;
		}

		/// <summary>
		/// Returns the Taluk row whose talukid matches.
		/// </summary>
		public DataSet getTalukListByID(string talukID)
		{
			DataSet ds;

			DataBase dataBase =  new DataBase();

			string strCmd = "SELECT talukid,placename FROM Taluk "  + Settings.dbNoLockString 
							+ " WHERE talukid= '" + sqlEscape(talukID) + "'";

			using(IDbConnection conn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
			}

			return ds;
		}

		/// <summary>
		/// Reads the TalukId of one village.
		/// </summary>
		public string getTalukIDByPlaceMastID(string paraPlaceMastID)
		{
			string strCmd;
			object obj;

			strCmd = "SELECT TalukId FROM Village " + Settings.dbNoLockString 
				+ " WHERE villageId ='" + sqlEscape(paraPlaceMastID) + "'";

			DataBase dataBase = new DataBase();
			using(IDbConnection connection = dataBase.GetConnection())
			{
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, strCmd);
			}

			// No row and a NULL column both come back as an empty string.
			return obj == null || obj == DBNull.Value ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Returns placeparentId of a row with T = 0 and R = 0.
		/// </summary>
		public string getByID(string placemastId)
		{
			DataBase dataBase =  new DataBase();
			object obj;
			string strCmd;

			strCmd = "SELECT placemast.placeparentId from placemast " + Settings.dbNoLockString + 
				" WHERE (T = 0) AND (R = 0) AND placemastId = '" + sqlEscape(placemastId) + "'";


			using(IDbConnection connection = dataBase.GetConnection())
			{
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, strCmd);
			}

			// A missing row gives null, not an empty string as in getTalukIDByPlaceMastID.
			return (string)obj;
		}


		/// <summary>
		/// Same columns as getVillageList but unsorted.
		/// </summary>
		public DataSet getVillageTqDistList()
		{
			string strCmd;
			DataBase dataBase =  new DataBase();
			DataSet dataSet;

			strCmd = "SELECT villageId, PlaceName, talukname, DistrictName, StateName, CountryName " + 
				" FROM Village " + Settings.dbNoLockString;

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}

			return(dataSet);
		}

		/// <summary>
		/// Reads the DistrictId of one village; no row or NULL gives an empty string.
		/// </summary>
		public string getDistictIDByPlaceMastID(string paraPlaceMastID)
		{
			string strCmd;
			object obj;

			strCmd = "SELECT DistrictId FROM Village " + Settings.dbNoLockString 
				+ " WHERE villageId ='" + sqlEscape(paraPlaceMastID) + "'";

			DataBase dataBase = new DataBase();
			using(IDbConnection connection = dataBase.GetConnection())
			{
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, strCmd);
			}

			return obj == null || obj == DBNull.Value ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Filters on R = 0 only, without the T = 0 test used by getIdByName; no row or NULL gives
		/// an empty string.
		/// </summary>
		public string getPlaceNameById(string placeMastID)
		{
			string strCmd;
			object obj;

			strCmd = "SELECT PlaceName FROM placemast " + Settings.dbNoLockString + 
				" WHERE R = 0 AND PlaceMastId ='" + sqlEscape(placeMastID) + "'";

			DataBase dataBase = new DataBase();
			using(IDbConnection connection = dataBase.GetConnection())
			{
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, strCmd);
			}

			return obj == null || obj == DBNull.Value ? string.Empty : obj.ToString();
		}

		/// <summary>
		/// Returns the full Village columns for one villageId.
		/// </summary>
		public DataSet getVillageList(string villageID)
		{
			string strCmd;
			DataBase dataBase;
			DataSet dataSet;

			strCmd = "SELECT villageId, PlaceName, Talukname, DistrictName, StateName, CountryName " + 
				" FROM Village " + Settings.dbNoLockString + 
                "  WHERE villageId ='" + sqlEscape(villageID) + "'";

			dataBase = new DataBase();

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
			}

			return(dataSet);

		}

		private static string sqlEscape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
