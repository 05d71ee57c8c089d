/*
 * Reads and saves rows of the Favorite table; each method builds its own SQL text, gets a
 * connection from a new DataBase object and closes it when its using block ends. Text arguments
 * pass through escape before being placed inside quoted SQL literals. Reads keep only rows with R
 * and T equal to 0 and sort by Printorder. post is the write path: new entries get one tno stamped
 * on every live row, then the Favorite table is written inside one transaction.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// To post and fill Favorite Table
	/// </summary>
	public  class FavoriteDB
	{
		#region Constructor
		public FavoriteDB(){}
		#endregion 

		#region FillByID
		/// <summary>
		/// Fill the Given DataSet based on AppUserID
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="appUserID">AppUserID</param>
		/// <returns>DataSet</returns>
        public DataSet fillByID(DataSet ds, string appUserID)
		{
			// The caller's DataSet is handed to FillDataset under the table name "Favorite", and
			// that same instance is returned.
			DataBase dataBase = new DataBase();
			string strqry="SELECT * FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='" + escape(appUserID) +"' order by Printorder";

			using (IDbConnection cn=dataBase.GetConnection())
			{
				dataBase.FillDataset(cn,CommandType.Text,strqry,ds,new string[]{"Favorite"});
				return ds;
			}
		}
		#endregion 
        /// <summary>
        /// Unlike fillByID, this returns a new DataSet, and the inner join drops any favorite whose
        /// menu item has another SoftwareId or has R or T other than 0.
        /// </summary>
        public DataSet getFavoriteByappUserID(string appUserId, string softwareId)
        {
            DataBase dataBase = new DataBase();
            DataSet AppUserIDByFavoriteDS = new DataSet();
            string strqry = "";

            strqry = "SELECT     Favorite.FavoriteId, Favorite.MenuItemId, Favorite.AppUserId, MenuItem.SoftwareId ";
            strqry += " FROM         Favorite  INNER JOIN ";
            strqry += " MenuItem ON Favorite.MenuItemId = MenuItem.MenuItemId AND MenuItem.R = 0 AND MenuItem.T = 0 AND MenuItem.SoftwareId='" + escape(softwareId) + "'";
            strqry += " where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='" + escape(appUserId) + "' order by Favorite.Printorder";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                dataBase.FillDataset(cn, CommandType.Text, strqry, AppUserIDByFavoriteDS, new string[] { "Favorite" });
                return AppUserIDByFavoriteDS;
            }
        }
		#region Post
		/// <summary>
		/// Post to DataBase
		/// </summary>
		/// <param name="favoriteDS"></param>
		/// <returns></returns>
		/// <remarks>true:success</remarks>
        /// <exception cref="DALException">Throw on fail</exception>
        public bool post(DataSet favoriteDS, EntryEnum entry)
		{
			try
			{
				DataBase dataBase=new DataBase();


				if (entry == EntryEnum.New)
				{
					// Stamping runs before the connection is opened, so TranDB.getTranNo is not
					// part of the update transaction.
					replanceTranNo(favoriteDS);
				}

				//Convert Blank String to DbNull
                dataBase.prepareDsForUpdation(favoriteDS, "Favorite", entry);

				//UpdateDataset
				using (IDbConnection cn=dataBase.GetConnection())
				{
					IDbTransaction tran=cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    dataBase.UpdateDataset(favoriteDS, entry, tran, "Favorite", "FavoriteId");
				    tran.Commit();
				    return true;
				}
			}
			catch (Exception e)
			{
                // Any failure in the try block, including one from getTranNo or
                // prepareDsForUpdation, is rethrown with the original exception and the DataSet
                // attached.
                throw new DALException(e.Message + " [Updatefailure]", e, favoriteDS);
			}
		}
		#endregion 

		private void replanceTranNo(DataSet ds)
		{
			string tno=TranDB.getTranNo();
			foreach (DataRow dr in ds.Tables["Favorite"].Rows)
			{
				// Deleted rows are skipped because reading or writing their fields throws
				// DeletedRowInaccessibleException; every other row gets the same tno.
				if (dr.RowState==DataRowState.Deleted){continue;}
				dr["tno"]=tno;
			}
		}
 
        public string getByMenuItemId(string menuItemId)
        {
            DataBase dataBase = new DataBase();
            string strqry = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='" + escape(menuItemId) + "' order by Printorder";
            string FavoriteId;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                // Only the scalar result is used, and it is cast to string as is, so AppUserId
                // from the select list is not returned.
                FavoriteId = (string)dataBase.ExecuteScalar(cn,CommandType.Text,strqry);
            }
            return FavoriteId;
        }

        public string getFavoriteMenuIsExist(string menuItemId, string appuserId)
        {
            DataBase dataBase = new DataBase();
            string strqry = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='" + escape(menuItemId) + "' and Favorite.AppUserId='" + escape(appuserId) + "' order by Printorder";
            string FavoriteId = string.Empty;
            object value;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(cn, CommandType.Text, strqry);
                // null, DBNull and "" all become string.Empty, so a caller can treat an empty
                // result as meaning this user has no favorite for this menu item; otherwise
                // FavoriteId is returned as text.
                if (value == null || value == System.DBNull.Value || value == "")
                {
                    FavoriteId = string.Empty;
                }
                else
                {
                    FavoriteId = value.ToString();
                }

            }
            return FavoriteId;
        }

        private static string escape(string value)
        {
            // Doubles each single quote, so it's becomes it''s and stays inside the quoted
            // literal; null is passed through as null.
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
