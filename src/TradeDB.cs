/*
 * Saves a bill (Billmast) and its linked rows within a transaction the caller owns, and answers
 * read queries about bills, their lines, references and history. post runs a fixed sequence on one
 * dataset: track the update, number new bills, copy TNO to child tables, check manual numbers,
 * copy the bill number into goods, account and item reference rows, set the log text, then write;
 * it never commits. Each read opens its own connection. Most quote values through sqlText or
 * sqlTextList, two use DataBase.inList, and several splice caller conditions straight into WHERE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
	public class TradeDB
	{
		public TradeDB()
		{
		}

		private static string sqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Expects ids already joined by "','" for use inside IN ('...'). Each piece is escaped on
		/// its own so the separators survive. Example: "A1','O'K" splits into A1 and O'K and
		/// becomes "A1','O''K", so the query reads IN ('A1','O''K'). Null returns null.
		/// </summary>
		private static string sqlTextList(string value)
		{
			if (value == null) return null;
			string[] parts = value.Split(new string[] { "','" }, StringSplitOptions.None);
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = sqlText(parts[i]);
			}
			return string.Join("','", parts);
		}

		/// <summary>
		/// Uses the caller's transaction and DataBase and does not commit. The steps depend on
		/// their order: the number is built before it is validated, and validated before it is
		/// copied into child rows and the log. Any failure, including a duplicate manual number, is
		/// rethrown as DALException with " [Updatefailure]" appended.
		/// </summary>
		public bool post(TradeDS ds,EntryEnum entry,IDbTransaction tran,DataBase dataBase)
		{
            try
            {
                dataBase.TrackUpdate(ds, entry, tran, "Billmast",
                    "BillmastId");

                if (entry == EntryEnum.New)
                {
                    replanceNewNo(ds, tran, dataBase);
                }

                replanceTranNoToOthers(ds);

                if (validateNumber(ds, tran, dataBase) == false)
                {
                    // validateNumber returns false only for a manually numbered bill rejected by
                    // NomastDB.validateMannualNo.
                    throw new Exception("Duplicate Number");
                }

                updateNewNo(ds, tran, dataBase);

                // Billmast and LogMast must each have a first row.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                dataBase.UpdateDataset(ds, entry, tran, "Billmast",
                    "BillmastId");
                return true;
            }
            catch (Exception ex)
            {
                throw new Common.DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
		}

		/// <summary>
		/// Stamps every live row of ItRefMast, LogMast and GoodsMast with the first Billmast row's
		/// TNO. Deleted rows are skipped because touching their fields throws
		/// DeletedRowInaccessibleException.
		/// </summary>
		private void replanceTranNoToOthers(TradeDS ds)
		{
			foreach(DataRow dr in ds.Tables["ItRefMast"].Rows)
			{
				if (dr.RowState == DataRowState.Deleted) continue;
				dr["TNO"]=ds.Tables["Billmast"].Rows[0]["TNO"];
			}

			foreach(DataRow dr in ds.Tables["LogMast"].Rows)
			{
				if (dr.RowState == DataRowState.Deleted) continue;
				dr["TNO"]=ds.Tables["Billmast"].Rows[0]["TNO"];
			}

			foreach(DataRow dr in ds.Tables["GoodsMast"].Rows)
			{
				if (dr.RowState == DataRowState.Deleted) continue;
				dr["TNO"]=ds.Tables["Billmast"].Rows[0]["TNO"];
			}
		}

		public void fillByID(TradeDS ds,string billmastID)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			using(dbConn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds,dbConn,"BillmastId",billmastID);
			}
		}

		/// <summary>
		/// Only the first BillMast row is numbered. When NoEntryType is "0", it asks NomastDB for
		/// the next number within the caller's transaction, passing the LocDB prefixes for the
		/// location and the section. It then stores the returned number with its prefix, voucher
		/// number and suffix. Any other value keeps the user's parts and joins them trimmed: Pfix
		/// "S/ ", Vcno " 12" and Sfix "/A" give BillNo "S/12/A".
		/// </summary>
		private void replanceNewNo(TradeDS ds,IDbTransaction tran,DataBase dataBase)
		{
			DataRow dr = ds.Tables["BillMast"].Rows[0];

            LocDB locDB = new LocDB();
            string locPfix = locDB.getBrPfix(dr["LOCID"].ToString());
            string secPfix = locDB.getBrPfix(dr["SECID"].ToString());

			if (dr["NoEntryType"].ToString() == "0")
			{
                string nomastid = dr["NoMastId"].ToString();
                string locid = dr["LocId"].ToString();
                string secid = dr["SecId"].ToString();

				// The date is parsed from the column's string form with DateTime.Parse, so it
				// follows the current culture.
				DateTime dt=System.DateTime.Parse (dr["dt"].ToString());

				NomastDB nomastDB=new NomastDB();

                Common.Model.Number _number = nomastDB.newBillNo(nomastid, locid, secid, locPfix, secPfix, dt, tran, dataBase);

                dr["BillNo"] = _number.no;
                dr["Pfix"] = _number.pPfix;
                dr["Vcno"] = _number.vcNo;
                dr["Sfix"] = _number.sPfix;
			}
			else
			{
                dr["BillNo"] = dr["Pfix"].ToString().Trim() + dr["Vcno"].ToString().Trim() + dr["Sfix"].ToString().Trim();
			}
		}

		/// <summary>
		/// Copies the bill number and its three parts to each live GoodsMast row. It also copies
		/// the bill number into RefNo of each live AcRefMast row and into ItRefMast trackno.
		/// Deleted rows are skipped since their fields cannot be accessed.
		/// </summary>
		private void updateNewNo(TradeDS ds,IDbTransaction tran,DataBase dataBase)
		{
			int i=0;

			while (i<ds.Tables["GoodsMast"].Rows.Count)
			{
				if (ds.Tables["GoodsMast"].Rows[i].RowState!=DataRowState.Deleted)
				{
					ds.Tables["GoodsMast"].Rows[i]["BillNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                    ds.Tables["GoodsMast"].Rows[i]["Pfix"] = ds.Tables["Billmast"].Rows[0]["Pfix"];
                    ds.Tables["GoodsMast"].Rows[i]["Vcno"] = ds.Tables["Billmast"].Rows[0]["Vcno"];
                    ds.Tables["GoodsMast"].Rows[i]["Sfix"] = ds.Tables["Billmast"].Rows[0]["Sfix"];
				}
				i++;
			}

			if (ds.Tables["AcRefMast"].Rows.Count!=0)
			{
				i=0;

				while (i<ds.Tables["AcRefMast"].Rows.Count)
				{
					if (ds.Tables["AcRefMast"].Rows[i].RowState!=DataRowState.Deleted)
					{
						ds.Tables["AcRefMast"].Rows[i]["RefNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
					}
					i++;
				}
			}

			i=0;

			while (i<ds.Tables["ItRefMast"].Rows.Count)
			{
				if (ds.Tables["ItRefMast"].Rows[i].RowState!=DataRowState.Deleted)
				{
					// An ItRefMast row keeps its own trackno only when RefType is "1" and trackno
					// is neither DBNull nor empty; every other live row gets the bill number.
					// "ItRefmast" reaches the same table through the case-insensitive table
					// lookup.
					if (ds.Tables["ItRefMast"].Rows[i]["RefType"].ToString()=="1"
						&& ds.Tables["ItRefmast"].Rows[i]["trackno"] != System.DBNull.Value
						&& ds.Tables["ItRefmast"].Rows[i]["trackno"].ToString()!=string.Empty
						&& ds.Tables["ItRefmast"].Rows[i]["trackno"].ToString()!="")
					{
					}
					else
					{
						ds.Tables["ItRefMast"].Rows[i]["trackno"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Auto-numbered bills (NoEntryType "0") pass without a check. Manual ones are checked by
		/// NomastDB against the BillNo and Dt columns of Billmast inside the caller's transaction.
		/// </summary>
		private bool validateNumber(TradeDS ds, IDbTransaction tran, DataBase dataBase)
		{
			bool flag = true;

			if (ds.Tables["Billmast"].Rows[0]["NoEntryType"].ToString()!="0")
			{
				NomastDB nomastDB=new NomastDB();
				flag=nomastDB.validateMannualNo(ds.Tables["Billmast"].Rows[0],
				   ds.Tables["Billmast"],"BillNo","Dt",tran, dataBase);
			}
			return flag;
		}
		
		/// <summary>
		/// Matches the given ids against ItRefDet.EntryRefId. DataBase.inList turns the list into
		/// the IN text and collects the values, which are passed with the command.
		/// </summary>
		public DataSet getEntryRefIdListByItRefmastIdList(string itRefMastIdList)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			List<object> values = new List<object>();
            string sqlCommand = "SELECT itRefDetId, EntryRefId, ItRefBaseId, itRefMastId FROM ItRefDet WHERE ItRefDet.R = 0 AND ItRefDet.EntryRefId IN(" + DataBase.inList(itRefMastIdList, values) + ")";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,sqlCommand,values.ToArray());
			}
		}
		
		public int getReccountByItRefMastId(string strItRefMastIdList)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			List<object> values = new List<object>();

			string sqlCommand  = "SELECT COUNT(ItRefDet.ItRefMastId) AS totcntRec " 
				+ " FROM ItRefDet "
				+ " WHERE ItRefDet.R = 0 AND " 
				+ " ItRefDet.ItRefMastId IN (" + DataBase.inList(strItRefMastIdList, values) + ")";

			using(dbConn = dataBase.GetConnection())
			{
				// A null scalar counts as 0. Otherwise the COUNT result is parsed from its string
				// form.
				object obj = dataBase.ExecuteScalar(dbConn,null,sqlCommand,values.ToArray());
				return (obj == null)? 0 : int.Parse(obj.ToString());
			}
		}

		/// <summary>
		/// dCondi is inserted as raw SQL after "Billmast.R = 0 AND" and must be a complete
		/// condition. The inner join on Narration drops bills without a live narration row. The
		/// outer joins keep bills that lack address, account or party rows and leave those columns
		/// null. Rows come in descending TNO order.
		/// </summary>
		public DataSet getTradeListByCondi(string dCondi)
		{
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = "SELECT Billmast.BillmastId, Billmast.BillNo,Billmast.VcNo,Billmast.Dt, Billmast.TotDr,partyaccount.Account as PartyAcno,Billmast.SecId,Billmast.LocId,Billmast.TotCr, Billmast.VcTypeSubId,"
				+ "BillAdd.PartyBillNo, BillAdd.PartyDt, BillAdd.Name,BillAdd.Add1,BillAdd.Add2,BillAdd.Add3,BillAdd.Post,BillAdd.PinCode,BillAdd.TinNo,Account.Account,Account.Pfix,Narration.Narration"
				+ " FROM "
				+ " Billmast"
				+ " LEFT OUTER JOIN BillAdd ON Billmast.BillmastId = BillAdd.BillmastId"
				+ " AND BillAdd.R=0"
				+ " LEFT OUTER JOIN Account ON Billmast.AcmastId = Account.Acmastid"
				+ " INNER JOIN Narration ON Billmast.BillmastId = Narration.BillmastId and Narration.R = 0 "
                + " left Join acmast partyaccount on billmast.acsubid = partyaccount.acmastid"
				+ " WHERE Billmast.R = 0 "
				+ " AND " + dCondi
				+ " ORDER BY Billmast.TNO DESC";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getentityproperty (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = "SELECT Billmast.VcTypeId, Billmast.VcTypeSubId ,Billmast.mid "
				+ " FROM Billmast"
                + " WHERE Billmast.R = 0 AND Billmast.BillmastId ='" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset (dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

        /// <summary>
        /// Unlike getentityproperty, this also requires T = 0. A null scalar gives an empty string.
        /// </summary>
        public string getMid(string billMastID)
        {
            DataBase dataBase = new DataBase();
            IDbConnection dbConn;
            string sqlCommand = "SELECT mid FROM BillMast "
                + "WHERE (R = 0) AND (T = 0) AND BillMastId = '" + sqlText(billMastID) + "'";

            using (dbConn = dataBase.GetConnection())
            {
                object obj = dataBase.ExecuteScalar(dbConn, System.Data.CommandType.Text, sqlCommand);
                return (obj == null) ? string.Empty : obj.ToString();
            }
        }

		public DataSet getItemnNoValueListByBillmastId (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
            string sqlCommand = " SELECT BillDet.ItmastId, ItMast.ItName, ItMast.CitCode " 
                + " FROM BillDet "
                + "INNER JOIN ItMast ON BillDet.ItmastId = ItMast.ItMastID "
                + " WHERE BillDet.R = 0 AND Itmast.R = 0 AND Itmast.T = 0 "
                + " AND BillDet.BillMastId = '" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn, System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getUnitListByBillmastId (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = "SELECT BillDet.BillDetId,BillDet.UnitId,Unit.UnitName "
				+ "FROM BillDet "
				+ "INNER JOIN Unit " 
				+ " ON BillDet.UnitId = Unit.UnitId "
				+ "WHERE Unit.T = 0 AND Unit.R = 0 AND BillDet.R = 0 " 
				+ " AND BillDet.BillmastId ='" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset (dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DateTime getBillDt (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = "SELECT Dt FROM "
				+ " Billmast "
				+ "WHERE R = 0 AND Billmastid ='" + sqlText(billmastID) + "'";

			DateTime billDt;

			using(dbConn = dataBase.GetConnection())
			{
				// A matching row is expected, since the scalar goes through ToString and
				// DateTime.Parse with no null check.
				billDt = System.DateTime.Parse  (dataBase.ExecuteScalar(dbConn,System.Data.CommandType.Text,sqlCommand).ToString ());
			}
			return billDt;
		}

		public DataSet getBatchNoListByBillmastId (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = "SELECT BillDet.BillDetId,BillDet.ItSubId,ItSub.BatchNo,BillDet.ItmastId "
				+ "FROM BillDet " 
				+ "INNER JOIN ItSub "
				+ " ON BillDet.ItSubId = ItSub.ItSubId "
				+ "WHERE ItSub.T = 0 AND ItSub.R = 0 AND BillDet.R = 0 "
				+ " AND BillDet.BillmastId ='" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getAcSubNoListByBillmstId (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
            string sqlCommand = " SELECT  BillDet.AcSubId, AcMast.Account , BillDet.AcHeadId FROM BillDet "
				+ "INNER JOIN Acmast "
				+ "ON BillDet.AcSubId = AcMast.AcMastId "
				+ "WHERE Acmast.T = 0 AND Acmast.R = 0 AND BillDet.R = 0 "
				+ "AND Billdet.BillMastId = '" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getAcRefDetListByAcRefMastId (string acRefMastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = "SELECT AcRefDet.AcRefDetId FROM AcRefDet"
				+ " WHERE (AcRefDet.R = 0) AND AcRefDet.AcRefMastid = '" + sqlText(acRefMastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getBillOrderNoByBillmastID (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			// Neither BillOrder nor OrderMast is filtered on R or T.
			string sqlCommand = "SELECT BillOrder.OrderMastId, OrderMast.PartyBillNo, OrderMast.BillNo " 
				+ " FROM\t"
				+ "BillOrder INNER JOIN OrderMast "
				+ "ON BillOrder.OrderMastId = OrderMast.OrderMastId "
				+ " WHERE BillOrder.BillmastId ='" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getBillGRNDNNoByBillmastID (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			// Only BillGoods is filtered on R. The left join keeps goods notes that have no
			// GoodsAdd row, with PartyBillNo null.
			string sqlCommand = "SELECT BillGoods.GoodsMastId, GoodsMast.BillNo, GoodsAdd.PartyBillNo " 
				+ "FROM BillGoods" 
				+ " INNER JOIN GoodsMast ON BillGoods.GoodsMastId = GoodsMast.GoodsMastId" 
				+ " LEFT OUTER JOIN GoodsAdd ON BillGoods.GoodsMastId = GoodsAdd.GoodsMastId" 
				+ " WHERE BillGoods.R = 0 AND BillGoods.BillmastId = '" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public DataSet getBillDetListByBillmastID (string billmastID)
		{ 
			DataBase dataBase=new DataBase();
			IDbConnection dbConn;
			string sqlCommand = " SELECT BillDet.BillDetId,BillDet.Qty FROM BillDet WHERE (BillDet.R = 0) AND BillDet.BillmastId = '" + sqlText(billmastID) + "'";

			using(dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		public string getByBillNo(string billNo)
		{
			DataBase dataBase=new DataBase();
			string reStr;
			string sqlCommand = " SELECT Billmast.BillmastId FROM Billmast " 
				+ " WHERE " 
				+ " BillMast.R = 0 AND Billmast.T = 0 "
				+ "AND Billmast.BillNo = '" + sqlText(billNo) + "'";

			using(IDbConnection dbConn = dataBase.GetConnection())
			{
				// The cast yields null when the scalar is null, so a bill number with no live bill
				// returns null.
				reStr = (string)dataBase.ExecuteScalar(dbConn,System.Data.CommandType.Text,sqlCommand);
			}

			return reStr;
		}

		public DataSet getBillDetailByID(string billmastID)
		{
			DataBase dataBase=new DataBase();
			DataSet ds=new DataSet();
			IDbConnection dbConn;
            // The left joins act as inner joins here, because the WHERE tests on billdet, unit and
            // itmast columns reject rows where those are null. So a bill with no live detail lines
            // returns nothing. Rows are grouped per bill in slno order.
            string sqlCommand = "select billmast.billmastid,billdet.billdetid,billdet.rate,BillDet.StdRate,billdet.amount,billdet.discount,billdet.disrate,billdet.qty,billdet.sdrate,billdet.sd ,BillDet.EdRate,BillDet.EdAmount,BillDet.CessRate,BillDet.CessAmt,BillDet.OtherAmt,billdet.TaxRate,billdet.Tax,billdet.remark,itmast.itname,itmast.citcode,unit.unitname from billmast left join billdet on billmast.billmastid=billdet.billmastid left join unit on unit.unitid=billdet.unitid  left join itmast on billdet.itmastid=itmast.itmastid where billmast.T=0 and billmast.R=0 and billdet.T=0 and billdet.R=0 and unit.T=0 and unit.R=0 and itmast.T=0 and itmast.R=0 and Billmast.BillmastId in ('" + sqlTextList(billmastID) + "') order by billdet.billmastid, billdet.slno ";

			using(dbConn = dataBase.GetConnection())
			{
				ds = dataBase.ExecuteDataset (dbConn,System.Data.CommandType.Text,sqlCommand);
			}
			return ds;
		}

		public DataSet getByBillMastID(string billMastID)
		{
			DataBase dataBase=new DataBase();
			DataSet ds;
			string sqlCommand = " SELECT Billmast.BillmastId FROM Billmast " 
				+ " WHERE " 
				+ " BillMast.R = 0 AND Billmast.T = 0 "
				+ "AND Billmast.billmastid in ('" + sqlTextList(billMastID) + "')";

			using(IDbConnection dbConn = dataBase.GetConnection())
			{
				ds= dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}

			return ds;
		}

		public DataSet showHistory(string dCondi)
		{
			DataBase dataBase=new DataBase();
			DataSet ds;
			// Returns at most 20 detail lines, latest bill date first. dCondi is followed directly
			// by ORDER BY with no space, so the caller's text must end in whitespace.
			string sqlCommand = "SELECT TOP 20 billmast.billmastid,BILLMAST.DT,BILLMAST.BILLNO,billdet.qty,billdet.mqty,billdet.tqty,billdet.amount,billdet.discount as discount,billdet.rate,billdet.tax from billmast INNER JOIN billdet ON billmast.billmastid = billdet.billmastid AND billdet.r = 0  WHERE Billmast.T = 0 AND Billmast.R = 0 AND " + dCondi + "ORDER BY billmast.DT DESC ";

			using(IDbConnection dbConn = dataBase.GetConnection())
			{
				ds= dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}

			return ds;
		}

		/// <summary>
		/// "#ALL" in strLocID or strSecID drops that filter. pCondi starts as "1=1" so that each
		/// added clause can begin with AND. Example: strLocID "L1" and strSecID "#ALL" give "1=1
		/// AND Billmast.LOCID ='L1'".
		/// </summary>
		public DataSet getTradeTranList(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString)
		{
			DataBase dataBase=new DataBase();
			string pCondi="1=1";

			if (strLocID != "#ALL")
			{
				pCondi = pCondi + " AND Billmast.LOCID ='" + sqlText(strLocID) + "'";
			}

			if (strSecID != "#ALL")
			{
				pCondi = pCondi + " AND Billmast.SECID ='" + sqlText(strSecID) + "'";
			}

			// GoodsmastId is an empty string column, since no goods table is joined. Every join is
			// inner, so a line appears only when its account, address, narration, number series,
			// item and voucher type rows all exist. Dates are compared as quoted strings,
			// inclusive at both ends, so fromDate and toDate must be in a form the database reads
			// as a date.
			string sqlCommand = "SELECT Billmast.BillmastId,'' As GoodsmastId, Billmast.Dt, Billmast.BillNo, Billmast.RefNo, "
				+ "Billmast.VcTypeSubId,Billmast.AcmastId,Billmast.AcSubId, "
				+ "BillDet.ItmastId,BillDet.Rate, BillDet.Amount,BillDet.Qty, "
				+ "BillDet.MQty, BillDet.Tqty, BillDet.PurchQty,BillDet.MPurchQty,BillDet.TPurchQty,BillDet.SalesQty,BillDet.MSalesQty,BillDet.TSalesQty,"
				+ "ItAll.ItName, "
				+ "ItAll.UnitName, Account.Account,"
				+ "Account.Pfix As AcPfix,"
				+ "BillAdd.Name, BillAdd.PartyBillNo, BillAdd.PartyDt,"
				+ "NoMast.Abrv,"
				+ "VoucherBillType.Pfix As VcSubTypePfix,"
				+ "Narration.Narration As Remark"
				+ " FROM Billmast" 
				+ " INNER JOIN BillDet ON Billmast.BillmastId = BillDet.BillMastId" 
				+ " AND BillDet.R = 0"
				+ " INNER JOIN Account ON Billmast.AcmastID = Account.AcMastId AND Account.R = 0" 
				+ " INNER JOIN BillAdd ON Billmast.BillmastId = BillAdd.BillMastId AND BillAdd.R = 0"
				+ " INNER JOIN Narration ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0"
				+ " INNER JOIN NoMast ON Billmast.NoMastId = NoMast.NoMastId AND Nomast.R = 0"
				+ " INNER JOIN ItAll ON BillDet.ItmastId = ItAll.ItMastID"
				+ " INNER JOIN VoucherBillType ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId"
				+ " WHERE Billmast.T = 0 AND Billmast.R = 0 AND "
				+ condiString + " AND "
				+ pCondi
				+ " AND BILLMAST.DT >='" + sqlText(fromDate) +"'"
				+ " AND BILLMAST.DT <='" + sqlText(toDate) + "'"
				+"ORDER BY BILLMAST.VCTYPESUBID,BILLMAST.DT,BILLMAST.PFIX,BILLMAST.VCNO,BILLMAST.SFIX";

			using(IDbConnection dbConn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(dbConn,System.Data.CommandType.Text,sqlCommand);
			}
		}

		/// <summary>
		/// Adds the single top row to the caller's DataSet as table "xx". The ordering puts the
		/// lowest ItMastId first and, within it, the latest BillDet.Dt, so the row is the latest
		/// line of the first item matching condi. condi must end in whitespace, since ORDER BY
		/// follows it directly.
		/// </summary>
		public void fillLastTran(DataSet ds, string condi)
		{
			DataBase dataBase=new DataBase();

			string strSql = "SELECT  TOP 1 Billmast.Dt, Billmast.BillNo, BillDet.Qty, BillDet.MQty, BillDet.Tqty,BillDet.Rate,BillDet.Amount,Billmast.BillmastId,Billmast.mid, " 
					+ "Account.Account, AcSub.Name ,VoucherBillTypeGrp.Pfix As VcPfix"
					+ " FROM Billmast INNER JOIN BillDet ON Billmast.BillmastId = BillDet.BillMastId AND BillDet.R = 0 "
					+ "LEFT OUTER JOIN AcSub ON Billmast.AcSubId = AcSub.AcMastId "
					+ "LEFT OUTER JOIN Account ON Billmast.AcmastId = Account.AcMastId "
					+ "LEFT OUTER JOIN VoucherBillTypeGrp ON Billmast.VctypeId = VoucherBillTypeGrp.VoucherbilltypeId "
					+ "WHERE Billmast.R = 0 AND Billmast.T = 0 AND " 
					+ condi
					+ "ORDER BY BillDet.ItMastId,BillDet.Dt DESC,BillDet.BillmastId,BillDet.Slno";

			using(IDbConnection dbConn = dataBase.GetConnection())
			{
				dataBase.FillDataset (dbConn,CommandType.Text,strSql,ds,new string[] { "xx" });
			}
		}
	}
}
