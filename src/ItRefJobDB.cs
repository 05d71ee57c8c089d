/*
 * Read-only queries over item reference data in ItRefJobSum, ItRefMast, ItRefDet and MandiMast,
 * each built by concatenating caller values into a text command. String arguments pass through
 * SqlText, or through SqlTextList for a comma-separated id list, before they are placed inside
 * quoted literals. Optional filters are appended to a starting condition of 1=1, so each one can
 * be added with a leading AND. Every method except getMid returns the DataSet filled on a
 * connection that is disposed when the method returns, and getMid returns one value as text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Security;


namespace DataAccess
{
    public class ItRefJobDB
    {

        public ItRefJobDB()
        {

        }

        /// <summary>
        /// Doubling each quote keeps the value inside a single-quoted SQL literal, so O'Neil
        /// becomes O''Neil. A null value passes through and concatenates as empty text, which
        /// yields ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into escaped, quoted literals for an IN clause. Each item
        /// is trimmed, and an item already wrapped in quotes loses one outer pair and has its
        /// doubled quotes undone, so that it is not escaped twice. For example, 'A', B, 'C''D'
        /// becomes 'A','B','C''D'. A comma inside a quoted value still splits it, and null gives an
        /// empty string.
        /// </summary>
        private static string SqlTextList(string values)
        {
            if (values == null) return string.Empty;
            string[] items = values.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                // The minimum length of 2 stops a lone quote character from counting as both the
                // opening and the closing quote.
                if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'')
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                items[i] = "'" + SqlText(item) + "'";
            }
            return string.Join(",", items);
        }

        # region getItmastlistByMandiMastId
        /// <summary>
        /// Returns the ItRefDet rows of one MandiMastId, filtering on R = 0 only.
        /// </summary>
        public DataSet getByMandiMastID(string mandiMastID)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT itRefDetId, itRefMastId, MandidetId, Qty, MQty, Tqty, ItRefBaseId, EntryRefId,WorkId FROM ItRefDet WHERE ItRefDet.R = 0 AND ItRefDet.MandiMastId ='" + SqlText(mandiMastID) + "'";
            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        # endregion
        #region getPendingItRefJobListAgainsLocal
        /// <summary>
        /// Lists base references that still carry a nonzero balance for a work id. The list can be
        /// narrowed to a party, and to that party's sub-account.
        /// </summary>
        public DataSet getPendingItRefJobList(string acMastId, string acSubId, string workID)
        {
            DataBase db = new DataBase();

            string condiStr = "1=1";
            if (acMastId != string.Empty && acMastId != null)
            {
                condiStr += "AND ItRefJobSum.acmastid='" + SqlText(acMastId) + "' ";
                // The sub-account test is nested inside the party branch, so a sub-account passed
                // without a party has no effect.
                if (acSubId != string.Empty && acSubId != null)
                {
                    condiStr += " AND ItRefJobSum.AcsubId='" + SqlText(acSubId) + "' ";
                }
            }


            // BaseWiseSum totals Balqty, BalMqty and BalTqty per base, rack, reference and item.
            // HAVING keeps a group when any of the three totals is nonzero, so Balqty entries of 5
            // and -5 net to 0 and the group drops out unless BalMqty or BalTqty is nonzero.
            string subSumQue = "(SELECT ItRefMastId,ItRefBaseId,ItmastId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName " +
                    "FROM ItRefJobSum " +
                    "WHERE " + condiStr + "AND ItRefJobSum.WorkId = '" + SqlText(workID) + "'" +
                    "GROUP BY ItRefBaseId,RackId,RackName,ItRefMastId,ItmastId " +
                    "HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            // Each group joins the ITREFMAST row whose id equals its ItRefBaseId, so the header
            // details describe the base reference. Name comes from the sub-account. AcMast and
            // StockBook are left joins, so a missing match leaves nulls instead of losing the row.
            // Sorted newest date first, then by track number.
            string sqlCmd = "SELECT DISTINCT BaseWiseSum.ItRefMastId,BaseWiseSum.ItmastId,BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty " +
                                    ",BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,Acmast.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName " +
                                    "FROM ITREFMAST INNER JOIN " + subSumQue + "ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFBASEID AND ITREFMAST.R = 0 LEFT JOIN ACMAST " +
                                    "ON ITREFMAST.ACSUBID = ACMAST.ACMASTID AND ACMAST.R = 0 LEFT JOIN StockBook ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";
            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

            return ds;


        }
        #endregion
        #region getAgainstListfromMaster
        /// <summary>
        /// Up to 500 ItRefJobSum rows of one party. A non-empty sub-account replaces the 1=1
        /// placeholder instead of being appended to it. There is no ORDER BY, so the database
        /// decides which rows fill the 500.
        /// </summary>
        public DataSet getAganistListByParty(string acmastID, string acsubID)
        {
            DataBase db = new DataBase();
            string condiStr = "1=1";
            if (acsubID != string.Empty && acsubID != null)
            {
                condiStr = " AcSubId='" + SqlText(acsubID) + "'";
            }

            string sqlCmd = "SELECT TOP 500 * "+
                            "from ItRefJobSum " +
                            "Where acmastid='" + SqlText(acmastID) + "' AND " + condiStr;

            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

            return ds;
        }
        #endregion

        #region getAgainstListfromMaster
        /// <summary>
        /// Lists distinct references linked to a MandiMast entry (mandi id, date, track number,
        /// party bill) that still have a nonzero balance in MandiTrackCurSum.
        /// </summary>
        public DataSet getGrnDnNoPendingList(string acMastId, string acSubId, string locId)
        {
            DataBase db = new DataBase();
            string condiStr = "1=1";
            if (acMastId != string.Empty && acMastId != null)
            {
                condiStr += "AND ItRefMast.acmastid='" + SqlText(acMastId) + "' ";
                if (acSubId != string.Empty && acSubId != null)
                {
                    condiStr += " AND ItRefMast.Acsubid='" + SqlText(acSubId) + "' ";
                }
            }
            // Location is checked apart from the party branch, so it narrows the list even when no
            // party is given.
            if (locId != string.Empty && locId != null)
            {
                condiStr += " AND ItRefMast.LocId='" + SqlText(locId) + "' ";
            }
            // One reference with several nonzero MandiTrackCurSum rows would repeat through the
            // inner join, and DISTINCT reduces it to a single row.
            string sqlCmd = "SELECT DISTINCT ItRefMast.MandiMastId, ItRefMast.dt, ItRefMast.trackNo, ItRefMast.PartyBillNo " +
                             "FROM  ItRefMast INNER JOIN MandiTrackCurSum ON ItRefMast.itRefMastId = MandiTrackCurSum.itRefMastId " +
                             "WHERE  (ItRefMast.MandiMastId IS NOT NULL) AND ItRefMast.R=0 AND ItRefMast.T=0  AND " + condiStr +
                             "AND (MandiTrackCurSum.BalQty<>0 OR MandiTrackCurSum.BalMQty<>0 OR MandiTrackCurSum.BalTqty<>0)";

            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

            return ds;
        }
        #endregion

        #region getGRNDNPendingListAgainstItmastID

        /// <summary>
        /// Sums the balances per reference, base, mandi entry, item, stock book, rack and party for
        /// the mandi entries in the list. A null or empty list leaves 1=1 on its own and covers
        /// every mandi entry.
        /// </summary>
        public DataSet getGRNDNPendingList(string mandiMastIDlist)
        {
            DataBase db = new DataBase();

            string condiStr = "1=1";
            if (!string.IsNullOrEmpty(mandiMastIDlist))
            {
                condiStr += " AND ItRefJobSum.MandiMastId IN (" + SqlTextList(mandiMastIDlist) + ")";
            }
            // The inner join keeps only ItMast rows with R = 0 and Type 2. Unit is a left join, so
            // an item without a live unit still appears with a null UnitName. There is no HAVING,
            // so groups whose sums are all zero are returned as well.
            string sqlCmd = "SELECT ItRefJobSum.ItRefMastId,ItRefJobSum.ItRefBaseId,ItRefJobSum.MandiMastId,sum(ItRefJobSum.BalQty) as BalQty,sum(ItRefJobSum.BalMQty) as BalMQty,sum(ItRefJobSum.BalTQty) as BalTQty," +
                            "ItRefJobSum.Itmastid,ItRefJobSum.StockBookId,ItRefJobSum.trackNo, ItRefJobSum.PartyBillNo, ItRefJobSum.acmastid,ItRefJobSum.AcSubid,ItRefJobSum.RackId,ItMast.Itname,ItMast.CitCode,ItMast.BasicUnitId,Unit.UnitName FROM ItRefJobSum " +
                            "INNER JOIN ItMast ON ItRefJobSum.itmastid = ItMast.ItMastID AND ItMast.R = 0 AND ItMast.Type = 2 LEFT OUTER JOIN Unit ON ItMast.BasicUnitId = Unit.UnitId AND Unit.R = 0 WHERE " + condiStr + 
                            " GROUP BY ItRefJobSum.ItRefMastId,ItRefJobSum.ItRefBaseId,ItRefJobSum.MandiMastId,ItRefJobSum.Itmastid,ItRefJobSum.StockBookId,ItRefJobSum.trackNo, ItRefJobSum.PartyBillNo," +
                            "ItRefJobSum.acmastid,ItRefJobSum.AcSubid,ItRefJobSum.RackId,ItMast.Itname,ItMast.CitCode,ItMast.BasicUnitId,Unit.UnitName";
                            


            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
            return ds;

        }
        #endregion
        #region getPendingItRefJobListByItmastID

        /// <summary>
        /// Same shape as getPendingItRefJobList, but fixed to one item and work id and grouped only
        /// by base and rack. Balances of different references under one base are therefore added
        /// together.
        /// </summary>
        public DataSet getPendingItRefJobListByItmastID(string itmastID, string workID)
        {
            DataBase db = new DataBase();
            string subSumQue =  "(SELECT ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName " +
                                "FROM ItRefJobSum " +
                                "WHERE ItRefJobSum.ItmastId ='" + SqlText(itmastID) + "'" + "AND ItRefJobSum.WorkId = '" + SqlText(workID) + "'" +
                                "GROUP BY ItRefBaseId,RackId,RackName " +
                                "HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            string sqlCmd = "SELECT BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty " +
                                       ",BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,Acmast.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName " +
                                       "FROM ITREFMAST INNER JOIN " + subSumQue + "ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFBASEID AND ITREFMAST.R = 0 LEFT JOIN ACMAST " +
                                       "ON ITREFMAST.ACSUBID = ACMAST.ACMASTID AND ACMAST.R = 0 LEFT JOIN StockBook ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";
            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

            return ds;


        }
        #endregion

        #region Gets the mid through MandiMastId
        /// <summary>
        /// Reads mid from the MandiMast row with R and T both 0. A null scalar becomes an empty
        /// string, and a database NULL also ends up empty because DBNull converts to empty text.
        /// </summary>
        public string getMid(string mandiMastID)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT mid FROM MandiMast WHERE (R = 0) AND (T = 0) AND MandiMastId = '" + SqlText(mandiMastID) + "'";
            object mid;

            using (IDbConnection oConn = db.GetConnection())
            {
                mid = db.ExecuteScalar(oConn, CommandType.Text, sqlCmd);
            }
            return mid == null ? string.Empty : mid.ToString();
        }
        #endregion

        #region getJWAganistListfromMaster
        /// <summary>
        /// Up to 500 ItRefJobSum rows of one party, joined to ItRefMastAll for the header details.
        /// Sub-account, item and location each apply only when non-empty, independently of one
        /// another. Rack and VoucherBillTypeGrp are left joins, so RackName or VcPfix is null when
        /// there is no match.
        /// </summary>
        public DataSet getJWAganistListByParty(string acmastID, string acsubID, string itMastID, string locID)
        {
            DataBase db = new DataBase();
            string condiStr = "1=1";
            if (acsubID != string.Empty && acsubID != null)
            {
                condiStr += "AND  ItRefJobSum.AcSubId='" + SqlText(acsubID) + "'"; ;
            }
            if (itMastID != string.Empty && itMastID != null)
            {
                condiStr += "AND ItRefJobSum.ItMastId='" + SqlText(itMastID) + "'";
            }
            if (locID != string.Empty && locID != null)
            {
                condiStr += "AND ItRefJobSum.LocId='" + SqlText(locID) + "'";
            }

           


            string sqlCmd = "SELECT TOP 500  ItRefMastAll.itRefMastId,ItRefMastAll.trackno,ItRefMastAll.ItRefBaseId,ItRefMastAll.acmastid, ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, ItRefJobSum.BalQty, ItRefJobSum.BalMQty,ItRefJobSum.BalTqty, ItRefJobSum.RackId ,Rack.Name AS RackName,VoucherBillTypeGrp.Pfix AS VcPfix ,ItRefJobSum.ItmastId " + 
 "FROM ItRefJobSum  INNER JOIN ItRefMastAll ON ItRefJobSum.itRefMastId = ItRefMastAll.itRefMastId  LEFT OUTER JOIN Rack ON ItRefJobSum.RackId = Rack.rackid  LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId  " + 
 "WHERE ItRefJobSum.AcMastId='" + SqlText(acmastID) + "' AND " + condiStr;

            DataSet ds;

            using (IDbConnection oConn = db.GetConnection())
            {
                ds = db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

            return ds;
        }
        #endregion
    }
}
