/*
 * Builds SELECT statements by string concatenation and runs them through DataBase to read item
 * reference balances, details and headers, returning DataSets or a single track number. Each query
 * method follows the same path: create a DataBase, assemble one statement, open a connection from
 * GetConnection inside a using block, and return the result of ExecuteDataset (or ExecuteScalar
 * for the track number). Most string arguments pass through SqlText, which doubles single quotes
 * before the value is placed between quotes. The class has no fields, so no state is shared
 * between calls and methods can be called in any order.
 */
using System;
using System.Data.Common;
using System.Data;

namespace DataAccess
{
    public class ItRefDB
    {
        #region Constructors

        public ItRefDB()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns one row per reference master, reference base and rack whose summed balance for
        /// the item at the location is not zero, newest date first. Which balance decides "not
        /// zero" depends on the item's stock count code, so that code is read from ItmastDB before
        /// the query is built.
        /// </summary>
        public DataSet getPendingItRefList(string itmastID, string stockBookID, string locID)
        {
            DataBase db = new DataBase();
            string sumStr;

            ItmastDB itmastDB = new ItmastDB();
            string stkCnt = itmastDB.getStockCount(itmastID);

            // ToUpper makes the match case-insensitive, so "m" and "M" both choose BalMqty. Any
            // other code, including an empty string, falls to Balqty. The HAVING filter therefore
            // tests exactly one of the three sums.
            switch (stkCnt.ToUpper())            
            {

                 case "M":
                    sumStr = "SUM(BalMqty) <> 0";
                    break;
                case "T":
                    sumStr = "SUM(BalTqty) <> 0";
                    break;
                default:
                    sumStr = "SUM(Balqty) <> 0";
                    break;
            }



            // Derived table BaseWiseSum. All three balance sums are computed for every group
            // whatever the HAVING filter tests, so callers always get all three columns. The
            // parenthesis opened here is closed on the GROUP BY line, so the stock book clause has
            // to be appended between them.
            string fromStr = "(SELECT ItRefMastId,ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName " +
			"FROM ItRefAgainstCurSum WHERE ItRefAgainstCurSum.ItmastId ='" + SqlText(itmastID) + "' AND ItRefAgainstCurSum.LocId ='" + SqlText(locID) + "'" ;
            
            // criteria for stockbook
            if (stockBookID != String.Empty && stockBookID != null) fromStr += " AND stockbookid ='" + SqlText(stockBookID) + "' ";
            
            // HAVING tests only the sum chosen above. For example, with code "T", a group whose
            // BalTqty rows are 5 and -5 is dropped even if its Balqty rows sum to 3.
            fromStr += "GROUP BY ItrefmastId,ItRefBaseId,RackId,RackName HAVING " + sumStr + ") AS BaseWiseSum";

            // Joins the grouped balances back to ITREFMAST for track number, party bill number and
            // date; the inner join keeps only masters with R = 0. Account, stock book, location
            // and voucher type are left joins, so a missing lookup row leaves those columns null
            // instead of removing the balance row.
            string selectStr = "SELECT BaseWiseSum.ItRefmastId,BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty," +
                "BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,Acmast.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid," +
                "ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName,TranLoc.TranLocName, VoucherBillTypeGrp.Pfix AS VcPfix " +
                "FROM ITREFMAST INNER JOIN " + 
                fromStr +
                " ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFMASTID AND ITREFMAST.R = 0" +
                " LEFT OUTER JOIN ACMAST ON ITREFMAST.ACSUBID = ACMAST.ACMASTID AND ACMAST.R = 0" +
                " LEFT OUTER JOIN StockBook ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0" +
                " LEFT OUTER JOIN TranLoc ON ITREFMAST.LOCID = TranLoc.TranLocId" +
                " LEFT OUTER JOIN VoucherBillTypeGrp ON ITREFMAST.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId" +
                " ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";

            // ExecuteDataset returns before the using block disposes the connection, so the
            // returned DataSet is already filled. Every query method below ends the same way.
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Lists non-zero reference balances for every item matched by condistring, joined to ITALL
        /// for item code, name and unit. condistring is inserted as raw SQL right after WHERE and
        /// before the other filters. It must therefore be a complete boolean expression; an empty
        /// string would leave "WHERE  AND" in the statement.
        /// </summary>
        public DataSet getAllPendingItRefList(string asondate, string condistring, string workID, string locID)
        {
            DataBase db = new DataBase();
            // A row is kept when any one of the three balances is non-zero; for example, Balqty 0,
            // BalMqty 2, BalTqty 0 still appears. The date test uses <=, so rows dated on asondate
            // itself are included.
            string str = "SELECT ItAll.ItmastId,ItAll.CitCode,ItAll.Itname,ItAll.UnitId,ItAll.UnitName," +
                "ItRefSum.ItRefMastId,ItRefSum.ItRefBaseId,ItRefSum.Balqty,ItRefSum.BalMqty,ItRefSum.BalTqty,ItRefSum.RackId,ItRefSum.RackName " +
                "FROM ItRefSum INNER JOIN ITALL ON ItRefSum.ItmastId = ItAll.ItmastId WHERE " + condistring + " AND itrefsum.dt<='" + SqlText(asondate) + "'" +
                "AND ItRefSum.WorkId = '" + SqlText(workID) + "' AND ItRefSum.LocId ='" + SqlText(locID) + "' " +
                "AND (ItRefSum.BalQty<>0 OR ItRefSum.BalMqty<>0 OR ItRefSum.BalTqty <> 0)";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, str);
            }
        }
               
        /// <summary>
        /// Returns the detail movements of one item under one reference base in date order.
        /// Optional location and date limits are added only when their arguments are given. The
        /// refMastID argument is compared against ItRefDet.ItRefBaseId, not against a master id
        /// column.
        /// </summary>
        public DataSet getItRefListByRefMastID(string itmastID, string refMastID, string locID, string toDate)
        {
            DataBase db = new DataBase();
            // Only rows with R = 0 and T = 0 are returned, and at least one of Qty, Mqty or TQty
            // must be non-zero. Goods, bill and mandi master ids come back together, so the caller
            // can tell which document produced each movement.
            string strSQL = "SELECT ItRefDet.ItRefBaseId, ItRefDet.GoodsMastId, ItRefDet.BillMastId, ItRefDet.MandiMastId, ItRefDet.dt, ItRefDet.Rate, ItRefDet.Qty, " +
                "ItRefDet.Amount, ItRefDet.MQty, ItRefDet.Tqty, ItRefDet.PurchQty,ItRefDet.SalesQty,ItRefDet.MPurchQty,ItRefDet.MSalesQty,ItRefDet.TpurchQty, " +
                " ItRefDet.TsalesQty,  VoucherBillTypeGrp.Pfix AS VcPfix " +
                "FROM ItRefDet LEFT OUTER JOIN " +
                " VoucherBillTypeGrp ON ItRefDet.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId " +
                " WHERE ItRefDet.R = 0 AND ItRefDet.T = 0 AND ItRefDet.ItmastId ='" + SqlText(itmastID) + "'" +
                " AND ItRefDet.ItRefBaseId ='" + SqlText(refMastID) + "' AND (ItRefDet.Qty <> 0 OR ItRefDet.Mqty <> 0 OR ItRefDet.TQty <> 0 )";
            
            // Null or "#ALL" skips the location filter and returns rows from every location. Any
            // other value, including an empty string, becomes an equality filter.
            if (locID != null && locID != "#ALL")
            {
                strSQL += " AND ItRefDet.LocID ='" + SqlText(locID) + "'";
            }

            // A null or empty toDate means no upper date bound; otherwise rows dated on or before
            // toDate are kept.
            if (toDate != null && toDate != string.Empty)
            {
                strSQL += " AND ItRefDet.Dt <='" + SqlText(toDate) + "'";
            }

            // Rows sharing a date are ordered by TNO and then by Slno.
            strSQL += " ORDER BY ItRefDet.Dt,ItRefDet.TNO,ItRefDet.Slno";          

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSQL);
            }
        }
               
        /// <summary>
        /// Lists up to 500 detail rows for one party, sub-account, item, work and location that
        /// have a positive sales quantity in any of the three measures. The detail quantities are
        /// aliased BalQty, BalMQty and BalTqty, so the column names match the balance lists above
        /// apart from letter case.
        /// </summary>
        public DataSet getListByPartyAndItem(string acmastID, string acsubID, string itmastID, string workID, string locID)
        {
            DataBase db = new DataBase();
            // TOP 500 applies after ORDER BY, so the 500 rows with the newest master dates are
            // kept and older ones are cut off.
            string selectStr = "SELECT TOP 500  ItRefMastAll.ItRefMastId, ItRefMastAll.ItRefBaseId,ItRefMastAll.trackno,ItRefMastAll.acmastid, " +
                "ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, " +
                "ItRefDet.Qty AS BalQty, ItRefDet.MQty AS BalMQty, ItRefDet.Tqty AS BalTqty, ItRefDet.RackId ,Rack.Name AS RackName, " +
                "VoucherBillTypeGrp.Pfix AS VcPfix " +
                "FROM ItRefDet INNER JOIN ItRefMastAll ON ItRefDet.itRefMastId = ItRefMastAll.itRefMastId " +
                "LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackid " +
                "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VctypeId = VoucherBillTypeGrp.VoucherBillTypeId " +
                "WHERE ItRefMastAll.AcmastId ='" + SqlText(acmastID) + "' AND ItRefMastAll.AcSubId ='" + SqlText(acsubID) + "' " +
                "AND ItRefDet.ItmastId ='" + SqlText(itmastID) + "' AND ItRefDet.workId ='" + SqlText(workID) + "' AND ItRefDet.LocId ='" + SqlText(locID) + "' " +
                "AND ItRefDet.R = 0 AND (ItRefDet.SalesQty > 0 or ItRefDet.MSalesQty > 0 or ItRefDet.TsalesQty > 0) ORDER BY ItRefMastAll.DT DESC,ItRefMastAll.trackNo";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Same joins and filters as getListByPartyAndItem, except a row needs a positive purchase
        /// quantity (PurchQty, MPurchQty or TpurchQty) instead of a sales quantity. trackno comes
        /// before ItRefBaseId in the column order, which matters only to callers reading columns by
        /// position.
        /// </summary>
        public DataSet getPreturnListByPartyAndItem(string acmastID, string acsubID, string itmastID, string workID, string locID)
        {
            DataBase db = new DataBase();
            string selectStr = "SELECT TOP 500  ItRefMastAll.itRefMastId,ItRefMastAll.trackno,ItRefMastAll.ItRefBaseId,ItRefMastAll.acmastid, " +
                "ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, " +
                "ItRefDet.Qty AS BalQty, ItRefDet.MQty AS BalMQty, ItRefDet.Tqty AS BalTqty, ItRefDet.RackId ,Rack.Name AS RackName, " +
                "VoucherBillTypeGrp.Pfix AS VcPfix " +
                "FROM ItRefDet INNER JOIN ItRefMastAll ON ItRefDet.itRefMastId = ItRefMastAll.itRefMastId " +
                "LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackid " +
                "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId " +
                "WHERE ItRefMastAll.AcmastId ='" + SqlText(acmastID) + "' AND ItRefMastAll.AcSubId ='" + SqlText(acsubID) + "' " +
                "AND ItRefDet.ItmastId ='" + SqlText(itmastID) + "' AND ItRefDet.workId ='" + SqlText(workID) + "' AND ItRefDet.LocID = '" + SqlText(locID) +
                "' AND ItRefDet.R = 0 AND (ItRefDet.PurchQty > 0 or ItRefDet.MPurchQty > 0 or ItRefDet.TpurchQty > 0) ORDER BY ItRefMastAll.DT DESC,ItRefMastAll.trackNo";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Same query as getPreturnListByPartyAndItem without the party and sub-account filters. It
        /// lists purchase-side rows from every party for the item, work and location, again capped
        /// at the 500 newest.
        /// </summary>
        public DataSet getAgainstListByItem(string itmastID, string workID, string locID)
        {
            DataBase db = new DataBase();
            string selectStr = "SELECT TOP 500  ItRefMastAll.itRefMastId,ItRefMastAll.trackno,ItRefMastAll.ItRefBaseId,ItRefMastAll.acmastid, " +
                "ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, " +
                "ItRefDet.Qty AS BalQty, ItRefDet.MQty AS BalMQty, ItRefDet.Tqty AS BalTqty, ItRefDet.RackId ,Rack.Name AS RackName, VoucherBillTypeGrp.Pfix AS VcPfix " +
                "FROM ItRefDet INNER JOIN ItRefMastAll ON ItRefDet.itRefMastId = ItRefMastAll.itRefMastId " +
                "LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackid " +
                "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId " +
                "WHERE ItRefDet.ItmastId ='" + SqlText(itmastID) + "' AND ItRefDet.workId ='" + SqlText(workID) + "' AND ItRefDet.LocId ='" + SqlText(locID) +
                "' AND ItRefDet.R = 0 AND (ItRefDet.PurchQty > 0 or ItRefDet.MPurchQty > 0 or ItRefDet.TpurchQty > 0) ORDER BY ItRefMastAll.DT DESC,ItRefMastAll.trackNo";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }
             
        /// <summary>
        /// Finds the references linked to one bill detail line for an item. The master is joined on
        /// ItRefDet.EntryRefId rather than ItRefMastId, so the track and party bill number shown
        /// belong to the master EntryRefId points at. Rack.R = 0 sits inside the join condition, so
        /// a rack with another R value gives a null RackName instead of removing the row.
        /// </summary>
        public DataSet getItRefListByBillDetId(string billDetID, string itmastID)
        {
            DataBase db = new DataBase();
            string selectStr = @"SELECT  ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix                        
                                      FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId
                                      LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0
                                      LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId
                                      WHERE ItRefDet.R = 0 AND ItRefMast.R = 0
                                      AND ItRefDet.BillDetId = '" + SqlText(billDetID) + "' AND ItRefDet.ItmastId = '" + SqlText(itmastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Same query as the two-argument overload plus an ItRefDet.flag equality. flag is an int
        /// appended as a bare number without quotes or SqlText; for example, 1 adds "AND
        /// ItRefDet.flag = 1".
        /// </summary>
        public DataSet getItRefListByBillDetId(string billDetID, string itmastID, int flag)
        {
            DataBase db = new DataBase();
            string selectStr = @"SELECT  ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix                        
                                      FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId
                                      LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0
                                      LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId
                                      WHERE ItRefDet.R = 0 AND ItRefMast.R = 0
                                      AND ItRefDet.BillDetId = '" + SqlText(billDetID) + "' AND ItRefDet.ItmastId = '" + SqlText(itmastID) + "' AND ItRefDet.flag = " + flag;

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }


        /// <summary>
        /// Same lookup as getItRefListByBillDetId, keyed on GoodsDetId. It also requires T = 0 on
        /// both the detail and master rows, a test the bill-detail version does not make.
        /// </summary>
        public DataSet getItRefListByGoodsDetId(string goodsDetID, string itmastID)
        {
            DataBase db = new DataBase();
            string selectStr = @"SELECT ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix                       
                                      FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId
                                      LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0
                                      LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId
                                      WHERE ItRefDet.T = 0 AND ItRefDet.R = 0 AND ItRefMast.R = 0 AND ItRefMast.T = 0
                                      AND ItRefDet.GoodsDetId = '" + SqlText(goodsDetID) + "' AND ItRefDet.ItmastId = '" + SqlText(itmastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }


        /// <summary>
        /// Counterpart of getItRefListByGoodsDetId keyed on MandiDetId, with the same R and T
        /// filters on detail and master.
        /// </summary>
        public DataSet getItRefListByMandiDetId(string mandiDetID, string itmastID)
        {
            DataBase db = new DataBase();
            string selectStr = @"SELECT ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix                       
                                      FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId
                                      LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0
                                      LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId
                                      WHERE ItRefDet.T = 0 AND ItRefDet.R = 0 AND ItRefMast.R = 0 AND ItRefMast.T = 0
                                      AND ItRefDet.MandiDetId = '" + SqlText(mandiDetID) + "' AND ItRefDet.ItmastId = '" + SqlText(itmastID) + "'";


            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }


        /// <summary>
        /// Returns the reference detail rows attached to one bill master, selecting ids and the
        /// three quantities. Only R = 0 is tested, so rows whose T is not 0 are included.
        /// </summary>
        public DataSet getByBillMastID(string billmastID)
        {
            DataBase db = new DataBase();
            string str = "SELECT itRefDetId, itRefMastId, BilldetId, Qty, MQty, Tqty, ItRefBaseId, EntryRefId FROM ItRefDet WHERE ItRefDet.R = 0 " +
                "AND ItRefDet.BillmastId ='" + SqlText(billmastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, str);
            }
        }

        /// <summary>
        /// Same columns and R filter as getByBillMastID, BilldetId included, but the rows are
        /// selected by GoodsMastId.
        /// </summary>
        public DataSet getByGoodsMastID(string goodsMastID)
        {
            DataBase db = new DataBase();
            string str = "SELECT itRefDetId, itRefMastId, BilldetId, Qty, MQty, Tqty, ItRefBaseId, EntryRefId FROM ItRefDet WHERE ItRefDet.R = 0 " +
                "AND ItRefDet.GoodsMastId ='" + SqlText(goodsMastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, str);
            }
        }

        /// <summary>
        /// Reads every ItRefSum column for one reference master. No R or T filter is applied, so
        /// the result holds whatever ItRefSum has for that id.
        /// </summary>
        public DataSet getByItRefmastId(string itRefMastID)
        {
            DataBase db = new DataBase();
            string str = "SELECT ItRefSum.* FROM ItRefSum Where ItRefMastId = '" + SqlText(itRefMastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, str);
            }
        }

        /// <summary>
        /// Header lookup for one reference master, with its stock book name, voucher prefix and
        /// item name. StockBook is an inner join, so a master whose stockbookid has no StockBook
        /// row returns no row at all. A missing voucher type or item only leaves those columns
        /// null. No R filter is applied here.
        /// </summary>
        public DataSet getItRefMastByItRefmastId(string itRefMastID)
        {
            DataBase db = new DataBase();
            string str = "Select ItRefMast.itRefMastId,ItRefMast.ItRefBaseId,ItRefMast.trackno,ItRefMast.itmastid,ItRefMast.stockbookid,ItRefMast.AgeDt," +
                "ItRefMast.dt,ItRefMast.partyBillNo,ItRefMast.vctypeid,stockbook.Name as StockBookName,VoucherBillTypeGrp.Pfix AS VcPfix ,ItMast.ItName " +
                "from ItRefMast inner join stockbook on ItRefMast.stockbookid=stockbook.stockbookid " +
            "LEFT OUTER JOIN VoucherBillTypeGrp ON itrefmast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId " +
            "left outer join ItMast ON itrefmast.itmastId = itmast.itmastId " +
                "Where ItRefMast.ItRefMastId = '" + SqlText(itRefMastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, str);
            }
        }

        /// <summary>
        /// Returns the track number of the master with R = 0 and the given id, or an empty string
        /// when the scalar result is null or DBNull.
        /// </summary>
        public string getTrackNoByItRefmastId(string itRefMastID)
        {
            DataBase db = new DataBase();
            string str = "SELECT trackNo,ItRefMastId FROM ItRefMast Where ItRefMast.r= 0 and ItRefMastId = '" + SqlText(itRefMastID) + "'";
            string trackNo = string.Empty;

            using (IDbConnection cnn = db.GetConnection())
            {
                object objValue = db.ExecuteScalar(cnn, CommandType.Text, str);
                // Both checks are needed: DBNull stands for a null trackNo column, and null is
                // checked as well. In either case trackNo keeps its empty-string default.
                if (objValue != System.DBNull.Value && objValue != null)
                {
                    trackNo = objValue.ToString();
                }                
            }
            return trackNo;
        }

        /// <summary>
        /// Returns the stock book, account and sub-account of one master, limited to R = 0.
        /// </summary>
        public DataSet getByID(string itRefMastId)
        {
            DataBase db = new DataBase();
            string str = "SELECT stockbookid,AcmastId,AcSubId FROM ItRefMast WHERE (R = 0) AND itRefMastId = '" + SqlText(itRefMastId) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, str);
            }
        }

        /// <summary>
        /// Uses a default cap of 500 rows.
        /// </summary>
        public DataSet getListByParty(string acMastId, string acSubId)
        {
            return getListByParty(acMastId, acSubId, 500);
        }

        /// <summary>
        /// Lists the distinct track entries of one party, newest first, capped at limitList rows. A
        /// master appears only if it has a non-empty track number and at least one detail row with
        /// T = 0 and R = 0. DISTINCT collapses the repeats the detail join produces, since only
        /// master columns are selected.
        /// </summary>
        public DataSet getListByParty(string acMastId, string acSubId, int limitList)
        {
            DataBase db = new DataBase();
            string strWhereCond = string.Empty;


            strWhereCond = " ItRefMast.acmastid='" + SqlText(acMastId) + "'";

            // A null acSubId matches masters without a sub-account through IS NULL, because "=
            // NULL" would match nothing. An empty string is not treated as null and filters on
            // acsubid = ''.
            if (acSubId == null)
            {
                strWhereCond += " AND ItRefMast.acsubid IS NULL";
            }
            else
            {
                strWhereCond += " AND ItRefMast.acsubid='" + SqlText(acSubId) + "'";
            }

            // limitList is appended directly; for example, 500 gives "SELECT DISTINCT TOP 500". A
            // value of 0 returns no rows, and a negative value makes the statement invalid.
            string strSQL = "SELECT  DISTINCT TOP " + limitList + " ItRefMast.trackNo,ItRefMast.GoodsMastId,ItRefMast.BillMastId,ItRefMast.MandiMastId,ItRefMast.acmastid,"
                + "ItRefMast.Acsubid,ItRefMast.dt,ItRefMast.PartyBillNo FROM ItRefMast INNER JOIN ItRefDet ON ItRefMast.itRefMastId=ItRefDet.itRefMastId WHERE " + strWhereCond +
                " AND ItRefMast.trackNo IS NOT NULL AND ItRefMast.trackNo!='' AND ItRefDet.T=0 AND itRefDet.R=0 ORDER BY ItRefMast.dt DESC";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// Returns the reference base ids of detail rows where the column named by parentIdFeild
        /// equals parentIdValue, limited to R = 0, RefType other than 2 and flag 0. The column name
        /// is inserted as given, without SqlText or quoting, so it must be an exact ItRefDet column
        /// name such as BillMastId.
        /// </summary>
        public DataSet getByParentIdFiled(string parentIdFeild, string parentIdValue)
        {
            DataBase db = new DataBase();
            string selectStr = "SELECT ItRefBaseId FROM ItRefDet WHERE R = 0 AND RefType <> 2 AND " + parentIdFeild + "='" + SqlText(parentIdValue) + "' AND flag = 0";
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// This method will give only the items for the selected track
        /// </summary>
        public DataSet getListByPartyAndTrack(string acMastId, string acSubId, string billMastId, string goodsMastId, string mandiMastId)
        {
            // Each of the four optional ids becomes either an IS NULL test or an equality, so a
            // track is matched exactly. For example, billMastId "B1" with null goodsMastId and
            // mandiMastId matches only rows for that bill whose GoodsMastId and MandiMastId are
            // both null. An empty string is compared as '' and is not treated as null.
            DataBase db = new DataBase();
            string strWhereCond = string.Empty;


            // Party and sub-account are filtered on ItRefDet, while the acmastid and AcSubid
            // columns returned come from ItRefMast.
            strWhereCond = " ItRefDet.acmastid='" + SqlText(acMastId) + "'";

            if (acSubId == null)
            {
                strWhereCond += " AND ItRefDet.Acsubid IS NULL";
            }
            else
            {
                strWhereCond += " AND ItRefDet.Acsubid='" + SqlText(acSubId) + "'";
            }

            if (billMastId == null)
            {
                strWhereCond += " AND ItRefDet.BillMastId IS NULL";
            }
            else
            {
                strWhereCond += " AND ItRefDet.BillMastId='" + SqlText(billMastId) + "'";
            }

            if (goodsMastId == null)
            {
                strWhereCond += " AND ItRefDet.GoodsMastId IS NULL";
            }
            else
            {
                strWhereCond += " AND ItRefDet.GoodsMastId='" + SqlText(goodsMastId) + "'";
            }

            if (mandiMastId == null)
            {
                strWhereCond += " AND ItRefDet.MandiMastId IS NULL";
            }
            else
            {
                strWhereCond += " AND ItRefDet.MandiMastId='" + SqlText(mandiMastId) + "'";
            }

            // Adds no ORDER BY, so row order is whatever the database produces. EntryTQty and
            // TunitId are returned with the three quantities.
            string strSQL = "SELECT ItRefDet.itRefMastId,ItRefDet.GoodsMastId as GoodsMastId,ItRefDet.BillMastId AS BillMastId,ItRefDet.MandiMastId AS MandiMastId,ItRefMast.acmastid as acmastid,ItRefMast.AcSubid as AcSubid,ItRefDet.dt,ItRefMast.trackNo,ItRefMast.PartyBillNo,ItRefDet.Itmastid,";

            strSQL += "ItRefMast.ItRefBaseId,ItRefDet.Qty,ItRefDet.MQty,ItRefDet.Tqty,ItRefDet.EntryTQty,ItRefDet.TunitId ";

            strSQL += " FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.ItRefMastId=ItRefMast.ItRefMastId WHERE " + strWhereCond +
                " AND ItRefDet.R=0 AND ItRefDet.T=0 AND ItRefMast.R=0 AND ItRefMast.T=0";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// Returns only the ids of detail rows with R = 0 and T = 0 under one master.
        /// getAllDetRowsByItRefMastId applies the same filter and returns every column.
        /// </summary>
        public DataSet getDetRowsByItRefMastId(string itRefMastId)
        {
            DataBase db = new DataBase();
            string selectStr = "SELECT itRefDetId FROM  ItRefDet WHERE R = 0 AND T = 0 AND itRefMastId ='" + SqlText(itRefMastId) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }
        /// <summary>
        /// Same filter as getDetRowsByItRefMastId but uses SELECT *, so the returned columns follow
        /// the ItRefDet table.
        /// </summary>
        public DataSet getAllDetRowsByItRefMastId(string itRefMastId)
        {
            DataBase db = new DataBase();
            string selectStr = "SELECT * FROM  ItRefDet WHERE R = 0 AND T = 0 AND itRefMastId ='" + SqlText(itRefMastId) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Totals purchase and sales quantities in all three measures from BillSum for one item and
        /// location. Both ends of the fromDt to toDt range are included, and the period is whatever
        /// range the caller passes. With aggregates and no GROUP BY, the query always yields one
        /// row; when nothing matches, every SUM in it is null rather than 0.
        /// </summary>
        public DataSet getMonthwiseRefStock(string itmastID, string locID, string fromDt, string toDt)
        {
            DataBase db = new DataBase();
            string selectStr = "SELECT SUM(PurchQty) AS PurchQty,  SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty,SUM(MSalesQty) AS MSalesQty, " +
                "SUM(TpurchQty) AS TpurchQty, SUM(TsalesQty) AS TsalesQty  FROM  BillSum WHERE ItmastId = '" + SqlText(itmastID) + "' AND LocID ='" + SqlText(locID) +
                "'AND DT >='" + SqlText(fromDt) + "' AND DT <='" + SqlText(toDt) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Lists item id, name and code for each detail row of one bill master where both the
        /// detail and the item have R = 0 and T = 0. There is no DISTINCT, so an item with several
        /// detail rows appears once per row.
        /// </summary>
        public DataSet getItemnNoValueListByBillmastId(string billmastID)
        {
            DataBase db = new DataBase();
            string selectStr = " SELECT ItRefDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
            " FROM ItRefDet INNER JOIN ItMast ON ItRefDet.ItmastId = ItMast.ItMastID " +
            " WHERE ItRefDet.R = 0 AND ItRefDet.T = 0 AND Itmast.R = 0 AND Itmast.T = 0 " +
            " AND ItRefDet.BillMastId = '" + SqlText(billmastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Lists sub-account ids with AcMast.Account for the R = 0 detail rows of one bill master.
        /// The inner join drops detail rows whose AcSubId is null or has no AcMast row with T = 0
        /// and R = 0. Repeats are kept, one per detail row.
        /// </summary>
        public DataSet getAcSubNoListByBillmstId(string billmastID)
        {
            DataBase db = new DataBase();
            string selectStr = " SELECT  ItRefDet.AcSubId, AcMast.Account " +
            " FROM ItRefDet INNER JOIN Acmast ON ItRefDet.AcSubId = AcMast.AcMastId " +
            " WHERE Acmast.T = 0 AND Acmast.R = 0 AND ItRefDet.R = 0 AND ItRefDet.BillMastId = '" + SqlText(billmastID) + "'";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, selectStr);
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, it's becomes it''s. Null stays null, and concatenating null adds nothing, so a
        /// null argument produces the empty literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion Methods
    }
}
