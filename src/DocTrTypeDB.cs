/*
 * Reads rows of the DocTrType table through the DataBase helper, opening a fresh connection for
 * each call and disposing it once the query returns. The two list methods keep only rows with R =
 * 0 and T = 0 and add a condition built by the caller after a final AND. The two single-ID lookups
 * pass the ID through escapeQuotes and place it inside a quoted SQL literal.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
	/// <summary>
	/// Summary description for DocTrTypeDB.
	/// </summary>
	public class DocTrTypeDB
	{

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
		/// becomes O''Neil; null passes through as null.
		/// </summary>
		private static string escapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		public DataSet getByDocEntityIDCondiString(string entityIDString)
		{
			DataBase db = new DataBase();
 			// The caller's string goes after AND exactly as given, so it must be a complete
 			// boolean SQL expression; Type = 2 narrows this list further than getByCondi does.
 			string sqlString = "SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND Type = 2  AND " + entityIDString;

			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
		}

		public DataSet getByCondi(string StrCondi)
		{
			DataBase db = new DataBase();

			string sqlString = "SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND " + StrCondi;

			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
		}


		public  string getNoID(string docTrTypeId)
		{
			DataBase db=new DataBase();
			
			string sqlstring="SELECT NomastId FROM DocTrType WHERE DocTrType.R = 0 AND DocTrType.DocTrTypeId='" +escapeQuotes(docTrTypeId)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				object val = db.ExecuteScalar(conn,CommandType.Text,sqlstring);
				// A null scalar result becomes an empty string, so callers test for empty rather
				// than null.
				return (val == null ? string.Empty: val.ToString());
			}
		}
		
		public DataSet getByID(string docTrTypeId)
		{ 
			DataBase db=new DataBase();
			// Unlike getNoID there is no R or T filter here, so any row with this ID is returned,
			// with every column.
			string sqlstring="SELECT DocTrType.* from DocTrType where DocTrtype.DocTrTypeId ='" + escapeQuotes(docTrTypeId) +"'";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}		
	}
}
