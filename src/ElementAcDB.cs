/*
 * Saves and loads ElementAc rows. post marks the DataSet with the PrepareDSForUpdation extended
 * property. It then runs TrackUpdate and UpdateDataset for ElementAc inside one ReadCommitted
 * transaction before committing, and any failure comes back as a DALException that carries the
 * DataSet. The two readers fill or return ElementAc rows with R = 0 and T = 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
namespace DataAccess
{
	public class ElementAcDB
	{
		public bool post(DataSet ds, Common.EntryEnum entry)
		{
			DataBase db = new DataBase();
			IDbTransaction tran = null;
			try
			{

				// ExtendedProperties is a Hashtable, whose Add throws on a duplicate key, so the
				// flag is added only when absent; a DataSet posted a second time therefore does
				// not fail here.
				if(!ds.ExtendedProperties.Contains("PrepareDSForUpdation")) 
				{
					ds.ExtendedProperties.Add("PrepareDSForUpdation",true);
				}

				using(IDbConnection conn = db.GetConnection())
				{
					
					tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					db.TrackUpdate(ds,entry,tran,"ElementAc","ElementAcId");
					db.UpdateDataset(ds, entry, tran, "elementac", "ElementACId");
					// Commit comes last, so an exception in either update leaves the transaction
					// uncommitted, and the finally block disposes it.
					tran.Commit();

					return true;
				}
			}
			catch(Exception ex)
			{
				throw new Common.DALException(ex.Message+" [Updatefailure]",ex, ds);
			}
			finally
			{
				if(tran != null)
					tran.Dispose();
			}

		}

		public  void fillByAcSuperIDList(DataSet ds,string acSuperIDInList)
		{
			List<object> values = new List<object>();
			// inList receives the caller's list together with the empty values list, and values is
			// then handed to FillDataset as the query's arguments, so the two must be used as a
			// pair.
			string sqlstring = "SELECT * FROM ElementAc WHERE R = 0 AND T = 0  AND AcSuperID IN(" + DataBase.inList(acSuperIDInList, values) + ")";
		
			DataBase db=new DataBase();
			using(IDbConnection conn = db.GetConnection())
			{
				db.FillDataset(conn, sqlstring, ds, "ElementAc", values.ToArray());
			}
		}

		public DataSet getElementList()
		{

			// The WHERE conditions on element columns drop ElementAc rows that have no matching
			// element, so this left join returns the same rows an inner join would.
			string sqlstring = " SELECT elementAcId, ELEMENT.ELEMENTNAME,elementAc.ElementID, ElementAC.AcSuperId,ElementAc.VoAcMAstID,elementAc.T from ElementAc left join element on ElementAc.ElementId = element.ElementId  where element.r =0 and element.t = 0 and elementac.r = 0 and elementac.t = 0 ";

			DataBase db= new DataBase();
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}
	}

}
