/*
 * Builds and runs a query that lists backlog entries together with the menu item name and user
 * name each entry refers to, filtered by a SQL condition from the caller. getBackLogList passes
 * the condition 1=1 to getBackLogLstByCondi, which points the condition's table references at a
 * qualified table name, executes the query and returns null if anything throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Security;
using Common;

namespace DataAccess
{
    public class BackLogDB
    {
        public BackLogDB()
        {

        }

        #region getAllBackLogList
        public DataSet getBackLogList()
        {
            return getBackLogLstByCondi("1=1");
        }
        #endregion

        #region getBackLogDetailsByCondi
        public DataSet  getBackLogLstByCondi(string condiStr)
        {
            DataBase db = new DataBase();

            using (IDbConnection oConn = db.GetConnection())
            {
                string dbName;
                string sqlCmd;
                string eMsg;

                try
                {
                    // The qualifier is the connection's database name with _P appended, then a
                    // dot, then the configured prefix; every BackLog column in the query is
                    // reached through it.
                    dbName = oConn.Database + "_P";
                    dbName = dbName + "." + Common.Settings.dbFuncPfix;

                    // The whole condition is upper-cased, quoted values included, so any spelling
                    // of BackLog in it matches the replacement; the appended chars join as text
                    // after the qualifier.
                    condiStr = condiStr.ToUpper();
                    condiStr = condiStr.Replace("BACKLOG", dbName + 'B' + 'A' + 'C' + 'K' + 'L' + 'O' + 'G');
                        
                    // Inner joins keep only entries whose menu item and user both have R and T
                    // equal to 0. IdLogDesc is LogDesc immediately followed by FactId, and rows
                    // come newest EDT first.
                    sqlCmd =  "SELECT "+ 
                              dbName + @"BackLog.BackLogId,"+
                              dbName + @"BackLog.FactId," +
                              dbName + @"BackLog.mid,"+
                              dbName + @"BackLog.uid," +
                              dbName + @"BackLog.LogDesc," +
                              dbName + @"BackLog.CDt,"+
                              dbName + @"BackLog.LocId," +
                              dbName + @"BackLog.xmlDs," +
                              dbName + @"BackLog.EDT, " +
                              dbName + @"BackLog.LogDesc +" +
                              dbName + @"BackLog.FactId AS IdLogDesc,MenuItem.MenuName ,AppUser.AppUserName FROM " +
                              dbName + @" BackLog INNER JOIN MenuItem ON "+
                              dbName + @"BackLog.mid = MenuItem.MenuItemID AND MenuItem.R = 0 AND MenuItem.T = 0 INNER JOIN AppUser ON "+
                              dbName + @"BackLog.uid = AppUser.AppUserID AND AppUser.R = 0 AND AppUser.T = 0 WHERE   "+
                              condiStr + @" AND  ("+
                              dbName + @"BackLog.R = 0) AND (" +
                              dbName + @"BackLog.T = 0) ORDER BY " +
                              dbName + @"BackLog.EDT DESC"
                        ;
                    return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
                }
                catch (Exception ex)
                {
                    eMsg = ex.Message;

                    return null;
                }
            }
        }
        #endregion
    }
}
