/*
 * Reads and saves PlCodeMast rows. post runs the duplicate-name check, change tracking and the
 * update inside one ReadCommitted transaction, and the name lookup runs through that same
 * transaction. Most read methods build SQL by concatenation, escaping single values with escapeSql
 * and inserting caller-supplied conditions unchanged. getPLCodeList instead filters a static
 * DataSet of type 2 rows, which populatePLCodeDS loads on first use and all instances then share.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
	public class PLCodeMastDB
	{	
		/// <summary>
		/// Cache of type 2 rows with R = 0 and T = 0, shared by every instance. getPLCodeList fills
		/// it once and nothing in this class resets it, so rows written later are not seen by
		/// getPLCodeList.
		/// </summary>
		private static DataSet plCodeDS;

		public PLCodeMastDB()
		{
			//Constructor
		}
    
        /// <summary>
        /// Saves one PlCodeMast row and returns true once the transaction commits. The dataset must
        /// hold Plcodemast and LogMast tables, each with a row at index 0. The name is checked
        /// before TrackUpdate or UpdateDataset writes anything. LogDesc is copied from PlcodeName
        /// before UpdateDataset, so the saved log row carries the name.
        /// </summary>
        public bool post(PlCodeMastDS plCodeMastDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                dataBase.prepareDsForUpdation(plCodeMastDS, "Plcodemast", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    bool checkVal = validatePlcodeName(plCodeMastDS.Tables["Plcodemast"].Rows[0],
                                                 entry, tran, dataBase);

                    if (!checkVal)
                    {
                        // A clash stops the save before commit; the exception propagates and the
                        // finally block disposes the uncommitted transaction.
                        throw new Exception("DUPLICATE NAME");
                    }
                    dataBase.TrackUpdate(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");

                    plCodeMastDS.Tables["LogMast"].Rows[0]["LogDesc"] =
                    plCodeMastDS.Tables["Plcodemast"].Rows[0]["PlcodeName"];

                    dataBase.UpdateDataset(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");

                    tran.Commit();

                    return true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // tran is still null when the failure happens before BeginTransaction, such as in
                // prepareDsForUpdation or GetConnection.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

		public void fillByID(PlCodeMastDS plCodeMastDS, string plcodemastId)
		{
			DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(plCodeMastDS, conn, "PlcodeMastId", plcodemastId);
            }
		}

		/// <summary>
		/// Returns false when another live row already uses the name, and an empty name is always
		/// accepted. For a new entry any match fails. For an edit, a match passes only if it is the
		/// row itself: saving P1 under its own name passes, but renaming P1 to a name held by P2
		/// fails.
		/// </summary>
		private bool validatePlcodeName(DataRow myPlcodeMastRow, EntryEnum entry, 
			IDbTransaction tran, DataBase dataBase)
		{
			bool resultVal = true;
			
			if (myPlcodeMastRow["PlcodeName"].ToString() != string.Empty)
			{
				string myPlcodeMasterId = getPlcodeMastIDByPlcodeName(myPlcodeMastRow["PlcodeName"].ToString(), tran, dataBase );

				if (myPlcodeMasterId != null && myPlcodeMasterId != string.Empty)
				{
					if (entry == EntryEnum.New)
						resultVal = false;
					else
					{
						if (myPlcodeMasterId != myPlcodeMastRow["PlcodemastId"].ToString())
						{
							resultVal = false;
						}
					}
				}
			}
			return resultVal;
		}


		/// <summary>
		/// Runs on tran so the lookup sees the same transaction as the write. The caller treats a
		/// null or empty result as no match.
		/// </summary>
		private string getPlcodeMastIDByPlcodeName(string plcodename, IDbTransaction tran, DataBase dataBase)
		{
			string sqlCommand;

			sqlCommand = "SELECT PlcodemastId FROM Plcodemast " + Settings.dbNoLockString + " WHERE R = 0 AND Plcodename ='" + escapeSql(plcodename) + "'";
         
			return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlCommand);
		}

		// to check for the LOOKUP status
		public DataSet getentityproperty(string plCodeMastId)
		{
			string lookUpString = "SELECT PlCodeMast.* FROM PlCodeMast " + Settings.dbNoLockString + " WHERE PlCodeMast.R = 0  AND PlCodeMast.PlCodeMastId = '" +
				escapeSql(plCodeMastId) +"'" ;
			DataSet resultDataSet;
			DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                resultDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, lookUpString);
            }
			return resultDataSet;
		}

		/// <summary>
		/// Returns string.Empty when no live row has the id.
		/// </summary>
		public string getPlCodeNameByID(string plCodeMastID)
		{
			DataBase dataBase = new DataBase();
			string sqlCommand = "SELECT PlcodeMast.PlCodeName From PlCodemast  " +Settings.dbNoLockString + " where PlcodeMast.R=0 and PlcodeMast.PlcodeMastId='" + escapeSql(plCodeMastID) + "'";
			object objPlCodeMastName;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                objPlCodeMastName = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }
			return objPlCodeMastName == null ? string.Empty :  objPlCodeMastName.ToString();
		}


		/// <summary>
		/// Lists type 1 rows with R = 0 and T = 0 for one entity id; getPLEntityList reads the same
		/// kind of row.
		/// </summary>
		public DataSet getPlParentListByPlEntityID(string plEntityID)
		{
			DataBase dataBase = new DataBase();

			string sqlCommand = "SELECT PLCodeMastId, PLCodeName FROM PLCodeMast WHERE R= 0 AND T = 0 AND TYPE = 1 AND  PLEntityId = '" + escapeSql(plEntityID) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
		}


        /// <summary>
        /// filterCondition is joined with AND after the fixed type 1 filters, so it must be a
        /// complete SQL condition.
        /// </summary>
        public DataSet getPLEntityList(string filterCondition)
        {
            string sqlCommand = "SELECT PLCodeMastId, PLCodeName, PLParentId, PLEntityId, IsAllow, type "
                              + " FROM PLCodeMast WHERE R= 0 AND T = 0 AND TYPE = 1 AND " + filterCondition + " ORDER BY PLCodeName";
            DataSet plCodeEntityDS;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                plCodeEntityDS = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return plCodeEntityDS;
        }
		
		/// <summary>
		/// Unlike getPLEntityList, rows of any type and any T value are returned, and T is included
		/// in the output.
		/// </summary>
		public DataSet getPLCodeMastListByCondi(string filterCondiString)
		{
			string sqlCommand = "SELECT PLCodeMastId, PLCodeName, PLParentId, IntCode, StrCode, DecValue, PLEntityId, remark,T "
                              + " FROM  PLCodeMast WHERE R= 0 AND " + filterCondiString + " ORDER BY PLCodeName";
            DataSet plCodeMastDS;
			DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                plCodeMastDS = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
			return plCodeMastDS;
		}

		/// <summary>
		/// Builds a two-column table named PLCode from the cached rows: the column named by
		/// strIntCodeOrStrCode, such as IntCode or StrCode, plus PLCodeName. strCondi uses
		/// DataTable.Select filter syntax, not SQL, and can only name cached columns; an empty
		/// strCondi selects every cached row.
		/// </summary>
		public DataSet getPLCodeList(string strCondi, string strIntCodeOrStrCode)
		{
			DataSet plCodeListDS ;
			DataTable plCodeListDT;
			DataRow plCodeMastRow;
		
				if(plCodeDS == null)
				{
					plCodeDS = populatePLCodeDS();
				}
				plCodeListDS = new DataSet();
				plCodeListDT = new DataTable("PLCode");
				plCodeListDT.Columns.Add(strIntCodeOrStrCode, typeof(object));
				plCodeListDT.Columns.Add("PLCodeName", typeof(string));

				DataRow[] plCodeRows = plCodeDS.Tables[0].Select(strCondi);
				for(int i = 0; i < plCodeRows.Length; i++)
				{
					plCodeMastRow = plCodeRows[i];
					plCodeListDT.Rows.Add(new object[]{plCodeMastRow[strIntCodeOrStrCode], plCodeMastRow["PLCodeName"]});
				}
				plCodeListDS.Tables.Add(plCodeListDT);
	
				return plCodeListDS;

		}

		private DataSet populatePLCodeDS()
		{
			DataBase dataBase = new DataBase();
			string sqlCommand = "SELECT PLCodeMast.PLCodeMastId,PLCodeMast.PLCodeName,PLCodeMast.PLParentId, PLCodeMast.IntCode,"
                              + "PLCodeMast.StrCode, PLCodeMast.DecValue, PLCodeMast.PLEntityId,PLCodeMast.PLCode "
                              + " FROM  PLCodeMast " + Settings.dbNoLockString
                              + " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
		}
		

		/// <summary>
		/// Returns NameK of the first matching type 2 row with R=0, or string.Empty when no row
		/// matches or the value is NULL.
		/// </summary>
		public string getNameKByCondi(string paraCondiString)
		{
			string sqlCommand =  "SELECT PlcodeMast.NameK from PlCodeMAst  "
                               + Settings.dbNoLockString
                               + " where plcodeMast.Type = 2 AND PlCodeMast.R=0  AND " 
                               + paraCondiString;
			object namek;
			string retNameK = string.Empty;
			DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                namek = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCommand);
            }
	   
			if(namek == null || namek == DBNull.Value)
			{
				retNameK = string.Empty;
			}
			else
			{
				retNameK = namek.ToString();
            }
			return retNameK;
		}


		/// <summary>
		/// Lists salutation rows, those with PLEntityId '#SALUTE' and type 2, with their strCode
		/// and ordered by name; strCondi must be a complete SQL condition.
		/// </summary>
		public DataSet getSaluteByPLGrpCode(string strCondi)
		{
			DataBase dataBase = new DataBase();
			string sqlCommand = "SELECT PLCodeMast.PLCodeName,PLCodeMast.strCode "
                              + " FROM  PLCodeMast " + Settings.dbNoLockString
                              + " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2  AND PLCodeMast.PLEntityId='#SALUTE' AND "
                              + strCondi + " Order by PLCodeMast.PLCodeName";
            DataSet dsSalutation;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsSalutation = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
			return dsSalutation;
		}

		/// <summary>
		/// Applies the same quote doubling as in GoodsTrackDB, so it's becomes it''s; null comes
		/// back unchanged.
		/// </summary>
		private static string escapeSql(string value)
		{
			return value == null ? value : value.Replace("'", "''");
		}
	}
}
