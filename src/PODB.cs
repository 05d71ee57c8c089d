/*
 * Saves purchase orders inside a transaction that the caller opens and owns, and reads order
 * headers, lines and report rows. post works on the in-memory dataset in order: bill numbering,
 * copying the header TNO to reference and log rows, checking manual numbers, and setting trackno.
 * It then writes PoRefMAst followed by PoMast. It never commits, so the caller decides whether the
 * transaction is committed. Each read method opens its own connection and builds SQL from escaped
 * ids or from conditions written by the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{
	/// <summary>
	/// This class is used for saving, modifying and retreiving Pod to and from database
	/// </summary>
	public class PODB
	{
		public PODB()
		{
		}


		/// <summary>
		/// The bill number must be assigned before validateNumber checks it and before
		/// updateTrackNo and LogDesc copy it. The header TNO is copied as it stands, since post
		/// does not call replanceTranNo itself. Any failure is rethrown as DALException with "
		/// [Updatefailure]" appended and the dataset attached.
		/// </summary>
		public bool post(PODS ds, EntryEnum entry,IDbTransaction tran,DataBase dataBase)
		{
		
			try
			{
				dataBase.TrackUpdate(ds,entry,tran,"PoMast","PoMastId");
                // Only new orders receive a number here; an edited order keeps the BillNo it
                // already has.
                if (entry == EntryEnum.New) { replanceNewNo(ds, tran, dataBase); }
				replanceTranNoToOthers(ds);
				if (validateNumber(ds, tran, dataBase) == false) { throw new Exception("Duplicate Number"); }
				updateTrackNo(ds,tran,dataBase);
				// Table and column names appear in several casings (POMast, PoMast, PoRefMAst,
				// LOCID). DataSet and DataTable lookups fall back to a case-insensitive match when
				// no exact name exists.
				ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["POMast"].Rows[0]["BillNo"];
				// Reference rows are written before the header row.
				dataBase.UpdateDataset(ds,entry,tran,ds.Tables["PoRefMAst"]);
                // ExtendedProperties.Add throws if the key is already present, so a dataset that
                // has already been through post cannot be posted again unchanged.
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                dataBase.UpdateDataset(ds, entry, tran, "PoMast", "PoMastId");
			return true;
			}
			catch(Exception exc)
			{
				throw new DALException(exc.Message + " [Updatefailure]",exc,ds);
			}
		}
		/// <summary>
		/// Gives the header a fresh TNO from TranDB. post does not call this method.
		/// </summary>
		public void replanceTranNo(PODS ds)
		{
			string newTranNo 	 = TranDB.getTranNo();
			ds.Tables["POMast"].Rows[0]["TNO"] = newTranNo;
		}

		private void replanceTranNoToOthers(PODS ds)
		{
			foreach(DataRow myDataRow in ds.Tables["PoRefMAst"].Rows)
			{
				// Deleted rows are skipped because ADO.NET throws when their fields are read or
				// written.
				if (myDataRow.RowState == DataRowState.Deleted) {continue;}
				myDataRow["TNO"]  = ds.Tables["POMast"].Rows[0]["TNO"];
			}
			
			foreach(DataRow myDataRow in ds.Tables["LogMast"].Rows)
			{
				if (myDataRow.RowState == DataRowState.Deleted) {continue;}
				myDataRow["TNO"]  = ds.Tables["POMast"].Rows[0]["TNO"];
			}
		}

		private void replanceNewNo(PODS ds,IDbTransaction tran,DataBase dataBase)
		{
			

			DataRow myDataRow = ds.Tables["POMast"].Rows[0];
			// Automatic numbering: the branch prefixes for location and section come from LocDB.
			// NomastDB then issues the number inside the caller's transaction, and BillNo, Pfix,
			// Vcno and Sfix are filled from it.
			if (myDataRow["NoEntryType"].ToString() == "0") //otehrwise MANUAL
			{
				LocDB locDB = new LocDB();
				string pPfix = locDB.getBrPfix(myDataRow["LOCID"].ToString());
				string sPfix = locDB.getBrPfix(myDataRow["SECID"].ToString());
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
				// Manual numbering joins the trimmed parts. For example, Pfix "PO/", Vcno " 42 "
				// and Sfix "/A" give "PO/42/A".
				myDataRow["BillNo"] = myDataRow["Pfix"].ToString().Trim() + myDataRow["Vcno"].ToString().Trim() + myDataRow["Sfix"].ToString().Trim();
			}
		}
		
		private void updateTrackNo(PODS ds,IDbTransaction tran,DataBase dataBase)
		{
			for (int i = 0;i<ds.Tables["PORefMast"].Rows.Count;i++)
			{
				DataRow myRow = ds.Tables["PORefMast"].Rows[i];
				if (myRow.RowState == DataRowState.Deleted) {continue;}
				// trackno becomes the bill number unless StockAge on the first PoAdd row is not
				// "0" and the row's RefType is "1". With StockAge 1 and RefType 1 the row keeps
				// its trackno, while StockAge 0 overwrites every non-deleted row. PoAdd needs at
				// least one row.
				if ((ds.Tables["PoAdd"].Rows[0]["StockAge"].ToString() == "0" || ds.Tables["PORefMast"].Rows[i]["RefType"].ToString() != "1")) 
					{myRow["trackno"]  = ds.Tables["POMast"].Rows[0]["BillNo"];}
			}
		}

		public void fillByID(PODS ds,string POMastId)
		{
			DataBase myDataBase = new DataBase();
			using (IDbConnection conn = myDataBase.GetConnection())			
			{
				myDataBase.FillDatasetByID(ds,conn,"POMastId",POMastId);
			}
		}

		private bool validateNumber(PODS ds,IDbTransaction tran,DataBase dataBase)
		{
            bool flag = true;
            // Only manual numbers are checked against existing bills by number and date; generated
            // numbers count as valid.
            if (ds.Tables["POmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB nomastDB = new NomastDB();
                flag = nomastDB.validateMannualNo(ds.Tables["POMast"].Rows[0], ds.Tables["POMast"], "BillNo", "Dt", tran, dataBase);

            }
            return flag;
		}

		public DataSet getItemnNoValueListByPOMastId(string POMastId)
		{
			DataBase myDataBase = new DataBase();
			// Lists detail items whose PODet R is 0 and whose ItMast T and R are both 0.
			string strSQL =" SELECT poDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
			" FROM PODet " + Settings.dbNoLockString + "  INNER JOIN ItMast  "+Settings.dbNoLockString+
			" ON PODet.ItmastId = ItMast.ItMastID " +
			" WHERE PODet.R = 0 AND ItMast.T = 0 AND ItMast.R = 0  AND PODet.POMastId = '" + escapeSql(POMastId) +"'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}	
		}

		//For The mID of the Account Entered
		public string getMid(string poMastID)
		{
			DataBase myDataBase = new DataBase();
			string strSQL = "SELECT mid FROM POMast " + Settings.dbNoLockString + "  WHERE (R = 0) AND POMastId = '" + escapeSql(poMastID) + "'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				object objVal = myDataBase.ExecuteScalar(conn, CommandType.Text,strSQL);
				// A null scalar becomes an empty string.
				return(objVal == null ? string.Empty : objVal.ToString());
			}	
		}

		/// <summary>
		/// It returns it PO Master Date for Checking date range given
		/// </summary>
		/// <param name="POmastID"></param>
		/// <returns></returns>
		public DateTime getPODt(string POmastID)
		{
            DataBase myDataBase = new DataBase();
			string strSQL =" SELECT Dt FROM POMast "+Settings.dbNoLockString+"  WHERE R = 0 AND POMastId ='" + escapeSql(POmastID) + "'";
			using(IDbConnection conn =myDataBase.GetConnection())
			{
				object obj = myDataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
				return DateTime.Parse(obj.ToString());
			}
		}

		public DataSet getPOListByCondi(string dCondi)
		{
			DataBase myDataBase = new DataBase();
			// dCondi is appended as raw SQL after the R test. The left joins keep orders with no
			// POAdd row whose R is 0, or with no account, and leave those columns null. Rows are
			// sorted by TNo in descending order.
			string strSQL="SELECT POMast.poMastId,poMast.BillNo,POMast.VcNo,poMast.Dt,poMast.Totamt, poMast.LocId, poMast.SecId, poAdd.Name,POAdd.Add1,POAdd.add2, PoAdd.Add3, " +
				" POAdd.post, poAdd.PinCode,  PoAdd.PhoneCode,POAdd.PhoneNo,Account.Account,Account.Pfix,POMast.Remark " +
				" FROM POMast " + Settings.dbNoLockString + " LEFT OUTER JOIN POAdd "+Settings.dbNoLockString+
				"  ON POMast.pomastId = poAdd.pomastId AND POAdd.R = 0 " +
				" LEFT OUTER JOIN Account " + Settings.dbNoLockString+
				" ON POmast.AcmastId = Account.AcmastId " +
				" WHERE POMast.R = 0 AND " + dCondi +
				" ORDER BY PoMast.TNo DESC";		
			using (IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
		}	
		
		//Batch list no 
		public DataSet getBatchNoListByPOMastId(string poMastID)
		{
			DataBase myDataBase = new DataBase();
			// The inner join drops detail lines that have no ItSub row with T and R both 0.
			string strSQL="SELECT PODet.PODetId, PODet.ItSubId,ItSub.BatchNo FROM PODet " + Settings.dbNoLockString +
				"  INNER JOIN ItSub " + Settings.dbNoLockString +
				" ON PODet.ItSubId = ItSub.ItSubId WHERE ItSub.T = 0 AND ItSub.R = 0 AND PODet.R = 0 " +
				" AND PODet.POmastId ='" + escapeSql(poMastID) + "'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
		}
		
		//Unit list
		public DataSet getUnitListByPOMastId(string POMastID)
		{
			DataBase myDataBase = new DataBase();
			// The inner join drops detail lines that have no Unit row with T and R both 0.
			string strSQL="SELECT PODet.PODetId,PODet.UnitId,Unit.UnitName FROM PODet " + Settings.dbNoLockString +
				"  INNER JOIN Unit  " + Settings.dbNoLockString +
				" ON PODet.UnitId = Unit.UnitId WHERE Unit.T = 0 AND Unit.R = 0 " +
				" AND PODet.R = 0 AND PODet.POmastId ='" + escapeSql(POMastID) + "'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
		}
		
		//for entityproperty
		public DataSet getentityproperty(string POMastID)
		{
			DataBase myDataBase = new DataBase();
			string strSQL =
                    "SELECT POMast.VcTypeId, POMast.VcTypeSubId, POMast.mid FROM POMast " + Settings.dbNoLockString +
				"  WHERE (POMast.R = 0) AND POMast.POMastId ='" + escapeSql(POMastID) + "'";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}		
		}

		public string getByBillNo(string billNo)
		{
			DataBase myDataBase=new DataBase();	
			// Returns the POMastId of the order with this bill number whose R and T are 0.
			string strSQL=" SELECT POmast.POmastId FROM POmast  " + Settings.dbNoLockString + 
							"  WHERE  POMast.R = 0 AND POMast.T = 0 AND POMast.BillNo = '"+ escapeSql(billNo) + "'";	
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				return (string)myDataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
		}

		//GETTING RECORDS FOR Purchase order REPORT

		public  DataSet getPODetailByID(string strPOmastID)
		{
			DataBase myDataBase=new DataBase();
			DataSet ds=new DataSet();
			// The T and R tests on POdet, unit and itmast sit in WHERE, so a detail line without a
			// matching unit or item row is dropped, and so is an order without lines. The
			// quotation report query behaves differently.
			string strSQL="select POmast.POmastid,POdet.POdetid,POdet.rate,POdet.amount,POdet.discount, "+
				" POdet.disrate,POdet.qty,POdet.TaxRate,POdet.Tax,itmast.itname,itmast.citcode,unit.unitname from POmast " + Settings.dbNoLockString + 
				"  left join POdet " + Settings.dbNoLockString + 
				"  on POmast.POmastid=POdet.POmastid left join unit " + Settings.dbNoLockString + 
				"  on unit.unitid=POdet.unitid  left join itmast " + Settings.dbNoLockString + 
				"  on POdet.itmastid=itmast.itmastid where POmast.T=0 and POmast.R=0 and POdet.T=0 and POdet.R=0  and unit.T=0 and unit.R=0 and itmast.T=0 and itmast.R=0 and " + 
				" POmast.POmastId in ('" + escapeSql(strPOmastID) + "') order by POdet.POmastid, POdet.slno ";
			using(IDbConnection conn = myDataBase.GetConnection())
			{
				ds = myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			return ds;	
		}


        public DataSet getEntryRefIdListByPORefmastIdList(string poRefMastIdList)
        {
            List<object> values = new List<object>();
            // DataBase.inList turns the id list string into the IN clause text and collects into
            // values the arguments that are passed with the query.
            string sql = "SELECT poRefDetId, EntryRefId, PoRefBaseId, poRefMastId FROM PoRefDet " + Settings.dbNoLockString +
                "  WHERE PoRefDet.R = 0 AND PoRefDet.EntryRefId IN(" + DataBase.inList(poRefMastIdList, values) + ")";
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            return dataBase.ExecuteDataset(conn, sql, values.ToArray());
        }

		private static string escapeSql(string value)
		{
			// Doubles single quotes so the value stays inside its quoted SQL literal.
			return value == null ? null : value.Replace("'", "''");
		}
    
	}
    
}
