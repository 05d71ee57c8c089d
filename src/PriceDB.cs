/*
 * Reads and saves price lists held in RateMast headers and RateDet detail rates. post saves a
 * PriceDS in one transaction. getItemRate and getItemDiscountRate find the newest rate row on or
 * before a date for an item, unit and batch. getPriceListByCondi lists items with their latest
 * rate, and the other methods return entry lists and lookup lists for one rate master. Each method
 * builds its own DataBase and connection, and every value placed in SQL text, except the caller's
 * condition string, passes through escapeQuote.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class PriceDB
    {

        #region Constructors [ Default]
        public PriceDB()
        {
        }
        #endregion
        /// <summary>
        /// Calls the GetRateList stored procedure. dt arrives as a string but is declared
        /// DbType.DateTime, so it must be text the provider can convert to a date.
        /// </summary>
        public DataSet getPriceList(string PriceID, string dt)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetRateList");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@pricelistid", DbType.String, PriceID);
                dataBase.addInParameter(cmd, "@dt", DbType.DateTime, dt);
                ds = dataBase.ExecuteDataset(conn, cmd);
            }
            return ds;

        }

        /// <summary>
        /// Delegates to FillDatasetByID with RatemastID as the key column; the dataset is filled in
        /// place and nothing is returned.
        /// </summary>
        public void fillByID(PriceDS ds, string ratemastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "RatemastID", ratemastId);
            }
        }

        /// <summary>
        /// Stamps the number from TranDB.getTranNo into TNo of the first RateMast row, so that row
        /// must already exist.
        /// </summary>
        private void replanceTranNo(PriceDS ds)
        {
            string fmtTranNo = TranDB.getTranNo();
            DataRow row = ds.Tables["RateMast"].Rows[0];
            row["TNo"] = fmtTranNo;
        }

        /// <summary>
        /// Returns true or throws. Any failure, including a missing RateMast or LogMast row, is
        /// rethrown as a DALException with an [Updatefailure] suffix, the inner exception and the
        /// dataset. The transaction is committed only after both TrackUpdate and UpdateDataset
        /// succeed.
        /// </summary>
        public bool post(PriceDS ds, EntryEnum entry)
        {
            try
            {
                DataBase dataBase = new DataBase();
                // Only a New entry gets a fresh transaction number; other entries keep the TNo
                // already in the row.
                if (entry == EntryEnum.New) replanceTranNo(ds);
                dataBase.prepareDsForUpdation(ds, "RateMast", entry);

                using (IDbConnection conn = dataBase.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(ds, entry, tran, "RateMast", "RateMastId");
                    // Copies the rate master's ID into LogDesc of the first LogMast row, after
                    // TrackUpdate and before UpdateDataset, so LogMast must hold a row at this
                    // point.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["RateMast"].Rows[0]["RateMastId"];
                    dataBase.UpdateDataset(ds, entry, tran, "RateMast", "RateMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                DALException dalException = new DALException(ex.Message + " [Updatefailure]", ex, ds);
                throw dalException;
            }
        }

        /// <summary>
        /// Lists rate entries for one price list, with R=0 and T=0 only, sorted by date ascending
        /// and, within a date, by tno descending.
        /// </summary>
        public DataSet getPriceEntryList(string Parentid)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string strSql;
            strSql = "SELECT RateMast.RateMastId,ratemast.rtno AS NO,RateMast.Dt ,ratemast.uid as USERID " +
                " from RateMast  " + Settings.dbNoLockString + "  LEFT OUTER JOIN AllMast  " +
                Settings.dbNoLockString + " ON RateMast.pricelistid = AllMast.AllMastId where ratemast.R=0 "+
                " and ratemast.T=0 and RATEMAST.PricelistId='" + escapeQuote(Parentid) + "'"+
                " order by RateMast.dt , RateMast.tno desc";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns item ID, name and CitCode for each detail row of the rate master, requiring R =
        /// 0 and T = 0 on both RateDet and ItMast.
        /// </summary>
        public DataSet getItemnNoValueListByRatemastId(string ratemastID)
        {
            DataBase dataBase = new DataBase();
            string strSql;
            DataSet ds;
            strSql = " SELECT RateDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
                " FROM RateDet  " + Settings.dbNoLockString + "  INNER JOIN ItMast  " +
                Settings.dbNoLockString +
                "  ON RateDet.ItmastId = ItMast.ItMastID " +
                " WHERE RateDet.R = 0 AND RateDet.T = 0 AND Itmast.R = 0 AND Itmast.T = 0 " +
                " AND RateDet.RateMastId = '" + escapeQuote(ratemastID) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns the sale unit of each detail row. RateDet is filtered on T only, while Unit is
        /// filtered on both R and T. Detail rows without a matching unit drop out through the inner
        /// join.
        /// </summary>
        public DataSet getUnitListByRatemastId(string ratemastID)
        {
            DataBase dataBase = new DataBase();
            string strSql;
            DataSet ds;
            strSql = "SELECT RateDet.ItSaleUnitId,Unit.UnitName" +
                " FROM RateDet  " + Settings.dbNoLockString + "  INNER JOIN Unit  " + Settings.dbNoLockString +
                " ON RateDet.ItSaleUnitId = Unit.UnitId WHERE Unit.T = 0 " +
                "AND Unit.R = 0 AND rateDet.T = 0  AND RateDet.RatemastId ='" + escapeQuote(ratemastID) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns batch ID and batch number per detail row. Detail rows whose itsubid is null find
        /// no itsub row and are left out by the inner join.
        /// </summary>
        public DataSet getBatchListByRatemastId(string ratemastID)
        {
            DataBase dataBase = new DataBase();
            string strSql;
            DataSet ds;
            strSql = "SELECT RateDet.itsubid,itsub.Batchno" +
                " FROM RateDet  " + Settings.dbNoLockString + " INNER JOIN itsub " + Settings.dbNoLockString +
                " ON RateDet.itsubid = itsub.Itsubid WHERE Itsub.T = 0 " +
                "AND Itsub.R = 0 AND rateDet.T = 0  AND RateDet.RatemastId ='" + escapeQuote(ratemastID) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns item ID and citcode for each detail row of the rate master.
        /// </summary>
        public DataSet getCitListByRatemastId(string ratemastID)
        {
            DataBase dataBase = new DataBase();
            string strSql;
            DataSet ds;
            strSql = "SELECT RateDet.Itmastid,Itmast.citcode" +
                " FROM RateDet  " + Settings.dbNoLockString + " INNER JOIN Itmast  " + Settings.dbNoLockString +
                " ON RateDet.itmastid = Itmast.itmastid WHERE Itmast.T = 0 " +
                "AND Itmast.R = 0 AND rateDet.T = 0  AND RateDet.RatemastId ='" + escapeQuote(ratemastID) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns PricelistID and mid of the rate master, if its R and T are 0.
        /// </summary>
        public DataSet getentityproperty(string rateMastId)
        {
            DataBase dataBase = new DataBase();
            string strSql;
            DataSet ds;
            strSql = "SELECT RateMast.PricelistID, RateMast.mid FROM RateMast  " +
                Settings.dbNoLockString + "WHERE (RateMast.T = 0) AND (RateMast.R = 0) AND RateMast.RateMastId='" +
                escapeQuote(rateMastId) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Returns an empty DataSet with no tables when the item or price list is missing.
        /// Otherwise it returns a DataSet with a Rate table of zero or one row and an Item table.
        /// </summary>
        public DataSet getItemRate(object itmastId, object pricelistId, object itUnitId, object itSubId, object dt)
        {
            DataSet RtDs = new DataSet();
            DataBase dataBase = new DataBase();
            string strWhere = string.Empty;
            // The price list counts as missing when it is DBNull, null or empty; the item counts
            // as missing when it is DBNull or empty.
            if (itmastId == DBNull.Value || itmastId.ToString() == string.Empty ||
                pricelistId == DBNull.Value || pricelistId == null || pricelistId.ToString() == string.Empty)
            {
                return RtDs;
            }
            else
            {
                strWhere += "RateDet.ItmastId = '" + escapeQuote(itmastId) + "'";
                // The date is optional. Without it, every rate date qualifies; with it, the output
                // of Utility.CleanDate becomes an inclusive upper bound.
                if (!(dt == DBNull.Value || dt.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.dt <= '" + escapeQuote(Utility.CleanDate(dt.ToString())) + "'";
                }
                if (!(pricelistId == DBNull.Value || pricelistId.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.pricelistid ='" + escapeQuote(pricelistId) + "'";
                }
                // A missing unit does not widen the search. It matches only rows whose
                // itsaleunitid is null, and the batch below works the same way.
                if (!(itUnitId == DBNull.Value || itUnitId.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.itsaleunitid = '" + escapeQuote(itUnitId) + "'";
                }
                else
                {
                    strWhere += " and RateDet.itsaleunitid  is null";
                }
                if (!(itSubId == DBNull.Value || itSubId.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.itsubId = '" + escapeQuote(itSubId) + "'";
                }
                else
                {
                    strWhere += " and RateDet.itsubId is null";
                }
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    // TOP 1, ordered by dt descending and then tno descending, picks the newest
                    // rate on or before the date. For rates dated day 1 and day 10 and a date of
                    // day 5, the day 1 row wins; two rows on the same day go to the higher tno.
                    // The join keeps only rate masters with r=0 and t=0.
                    string strSql = "SELECT top 1 RateDet.Rate , RateDet.RatePer,RatePerItem FROM  RateDet  " + Settings.dbNoLockString +
                        " inner join ratemast  " + Settings.dbNoLockString +
                        " on ratedet.ratemastid= ratemast.ratemastid and ratemast.r=0 and ratemast.t=0  WHERE " +
                        strWhere + " order by RateDet.dt desc ,ratemast.tno desc";
                    dataBase.FillDataset(conn, CommandType.Text, strSql, RtDs, new string[] { "Rate" });
                    // Loads pipemtr and pipeton for the item from itall into the Item table over
                    // the same connection.
                    string strSql1 = "SELECT itall.itmastid,Itall.pipemtr,itall.pipeton " +
                        "FROM itall WHERE (R = 0) AND (T = 0) AND " +
                        " ItMastID = '" + escapeQuote(itmastId) + "'";
                    dataBase.FillDataset(conn, CommandType.Text, strSql1, RtDs, new string[] { "Item" });

                }
                return RtDs;
            }
        }

        /// <summary>
        /// Lists every type 2 item and unit matching itemcondiString, which is inserted raw as a
        /// predicate on ItMastUnit. Each item gets one row per batch with r=0 when batches exist.
        /// Every row carries the latest saved rate and a NewRate column fixed at 0.000. Batches are
        /// matched with isnull(...,'') on both sides, so rows without a batch meet rates without a
        /// batch.
        /// </summary>
        public DataSet getPriceListByCondi(string priceListId,string toDate,string itemcondiString,string locID,string secID)
        {
            DataBase dataBase = new DataBase();
            string strSql;
            DataSet ds;
            // LatestRdt concatenates itmastid, itsaleunitid, the batch ID or an empty string, the
            // date in style 120 and tno, then takes the MAX per group and keeps detail rows whose
            // concatenation is in that set. Style 120 writes dates as yyyy-mm-dd hh:mi:ss, so
            // string order follows time order, and tno breaks ties as text. A null toDate or
            // priceListId becomes NULL inside isnull, which compares the column to itself and
            // drops that filter. Items with no rate get a rate of 0.000.
            strSql = "SELECT ItMastUnit.ItMastID,ItMastUnit.ItName, ItMastUnit.CitCode,ItMastUnit.ItParentId,ItMastUnit.ItGrpName, " +
                            "ItMastUnit.UnitId,ItMastUnit.UnitName,ItMastUnit.pipeProductId,ItMastUnit.pipeDimId,ItMastUnit.pipeSizeId,ItMastUnit.pipeGaugeId,ItMastUnit.MakeMastId,itsub.ItSubid,itsub.batchno, " +
                            "ItMastUnit.ProductName,ItMastUnit.DimName,ItMastUnit.sizeName,ItMastUnit.Gaugename,ItMastUnit.makename,LatestRdt.pricelistid,LatestRdt.dt," +
                            "isnull(LatestRdt.rate,0.000) as rate,0.000 as NewRate,LatestRdt.OldRatePer " +
                            "FROM  ItMastUnit  " + Settings.dbNoLockString + "  LEFT outer JOIN ItSub  " + Settings.dbNoLockString +
                            "  ON   ItMastUnit.ItMastId =ItSub.ITMastId and itsub.r=0 " +
                            "LEFT Join  (select ratedet.itmastid,ratedet.itsaleunitid,ratedet.itsubid,ratedet.pricelistid,ratedet.dt,isnull(ratedet.rate,0.000) as rate,0.000 as NewRate,ratedet.RatePer as OldRatePer from ratedet  " +
                            Settings.dbNoLockString + "  inner join ratemast  " + Settings.dbNoLockString +
                            "  on ratedet.ratemastid=ratemast.ratemastid where " +
                            " RateDet.R = 0 AND RateMast.R = 0 and RateMast.T = 0  and ratedet.itmastid+ratedet.itsaleunitid+isnull(ratedet.itsubid,'')+convert(char(20),ratedet.dt,120)+ratemast.tno " +
                            "in(select maxrdet.itmastid+maxrdet.itsaleunitid+isnull(maxrdet.itsubid,'')+max(convert(char(20),maxrdet.dt,120)+maxrmast.tno) from ratedet maxrdet  " +
                            Settings.dbNoLockString + "  inner join ratemast  maxrmast " + Settings.dbNoLockString +
                            "  on maxrdet.ratemastid=maxrmast.ratemastid where maxrdet.r=0 and maxrmast.r=0 and maxrmast.t=0 and maxrdet.dt<=isnull(" + (toDate == null ? "NULL" : "'" + escapeQuote(toDate) + "'") + ",maxrdet.dt) " +
                            "and maxrmast.pricelistid=isnull(" + (priceListId == null ? "NULL" : "'" + escapeQuote(priceListId) + "'") + ",maxrmast.pricelistid) " +
                            "group by maxrdet.itmastid,maxrdet.itsaleunitid,maxrdet.itsubid)) " +
                            "as LatestRdt ON ItMastUnit.Itmastid=LatestRdt.ItMastId and ItMastUnit.UnitId=LatestRdt.ItSaleUnitId and  isnull(itsub.itsubid,'') = isnull(LatestRdt.itsubid,'') " +
                            "where itMastUnit.type=2 and " + itemcondiString + "order by " +
                            "ItMastUnit.ItName,ItMastUnit.ItMastID,ItMastUnit.CitCode,ItMastUnit.UnitId,ItMastUnit.UnitName," +
                            "ItMastUnit.ProductName,ItMastUnit.DimName,ItMastUnit.sizeName,ItMastUnit.Gaugename,ItMastUnit.makename," +
                            "itsub.ItSubid,itsub.batchno ,LatestRdt.pricelistid,LatestRdt.dt,LatestRdt.rate ";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;

        }

        /// <summary>
        /// Uses the same argument checks and WHERE rules as getItemRate, including IS NULL for a
        /// missing unit or batch. Returns 0 when the item or price list is missing or when no rate
        /// row matches. Otherwise it parses the DiscountRate of the newest row from its text form
        /// with Double.Parse.
        /// </summary>
        public double getItemDiscountRate(object itmastId, object pricelistId, object itUnitId, object itSubId, object dt,object strRatePer)
        {
           DataBase dataBase = new DataBase();
            string strWhere = string.Empty;
            if (itmastId == DBNull.Value || itmastId.ToString() == string.Empty ||
                pricelistId == DBNull.Value || pricelistId == null || pricelistId.ToString() == string.Empty)
            {
                return 0;
            }
            else
            {
                strWhere += "RateDet.ItmastId = '" + escapeQuote(itmastId) + "'";
                if (!(dt == DBNull.Value || dt.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.dt <= '" + escapeQuote(Utility.CleanDate(dt.ToString())) + "'";
                }
                
                if (!(pricelistId == DBNull.Value || pricelistId.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.pricelistid ='" + escapeQuote(pricelistId) + "'";
                }
                if (!(itUnitId == DBNull.Value || itUnitId.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.itsaleunitid = '" + escapeQuote(itUnitId) + "'";
                }
                else
                {
                    strWhere += " and RateDet.itsaleunitid  is null";
                }
                if (!(itSubId == DBNull.Value || itSubId.ToString() == string.Empty))
                {
                    strWhere += " and RateDet.itsubId = '" + escapeQuote(itSubId) + "'";
                }
                else
                {
                    strWhere += " and RateDet.itsubId is null";
                }
                DataSet RtDs = new DataSet();
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    string strSql = "SELECT top 1 RateDet.DiscountRate , RateDet.DiscountAmt FROM  RateDet  " + Settings.dbNoLockString +
                        "  inner join ratemast  " + Settings.dbNoLockString +
                        " on ratedet.ratemastid= ratemast.ratemastid and ratemast.r=0 and ratemast.t=0  WHERE " +
                        strWhere + " order by RateDet.dt desc ,ratemast.tno desc";
                    RtDs = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);

                }
                double itemDiscountRate=0;
                if (RtDs.Tables[0].Rows.Count != 0)
                {
                        itemDiscountRate = Double.Parse(RtDs.Tables[0].Rows[0]["DiscountRate"].ToString()) ;
                }
                return itemDiscountRate;
                
            }
        }
        
        /// <summary>
        /// Lists the rate entries of one price list that contain the item, newest date first. The
        /// inner join with RateDet yields one row per matching detail row, so an entry holding the
        /// item twice appears twice.
        /// </summary>
        public DataSet getPriceEntryListByItmastId(string Parentid,string strItMastId)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string strSql;
            strSql = "SELECT RateMast.RateMastId,ratemast.rtno AS NO,RateMast.Dt ,ratemast.uid as USERID " +
                " from RateMast  " + Settings.dbNoLockString + "  LEFT OUTER JOIN AllMast  " +
                Settings.dbNoLockString + " ON RateMast.pricelistid = AllMast.AllMastId " +
                " Inner Join RateDet " + Settings.dbNoLockString + "  On RateMast.RateMAstID = RateDet.RateMAstID  "+
                " where ratemast.R=0  and ratemast.T=0 and RATEMAST.PricelistId='" + escapeQuote(Parentid) + "'" +
                " and RateDet.ItMastId ='" + escapeQuote(strItMastId) + "' and RateDet.R =0 and RateDet.T = 0 " +
                " order by RateMast.dt desc";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its SQL literal; null becomes an empty
        /// string.
        /// </summary>
        private static string escapeQuote(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
       
    }
}
