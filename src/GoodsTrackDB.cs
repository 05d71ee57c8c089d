/*
 * Builds SQL queries for goods-receipt tracking over the PendingGrn, GoodsTrack, goodsTrackSum and
 * goodsTrackCurSum sources and returns each result as a DataSet. Most methods escape single caller
 * values with escapeSql and comma lists with quoteIdList before concatenating them.
 * createCondition builds the shared VcTypeId/AcmastId/AcSubId/ItmastId prefix for the two
 * PendingGrn methods that use it. getPendingList, getGoodsTrackPendingList and getByCondi instead
 * insert a caller-supplied WHERE fragment unchanged. Each public method creates its own DataBase,
 * runs one query inside a using block for the connection and returns the filled DataSet, and the
 * class keeps no fields between calls.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so every method works only from its arguments and the database, and one
    /// instance can serve any number of calls.
    /// </summary>
    public class GoodsTrackDB
    {
        public GoodsTrackDB()
        {

        }

        /// <summary>
        /// Lists each goods master that has pending GRN rows for one voucher type, with bill
        /// number, date and the party bill number from its GoodsAdd row with r=0 and t=0, if one
        /// exists. vcTypeId is always filtered; the account, location and section filters are added
        /// only when their argument is neither null nor empty.
        /// </summary>
        public DataSet getGrnDnNoPendingList(string vcTypeId, string acmastId, string acsubId, string locID, string secID)
        {
            string condiString = "GoodsMast.VcTypeId ='" + escapeSql(vcTypeId) + "'";
            if (acmastId != null && acmastId != string.Empty)
            {
                condiString += " AND GoodsMast.AcmastId ='" + escapeSql(acmastId) + "'";
                // With an account but no sub-account, a sub-account test is still added when
                // AccountDB.isHasSubAc reports sub-accounts. The null or empty acsubId then
                // concatenates to nothing, so the condition becomes AcSubId ='' and only rows with
                // that value match.
                if (acsubId == null || acsubId == string.Empty)
                {
                    AccountDB accountDB = new AccountDB();
                    if (accountDB.isHasSubAc(acmastId))
                    {
                        condiString += " AND GoodsMast.AcSubId  ='" + escapeSql(acsubId) + "'";
                    }
                }
                else
                {
                    condiString += " AND GoodsMast.AcSubId  ='" + escapeSql(acsubId) + "'";
                }
            }
            if (locID != null && locID != string.Empty)
            {
                condiString += " AND Goodsmast.LocId ='" + escapeSql(locID) + "'";
            }
            if (secID != null && secID != string.Empty)
            {
                condiString += " AND GoodsMast.SecId ='" + escapeSql(secID) + "'";
            }

            // DISTINCT collapses repeats of a goods master produced by the join into one row per
            // master. The LEFT join keeps masters that have no matching GoodsAdd row, leaving
            // PartyBillNo null for them.
            string sqlCommand = "SELECT DISTINCT GoodsMast.GoodsMastId,GoodsMast.BillNo,GoodsAdd.PartyBillNo,GoodsMast.Dt "
                              + "FROM pendingGrn inner join GoodsMast on pendingGrn.Goodsmastid=goodsmast.goodsmastid  "
                              + " LEFT OUTER JOIN GoodsAdd ON GoodsMast.GoodsMastId = GoodsAdd.GoodsMastId and goodsadd.r=0 and goodsadd.t = 0"
                              + " WHERE " + condiString;
            DataSet grnDnNoPendingList;
            DataBase dataBase = new DataBase();
            // The connection is disposed when this block ends. The DataSet is already filled by
            // then and stays usable afterwards.
            using (IDbConnection conn = dataBase.GetConnection())
            {
                grnDnNoPendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return grnDnNoPendingList;
        }

        /// <summary>
        /// Returns pending GRN balances grouped per item reference, goods master, item, sub-item
        /// and the other listed columns. Quantities are summed, AvgRate is averaged and the highest
        /// slno is kept, and rows are ordered by that slno. goodsMastIDlist is a comma list; an
        /// empty string skips that filter.
        /// </summary>
        public DataSet getGRNDNPendingList(string vctypeID, string goodsMastIDlist,
            string acmastID, string acSubID, string itMastID)
        {
            DataBase dataBase = new DataBase();

            // Passing string.Empty for goodsMastID stops createCondition from adding a single
            // GoodsMastId test; the list filter below is used instead.
            string condiString = createCondition("PendingGrn",vctypeID,string.Empty,acmastID,acSubID,itMastID);
            if (goodsMastIDlist != string.Empty)
            {
                condiString += " AND PendingGrn.GoodsMastId IN ('" + quoteIdList(goodsMastIDlist) + "')";
            }

            // ItSub and ItVatGrp are LEFT joined with R = 0, so pending rows without a live
            // sub-item or VAT group still appear, with BatchNo or TaxRate null. Both columns also
            // appear in GROUP BY, as every column that is not aggregated must.
            string sqlCommand = "SELECT PendingGrn.ItRefMastId,PendingGrn.ItRefBaseId,PendingGrn.GoodsMastId,"
                              + " SUM(PendingGrn.BalQty) As Balqty,SUM(PendingGrn.BalMQty) AS BalMQty, "
                              + " SUM(PendingGrn.BalTQty) As BalTqty, AVG(PendingGrn.AvgRate) As AvgRate,"
                              + "PendingGrn.itmastid, PendingGrn.TrackNo, PendingGrn.PartyBillNo,PendingGrn.ItSubId,PendingGrn.StockBookId, "
                              + " PendingGrn.AcmastId,PendingGrn.AcSubId,PendingGrn.TradeCode, PendingGrn.LocId,MAX(PendingGrn.slno) AS Slno, PendingGrn.Itname,PendingGrn.CitCode,"
                              + "PendingGrn.BasicUnitId,PendingGrn.UnitName, ItSub.BatchNo,ItVatGrp.TaxRate "
                              + " FROM PendingGrn " 
                              + " LEFT OUTER JOIN ItSub ON PendingGrn.ItSubId = ItSub.ItSubId AND ItSub.R = 0 " 
                              + " LEFT OUTER JOIN ItVatGrp ON PendingGrn.ItVatGrpId = ItVatGrp.ItVatGrpId AND ItVatGrp.R = 0 " 
                              + " WHERE " + condiString + " GROUP BY  "  
                              + "PendingGrn.ItRefMastId,PendingGrn.ItRefBaseId,PendingGrn.GoodsMastId,"
                              + "PendingGrn.itmastid, PendingGrn.TrackNo, PendingGrn.PartyBillNo,PendingGrn.ItSubId,PendingGrn.StockBookId, "
                              + " PendingGrn.AcmastId,PendingGrn.AcSubId,PendingGrn.TradeCode,PendingGrn.LocId, PendingGrn.Itname,PendingGrn.CitCode,"
                              + "PendingGrn.BasicUnitId,PendingGrn.UnitName,ItSub.BatchNo,ItVatGrp.TaxRate "
                              + " Order by Max(PendingGrn.slno)";
            DataSet pendingList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return pendingList;
        }

        /// <summary>
        /// Returns pending balances per track number and item reference, with the stock book name,
        /// for one location and section. Unlike getGrnDnNoPendingList, locID and secID are always
        /// compared, so a null or empty value matches only rows whose LocId or SecId is ''.
        /// </summary>
        public DataSet getGrnDnTrackNo(string vcTypeID, string acmastID, string acSubID, string itMastID, 
                                        string locID, string secID, string goodsMastIDList)
        {
            DataBase dataBase = new DataBase();

            string condiString = createCondition("PendingGrn", vcTypeID, string.Empty, acmastID, acSubID, itMastID);

            ItmastDB itmastDB = new ItmastDB();
            string stockCounts = itmastDB.getStockCount(itMastID);   
            string sqlCommand = "SELECT PendingGrn.itrefmastid, PendingGrn.trackno, PendingGrn.partybillno, " 
                              + " SUM(PendingGrn.balqty) As BalQty,SUM(PendingGrn.balmqty) AS BalMqty,SUM(PendingGrn.baltqty) AS BalTqty, "
                              + " PendingGrn.dt, StockBook.name As stockbookName, PendingGrn.stockbookid, PendingGrn.itrefbaseid," 
                              + "PendingGrn.acmastid,PendingGrn.acsubid, PendingGrn.VcPfix " 
                              + " FROM PendingGrn LEFT OUTER JOIN StockBook ON PendingGrn.stockbookid = StockBook.StockBookId " 
                              + " WHERE PendingGrn.locId = '" + escapeSql(locID) + "' AND PendingGrn.SecId ='" + escapeSql(secID)
                              + "' AND " + condiString;

            // The IN filter must be appended here, before the GROUP BY text below; appending it
            // afterwards would place a WHERE condition after the grouping and the SQL would not
            // parse.
            if (goodsMastIDList != string.Empty)
            {
                sqlCommand += " AND PendingGrn.GoodsMastId IN ('" + quoteIdList(goodsMastIDList) + "')";
            }  

            sqlCommand += " GROUP BY PendingGrn.itrefmastid,PendingGrn.trackno,PendingGrn.partybillno, "
                        + " PendingGrn.dt, StockBook.name, PendingGrn.stockbookid, PendingGrn.itrefbaseid," 
                        + "PendingGrn.acmastid,PendingGrn.acsubid, PendingGrn.VcPfix ";

            DataSet pendingList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return pendingList;
        }

        /// <summary>
        /// condi becomes the whole WHERE clause, unescaped, so it must be a complete SQL condition
        /// on PendingGrn columns. Balances are summed per track, item, account and location
        /// grouping and ordered by track number.
        /// </summary>
        public DataSet getPendingList(string condi)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = " SELECT PendingGrn.itRefMastId,PendingGrn.dt,PendingGrn.trackNo, PendingGrn.PartyBillNo,PendingGrn.Account,PendingGrn.Name,PendingGrn.ItMastId, PendingGrn.ItName, "
                + " SUM(PendingGrn.Balqty) AS BalQty, SUM(PendingGrn.BalMqty) AS BalMQty , SUM(PendingGrn.BalTqty) AS BalTqty,PendingGrn.GoodsMastId, PendingGrn.AcMastId,"
                + "PendingGrn.AcSubId,PendingGrn.LocId,PendingGrn.SecId, "
                + " PendingGrn.VcTypeGrpName AS VctypeName,PendingGrn.VcPfix "
                + " FROM PendingGrn WHERE " + condi
                + " GROUP BY PendingGrn.itRefMastId,PendingGrn.GoodsMastId, PendingGrn.ItMastId,PendingGrn.ItName,PendingGrn.Account, PendingGrn.Name,PendingGrn.AcMastId,PendingGrn.AcSubId, "
                + " PendingGrn.LocId,PendingGrn.SecId,PendingGrn.dt,PendingGrn.trackNo,  "
                + " PendingGrn.PartyBillNo, PendingGrn.VcTypeGrpName,PendingGrn.VcPfix "
                + " ORDER BY PendingGrn.trackNo ";

            DataSet pendingList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return pendingList;
        }

        /// <summary>
        /// Returns GoodsTrack rows with R=0 that match the caller's condi, with item, account,
        /// rack, voucher-type and track details joined in. ISNULL makes the six fulfilled and goods
        /// quantity columns 0 instead of null. The LEFT joins keep rows whose lookups have no
        /// match, leaving those name columns null.
        /// </summary>
        public DataSet getGoodsTrackPendingList(string condi)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT GoodsTrack.GoodsTrackId,GoodsTrack.itRefMastId,GoodsTrack.dt,GoodsTrack.ItMastId,GoodsTrack.AcmastId,"
                + "GoodsTrack.AcsubId,GoodsTrack.ItSubId,GoodsTrack.UnitId,GoodsTrack.RackId,GoodsTrack.VcTypeId,GoodsTrack.VcTypeSubId,"
                + "GoodsTrack.PhId,GoodsTrack.TunitId,GoodsTrack.Rate,ISNULL(GoodsTrack.FulFillQty,0) as FulFillQty,ISNULL(GoodsTrack.goodsqty,0) "
                + "as GoodsQty,ISNULL(GoodsTrack.tfulfillqty,0) AS TFulFillQty,ISNULL(GoodsTrack.tgoodsqty,0) AS TGoodsQty,ISNULL(GoodsTrack.Mfulfillqty,0) AS MFulFillQty,"
                + "ISNULL(GoodsTrack.mgoodsqty,0) AS MGoodsQty,AcSub.Account, AcSub.Name, ItMast.ItName AS ItemName, Rack.Name AS RackName,"
                + "GoodsTrack.GoodsMastId,GoodsTrack.BillMastId,GoodsTrack.LocId,GoodsTrack.SecId,VoucherBillTypeGrp.Name AS VctypeName,"
                + "VoucherBillTypeGrp.Pfix AS VcPfix,ItRefMast.trackNo AS TrackNo,ItRefMast.PartyBillNo "
                + "FROM GoodsTrack "
                + "LEFT OUTER JOIN ItMast ON GoodsTrack.Itmastid = ItMast.ItMastID "
                + "LEFT OUTER JOIN AcSub ON GoodsTrack.Acsubid = AcSub.AcMastId "
                + "LEFT OUTER JOIN VoucherBillTypeGrp ON GoodsTrack.Vctypeid = VoucherBillTypeGrp.VoucherbilltypeId "
                + "LEFT OUTER JOIN ItRefMast ON GoodsTrack.ItRefMastId = ItRefMast.ItRefMastId "
                + "LEFT OUTER JOIN Rack ON GoodsTrack.Rackid = Rack.Rackid WHERE GoodsTrack.R=0 AND " + condi + " ORDER BY ItRefMast.trackNo ";

            DataSet pendingList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return pendingList;
        }

        /// <summary>
        /// Finds the track entries recorded against one bill detail and item. The INNER join drops
        /// GoodsTrack rows with no ItRefMast match, while a missing rack or voucher type only
        /// leaves RackName or VcPfix null.
        /// </summary>
        public DataSet getGrnDnTrackNoByBillDetId(string billDetID, string itMastID) 
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = " SELECT GoodsTrack.itRefMastId,GoodsTrack.ItRefBaseId,GoodsTrack.RackId,ItRefMast.PartyBillNo,ItRefMast.TrackNo,"
                              + " ItRefMast.Dt, Rack.name AS rackname,VoucherBillTypeGrp.Pfix AS VcPfix FROM GoodsTrack  "
                              + " INNER JOIN ItRefMast ON GoodsTrack.ItRefMastId = ItRefMast.ItRefMastId"
                              + " LEFT OUTER JOIN Rack ON GoodsTrack.RackId = Rack.RackId"
                              + " LEFT OUTER JOIN VoucherBillTypeGrp ON GoodsTrack.VctypeId = VoucherBillTypeGrp.VoucherBillTypeId "
                              + " WHERE GoodsTrack.R = 0 AND GoodsTrack.BilldetId ='" + escapeSql(billDetID) + "' AND GoodsTrack.ItmastID = '" + escapeSql(itMastID) + "'";
            DataSet pendingList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return pendingList;
        }

        /// <summary>
        /// Reads current balances from goodsTrackCurSum. dCondi is the complete WHERE clause and is
        /// inserted unchanged.
        /// </summary>
        public DataSet getByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT goodsTrackCurSum.ItRefMastId,goodsTrackCurSum.ItRefBaseId,goodsTrackCurSum.BalQty,goodsTrackCurSum.BalMQty,"
                              + "goodsTrackCurSum.BalTQty,goodsTrackCurSum.ItsubId FROM goodsTrackCurSum WHERE " + dCondi;
            DataSet pendingList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pendingList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return pendingList;
        }

        /// <summary>
        /// Returns the quantities carried by each GoodsTrack row with R = 0 for one bill, keyed by
        /// item reference and bill detail.
        /// </summary>
        public DataSet getByBillMastID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = " SELECT GoodsTrack.ItRefMastId,GoodsTrack.ItRefBaseId, GoodsTrack.BilldetId, GoodsTrack.Qty, GoodsTrack.Mqty,GoodsTrack.Tqty "
                + " FROM GoodsTrack WHERE GoodsTrack.R = 0 AND GoodsTrack.BillMastId = '" + escapeSql(billmastID) + "'";

            DataSet balanceDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                balanceDS = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return balanceDS;
        }
        
        /// <summary>
        /// Returns the account, sub-account, unit and batch of one ItRefMast row with R = 0; the
        /// table has no rows when the id has no such row.
        /// </summary>
        public DataSet getByItRefMastID(string itRefMastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT ItRefMast.acmastid,ItRefMast.AcSubId, ItRefMast.UnitId,ItRefMast.ItBatchMastId "
                + " FROM ItRefMast WHERE ItRefMast.R = 0 AND ItRefMast.ItRefMastId = '" + escapeSql(itRefMastID) + "'";

            DataSet itRefMastDs;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                itRefMastDs = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return itRefMastDs;
        }

        /// <summary>
        /// Totals stock per item reference, voucher type and sub-account for one item. A locID of
        /// null or "#ALL" means every location, and a null or empty toDate means no date limit;
        /// otherwise toDate is quoted into DT &lt;=. HAVING drops groups whose three totals are all
        /// zero, so a reference with StockQty 0 but StockMqty 5 is kept.
        /// </summary>
        public DataSet getPartyWiseUnRealisedStockList(string itmastID,string locID,string toDate)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = "SELECT goodsTrackSum.itRefMastId, SUM(goodsTrackSum.StockQty) AS StockQty,SUM(goodsTrackSum.StockMqty) AS StockMqty, "
                + " SUM(goodsTrackSum.StockTqty) AS StockTqty, AcSub.Name, VoucherBillTypeGrp.Pfix AS VcPfix,goodsTrackSum.Vctypeid "
                + " FROM goodsTrackSum "
                + " LEFT OUTER JOIN VoucherBillTypeGrp ON goodsTrackSum.Vctypeid = VoucherBillTypeGrp.VoucherbilltypeId " 
                + " LEFT OUTER JOIN AcSub ON goodsTrackSum.Acsubid = AcSub.AcMastId "
                + " WHERE goodsTrackSum.ItmastId ='" + escapeSql(itmastID) + "'"; 
            if (locID != null && locID != "#ALL")
            {
                sqlCommand += " AND goodsTrackSum.LocId ='" + escapeSql(locID) + "'";
            }

            if (toDate != null && toDate != string.Empty)
                sqlCommand += " AND goodsTrackSum.DT <='" + escapeSql(toDate) + "'";
            sqlCommand += "GROUP BY goodsTrackSum.Vctypeid,goodsTrackSum.AcSubId,VoucherBillTypeGrp.Pfix,AcSub.Name,goodsTrackSum.itRefMastId "
                        + " HAVING (SUM(goodsTrackSum.Stockqty) <> 0 OR SUM(goodsTrackSum.StockMqty) <> 0 OR SUM(goodsTrackSum.StockTqty) <> 0 )";
            DataSet unRealisedList;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                unRealisedList = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            }
            return unRealisedList;
            
        }

        /// <summary>
        /// Lists the GoodsTrack movements with R = 0 and T = 0 behind one item reference and item,
        /// oldest first. locID and toDate follow the same rules as in
        /// getPartyWiseUnRealisedStockList.
        /// </summary>
        public DataSet getUnRealisedStockListByRefMastID(string itmastID, string itrefMastID,string locID,string toDate)
        {
            DataBase dataBase = new DataBase();
            
            string sqlCommand = "SELECT GoodsTrack.ItRefMastId,GoodsTrack.GoodsMastId,GoodsTrack.BillMastId,GoodsTrack.MandiMastId, GoodsTrack.dt, "
                              + " GoodsTrack.Rate, GoodsTrack.Qty, GoodsTrack.Amount, GoodsTrack.MQty, GoodsTrack.Tqty, GoodsTrack.GoodsQty,"
                              + "GoodsTrack.FulfillQty, GoodsTrack.MGoodsQty, GoodsTrack.MFulfillQty, GoodsTrack.tgoodsqty,"
                              + "GoodsTrack.tfulfillqty, GoodsTrack.Remark, VoucherBillTypeGrp.pfix AS Vcpfix "
                              + "FROM  GoodsTrack "
                              + "LEFT OUTER JOIN VoucherBillTypeGrp ON GoodsTrack.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId "
                              + "WHERE GoodsTrack.R = 0 AND GoodsTrack.T = 0 AND GoodsTrack.itRefMastId ='" + escapeSql(itrefMastID) 
                              + "'AND GoodsTrack.Itmastid ='" + escapeSql(itmastID) + "'";
            if (locID != null && locID != "#ALL")
            {                
                sqlCommand += " AND GoodsTrack.LocID ='" + escapeSql(locID) + "'";
            }
            if (toDate != null && toDate != string.Empty)
            {     
                sqlCommand += " AND GoodsTrack.Dt <='" + escapeSql(toDate) + "'";
            }
            sqlCommand += " ORDER BY GoodsTrack.Dt";
            DataSet realise;
            using (IDbConnection conn = dataBase.GetConnection())
                realise = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCommand);
            return realise;
        }


        /// <summary>
        /// Builds a WHERE prefix on tableName: VcTypeId is always tested, while GoodsMastId,
        /// AcmastId and ItmastId are tested only when not string.Empty. Sub-accounts follow the
        /// same rule as in getGrnDnNoPendingList. Example: ("PendingGrn","V1","","A1","S1","")
        /// gives PendingGrn.VcTypeId ='V1' AND PendingGrn.AcmastId ='A1' AND PendingGrn.AcSubId
        /// ='S1'.
        /// </summary>
        private string createCondition(string tableName, string vctypeID, string goodsMastID, string acmastID, string acSubID, string itMastID)
        {
            string condString = tableName + ".VcTypeId ='" + escapeSql(vctypeID) + "'";


            if (goodsMastID != string.Empty)
            {
                condString = condString + " AND " + tableName + ".GoodsMastId ='" + escapeSql(goodsMastID) + "'";
            }

            if (acmastID != string.Empty)
            {
                condString = condString + " AND " + tableName + ".AcmastId ='" + escapeSql(acmastID) + "'";
                if (acSubID == string.Empty)
                {
                    AccountDB accountDB = new AccountDB();
                    if (accountDB.isHasSubAc(acmastID))
                    {
                        condString =  condString + " AND " + tableName + ".AcSubId ='" + escapeSql(acSubID) + "'";
                    }
                }
                else
                {
                    condString = condString + " AND " + tableName + ".AcSubId ='" + escapeSql(acSubID) + "'";
                }
            }

            if (itMastID != string.Empty)
            {
                condString = condString + " AND " + tableName + ".ItmastId ='" + escapeSql(itMastID) + "'";
            }
            return condString;
        }

        /// <summary>
        /// Doubles each single quote so that it's becomes it''s inside the quoted literal. null is
        /// returned as null, which string concatenation then writes as nothing.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims spaces and single quotes from both ends of each id, escapes it
        /// and joins the ids with ','. The caller's surrounding (' and ') complete the list, so
        /// "12, '34'" becomes 12','34 and then IN ('12','34'). An empty entry, as in "12,,34",
        /// becomes ''.
        /// </summary>
        private static string quoteIdList(string idList)
        {
            if (idList == null)
            {
                return idList;
            }
            string[] ids = idList.Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = escapeSql(ids[i].Trim(' ', '\''));
            }
            return string.Join("','", ids);
        }
    }
}
