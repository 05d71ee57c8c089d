/*
 * Saves quotations in a transaction that this class opens and commits itself, and reads quotation
 * headers, lines, accounts and report rows. For a new quotation, post assigns a transaction number
 * before connecting. Inside the transaction it numbers the bill, checks manual numbers and sets
 * the log description, then writes QuotMast with a single UpdateDataset call. Any failure is
 * rethrown as DALException with the dataset attached. Each read method opens its own connection
 * and puts escaped ids or caller conditions into SQL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Common.Model;

namespace DataAccess
{
	/// <summary>
	/// This class is used for saving, modifying and retreiving Quotation to and from database
	/// </summary>
	public class QuotationDB
	{
		public QuotationDB()
		{
		}


		public bool post(QuotationDS ds, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			try
			{
				// The TNo comes from TranDB before any connection opens, so it is already set when
				// prepareDsForUpdation runs.
				if (entry == EntryEnum.New) {replanceTranNo(ds);}
				dataBase.prepareDsForUpdation(ds,"Quotmast",entry);
				using(IDbConnection conn=dataBase.GetConnection())
				
				{
					// Commit is reached only when tracking, numbering, validation and the write
					// all succeed. An exception jumps to the catch with nothing committed.
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					dataBase.TrackUpdate(ds,entry,tran,"Quotmast","QuotMastId");
					// Numbering runs inside the transaction after TrackUpdate, so validateNumber
					// then sees the bill number it produced.
					if (entry == EntryEnum.New) {replanceNewNo(ds,tran,dataBase);}
					if (validateNumber(ds, tran, dataBase) == false) { throw new Exception("Duplicate Number"); }
					// The log row's description is the final bill number, so numbering has to come
					// first.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["QuotMast"].Rows[0]["BillNo"];
					dataBase.UpdateDataset(ds,entry,tran,"QuotMast","QuotMastId");
					tran.Commit();
					return true;
				}
				
			}
			catch(Exception exc)
			{
				throw new DALException(exc.Message + " [Updatefailure]",exc,ds);
			}
		}

		private void replanceTranNo(QuotationDS ds)
		{
			string newTranNo = TranDB.getTranNo();
			DataRow myQuotRow = ds.Tables["QuotMast"].Rows[0];
			myQuotRow["TNo"] = newTranNo;
		}

		private void replanceNewNo(QuotationDS ds,IDbTransaction tran,DataBase dataBase)
		{
			DataRow myDataRow = ds.Tables["QuotMast"].Rows[0];
			LocDB locDB = new LocDB();
			string pPfix = locDB.getBrPfix(myDataRow["LOCID"].ToString());
			string sPfix = locDB.getBrPfix(myDataRow["SECID"].ToString());
			// Automatic numbering: NomastDB issues the number inside the transaction, using the
			// branch prefixes read above, and BillNo, Pfix, Vcno and Sfix are filled from it.
			if (myDataRow["NoEntryType"].ToString() == "0") //otehrwise MANUAL
			{
				string NoMastId = myDataRow["NoMastId"].ToString();
				string locId    = myDataRow["LocId"].ToString();
				string secId    = myDataRow["SecId"].ToString();
				DateTime Dt     = DateTime.Parse(myDataRow["dt"].ToString());
				NomastDB nomastDB = new NomastDB();
				Number number   = nomastDB.newBillNo(NoMastId,locId,secId,pPfix,sPfix,Dt,tran,dataBase);
				myDataRow["BillNo"]= number.no;
				myDataRow["Pfix"]  = number.pPfix;
				myDataRow["Vcno"]  = number.vcNo;
				myDataRow["Sfix"]  = number.sPfix;
			}
			else
			{
				// Manual numbering joins the trimmed parts. For example, "Q/", " 7" and "" give
				// "Q/7".
				myDataRow["BillNo"] = myDataRow["Pfix"].ToString().Trim() + myDataRow["Vcno"].ToString().Trim()  + myDataRow["Sfix"].ToString().Trim();
			}
		}
		public void fillByID(QuotationDS ds,string QuotMastId)
		{
			DataBase myDataBase = new DataBase();
			using (IDbConnection conn = myDataBase.GetConnection())			
			{
				myDataBase.FillDatasetByID(ds,conn,"QuotMastId",QuotMastId);
			}
		}

		public DataSet getItemnNoValueListByQuotMastId(string QuotMastId)
		{
			DataBase myDataBase = new DataBase();
			string strSQL =" SELECT QuotDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
            " FROM QuotDet " + Settings.dbNoLockString + "  INNER JOIN ItMast "+Settings.dbNoLockString+
			" ON QuotDet.ItmastId = ItMast.ItMastID " +
			" WHERE QuotDet.R = 0 AND QuotDet.T = 0 AND ItMast.T = 0 AND ItMast.R = 0  AND QuotDet.QuotMastId = '" + escapeSql(QuotMastId) +"'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}	
		}
		
		public DataSet getByCondi(string dCondi,int T)
		{	
			DataBase myDataBase = new DataBase();
			string strSQL="SELECT QuotMast.QuotMastId, QuotMast.BillNo, QuotMast.Dt " +
				" FROM QuotMast " +
				" WHERE QuotMast.R = 0 AND QuotMast.T = " + T + " AND " + dCondi +
				" ORDER BY  quotmast.TNO DESC ";
			using (IDbConnection conn = myDataBase.GetConnection())			
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
		}
		//Unit list
		public DataSet getUnitListByQuotMastId(string QuotMastID)
		{
			DataBase myDataBase = new DataBase();
			// The inner join leaves out detail lines that have no Unit with T and R both 0.
			// QuotDet itself is filtered only on T here.
			string strSQL="SELECT QuotDet.QuotDetId,QuotDet.UnitId,Unit.UnitName FROM QuotDet " +
				" INNER JOIN Unit " +
				" ON QuotDet.UnitId = Unit.UnitId " +
				" WHERE Unit.T = 0 AND Unit.R = 0 AND QuotDet.T = 0 " +
				" AND QuotDet.QuotmastId ='" + escapeSql(QuotMastID) + "'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
		}
		
		
		//for entityproperty
		public DataSet getentityproperty(string quotMastID)
		{
            DataBase myDataBase = new DataBase();
			string strSQL="SELECT QuotMast.VcTypeId, QuotMast.VcTypeSubId, QuotMast.NoMastId, QuotMast.mid FROM QuotMast WHERE " +
				" (QuotMast.R = 0) AND (QuotMast.T = 0) AND QuotMast.QuotMastId='" +escapeSql(quotMastID)+"'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}		
		}

		public DataSet getBatchNoListByQuotMastId(string QuotMastID)
		{
			DataBase myDataBase = new DataBase();
			// The inner join leaves out detail lines that have no ItSub with T and R both 0.
			// QuotDet is filtered only on T.
			string strSQL="SELECT QuotDet.QuotDetId, QuotDet.itsubid,itsub.BatchNo FROM QuotDet " +
				" INNER JOIN itsub " +
				" ON QuotDet.ItsubId = itsub.ItsubId " +
				" WHERE ItSub.T = 0 AND ItSub.R = 0 AND QuotDet.T = 0 " +
				" AND QuotDet.QuotmastId ='" + escapeSql(QuotMastID) + "'";
			using (IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}	
		}
		
		public DataSet getAcSubNoListByQuotmstId(string QuotmastID)
		{
			DataBase myDataBase = new DataBase();
			// Each detail line's AcSubId is matched to AcMast.AcMastId, giving that line's account
			// name and AcHeadId.
			string strSQL =" SELECT  quotDet.AcSubId, AcMast.Account , QuotDet.AcHeadId FROM QuotDet  "+ Settings.dbNoLockString +  " INNER JOIN Acmast  "+Settings.dbNoLockString+
			" ON QuotDet.AcSubId = AcMast.AcMastId WHERE Acmast.T = 0 AND Acmast.R = 0 AND QuotDet.R = 0 AND Quotdet.QuotMastId = '"+escapeSql(QuotmastID)+"'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}	
		}	

		// TO VERIFY DUPLICATE NUMBER

		private bool validateNumber(QuotationDS ds,IDbTransaction tran,DataBase dataBase)
		{
            bool flag = true;

            // Only manual numbers are checked against existing bills by number and date; generated
            // numbers count as valid.
            if (ds.Tables["Quotmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB nomastDB = new NomastDB();
                flag = nomastDB.validateMannualNo(ds.Tables["QuotMast"].Rows[0], ds.Tables["Quotmast"], "BillNo", "Dt", tran, dataBase);  
            }
			return flag;
		}

		//GETTING RECORDS FOR Quotation REPORT

		public  DataSet getQuotDetailByID(string strQuotMastID)
		{
			DataBase myDataBase=new DataBase();
			DataSet ds=new DataSet();
			// The T and R tests for detail, unit and item sit in the join conditions. A quotation
			// with no detail lines therefore still returns one row, with its detail columns null.
			string strSQL="select quotmast.quotmastid,quotdet.quotdetid,quotdet.rate,quotdet.amount, " +
				" quotdet.discount,quotdet.disrate,quotdet.qty,quotdet.TaxRate,quotdet.Tax,itmast.itname, " +
				" itmast.citcode,unit.unitname from quotmast  "+ Settings.dbNoLockString + 
				"  left join quotdet  "+ Settings.dbNoLockString +
				" on quotmast.quotmastid=quotdet.quotmastid and quotdet.T=0 and quotdet.R=0 left join unit " + Settings.dbNoLockString +
				"  on unit.unitid=quotdet.unitid and unit.T=0 and unit.R=0 left join itmast  "+ Settings.dbNoLockString +
				"  on quotdet.itmastid=itmast.itmastid and itmast.T=0 and itmast.R=0 " +
				" where quotmast.T=0 and quotmast.R=0 and " + 
				" quotmast.quotmastId in ('"+ escapeSql(strQuotMastID)+ "') order by quotdet.quotmastid, quotdet.slno ";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				ds = myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			return ds;	
		}

		private static string escapeSql(string value)
		{
			// Doubles single quotes so the value stays inside its quoted SQL literal.
			return value == null ? null : value.Replace("'", "''");
		}

	}
}
