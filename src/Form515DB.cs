/*
 * Saves Form515 records and serves lookups for them. post stamps a new entry with a transaction
 * number and prepares the DataSet. Inside one ReadCommitted transaction it then runs TrackUpdate,
 * draws a bill number from NomastDB for new entries, copies the Form515Id into the LogMast
 * description and writes the Form515 table before committing. Most queries put
 * Settings.dbNoLockString after each table name and keep only rows with R = 0. getPendingList
 * finds goods entries of four fixed voucher types that have no Form515 row yet, and
 * getByGoodsMastId supplies the bill, address and totals for one of them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	public class Form515DB
	{
		public Form515DB()
		{
		}

		private static string escapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// FillDatasetByID is given only the key column name and value; which tables it fills is
		/// decided inside DataBase.
		/// </summary>
		public void fillByID(Common.Form515DS ds,string form515Id)
		{
			DataBase sdb = new DataBase();
			using(IDbConnection conn = sdb.GetConnection())
			{
				sdb.FillDatasetByID(ds,conn,"Form515ID",form515Id);
			}
		}

		/// <summary>
		/// Writes the TranDB.getTranNo result into TNo of the first Form515 row, so the DataSet
		/// must already hold that row.
		/// </summary>
		private void replanceTranNo(Form515DS ds)
		{
			string tNo = TranDB.getTranNo();
			DataRow row = ds.Tables["Form515"].Rows[0];
			row["TNo"] = tNo;
		}
		
		public  bool  post(Form515DS ds, EntryEnum entry)
		{
			try
			{
				DataBase db = new DataBase();
				// The transaction number is set before prepareDsForUpdation runs, so that call
				// already sees the new TNo.
				if(entry==EntryEnum.New)
				{
					replanceTranNo(ds);
				}
				db.prepareDsForUpdation(ds,"Form515",entry);

				using(IDbConnection conn = db.GetConnection())
				{
					// TrackUpdate, newBillNo and UpdateDataset all receive this same transaction.
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					db.TrackUpdate(ds,entry,tran,"Form515","Form515Id");



					// Only new entries are numbered. NoMastId, LocId, SecId and the dt date of the
					// first row go to newBillNo, and the returned no, prefix, voucher number and
					// suffix are written back before the row is saved. dt is turned into text and
					// read back with DateTime.Parse, so it must parse under the current culture.
					if(entry==EntryEnum.New)
					{
						DataRow dr = ds.Tables["form515"].Rows[0];
						string noMastId = dr["NoMastId"].ToString();
						string locID = dr["LocId"].ToString();
						string secid = dr["SecId"].ToString();
						NomastDB nomastDB = new NomastDB();
						Common.Model.Number number = nomastDB.newBillNo(noMastId, locID, secid,string.Empty,string.Empty,DateTime.Parse(ds.Tables["Form515"].Rows[0]["dt"].ToString()), tran, db);
						ds.Tables["Form515"].Rows[0]["Form515No"]= number.no;
						ds.Tables["Form515"].Rows[0]["Pfix"]= number.pPfix;
						ds.Tables["Form515"].Rows[0]["Vcno"]= number.vcNo;
						ds.Tables["Form515"].Rows[0]["Sfix"]= number.sPfix;
					}
					// LogMast must already hold a first row; its LogDesc takes the Form515Id
					// before UpdateDataset runs.
					ds.Tables["LogMast"].Rows[0]["LogDesc"]=ds.Tables["Form515"].Rows[0]["Form515Id"];
					db.UpdateDataset(ds,entry,tran,"Form515","Form515Id");
					tran.Commit();
		
				
					return true;
				}
			}
			catch(Exception ex)
			{
				// The message gains " [Updatefailure]", and both the original exception and the
				// DataSet travel with the DALException.
				throw new DALException(ex.Message+" [Updatefailure]",ex,ds);
			}
		}

		public DataSet getentityproperty(string form515Id)
		{    
			DataBase db=new DataBase();
			string sqlstring="select form515id,form515no,name, dcno,dcdate from form515  "+Common.Settings.dbNoLockString+"  WHERE (form515.R = 0) AND (form515.T = 0)  AND form515.form515id ='" + escapeQuotes(form515Id)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
			
		}
		
		public DataSet getForm515ListByCondi(string condiString)
		{    
			DataBase db=new DataBase();
			 // The condition string goes after AND exactly as given, and rows come back in
			 // descending tno order.
			 string sqlstring="select form515id, Secid, form515no,name, dcno,dcdate,dt as IssueDate,VehicleNo,T  from form515  "+Common.Settings.dbNoLockString+"  WHERE (form515.R = 0) AND (form515.T = 0) AND "+condiString +" ORDER BY tno desc ";
			 using(IDbConnection conn = db.GetConnection())
			 {
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			 }
			
		}
		
		public DataSet getF515Vctype()
		{    
			DataBase db=new DataBase();
			// Lists Allmast rows of type 2 whose entityid is one of four fixed IDs or whose
			// billtypeset row has form515 = 1. Because of the inner join, an Allmast row with no
			// billtypeset row is never listed, even when its entityid matches.
			string sqlstring=" SELECT Allmast.AllMastId,Allmast.Name from Allmast  "+Common.Settings.dbNoLockString+" "+
				" inner join billtypeset  "+Common.Settings.dbNoLockString+" "+
				" on allmast.allmastid = billtypeset.allmastid  WHERE Allmast.R = 0 and Allmast.T =0 And Allmast.type=2 and ( allmast.entityid = '#3' or allmast.entityid  = '#125' or allmast.entityid='#17' or allmast.entityid='#124'  or billtypeset.form515 = 1) ";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		public DataSet getPendingList(string strCondi)
		{
			DataBase db=new DataBase();
			// NOT EXISTS keeps only goods entries that no Form515 row references yet. The same
			// four IDs as in getF515Vctype restrict vctypeid. Because the locsec.r and acmast.r
			// tests sit in WHERE, entries with no matching section or account are dropped despite
			// the left joins.
			string sqlstring=" SELECT goodsmast.goodsmastid ,locsec.name as Section , goodsmast.billno,goodsmast.dt, acmast.name  FROM GOODSMAST  "+Common.Settings.dbNoLockString+" left join acmast  "+Common.Settings.dbNoLockString+" on goodsmast.acsubid=acmast.acmastid   left join locsec  "+Common.Settings.dbNoLockString+"  on goodsmast.secid = locsec.locsecid  WHERE  NOT EXISTS (SELECT GOODSMASTID FROM FORM515 WHERE FORM515.GOODSMASTID=GOODSMAST.GOODSMASTID) and goodsmast.r=0 and goodsmast.t=0 and locsec.r= 0 and acmast.r = 0 and  (goodsmast.vctypeid ='#3' or goodsmast.vctypeid='#125' or goodsmast.vctypeid ='#17' or goodsmast.vctypeid ='#124' ) and  "+strCondi;
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		public DataSet getByGoodsMastId(string strGoodsMastId)
		{
			DataBase db=new DataBase();
			// Returns one row for each BillAdd row of the bill behind the goods entry. The inner
			// joins return nothing when the bill, its BillAdd row or the account is missing, and
			// GoodsMast itself is not filtered on R.
			string sqlstring="SELECT   billmast.secid,billmast.dt,billmast.billno,  billadd.totNetAmt as TotAmount, BillAdd.Name, BillAdd.Add1, BillAdd.Add2, BillAdd.Add3, BillAdd.post,billadd.pincode, BillAdd.TinNo,ACMAST.CSTNO , BillAdd.deliName, BillAdd.deliAdd1, BillAdd.deliAdd2, billadd.vehicleno,BillAdd.deliAdd3, BillAdd.TotQty, BillAdd.TotTQty,BillAdd.TotMQty  FROM  GoodsMast  "+Common.Settings.dbNoLockString+"  INNER JOIN Billmast "+Common.Settings.dbNoLockString+"  ON GoodsMast.billmastid = Billmast.BillmastId INNER JOIN  BillAdd  "+Common.Settings.dbNoLockString+" ON Billmast.BillmastId = BillAdd.BillMastId INNER JOIN ACMAST  "+Common.Settings.dbNoLockString+"  ON ACMAST.ACMASTID  = GOODSMAST.ACSUBID  where goodsmast.goodsmastid='"+escapeQuotes(strGoodsMastId)+"' and billmast.r = 0 and billadd.r = 0 and acmast.r = 0";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		public DataSet getByForm515Id(string strForm515Id)
		{
			DataBase db=new DataBase();
			// Unlike getentityproperty, this returns every Form515 column.
			string sqlstring="SELECT * from form515  "+Common.Settings.dbNoLockString+"  where t=0 and r=0 and form515id='"+escapeQuotes(strForm515Id)+"'";
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

		

		public DataSet getForm515Reg(string strCondi)
		{    
			DataBase db=new DataBase();
			// strCondi goes after the final AND exactly as given, so it must be a whole boolean
			// expression.
			string sqlstring="SELECT form515Id,DT ,DcNo,DcDate,Name,Add1,Add2,Add3,Post, Pincode,Remark,Net,TotTqty,totqty, vehicleno,form515No,GoodsDesc from form515 " + Common.Settings.dbNoLockString +"  Where  form515.r = 0  and form515.t = 0 and "+ strCondi;
			using(IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn,CommandType.Text,sqlstring);
			}
		}

	}

}
