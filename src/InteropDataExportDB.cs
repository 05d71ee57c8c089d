/*
 * Saves an export master dataset inside one transaction and reads export masters and their detail
 * rows with hand-built SQL text. post works in this order: prepare the dataset, open a connection
 * and transaction, track the update, copy the master Name into the log row, write the dataset, and
 * commit. The read methods each open and close their own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
   public class InteropDataExportDB
    {
       /// <summary>
       /// Doubles each single quote so that O'Brien becomes O''Brien and stays inside one quoted
       /// SQL literal. Null passes through and concatenates as an empty string.
       /// </summary>
       private static string sqlText(string value)
       {
           return value == null ? null : value.Replace("'", "''");
       }

       public bool post(InteropDataExportDS ds, EntryEnum entry)
       {
           DataBase dataBase = new DataBase();
           IDbTransaction tran = null;
           try
           {
               dataBase.prepareDsForUpdation(ds, "IntExportMast", entry);
               using (IDbConnection dbConn = dataBase.GetConnection())
               {
                   tran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                
                       dataBase.TrackUpdate(ds, entry, tran, "IntExportMast",                  
                           "IntExportMastId");
                   
                   // LogMast and IntExportMast must each have a first row. The log text is set
                   // after TrackUpdate and before UpdateDataset.
                   ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["IntExportMast"].Rows[0]["Name"];
                   dataBase.UpdateDataset(ds, entry, tran, "IntExportMast",
                       "IntExportMastId");

                   // Commit is reached only when both dataset calls return normally. Any exception
                   // skips it and goes back to the caller.
                   tran.Commit();
                   return true;
               }
           }
           catch (Exception ex)
           {
               throw ex;
           }
           finally
           {
               // tran is still null if GetConnection or BeginTransaction fails. Otherwise the
               // transaction is disposed whether or not Commit ran.
               if (tran != null)
               {
                   tran.Dispose ();
               }
           }
       }
 
       public DataSet getExportMasterList()
       {
           DataBase dataBase = new DataBase();
           IDbConnection dbConn;

           DataSet dSet;
           // Only masters with R and T both 0 are listed.
           string sqlCommand = " SELECT IntExportMastID, Name from IntExportMast where IntExportMast.R =0 and IntExportMast.T = 0 ";
          

           using (dbConn = dataBase.GetConnection())
           {
               dSet = dataBase.ExecuteDataset(dbConn, System.Data.CommandType.Text, sqlCommand);
           }
           return dSet;
       }
       public DataSet getExportMasterListByID(string exportMastID)
       {
           DataBase dataBase = new DataBase();
           IDbConnection dbConn;

           DataSet dSet;
           string sqlCommand = "SELECT * FROM IntExportDet WHERE R=0 AND T=0 AND IntExportMastID ='" + sqlText(exportMastID) + "'";

           using (dbConn = dataBase.GetConnection())
           {
               dSet = dataBase.ExecuteDataset(dbConn, System.Data.CommandType.Text, sqlCommand);
           }
           return dSet;
       }

       public DataSet getExportMapDetList(string exportMapMastID)
       {
           DataBase dataBase = new DataBase();
           IDbConnection dbConn;

           DataSet dSet;
           // Same table and filter as getExportMasterListByID, but the rows are sorted by
           // ColOrder.
           string sqlCommand = "SELECT * FROM IntExportDet WHERE R=0 AND T=0 and IntExportMastID='"+sqlText(exportMapMastID) +"' order by ColOrder";

           using (dbConn = dataBase.GetConnection())
           {
               dSet = dataBase.ExecuteDataset(dbConn, System.Data.CommandType.Text, sqlCommand);
           }
           return dSet;
       }

       public void fillByID(InteropDataExportDS ds, string exportMapMastID)
       {
           DataBase dataBase = new DataBase();
           IDbConnection dbConn;
           using (dbConn = dataBase.GetConnection())
           {
               dataBase.FillDatasetByID(ds, dbConn, "IntExportMastID", exportMapMastID);
           }
       }

     
    }
}
