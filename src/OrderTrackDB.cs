/*
 * Builds SQL text for order-tracking lookups and returns each result as a DataSet from the
 * DataBase helper. The pending-list queries, except getByCondi, keep only PendingOrdListView rows
 * whose BalQty is above zero. getOrdPendingList and getOrdTrackNo share one filter built by
 * createCondition, while getOrdNoPendingList repeats the same account and sub-account rules
 * against OrderMast. Caller values are embedded as quoted literals after sqlEscape or
 * sqlEscapeList double their apostrophes. Each public method creates its own DataBase and
 * connection, so no state is shared between calls and no call order is required.
 */
using System;
using System.Data;
using System.Data.SqlClient;


using Common;

namespace DataAccess
{
    public class OrderTrackDB
    {
        public OrderTrackDB()
        { }

        #region II - FILL ORDERnList

        #region OrdnoPendingList

        public DataSet getOrdNoPendingList(string vcTypeId, string acmastId, string acsubId)
        {
            DataBase dataBase = new DataBase();
            // Start the WHERE fragment with the VcTypeId match; the full SELECT is wrapped around
            // it further down.
            string strCmd = "OrderMast.VcTypeId ='" + sqlEscape(vcTypeId) + "'";

            if (acmastId != string.Empty)
            {
                strCmd = strCmd + " AND OrderMast.AcmastId ='" + sqlEscape(acmastId) + "'";

                // With an account but no sub-account given, isHasSubAc decides: when it returns
                // true the filter still adds AcSubId ='' so only rows with an empty AcSubId match;
                // when false, AcSubId is not filtered. Example: acmastId "A1", acsubId "" and
                // isHasSubAc true gives "... AND OrderMast.AcmastId ='A1' AND OrderMast.AcSubId
                // =''".
                if ( acsubId == string.Empty)
                {
                    AccountDB accountDB = new AccountDB();
                    if(accountDB.isHasSubAc(acmastId))
                    {
                        strCmd = strCmd + " AND OrderMast.AcSubId ='" + sqlEscape(acsubId) + "'";
                    }
                }
                else
                {
                    strCmd = strCmd + " AND OrderMast.AcSubId ='" + sqlEscape(acsubId) + "'";
                }
            }

            // The fragment becomes the WHERE clause, and EXISTS keeps an order only if at least
            // one of its PendingOrdListView rows has BalQty above zero, without repeating the
            // order once per pending line.
            strCmd = "SELECT OrderMast.OrderMastId,OrderMast.BillNo,OrderMast.PartyBillNo " +
                "FROM OrderMast WHERE " + strCmd +
                " AND EXISTS (SELECT PendingOrdListView.* " +
                "FROM  PendingOrdListView WHERE OrderMast.OrderMastId = PendingOrdListView.OrderMastId " +
                " AND PendingOrdListView.BalQty > 0)";

            // The connection is disposed when the using block exits, after ExecuteDataset has
            // produced the returned DataSet.
            using(IDbConnection connection = dataBase.GetConnection())
            {
                return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
            }
        }

        #endregion OrdnoPendingList

        #region OrderPendingList

        /// <summary>
        /// Returns pending lines with item name and code, unit name and batch number. Item is an
        /// inner join, so a line whose item is absent or has R other than 0 is dropped; Unit and
        /// ItBatchMast are outer joins, so a missing unit or batch only leaves those columns null.
        /// </summary>
        public DataSet getOrdPendingList(string vctypeID, string orderMastIDlist, string acmastID, string acSubID, string itMastID)
        {
            DataBase dataBase = new DataBase();

            // An empty orderMastID makes createCondition skip its single-order test; this method
            // filters by a list of orders instead.
            string strCondi = createCondition(vctypeID, string.Empty, acmastID, acSubID, itMastID);
        
            if (orderMastIDlist != string.Empty)
            {
                // orderMastIDlist is comma-separated, e.g. "O1, O2" becomes IN ('O1','O2').
                strCondi = strCondi + " AND pendingOrdlistview.OrderMastId IN ('" + sqlEscapeList(orderMastIDlist) + "')";
            }

            string strCmd;

            strCmd = "SELECT PendingOrdListView.OrdtrackMastId, "+
                     "PendingOrdListView.OrderMastId, PendingOrdListView.BalQty,PendingOrdListView.itmastid, "+
                     "PendingOrdListView.unitIdtoCovert, PendingOrdListView.ItBatchMastId, PendingOrdListView.TrackNo,"+
                     "PendingOrdListView.PartyBillNo, Item.ItName, Item.CitCode ,"+
                     "Unit.UnitName , ItBatchMast.BatchNo " +
                     "FROM PendingOrdListView " +
					 "INNER JOIN Item ON PendingOrdListView.itmastid = Item.ItMastID AND Item.R=0 "+ 
					 "LEFT OUTER JOIN Unit ON PendingOrdListView.UnitIdtoCovert = Unit.UnitId AND Unit.R = 0 " +
					 "LEFT OUTER JOIN ItBatchmast ON PendingOrdListView.ItBatchMastId = ItBatchMast.ItBatchMastId AND ItBatchMast.R = 0 " +
                     "WHERE PendingOrdListView.BalQty > 0 AND " + strCondi;

            using (IDbConnection connection = dataBase.GetConnection())
            {
                return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
            }
        }

        #endregion OrderPendingList

        #region OrdTrackNolist

        /// <summary>
        /// Uses the same filter as getOrdPendingList but returns only track number, party bill
        /// number and balance, with no joins.
        /// </summary>
        public DataSet getOrdTrackNo(string vcTypeID, string acmastID, string acSubID, string itMastID, string orderMastIDList)
        {
            DataBase dataBase = new DataBase();
            string strCondi = createCondition(vcTypeID, string.Empty, acmastID, acSubID, itMastID);

            string strCmd = "SELECT pendingOrdlistview.OrdTrackMastId,pendingOrdlistview.trackno,pendingOrdlistview.partybillno, pendingOrdlistview.balqty " 
						+ "FROM pendingOrdlistview "
						+ "WHERE balqty > 0 AND " + strCondi;

			// The base query ends in its WHERE clause, so the IN test appended here extends that
			// clause.
			if(orderMastIDList != string.Empty)
			{
				strCmd = strCmd + " AND pendingOrdlistview.OrderMastId IN ('" + sqlEscapeList(orderMastIDList) + "')";
			}
			using(IDbConnection connection = dataBase.GetConnection())
			{
				return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
			}
        }

		/// <summary>
		/// Applies no BalQty or R filter, so every OrdtrackDet row for the bill detail is returned
		/// with its OrdtrackMast numbers.
		/// </summary>
		public DataSet getOrdTrackNoByBillDetId(string billDetID) // OrdTrackDet of Bill that is getting modified
		{
			DataBase dataBase = new DataBase();

			string strCmd = "SELECT OrdtrackDet.ordTrackMastId,OrdtrackMast.PartyBillNo,OrdtrackMast.TrackNo "
				+ " FROM OrdtrackDet INNER JOIN OrdtrackMast ON OrdtrackDet.ordTrackMastId = OrdtrackMast.OrdtrackMastId "
				+ " WHERE OrdtrackDet.BilldetId ='" + sqlEscape(billDetID) + "'";

			using(IDbConnection connection = dataBase.GetConnection())
			{
				return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
			}
		}
        #endregion OrdTrackNolist

        #region OrderPendingList

        /// <summary>
        /// dCondi is placed after WHERE exactly as given, so it must be a complete condition on
        /// PendingOrdListView columns; no BalQty test is added here.
        /// </summary>
        public DataSet getByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();

            string strCmd;

            strCmd = "SELECT PendingOrdListView.OrdtrackMastId,PendingOrdListView.BalQty,PendingOrdListView.unitIdtoCovert,PendingOrdListView.ItBatchMastId "
                + "FROM PendingOrdListView "
                + " WHERE " + dCondi;


            using(IDbConnection connection = dataBase.GetConnection())
            {
                return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
            }
        }

        #endregion OrderPendingList

        #endregion II - FILL ORDERnList

        #region III - BUSINESS LOGIC

        #region OrderTrackDet

        /// <summary>
        /// Returns only OrdtrackDet rows with R = 0 for the given bill master.
        /// </summary>
        public DataSet getByBillMastID(string billmastID)
        {
            DataBase dataBase = new DataBase();

            string strCmd = " SELECT OrdtrackDet.ordTrackMastId, OrdtrackDet.BilldetId, OrdtrackDet.Qty " +
                "FROM OrdtrackDet WHERE (OrdtrackDet.R = 0) AND OrdtrackDet.BillMastId = '" + sqlEscape(billmastID) + "'";

            using(IDbConnection connection = dataBase.GetConnection())
            {
                return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
            }
        }

        #endregion OrderTrackDet

        #region OrderTrackMast

        /// <summary>
        /// Returns the account, sub-account, unit and batch of one OrdtrackMast row, only when its
        /// R is 0.
        /// </summary>
        public DataSet getByOrderTrackMastID(string ordTrackMastID)
        {
            DataBase dataBase = new DataBase();

            string strCmd = "SELECT OrdtrackMast.acmastid,OrdtrackMast.AcSubId, OrdtrackMast.UnitId,OrdtrackMast.ItBatchMastId " +
                "FROM OrdtrackMast WHERE (OrdtrackMast.R = 0) AND OrdtrackMast.OrdtrackMastId = '" + sqlEscape(ordTrackMastID) + "'";

            using(IDbConnection connection = dataBase.GetConnection())
            {
                return (dataBase.ExecuteDataset(connection, CommandType.Text, strCmd));
            }
        }

        #endregion OrderTrackMast

        #endregion III - BUSINESS LOGIC

        #region XI -  SUPPORT ROUTINES

        /// <summary>
        /// VcTypeId is always matched; each other argument adds an AND test only when it is not
        /// empty. Example: ("V1", "", "A1", "S1", "") gives "VcTypeId ='V1' AND AcmastId ='A1' AND
        /// AcSubId ='S1'" on PendingOrdListView.
        /// </summary>
        private string createCondition(string vctypeID, string orderMastID, string acmastID, string acSubID, string itMastID)
        {
            string strCondi = "PendingOrdListView.VcTypeId ='" + sqlEscape(vctypeID) + "'";
            
            if(orderMastID != string.Empty)
            {
                strCondi = strCondi + " AND PendingOrdListView.OrderMastId ='" + sqlEscape(orderMastID) + "'";
            }

            if (acmastID != string.Empty)
            {
                strCondi = strCondi + " AND PendingOrdListView.AcmastId ='" + sqlEscape(acmastID) + "'";

                // Same sub-account rule as getOrdNoPendingList: an empty acSubID adds AcSubId =''
                // only when isHasSubAc returns true.
                if (acSubID == string.Empty)
                {
                    AccountDB accountDB = new AccountDB();
                    if (accountDB.isHasSubAc(acmastID))
                    {
                        strCondi = strCondi + " AND PendingOrdListView.AcSubId ='" + sqlEscape(acSubID) + "'";
                    }
                }
                else
                {
                    strCondi = strCondi + " AND PendingOrdListView.AcSubId ='" + sqlEscape(acSubID) + "'";
                }
            }

            if(itMastID != string.Empty)
            {
                strCondi = strCondi + " AND PendingOrdListView.ItmastId ='" + sqlEscape(itMastID) + "'";
            }

            return(strCondi);
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside its quoted literal, e.g. O'Neil
        /// becomes O''Neil; null is returned as null, which string concatenation then treats as
        /// empty.
        /// </summary>
        private static string sqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the ids joined by "','", leaving the outer quotes and parentheses to the caller.
        /// </summary>
        private static string sqlEscapeList(string idList)
        {
            string[] ids = idList.Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                // Trim removes spaces and apostrophes from both ends, so " 'b' " becomes b before
                // escaping; apostrophes inside an id are kept and doubled.
                ids[i] = sqlEscape(ids[i].Trim(' ', '\''));
            }
            // Example: "a, 'b' ,c" gives a','b','c, which the caller wraps as ('a','b','c').
            return string.Join("','", ids);
        }

        #endregion XI -  SUPPORT ROUTINES
    }
}
