/*
 * Reads and saves purchase-order data held in a PODS dataset, which has POMast, PORefMast and
 * LogMast tables. post is the save path. It runs inside a transaction the caller supplies, assigns
 * the bill number on add, and copies the master's TNO to reference and log rows. It then checks
 * manual numbers for duplicates and fills reference track numbers from the bill number before
 * writing the dataset. Each query method opens its own connection and runs one SELECT. Ids are
 * quoted into the SQL text after escape or escapeList, or an id list goes through DataBase.inList
 * with a values list passed alongside.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{
	public class POClearDB
	{
		public POClearDB()
		{
	
		}

		/// <summary>
		/// Doubles every single quote so the value stays inside one quoted SQL literal, for example
		/// O'Brien becomes O''Brien; null passes through as null.
		/// </summary>
		private static string escape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Takes ids already joined by the three-character separator ',' and escapes each id on its
		/// own, so the separators keep their quotes. For example a','b'c splits into a and b'c and
		/// rejoins as a','b''c.
		/// </summary>
		private static string escapeList(string values)
		{
			if (values == null)
			{
				return null;
			}

			string[] parts = values.Split(new string[] { "','" }, StringSplitOptions.None);

			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = escape(parts[i]);
			}

			return string.Join("','", parts);
		}

		/// <summary>
		/// The caller owns tran and must commit or roll it back. Any failure is rethrown as
		/// DALException with the dataset attached and [Updatefailure] appended to the message, so
		/// post either returns true or throws.
		/// </summary>
		public bool post(PODS ds,EntryEnum entry,IDbTransaction tran,DataBase dataBase)
		{

			try
			{
				dataBase.TrackUpdate(ds,entry,tran,"POmast","PoMastId");

				// Numbers are assigned only for new entries; edits keep the stored BillNo.
				if ( entry == EntryEnum.Add )
				{
					replanceNewNo(ds,tran,dataBase);
				}

				// Runs before UpdateDataset so reference and log rows are saved with the master's
				// TNO.
				replanceTranNoToOthers(ds);
				
				if ( !validateNumber(ds,tran,dataBase) )
				{
					throw new Exception("Duplicate Number");
				}

				// Must follow number assignment and validation, because it copies the final BillNo
				// into reference rows.
				updateNewNo(ds,tran,dataBase);
				
				// The first log row's description is set to the bill number, so LogMast must hold
				// at least one row.
				ds.Tables["LogMast"].Rows[0]["LogDesc"]= ds.Tables["POmast"].Rows[0]["BillNo"];

				dataBase.UpdateDataset(ds , entry , tran , "POMast" , "PoMastId");

				return true;

			}

			catch (Exception ex)
			{
				throw (new DALException(ex.Message +" [Updatefailure]",ex,ds));

			}
		}


		/// <summary>
		/// Deleted rows are skipped because reading or writing fields of a row in Deleted state
		/// throws in ADO.NET. The master is always read from row 0.
		/// </summary>
		private void replanceTranNoToOthers(PODS ds)
		{

			foreach ( DataRow dr in ds.Tables["PORefMast"].Rows)
			{
				if (dr.RowState == DataRowState.Deleted)
				{					
					continue;
				}
				
				dr["TNO"] = ds.Tables["POmast"].Rows[0]["TNO"];

			}
	
			foreach ( DataRow dr in ds.Tables["LogMast"].Rows)
			{
				if (dr.RowState == DataRowState.Deleted)
				{					
					continue;
				}
				
				dr["TNO"] = ds.Tables["Pomast"].Rows[0]["TNO"];

			}
		}

		public void fillByID(PODS ds,string poMastID)
		{
			DataBase dataBase = new DataBase();

			using (IDbConnection con = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds,con,"POMastId",poMastID);				
			}

		}
		
		/// <summary>
		/// NoEntryType "0" means the number comes from NomastDB.newBillNo. Any other value keeps
		/// the user-typed parts and joins them. The location and section prefixes come from
		/// LocDB.getBrPfix for the LOCID and SECID values.
		/// </summary>
		private void  replanceNewNo(PODS ds,IDbTransaction tran,DataBase dataBase)
		{

			DataRow drPo = ds.Tables["POMast"].Rows[0];

			LocDB locDB = new LocDB();

			string locPfix = locDB.getBrPfix(drPo["LOCID"].ToString()); 
			string secPfix = locDB.getBrPfix(drPo["SECID"].ToString());

			if ( drPo["NoEntryType"].ToString() == "0")
			{
				string noMastId		= drPo["NoMastId"].ToString();
				string locId		= drPo["LocId"].ToString();
				string secId		= drPo["SecId"].ToString();

				// dt must be text that DateTime.Parse accepts, otherwise the save fails and post
				// wraps the exception.
				DateTime date		= DateTime.Parse(drPo["dt"].ToString());
				
				NomastDB nomDb = new NomastDB();

				Number number =nomDb.newBillNo(noMastId,locId,secId,locPfix,secPfix,date,tran,dataBase);

				drPo["BillNo"] = number.no ;
				drPo["Pfix"] = number.pPfix;
				drPo["Vcno"] = number.vcNo ;
				drPo["Sfix"] = number.sPfix ;
			}
			else 
			{
				// Each part is trimmed before joining, so Pfix "PO/ ", Vcno " 12" and Sfix "" give
				// BillNo PO/12.
				drPo["BillNo"] = drPo["Pfix"].ToString().Trim()   +  drPo["Vcno"].ToString().Trim()   +   drPo["Sfix"].ToString().Trim();    //Number of purchase Order

			}

		}

		/// <summary>
		/// Table names differ only in case here. DataTableCollection lookups ignore case when no
		/// two tables differ only by case, so all of them reach the same table.
		/// </summary>
		private void updateNewNo(PODS ds,IDbTransaction tran,DataBase dataBase)
		{
			for ( int i = 0 ; i < ds.Tables["poRefMast"].Rows.Count ; i++)
			{
				if (ds.Tables["poRefMast"].Rows[i].RowState == DataRowState.Deleted)
				{
					continue;
				}

				// A RefType "1" row keeps its own non-empty track number. Every other live row,
				// including a RefType "1" row with a null or empty track number, receives the
				// master's BillNo.
				if ( ds.Tables["poRefMast"].Rows[i]["RefType"].ToString() == "1" && ds.Tables["poRefmast"].Rows[i]["trackno"] != DBNull.Value && ds.Tables["poRefmast"].Rows[i]["trackno"].ToString() != string.Empty && ds.Tables["poRefmast"].Rows[i]["trackno"].ToString() != "") 
				{
					 continue;

				}

				 ds.Tables["poRefMast"].Rows[i]["trackno"] =  ds.Tables["pomast"].Rows[0]["BillNo"];

			}

		}

		/// <summary>
		/// Only manually entered numbers (NoEntryType other than "0") are checked through
		/// validateMannualNo against BillNo and Dt. Generated numbers count as valid without a
		/// query.
		/// </summary>
		private bool validateNumber(PODS ds,IDbTransaction tran,DataBase dataBase)
		{
			bool valid = true;
			
			if ( ds.Tables["POmast"].Rows[0]["NoEntryType"].ToString() != "0" )
			{

				NomastDB nomDb = new NomastDB();

							
				valid = nomDb.validateMannualNo(ds.Tables["POmast"].Rows[0],ds.Tables["POmast"],"BillNo","Dt",tran,dataBase);
				
			}

			return valid;
		
		}


		/// <summary>
		/// The comma-separated id list and the values list go to DataBase.inList. The values are
		/// then passed as an array with the command, so the ids are not quoted into the text here.
		/// </summary>
		public DataSet getEntryRefIdListByPORefmastIdList(string poRefMastIdList)
		{
			
			DataBase dataBase = new DataBase();
			List<object> values = new List<object>();
		
				string strCommand = "SELECT poRefDetId, EntryRefId, poRefBaseId, poRefMastId " +
									"FROM poRefDet " +
									"WHERE poRefDet.R = 0 " +
									"AND poRefDet.EntryRefId IN(" + DataBase.inList(poRefMastIdList, values) + ")" ;
		

			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con,strCommand,values.ToArray());
			}
		}
		
		/// <summary>
		/// Counts live PoRefDet rows whose PoRefMastId is in the list. A null scalar gives 0;
		/// otherwise the result is parsed as an int.
		/// </summary>
		public int getReccountByPoRefMastId(string strPoRefMastIdList)
		{
			DataBase dataBase = new DataBase();
			List<object> values = new List<object>();

			string strCommand = "SELECT COUNT(poRefDet.PoRefMastId) AS totcntRec " +
								" FROM PoRefDet " +
								"WHERE PoRefDet.R = 0 " + 
								" AND  PoRefDet.PoRefMastId IN (" + DataBase.inList(strPoRefMastIdList, values) + ")";

			using (IDbConnection con = dataBase.GetConnection())
			{
				object objRecCount = dataBase.ExecuteScalar(con,null,strCommand,values.ToArray());

				return objRecCount == null ? 0 : int.Parse(objRecCount.ToString());

			}

		}

		public DataSet getentityproperty(string poMastID)
		{
			DataBase dataBase = new DataBase();

			string strCommand = "SELECT POMast.VcTypeId, PoMast.VcTypeSubId ,pomast.mid " +
								"FROM Pomast " +
								"WHERE Pomast.R = 0 AND Pomast.PomastId ='" + escape(poMastID) + "'";



			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con, CommandType.Text, strCommand);
			}

		}

		/// <summary>
		/// Only rows with both R = 0 and T = 0 are read. A null scalar is returned as an empty
		/// string rather than null.
		/// </summary>
		public string getMid(string poMastID)
		{
			DataBase dataBase = new DataBase();
			string strCommand = "SELECT mid " +
								"FROM poMast " +
								"WHERE (R = 0) AND (T = 0) AND PoMastId = '" + escape(poMastID) + "'";

			using (IDbConnection con = dataBase.GetConnection())
			{
				object objScale = dataBase.ExecuteScalar(con,CommandType.Text,strCommand);

				return objScale == null ? string.Empty : objScale.ToString();

			}

		}
		
		public DataSet getItemnNoValueListByPoMastId(string poMastID) 
		{
			
			DataBase dataBase = new DataBase();

			string strCommand = " SELECT PODet.ItmastId, ItMast.ItName, ItMast.CitCode " +
								" FROM PoDet " +
								" INNER JOIN ItMast ON PODet.ItmastId = ItMast.ItMastID " +
								"WHERE PODet.R = 0 AND Itmast.R = 0 AND Itmast.T = 0 " +
								" AND PoDet.POMastId = '" + escape(poMastID) + "'";


			using (IDbConnection con = dataBase.GetConnection())
			{

				return dataBase.ExecuteDataset(con,CommandType.Text,strCommand);
			}
			
		}
		
		public DataSet getUnitListByPOMastId(string poMastID)
		{
			DataBase dataBase = new DataBase();
			
			string strCommand = "SELECT PODet.PoDetId,PODet.UnitId,Unit.UnitName FROM PoDet " +
				" INNER JOIN Unit " +
				" ON PODet.UnitId = Unit.UnitId " +
				"WHERE Unit.T = 0 AND Unit.R = 0 AND PoDet.R = 0 " +
				" AND PoDet.PoMastId ='" + escape(poMastID) + "'";


											

			using (IDbConnection con = dataBase.GetConnection())
			{

				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
			} 

	
		}

		/// <summary>
		/// The first column of the result must parse as a date. The value is not checked before
		/// DateTime.Parse.
		/// </summary>
		public DateTime getPODt(string pOMastID)
		{
			DataBase dataBase = new DataBase();

			string strCommand =	"SELECT Dt FROM  POmast WHERE R = 0 AND pomastid ='" + escape(pOMastID) + "'";

			using (IDbConnection con = dataBase.GetConnection())
			{
				object objValue = dataBase.ExecuteScalar(con , CommandType.Text , strCommand);
					return DateTime.Parse(objValue.ToString());
			}

		}
		
		public DataSet getBatchNoListByPOMastId(String PoMastID)
		{
			
			DataBase dataBase = new DataBase();
			
			string strCommand = "SELECT PODet.PoDetId,PODet.ItSubId,ItSub.BatchNo,PODet.ItmastId" +
				" FROM PODet" +
				" INNER JOIN ItSub " +
				" ON PODet.ItSubId = ItSub.ItSubId " +
				" WHERE ItSub.T = 0 AND ItSub.R = 0 AND PODet.R = 0 " +
				" AND PODet.PomastId ='" + escape(PoMastID) + "'";

			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
			} 

	

		}
		
		public DataSet getAcSubNoListByPoMastId(string pOMastID)
		{

			DataBase dataBase = new DataBase();
			
			string strCommand = " SELECT  PoDet.AcSubId, AcMast.Account , PoDet.AcHeadId" +
				" FROM PoDet " +
				" INNER JOIN Acmast ON PoDet.AcSubId = AcMast.AcMastId" +
				" WHERE Acmast.T = 0 AND Acmast.R = 0 AND PoDet.R = 0" +
				" AND podet.PoMastId = '" + escape(pOMastID) + "'";
			
			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
			} 

	
	
		}



		public DataSet getPODetListByPomastID(string poMastID)
		{
			DataBase dataBase = new DataBase();

			string strCommand = " SELECT PODet.PODetId,PoDet.Qty FROM PoDet " +
								" WHERE (PoDet.R = 0) " +
								" AND  PoDet.PomastId = '" + escape(poMastID) + "'";

			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
			}
		}
		
		

		/// <summary>
		/// The scalar is cast straight to string, so the PoMastId column must come back as a string
		/// or null.
		/// </summary>
		public string getByBillNo(string billNo)
		{
			
			DataBase dataBase = new DataBase();

			string strCommand = " SELECT POMast.PoMastId FROM POmast " +
				" WHERE  POMast.R = 0 AND PoMast.T = 0 AND PoMast.BillNo = '" + escape(billNo) + "'";
		
			using (IDbConnection con = dataBase.GetConnection())
			{
				return (string)dataBase.ExecuteScalar(con , CommandType.Text , strCommand);
			}

		}
		
		/// <summary>
		/// PoMastID may hold several ids joined by ','; for example A','B becomes IN ('A','B').
		/// </summary>
		public DataSet getByPoMastID(String PoMastID)
		{
			
			DataBase dataBase = new DataBase();

			string strCommand = " SELECT PoMast.PoMastId FROM PoMast" +
								" WHERE  PoMast.R = 0 AND PoMast.T = 0 AND PoMast.PoMastid in ('" + escapeList(PoMastID) + "')";
		
			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
			}

		}


		/// <summary>
		/// dCondi is inserted verbatim as a SQL predicate after AND, so it must already be valid
		/// SQL. At most 20 detail rows are returned, newest DT first.
		/// </summary>
		public DataSet showHistory(string dCondi)
		{
			DataBase dataBase = new DataBase();

			string strCommand;

			strCommand = "SELECT TOP 20 pomast.pomastid,poMAST.DT,pomast.BILLNO,podet.qty,podet.mqty,podet.tqty,podet.amount,podet.discount as discount,podet.rate,podet.tax" +
						" from pomast" +
						" INNER JOIN podet ON pomast.pomastid = podet.pomastid AND poDet.r = 0 " +
						" WHERE PoMast.T = 0 AND PoMast.R = 0 AND " + dCondi +
						"ORDER BY Pomast.DT DESC ";


			using (IDbConnection con = dataBase.GetConnection())
			{
				
				return dataBase.ExecuteDataset(con,CommandType.Text,strCommand);
			}

		}
		
		public DataSet getPOOrderNoByPOMastId(string POMastId)
		{
	
			DataBase dataBase = new DataBase();

			string strCommand = "SELECT POOrder.OrderMastId, POMast.BillNo, POAdd.PartyBillNo FROM POOrder " +
				" INNER JOIN POMast ON POOrder.OrderMastId = POMast.POMastId " +
				" LEFT OUTER JOIN POAdd ON POOrder.POMastId = POAdd.POMastId " +
				" WHERE POOrder.R = 0 AND POOrder.poMastId = '" + escape(POMastId) + "'";

			using (IDbConnection con = dataBase.GetConnection())
			{

				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
	
			}
		}

		public DataSet getAcSubNoListByPOMastId(string POMastID)
		{
			DataBase dataBase = new DataBase();
			
			string strCommand = " SELECT  PODet.AcSubId, AcMast.Account , PODet.AcHeadId " +
				" FROM PODet " +
				" INNER JOIN Acmast ON PODet.AcSubId = AcMast.AcMastId " +
				" WHERE Acmast.T = 0 AND Acmast.R = 0 AND PODet.R = 0" +
				" AND POdet.POMastId = '" + escape(POMastID) + "'";
			
			using (IDbConnection con = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
			} 

	

		}

		/// <summary>
		/// VcTypeId is always filtered. AcmastId is filtered only when acmastId is non-empty, and
		/// only then is AcSubId considered.
		/// </summary>
		public DataSet getOrdNoPendingList(string vcTypeId,string acmastId,string acsubId)
		{
			DataBase dataBase = new DataBase();

			string strCondi;

			strCondi = "POMast.VcTypeId ='" + escape(vcTypeId) + "'";

			if ( acmastId != string.Empty)
			{	
				strCondi = strCondi + " AND POMast.AcmastId ='" + escape(acmastId) + "'";
				
				// With an empty acsubId, the AcSubId filter is added only when isHasSubAc reports
				// sub accounts, and it then compares against the empty string.
				if ( acsubId == string.Empty)
				{
					AccountDB actDB =  new AccountDB();

					if ( actDB.isHasSubAc(acmastId) )
					{
						strCondi = strCondi + " AND POMast.AcSubId ='" + escape(acsubId) + "'";
					}

				}
				else
				{
					strCondi = strCondi + " AND POMast.AcSubId ='" + escape(acsubId) + "'";
				}
			}

			string strCommand;

			strCommand = "SELECT DISTINCT POMast.POMastId as OrderMastId,PoMast.BillNo,PoAdd.PartyBillNo,PoMast.Dt FROM PendingPO inner join POMast on PendingPO.POMastId=POMast.POmastid  LEFT OUTER JOIN POAdd ON POMast.PoMastId = PoAdd.POMastId and POadd.r=0 and Poadd.t = 0  WHERE " + strCondi;


			using (IDbConnection con = dataBase.GetConnection())
			{

				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
	
			}
		}

		/// <summary>
		/// The condition comes from createCondition with an empty POMastID, so no single-id filter
		/// is added there; a non-empty POMastIDlist adds an IN list instead.
		/// </summary>
		public DataSet getPOPendingList(string vctypeID,string POMastIDlist,string acmastID,string acSubID,string itMastID)
		{
			DataBase dataBase = new DataBase();

			string strCondi;
	
			strCondi = createCondition("Pendingpo",vctypeID,string.Empty,acmastID,acSubID,itMastID);
					
			if ( POMastIDlist != string.Empty)
			{
				strCondi = strCondi + " AND PendingPO.POMastId IN ('" + escapeList(POMastIDlist) + "')";
			}

			string strCommand;

			// Balance quantities are summed and AvgRate averaged per reference, item, batch and
			// account group. Each group is ordered by its largest slno, so groups follow the
			// highest entry serial number they contain.
			strCommand = "SELECT PendingPO.PORefMastId,PendingPO.poRefBaseId,PendingPO.PoMastId, SUM(PendingPO.BalQty) As Balqty,SUM(PendingPo.BalMQty) AS BalMQty,  SUM(PendingPO.BalTQty) As BalTqty, AVG(PendingPO.AvgRate) As AvgRate,PendingPO.itmastid, PendingPO.TrackNo, PendingPO.PartyBillNo,PendingPO.ItSubId,PendingPO.StockBookId,  PendingPo.AcmastId,PendingPo.AcSubId,PendingPo.TradeCode, PendingPo.LocId,MAX(PendingPO.slno) AS Slno, PendingPO.Itname,PendingPo.CitCode,PendingPO.BasicUnitId,PendingPO.UnitName, ItSub.BatchNo,ItVatGrp.TaxRate  FROM PendingPO  LEFT OUTER JOIN ItSub ON PendingPO.ItSubId = ItSub.ItSubId AND ItSub.R = 0  LEFT OUTER JOIN ItVatGrp ON PendingPO.ItVatGrpId = ItVatGrp.ItVatGrpId AND ItVatGrp.R = 0  WHERE " + strCondi + " GROUP BY   PendingPO.poRefMastId,PendingPo.poRefBaseId,PendingPo.POMastId, PendingPo.itmastid, PendingPo.TrackNo, PendingPO.PartyBillNo,PendingPo.ItSubId,PendingPO.StockBookId,  PendingPO.AcmastId,PendingPo.AcSubId,PendingPo.TradeCode,PendingPO.LocId, PendingPO.Itname,PendingPo.CitCode,PendingPO.BasicUnitId,PendingPO.UnitName,ItSub.BatchNo,ItVatGrp.TaxRate  Order by Max(PendingPO.slno) ";
			using (IDbConnection con = dataBase.GetConnection())
			{

				return dataBase.ExecuteDataset(con , CommandType.Text , strCommand);
	
			}

		}

		/// <summary>
		/// Every column is prefixed with tableName, so the same filter works for any table or view
		/// that has these columns. An empty string skips a filter, while null fails the
		/// string.Empty test and is appended.
		/// </summary>
		private string createCondition(string tableName,string vctypeID,string POMastID, string acmastID,string acSubID,string itMastID)
		{

			string strCondi;

			strCondi = tableName + ".VcTypeId ='" + escape(vctypeID) + "'";

			if ( POMastID != string.Empty)
			{
				strCondi = strCondi + " AND "+  tableName +".poMastId ='" + escape(POMastID) + "'";
			}

			if ( acmastID != string.Empty)
			{	
				strCondi = strCondi + " AND " + tableName + ".AcmastId ='" + escape(acmastID) + "'";
				
				if ( acSubID == string.Empty)
				{
					AccountDB actDB =  new AccountDB();

					if ( actDB.isHasSubAc(acmastID) )
					{
						strCondi = strCondi + " AND " + tableName + ".AcSubId ='" + escape(acSubID) + "'";
					}

				}
				else
				{
					strCondi = strCondi + " AND " + tableName + ".AcSubId ='" + escape(acSubID) + "'";
				}
			}

			if ( itMastID != string.Empty)
			{	
				strCondi = strCondi + " AND " + tableName + ".ItmastId ='" + escape(itMastID) + "'";
			}

			return strCondi;
		
		}

	}
}
