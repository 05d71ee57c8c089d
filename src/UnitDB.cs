/*
 * Saves and reads Unit records, plus one ItUnit lookup. post gives a new entry a TranDB number and
 * runs prepareDsForUpdation. Inside one ReadCommitted transaction it then runs TrackUpdate and,
 * for a modified unit of type #S1, chainUpdateUnitName; after that LogMast takes the unit name and
 * UpdateDataset writes the Unit table before commit. Unit rows point at other units through
 * ConvUnitId and StockUnitId, and several queries follow that link. The remaining methods are
 * lookups by ID, by name or by a condition the caller builds, each on its own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
	public class UnitDB
	{
		public UnitDB()
		{
		}

		private static string escapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		public bool post(Common.UnitDS ds, Common.EntryEnum entry)
		{
			DataBase db = new DataBase();
			IDbTransaction tran = null;
			try
			{

				if(entry == Common.EntryEnum.New)
				{
					replanceTranNo(ds);
				}
				db.prepareDsForUpdation(ds,"Unit",entry);
				using(IDbConnection conn = db.GetConnection())
				{
					tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					db.TrackUpdate(ds,entry,tran,"Unit","UnitId");
					// chainUpdateUnitName reads the stored name through getNameByUnitId, which
					// opens its own connection outside this transaction, so it is called before
					// UpdateDataset writes the new name.
					if(entry == Common.EntryEnum.Modify)
					{
						chainUpdateUnitName(ds, tran, db);
					}
					ds.Tables["LogMast"].Rows[0]["LogDesc"]=ds.Tables["Unit"].Rows[0]["UnitName"];
					db.UpdateDataset(ds, entry, tran, "Unit", "UnitId");
					tran.Commit();
					return true;
				}
			}
			catch(Exception ex)
			{
				throw new Common.DALException(ex.Message+" [Updatefailure]",ex,ds);
			}
			finally
			{
				// Runs whether Commit was reached or an exception escaped, so the transaction is
				// always disposed once begun.
				if(tran != null)
					tran.Dispose();
			}
		}

		public void fillByID(Common.UnitDS ds, string unitId)
		{
			DataBase db = new DataBase();
			using(IDbConnection conn = db.GetConnection())
			{
				db.FillDatasetByID(ds, conn, "unitId", unitId);
			}
		}

		private void replanceTranNo(Common.UnitDS ds)
		{
			string tNo = TranDB.getTranNo();
			DataRow row = ds.Tables["Unit"].Rows[0];
			row["TNO"] = tNo;
		}
		
		
		/// <summary>
		/// Runs only for a unit whose UnittypeId is #S1. Every active unit whose ConvUnitId or
		/// StockUnitId is this unit has the old name text replaced by the new one; renaming Kg to
		/// Kilo turns "Box 10 Kg" into "Box 10 Kilo". Replace is case-sensitive and changes every
		/// occurrence. If getNameByUnitId finds no name, Replace receives an empty string and
		/// throws, and post turns that into a DALException.
		/// </summary>
		private void chainUpdateUnitName(Common.UnitDS ds, IDbTransaction tran, DataBase dataBase)
		{
			if(ds.Tables["Unit"].Rows[0]["UnittypeId"].ToString() == "#S1")
			{
				string unitId = ds.Tables["Unit"].Rows[0]["UnitId"].ToString();
				string newUnitName = ds.Tables["Unit"].Rows[0]["UnitName"].ToString().Trim();
				string previousUnitName = getNameByUnitId(unitId).Trim();

				string sqlString = "SELECT Unit.* FROM Unit " + Common.Settings.dbNoLockString + "  WHERE Unit.T = 0 AND Unit.R =0 AND (Unit.ConvUnitId = '"+escapeQuotes(unitId)+"' OR Unit.StockUnitId = '"+escapeQuotes(unitId)+"')";
				DataSet ds1 = dataBase.ExecuteDataset(tran, CommandType.Text, sqlString);
				if(ds1.Tables[0].Rows.Count != 0)
				{
					for(int i = 0; i < ds1.Tables[0].Rows.Count; i++)
					{
						string previousUnit = ds1.Tables[0].Rows[i]["UnitName"].ToString().Trim();
						string newUnitname = previousUnit.Replace(previousUnitName, newUnitName);
						// The UPDATE matches on the old full name rather than on the ID, so every
						// active unit with exactly that name is renamed. ExecuteDataset is used
						// here only to run the statement on the transaction.
						sqlString = "UPDATE Unit SET Unit.Unitname = '" + escapeQuotes(newUnitname) + "' WHERE Unit.UnitName = '" + escapeQuotes(previousUnit) + "' AND Unit.T = 0 AND Unit.R = 0";
						dataBase.ExecuteDataset(tran, CommandType.Text, sqlString);
					}
				}
			}
		}
		
		public DataSet getUnit()
		{
			// "1=1" is always true, so this overload returns every unit with R = 0 and T = 0.
			return getUnit("1=1");
		}

		public DataSet getUnit(string strCondi)
		{
			DataBase db=new DataBase();
			// An empty or null condition falls back to 1=1, so the trailing AND still forms valid
			// SQL.
			if(strCondi == string.Empty || strCondi == null)
			{
				strCondi= "1=1";
			}
			string sqlstring="SELECT unit.unitid,unit.unitname FROM Unit " + Common.Settings.dbNoLockString + "  where unit.R=0 and unit.T=0 and " + strCondi + " ORDER BY Unit.UnitName";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		
		public  string getByName(string unitname)
		{
			DataBase db=new DataBase();
			string sqlstring="SELECT unit.unitId FROM unit  "+Common.Settings.dbNoLockString+" WHERE unit.R=0 and unit.unitName='"+escapeQuotes(unitname)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				object val = db.ExecuteScalar(conn,CommandType.Text,sqlstring);
				// ExecuteScalar gives the first column of the first row, so if several units share
				// the name only one ID comes back; if none match, the result is an empty string.
				// Only R is filtered here, not T.
				return (val == null ? string.Empty: val.ToString());
			}
		}

		public string getNameByUnitId(string unitID)
		{
			DataBase db = new DataBase();
			string sqlstring = "SELECT unit.unitName FROM unit " + Common.Settings.dbNoLockString + "  WHERE unit.R=0 and unit.unitid='"+escapeQuotes(unitID)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				object val = db.ExecuteScalar(conn,CommandType.Text,sqlstring);
				return (val == null ? string.Empty: val.ToString());
			}
		}
	
		public DataSet getListByUnitId(string unitID)
		{
			DataBase db=new DataBase();
			string sqlstring = " SELECT Unit.UnitId, Unit.UnitTypeId, Unit.ConvQty, Unit.ConvUnitId, Unit.StockUnitId FROM Unit  "+Common.Settings.dbNoLockString+" WHERE (Unit.R = 0) AND Unit.UnitId ='" + escapeQuotes(unitID) +"'";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}
		
		public DataSet getUnitList()
		{
			DataBase db=new DataBase();
			string sqlstring = "SELECT Unit.UnitId, Unit.UnitName FROM Unit  " + Common.Settings.dbNoLockString + " WHERE  Unit.R = 0 AND Unit.T = 0 ";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}
		
		public DataSet getUnitListByCondi(string condition)
		{
			DataBase db=new DataBase();
			string sqlstring = "SELECT Unit.UnitId, Unit.UnitName,T FROM Unit  " + Common.Settings.dbNoLockString + " WHERE  Unit.R = 0 AND " + condition + " ORDER BY Unit.UnitName";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		public DataSet getSimpleUnit()
		{
			DataBase db=new DataBase();
			string sqlstring="SELECT unit.unitid,unit.unitname FROM unit  " + Common.Settings.dbNoLockString + " where unit.unittypeid='#S1' and unit.R=0 and unit.T=0";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		public DataSet getCompUnitListbySimpID(string simpUnitId)
		{
			DataBase db=new DataBase();
			// UNION ALL appends the units that convert from simpUnitId to every #S1 unit. ORDER BY
			// 3 sorts the combined rows by ConvQty, and only the first branch carries
			// dbNoLockString.
			string sqlstring = " SELECT unit.unitid,unit.unitname,unit.ConvQty FROM unit  " + Common.Settings.dbNoLockString + " where unit.unittypeid='#S1' and unit.R=0 and unit.T=0 " +
				" UNION ALL SELECT unit.UnitId,unit.unitname,unit.ConvQty FROM unit where unit.Convunitid='"+escapeQuotes(simpUnitId)+"' and  unit.R=0 and unit.T=0 " + 
				" ORDER BY 3 ";

			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}
		
		public DataSet getByConvUnitId(string unitId)
		{
			DataBase db=new DataBase();
			// Returns the unit itself together with every active unit whose ConvUnitId points at
			// it.
			string sqlstring="SELECT unit.unitid,unit.unitname FROM unit " + Common.Settings.dbNoLockString + "  where unit.R=0 and unit.T=0 AND (Unit.ConvUnitId ='"+escapeQuotes(unitId)+"'"+ " OR Unit.UnitId = '"+escapeQuotes(unitId)+"')" ;
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}
		
		public  decimal getConvQtyByUnitId(string unitID)
		{
			DataBase db=new DataBase();
			// The try/finally disposes the connection in the same way the using blocks elsewhere
			// do.
			IDbConnection conn = null;
			try
			{
				conn = db.GetConnection();
				string sqlstring="SELECT  Unit.ConvQty FROM Unit  " + Common.Settings.dbNoLockString + " WHERE (Unit.R = 0) AND (Unit.T = 0) AND Unit.UnitId = '" + escapeQuotes(unitID)+"'";
				object val = db.ExecuteScalar(conn,CommandType.Text,sqlstring);
				// No row gives 0. A DBNull ConvQty becomes an empty string, which makes
				// decimal.Parse throw, and parsing follows the current culture.
				return (val == null ? 0 : decimal.Parse(val.ToString()));
			}
			finally
			{
				if(conn != null) 
					conn.Dispose();
			}
		}
		
		/// <summary>
		/// Reads ItUnit rather than Unit, returning the item and unit IDs stored for one ItUnit ID
		/// with R = 0.
		/// </summary>
		public DataSet getentityproperty(string itUnitId)
		{    
			DataBase db=new DataBase();
			string sqlstring="SELECT ItUnit.ItMastId, ItUnit.UnitId FROM ItUnit  "+Common.Settings.dbNoLockString+" WHERE (ItUnit.R = 0) AND ItUnit.ItUnitId='" + escapeQuotes(itUnitId)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}
	}
}
