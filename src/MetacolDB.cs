/*
 * Looks up Metacol rows with R = 0 and T = 0, either all columns under one AllMastId or a single
 * column by MetaColId. Each call opens its own connection and returns a DataSet.
 */
using System;
using System.Data;

namespace DataAccess
{
   public  class MetacolDB
    {

        #region Constructors [ Default]
       public MetacolDB()
        {

        }
        #endregion

       /// <summary>
       /// Returns MetaColId, FieldName and DisplayName for each row under the given AllMastId.
       /// </summary>
       public DataSet getMetacolList(string allmastID)
       {
           DataBase dataBase = new DataBase() ;
           string strSql = "SELECT MetaColId, FieldName, DisplayName FROM Metacol WHERE (R = 0) AND (T = 0) AND AllMastId =" +
           "'" + escapeQuote(allmastID) + "'";
           DataSet ds;
           using (IDbConnection conn = dataBase.GetConnection())
           {
               ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
           }
           return ds;
       }
       public DataSet getByMetaColId(string metaColID)
       {
           DataBase dataBase = new DataBase();
           string strSql = "SELECT  FieldName, DisplayName, AllMastId FROM Metacol WHERE (R = 0) AND (T = 0) AND MetaColId = '" + escapeQuote(metaColID) + "'";
           DataSet ds;
           using (IDbConnection conn = dataBase.GetConnection())
           {
               ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
           }
           return ds;
       }

       /// <summary>
       /// Doubles single quotes so the ID stays inside its SQL literal; null becomes an empty
       /// string.
       /// </summary>
       private static string escapeQuote(object value)
       {
           return value == null ? string.Empty : value.ToString().Replace("'", "''");
       }

    }
}
