/*
 * Reads and saves item master data. Most methods create a new DataBase, open a connection in a
 * using block, run one text SQL query and return a DataSet or a scalar as a string; string
 * arguments are passed through escapeSql before being joined into the SQL. The save path, post,
 * runs these steps in order: on a new entry it stamps TNO, prepares the DataSet, begins a
 * ReadCommitted transaction, checks CitCode uniqueness, tracks the change, writes the log
 * description, updates and commits. The class has no fields, so no state carries over between
 * calls. The ConsItem region repeats the item search pattern against the ConsItem table.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;
using Common.Model;

namespace DataAccess
{
    /// <summary>
    /// Every member builds its own DataBase and connection, so one instance can serve any number of
    /// calls in any order.
    /// </summary>
    public class ItmastDB
    {
        public ItmastDB()
        { }

        /// <summary>
        /// Returns true only after the commit. It returns false, without committing, when
        /// tranValidate rejects the row. Any exception, including one from validation or from a
        /// missing table or row, is rethrown as a DALException.
        /// </summary>
        public bool post(ItmastDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            // Declared outside the try block so the finally block can dispose it. It stays null if
            // the failure happens before BeginTransaction, for example while getting the
            // connection.
            IDbTransaction tran = null;

            try
            {
                //准备数据源
                if (entry == EntryEnum.New)
                {
                    // Runs before prepareDsForUpdation and before any connection is opened, so the
                    // TNO value is already in the first Itmast row when the DataSet is prepared.
                    replanceTranNo(ds);
                }

                db.prepareDsForUpdation(ds, "ItMast", entry);

                using (IDbConnection dbConn = db.GetConnection())
                {
                    // From here until Commit or return, the transaction is the one passed to
                    // TrackUpdate and UpdateDataset.
                    tran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (entry == EntryEnum.New)
                    {
                        // Runs only for new entries and only after the transaction has begun, so a
                        // failure here also ends in the catch block and the finally dispose.
                        replanceNewNo(ds, tran, db);
                    }

                    // The check runs after TNO is stamped and the DataSet is prepared, but before
                    // anything is written through the transaction.
                    if (tranValidate(ds, entry))
                    {
                        db.TrackUpdate(ds, entry, tran, "ItMast", "ItMastId");
                        // Needs a LogMast table with at least one row by this point. Without it,
                        // indexing Rows[0] throws, and the catch wraps the error like any other
                        // failure. The log description is the item's ItName taken from the first
                        // Itmast row.
                        ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Itmast"].Rows[0]["ItName"];
                        //数据库更新
                        db.UpdateDataset(ds, entry, tran, "ItMast", "ItMastID");
                        // Commit is reached only on the valid path. The false branch leaves the
                        // transaction uncommitted, and finally disposes it.
                        tran.Commit();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner exception and attaches the DataSet.
                // The text " [Updatefailure]" is appended to the original message.
                throw (new DALException(ex.Message + " [Updatefailure]", ex, ds));
            }
            finally
            {
                // Runs on every exit path (commit, false return or exception), so the transaction
                // object is always disposed once it exists.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        /// <summary>
        /// Writes the number from TranDB.getTranNo into the TNO column of the first Itmast row. It
        /// assumes that table has at least one row.
        /// </summary>
        private void replanceTranNo(ItmastDS ds)
        {
            String newNo = TranDB.getTranNo();
            DataRow newEpRow = ds.Tables["Itmast"].Rows[0];
            newEpRow["TNO"] = newNo;
        }
        /// <summary>
        /// 单据号保存后才更新
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="tran"></param>
        /// <param name="dataBase"></param>
        private Number replanceNewNo(ItmastDS ds, IDbTransaction tran, DataBase dataBase)
        {
            // Reads LOCID from the first ItMast row and gets that location's branch prefix from
            // LocDB.getBrPfix. That prefix is the only non-empty value passed to
            // NomastDB.newAcNoByManual; the other strings are empty and the version is 0. The
            // resulting Number is returned.
            DataRow dr = ds.Tables["ItMast"].Rows[0];
            LocDB locDb = new LocDB();
            string locBrpfix = locDb.getBrPfix(dr["LOCID"].ToString());
            string counter = string.Empty;
            string locAcbrpfix = string.Empty;

            Number newNo;
            NomastDB noDb = new NomastDB();
            string vcMastIdd = string.Empty;
            int editVersion = 0;
            string vcType = string.Empty;

            newNo = noDb.newAcNoByManual(locAcbrpfix, string.Empty, locBrpfix, counter, vcMastIdd, editVersion, vcType);
            return newNo;
        }
        /// <summary>
        /// Fills the caller's DataSet with the rows whose ITMASTID matches the given id, using a
        /// fresh connection that closes when the call ends.
        /// </summary>
        public void fillByID(ItmastDS ds, string itmastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection dbConn = db.GetConnection())
            {
                 db.FillDatasetByID(ds, dbConn, "ITMASTID", itmastID);
            }
        }
        /// <summary>
        /// Only New entries are checked; any other entry type is always valid. The row is rejected
        /// when its cleaned CitCode already belongs to a different ItMastId. Example: a new row
        /// with id "A1" and code "X"; a lookup returning "B7" gives false, while an empty result or
        /// "A1" gives true.
        /// </summary>
        private bool tranValidate(ItmastDS ds, EntryEnum entry)
        {
            bool isValid = true;
            if (entry == EntryEnum.New)
            {
                // The CitCode is passed through Utility.CleanString before the lookup, so the
                // stored row is compared using the cleaned form of the code.
                string existingId = getItCodeByCitCode(Utility.CleanString(ds.Tables["Itmast"].Rows[0]["CitCode"].ToString()));
                if (existingId != null && existingId != string.Empty)
                {
                    // Equals compares the row's ItMastId value with the id string that
                    // getItCodeByCitCode returned.
                    if (!ds.Tables["Itmast"].Rows[0]["ItMastId"].Equals(existingId))
                    {
                        isValid = false;
                    }
                }
            }
            return isValid;
        }
        /// <summary>
        /// T is an int joined into the SQL without quotes, so it needs no escaping. Only Type 2
        /// rows with R = 0 are returned.
        /// </summary>
        public  DataSet getItemList(int T)
        {
            DataBase dataBase = new DataBase();
            // Settings.dbNoLockString follows every table name in this class's queries, so all of
            // them read with whatever table hint that string holds.
            string sqlString = "SELECT ItMast.ItMastId,ItMast.CitCode,ItMast.ItName,ItMast.ItParentId FROM ItMast  " + Settings.dbNoLockString + "  WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= " + T;
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// The LEFT OUTER JOIN keeps items whose ItParentId has no match in ItemGrp; for those
        /// items ItParentName comes back null.
        /// </summary>
        public DataSet getItemListWithGroupName()
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT Itmast.ItMastID, Itmast.ItName, Itmast.CitCode, ItemGrp.ItName AS ItParentName,ItMast.ItParentId,ItMast.T  FROM ItMast  " + Settings.dbNoLockString + "  LEFT OUTER JOIN ItemGrp ON ItMast.ItParentId = ItemGrp.ItMastID  WHERE Itmast.R = 0 AND Itmast.Type = 2 ";

            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// Same filter as getItemList(0), but returns only the id and name columns.
        /// </summary>
        public  DataSet getItemNameList()
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItMast.ItMastId,ItMast.ItName FROM ItMast  " + Settings.dbNoLockString + "  WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= 0 ";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 根据料号、品名查找相关料品
        /// </summary>
        /// <param name="itCodeOrName"></param>
        /// <param name="citCodeORitName"></param>
        /// <returns></returns>
        public  DataSet getListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {
            // Search order: a name prefix first, then a code prefix, then the full list. Example:
            // for "Bo", if some names start with "Bo" the flag is ITNAME; if none do but some
            // codes start with "Bo" the flag is CITCODE; if neither matches, getItemList(0) is
            // returned and the flag is empty.
            citCodeORitName = string.Empty;
            DataSet ds = new DataSet();
            if (itCodeOrName != string.Empty)
            {
                citCodeORitName = "ITNAME";
                ds = getItemListByName(itCodeOrName);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    ds = getItemListByCode(itCodeOrName);
                    citCodeORitName = "CITCODE";
                }
            }
            // Handles both empty input and a code search that also found nothing, and resets the
            // flag so the caller can tell a fallback list from a real match.
            if (itCodeOrName == string.Empty || ds.Tables[0].Rows.Count == 0)
            {
                ds = getItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;
        }
        /// <summary>
        /// 根据料号、品名查询内部编号、料号、品名
        /// </summary>
        /// <param name="itCodeORName"></param>
        /// <returns></returns>
        public  DataSet getIdItemNameByCodeORItname(string itCodeORName)
        {
            // Tries an exact CitCode match first and falls back to an exact ItName match, using
            // the same open connection for both queries. For empty input it returns a DataSet with
            // no tables, so callers must not index Tables[0] in that case.
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            string sqlString = "SELECT ItMastID, ItName, CitCode FROM ItMast  " + Settings.dbNoLockString + "  WHERE (R = 0) AND (T = 0) AND (Type = 2) ";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                if (itCodeORName != string.Empty)
                {
                    //按料号
                    ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString + " AND ItMast.CitCode ='" + escapeSql(itCodeORName) + "'");
                    //若无数据则按品名查询
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString + " AND ItMast.ItName = '" + escapeSql(itCodeORName) + "'");
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// 根据品名查料品*
        /// </summary>
        /// <param name="itname"></param>
        /// <returns></returns>
        public  DataSet getByName(string itname)
        {
            // Exact name match; more than one row can come back when several Type 2 items share
            // the name.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT Itmast.ItMastID,Itmast.ItName,Itmast.CitCode from itmast  " + Settings.dbNoLockString + "  WHERE Itmast.Type = 2 AND itmast.R=0 and itmast.itName='" + escapeSql(itname) + "'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 根据料号查料（暂时没用）*
        /// </summary>
        /// <param name="citCode"></param>
        /// <returns></returns>
        public  DataSet getByCitCode(string citCode)
        {
            // Exact CitCode match, limited to rows with R = 0 and Type 2.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT Itmast.ItMastID,Itmast.ItName,Itmast.CitCode from Itmast  " + Settings.dbNoLockString + "  where Itmast.R=0 AND Itmast.type=2 AND Itmast.Citcode = '" + escapeSql(citCode) + "'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 根据品名查料号*
        /// </summary>
        /// <param name="itName"></param>
        /// <returns></returns>
        public  string getItCodeByItName(string itName)
        {
            // Returns the ItMastID, not the CitCode, of the scalar result for an exact name match.
            // A null result becomes an empty string.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ItMast.ItMastID FROM ItMast  " + Settings.dbNoLockString + "  WHERE Itmast.Type = 2 AND (Itmast.R = 0) and Itmast.ItName = '" + escapeSql(itName) + "'";
            object itCode;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                itCode = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return itCode == null ? string.Empty : itCode.ToString();
        }
        /// <summary>
        /// 根据料号查品名*
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public  string getItNameByItmastId(string itMastID)
        {
            // Unlike most lookups here, there is no Type filter, so any row with R = 0 and this id
            // supplies the name.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ItMast.ItName FROM ItMast  " + Settings.dbNoLockString + "  WHERE (Itmast.R = 0) and Itmast.ItMastId = '" + escapeSql(itMastID) + "'";
            object ItName;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ItName = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return ItName == null ? string.Empty : ItName.ToString();
        }
        public  string getItCodeByCitCode(string citCode)
        {
            // tranValidate uses this to detect duplicate codes. It returns the ItMastID that owns
            // the code, or an empty string when no row matches.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ItMast.ItMastID FROM ItMast  " + Settings.dbNoLockString + "  WHERE Itmast.Type=2 AND (Itmast.R = 0)  and Itmast.Citcode = '" + escapeSql(citCode) + "'";
            object itCode;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                itCode = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return itCode == null ? string.Empty : itCode.ToString();
        }

        /// <summary>
        /// 按品名查询料品*
        /// </summary>
        /// <param name="paraName"></param>
        /// <returns></returns>
        public  DataSet getItemListByName(string paraName)
        {
            // Prefix search: the escaped name is followed by %. Only quotes are escaped, so any %
            // or _ inside the input also acts as a LIKE wildcard.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId FROM ItMast  " + Settings.dbNoLockString + "  where ItMast.type=2 and ItMast.R=0 and ItMast.T=0 and ItMast.ItName like '" + escapeSql(paraName) + "%'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 按料号查询料品*
        /// </summary>
        /// <param name="paraCode"></param>
        /// <returns></returns>
        public  DataSet getItemListByCode(string paraCode)
        {
            // Same prefix search as getItemListByName, but on CitCode.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId FROM ItMast  " + Settings.dbNoLockString + "  where ItMast.type=2 and ItMast.R=0 and ItMast.T=0  and ItMast.CitCode like '" + escapeSql(paraCode) + "%'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// Returns every column from itall for the id, with the R = 0 and T = 0 filter applied.
        /// </summary>
        public  DataSet getByItMastID(string itMastID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "SELECT Itall.* FROM itall  " + Settings.dbNoLockString + "  WHERE (R = 0) AND (T = 0) AND  ItMastID = '" + escapeSql(itMastID) + "'";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// The inner join means an item with no rack, or whose rack fails the Rack filters, returns
        /// no rows.
        /// </summary>
        public DataSet getRackByItmastID(string itMastID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "SELECT ItMast.rackid,Rack.Name FROM ItMast  " + Settings.dbNoLockString + "  INNER JOIN Rack  " + Settings.dbNoLockString + "  ON ItMast.rackid = Rack.rackid WHERE Itmast.T = 0 AND Itmast.R = 0 AND  Rack.T = 0 AND Rack.R = 0 AND Itmast.ItmastId ='" + escapeSql(itMastID) + "'";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// Both a missing row (null) and a null column (DBNull) become an empty string.
        /// </summary>
        public  string getRackName(string itMastID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT Rack.Name FROM ItMast  " + Settings.dbNoLockString + "  INNER JOIN Rack  " + Settings.dbNoLockString + "  ON ItMast.rackid = Rack.rackid WHERE Itmast.T = 0 AND Itmast.R = 0 AND  Rack.T = 0 AND Rack.R = 0 AND Itmast.ItmastId ='" + escapeSql(itMastID) + "'";
            object rackName;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                rackName = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return rackName == null || rackName.Equals(DBNull.Value) ? string.Empty : rackName.ToString();
        }
        /// <summary>
        /// Picks one account id by vcType: "#3" gives sAcmastid, and "#4" or "#41" give pAcmastid.
        /// Any other vcType, or no matching item, gives an empty string.
        /// </summary>
        public  string getTradeHead(string itMastId, string vcType)
        {
            DataBase dataBase = new DataBase();
            string sqlCommand = " SELECT ItMast.sAcmastid,ItMast.pAcmastid,  ItMast.tpAcmastid,ItMast.tsAcmastid, " +
                               " ItMast.sRtnAcmastId,ItMast.pRtnAcmastid " +
                               " FROM Itmast  " + Settings.dbNoLockString + "  WHERE Itmast.R = 0 AND  Itmast.T = 0 AND Itmast.ItMastId = '" + escapeSql(itMastId) + "'";
            string headMastId = string.Empty;
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlCommand);
            }
            // Without this guard, Rows[0] below would throw when the item is missing or filtered
            // out.
            if (ds.Tables[0].Rows.Count == 0)
                return headMastId;
            switch (vcType)
            {
                case "#3":
                    headMastId = ds.Tables[0].Rows[0]["sAcmastid"].ToString();
                    break;
                case "#4":
                    headMastId = ds.Tables[0].Rows[0]["pAcmastid"].ToString();
                    break;
                case "#41":
                    headMastId = ds.Tables[0].Rows[0]["pAcmastid"].ToString();
                    break;
            }
            return headMastId;
        }
        /// <summary>
        /// 获取料品物流类型Id
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public  string getItVatGrpID(string itMastID)
        {
            // A missing item yields an empty string, which getItemAcmastId then uses as the group
            // id in its condition.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT Itmast.ItVatGrpId FROM Itmast  " + Settings.dbNoLockString + "  WHERE Itmast.R = 0 AND  Itmast.T = 0 AND Itmast.ItMastID = '" + escapeSql(itMastID) + "'";
            object itVatGrpId;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {

                itVatGrpId = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return itVatGrpId == null ? string.Empty : itVatGrpId.ToString();
        }
        /// <summary>
        /// 得到料品某凭证对应会计科目*
        /// </summary>
        /// <param name="itCode"></param>
        /// <param name="vcType"></param>
        /// <param name="vcSubType"></param>
        /// <returns></returns>
        public  BillItem getItemAcmastId(string itCode, string vcType,string vcSubType)
        {
            // Chains two lookups: the item's ItVatGrpId, then the trade configuration for that
            // group, voucher type and subtype. AcmastId and AcSubId from the first matching row
            // fill the BillItem. With no match, the BillItem is returned as constructed.
            BillItem bItem = new BillItem();
            string itVatGrpId = getItVatGrpID(itCode);
            ItVatGrpDB itVatGrpDB = new ItVatGrpDB();
            // The condition is built as a SQL text fragment for ItVatGrpDB, so each value is
            // escaped here before being placed inside the quotes.
            string condi = "ItvatGrpId ='"+ escapeSql(itVatGrpId) +"'"+" AND VcTypeId ='"+ escapeSql(vcType) +"'"; 
            condi=condi + " AND VcTypeSubId ='"+ escapeSql(vcSubType) +"'"; 
            DataSet ds = itVatGrpDB.getTradeItConfigByCondi(condi);
            if (ds.Tables[0].Rows.Count != 0)
            {
                bItem.acmastID = ds.Tables[0].Rows[0]["AcmastId"].ToString();
                bItem.acsubID = ds.Tables[0].Rows[0]["AcSubId"].ToString();
            }
            return bItem;
        }

        /// <summary>
        /// 找出主单位
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public  DataSet getSingleUnit(string itmastID)
        {
            // The join means a row appears only when the item's UnitId exists in Unit and passes
            // that table's R and T filters.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItMast.UnitId , Unit.UnitName, ItMast.HasMultiUnit  FROM ItMast  " + Settings.dbNoLockString + "  INNER JOIN Unit  " + Settings.dbNoLockString + "  ON ItMast.UnitId = Unit.UnitId  WHERE ItMast.R = 0 AND ItMast.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND  ItMast.ItMastID = '" + escapeSql(itmastID) + "'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// 料品主单位和多单位
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public  DataSet getMultiUnit(string itMastID)
        {
            // Returns one row per ItUnit entry for the item, with HasMultiUnit repeated on each
            // row. An item with no ItUnit rows returns nothing.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItUnit.UnitId, Unit.UnitName ,ItMast.HasMultiUnit  FROM ItMast  " + Settings.dbNoLockString + "  INNER JOIN ItUnit  " + Settings.dbNoLockString + "  ON ItMast.ItMastID = ItUnit.ItMastId INNER JOIN  Unit  " + Settings.dbNoLockString + "  ON ItUnit.UnitId = Unit.UnitId WHERE ItMast.R = 0 AND ItMast.T = 0 AND ItUnit.R = 0  AND ItUnit.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND ItMast.ItMastID = '" + escapeSql(itMastID) + "'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        } /// <summary>
        /// 料品基本属性
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public  DataSet getentityproperty(string itMastID)
        {
            // Filters only on R = 0, with no T or Type condition, so group rows and items can both
            // be returned.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItMast.ItParentId,ItMast.Type,ItMast.BasicUnitId, ItMast.StockUnitId,ItMast.UnitId  FROM ItMast  " + Settings.dbNoLockString + "  WHERE (ItMast.R = 0) AND ItMast.ItMastId ='" + escapeSql(itMastID) + "'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        //料品分组
        public DataSet getItemGroup()
        {
            // Group rows are those with Type 1; the item queries in this class use Type 2.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItMast.ItMastId,ItMast.ItName FROM ItMast  " + Settings.dbNoLockString + "  WHERE ItMast.type=1 AND ItMast.R=0 AND ItMast.T= 0";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 料品属性
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public  DataSet getItemFeature(string itmastID)
        {
            // The stockCount column is always an empty string in this result. The inner join with
            // Itall returns a row only when the item also exists in Itall.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT itmast.HasMultiUnit,itmast.HasItSub,itmast.Type,'' as stockCount FROM itmast  " + Settings.dbNoLockString + "  inner join Itall  " + Settings.dbNoLockString + "  on itmast.itmastid  = itall.itmastid  WHERE Itmast.R = 0 AND Itmast.T = 0 AND Itmast.ItmastId ='" + escapeSql(itmastID) + "'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 根据条件得到料品信息（比对之用）
        /// </summary>
        /// <param name="strCondi"></param>
        /// <returns></returns>
        public  DataSet getByCondi(string strCondi)
        {
            // strCondi is appended after AND exactly as given, without escaping. The caller must
            // pass a complete predicate with its own quoting.
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "SELECT ItMast.ItMastID,ItMast.ItName,ItMast.CitCode,Itmast.UnitId, Itmast.hasItSub FROM ItMast  " + Settings.dbNoLockString + "  WHERE (ItMast.R = 0) AND (ItMast.T = 0) AND " + strCondi;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 料品列表，单据录料品（供刷新之用）
        /// </summary>
        /// <param name="condi"></param>
        /// <returns></returns>
        public  DataSet getItAllListByCondi(string condi)
        {
            // Only the r = 0 filter is applied here. Any T or Type restriction must come from
            // condi, which is appended as given.
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "SELECT ItName, ItParentId, CitCode, ItVatGrpId, ItMastID, UnitId, UnitName,  pipemtr,pipekg,StockCount FROM ItAll  " + Settings.dbNoLockString + "  WHERE  ItAll.r= 0 and " + condi;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        public  string getStockCount(string itmastID)
        {
            // No R or T filter is applied. A missing row becomes an empty string, and a null
            // StockCount becomes an empty string through DBNull's ToString.
            DataBase dataBase = new DataBase();
            object stockCount;
            string sqlString = "SELECT  StockCount FROM  ItAll  " + Settings.dbNoLockString + "  WHERE ItmastID ='" + escapeSql(itmastID) + "'";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                stockCount = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return stockCount == null ? string.Empty : stockCount.ToString();
        }
        /// <summary>
        /// 获取所有料品序列号
        /// </summary>
        /// <param name="strCondi"></param>
        /// <returns></returns>
        public DataSet GetAllByCondi(string strCondi)
        {
            // The left join returns one row per itsub entry. An item with no itsub rows still
            // appears once, with null itsubid and batchNo.
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "SELECT ItAll.ItMastID,ItAll.ItName,ItAll.CitCode,itall.unitid, itall.unitname,itsub.itsubid,itsub.batchNo FROM Itall  " + Settings.dbNoLockString + "  left join itsub  " + Settings.dbNoLockString + "  on itall.itmastid = itsub.itmastid WHERE (Itall.R = 0) AND (Itall.T = 0) AND " + strCondi;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
         /// <summary>
        /// 会计初始数（局部）*
        /// </summary>
        /// <param name="condiString"></param>
        /// <param name="strgroupCondi"></param>
        /// <returns></returns>
        public DataSet getAccountingRegister(string condiString, string strgroupCondi)
        {
            // drcr is cr minus dr for each voucher line: cr 100 and dr 30 give 70. Rows are
            // ordered by voucher date, then by bill id.
            DataBase dataBase = new DataBase();
            DataSet ds;
            // The R = 0 checks sit in the join conditions. Billadd is outer joined, so bills
            // without a billadd row still appear with a null name.
            string sqlString = "SELECT ACcount.account as heads,ACcount.AcParentId,  VOUCHER.acmastid,billmast.billno,BILLMAST.vcTypeid, billadd.name,voucher.billmastid,(voucher.cr-voucher.dr) as drcr from voucher  " + Settings.dbNoLockString + " inner join billmast  " + Settings.dbNoLockString + "  on billmast.billmastid = voucher.billmastid and billmast.R=0  INNER JOIN ACcount  " + Settings.dbNoLockString + "  on voucher.acmastid=ACcount.acmastid and account.R=0  Left outer join billadd  " + Settings.dbNoLockString + "  on billmast.billmastid=billadd.billmastid and billadd.R=0  WHERE voucher.R=0 and Voucher.T=0 and " + condiString + " ORDER BY voucher.dt,voucher.billmastid";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString); //fill all account info
            }
            return ds;
        }

        /// <summary>
        /// 库存初始数
        /// </summary>
        /// <param name="condiString"></param>
        /// <param name="strgroupCondi"></param>
        public DataSet getInvRegister(string condiString, string strgroupCondi)
        {
            // No space is inserted between condiString and the "and" that follows it, so the
            // condition must end in a space or a closing parenthesis. The self-join on itparent
            // supplies the group name, and billdet.td is returned as tax.
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "select  billmast.billno,billmast.vcno,billadd.name,billdet.qty, itmast.itname,itparent.itname as groupname,billdet.amount, billdet.td as tax from  billmast  " + Settings.dbNoLockString + "   inner join billdet  " + Settings.dbNoLockString + "  on billmast.billmastid=billdet.billmastid and billdet.R=0 left  join itmast  " + Settings.dbNoLockString + "  on billdet.itmastid=itmast.itmastid and itmast.R=0  left join billadd  " + Settings.dbNoLockString + "  on billmast.billmastid= billadd.billmastid  left join itmast itparent  " + Settings.dbNoLockString + "  on itmast.itparentid=itparent.itmastid  WHERE  " + condiString + "and billmast.R=0 and billmast.T=0 ORDER by billmast.vcno";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 按品项查询牌号*
        /// </summary>
        /// <returns></returns>
        public  DataSet getProductList()
        {
            // Reads PipeProduct rows with Type 2 and both R and T equal to 0.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT PipeProductId,Name FROM PipeProduct  " + Settings.dbNoLockString + "  WHERE R = 0 and T = 0 AND Type = 2";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// No R or T filter is applied. A missing row gives 0. Otherwise the value is parsed from
        /// its string form, so a null IsBatch (empty string) makes int.Parse throw a
        /// FormatException.
        /// </summary>
        public int getIsBatch(string itMastID)
        {
            string sqlString = "SELECT IsBatch FROM ItMast  " + Settings.dbNoLockString + "  WHERE ItMastId ='" + escapeSql(itMastID) + "'";
            DataBase dataBase = new DataBase();
            object isBatch;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                isBatch = dataBase.ExecuteScalar(dbConn, CommandType.Text, sqlString);
            }
            return isBatch == null ? 0 : int.Parse(isBatch.ToString());
        }

        #region 外销出货单使用
        /// <summary>
        /// 根据料号、品名查找相关料品
        /// </summary>
        /// <param name="itCodeOrName"></param>
        /// <param name="citCodeORitName"></param>
        /// <returns></returns>
        public DataSet getCNItemListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {
            // Same search order and flag values as getListByCodeOrItName (name prefix, code
            // prefix, then full list), but run against the ConsItem table.
            citCodeORitName = string.Empty;
            DataSet ds = new DataSet();
            if (itCodeOrName != string.Empty)
            {
                citCodeORitName = "ITNAME";
                ds = getCNItemListByName(itCodeOrName);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    ds = getCNItemListByCode(itCodeOrName);
                    citCodeORitName = "CITCODE";
                }
            }
            if (itCodeOrName == string.Empty || ds.Tables[0].Rows.Count == 0)
            {
                ds = getCNItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;
        }

        /// <summary>
        /// 按品名查询料品
        /// </summary>
        /// <param name="paraName"></param>
        /// <returns></returns>
        private DataSet getCNItemListByName(string paraName)
        {
            // Prefix search on ConsItem.ItName; % and _ in the input act as wildcards.
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ConsItem.CitCode,ConsItem.ItName,ConsItem.ConsItemId,ConsItem.ItParentId FROM ConsItem  " + Settings.dbNoLockString + "  where ConsItem.type=2  and ConsItem.R=0 and ConsItem.T=0 and ConsItem.ItName like '" + escapeSql(paraName) + "%'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 按料号查询料品*
        /// </summary>
        /// <param name="paraCode"></param>
        /// <returns></returns>
        private DataSet getCNItemListByCode(string paraCode)
        {
            // Prefix search on ConsItem.CitCode with the same wildcard behaviour.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT CitCode, ItName, ConsItemID, ItParentId  FROM ConsItem " + Settings.dbNoLockString + " WHERE Type = 2 AND R = 0 AND T = 0 AND CitCode LIKE '" + escapeSql(paraCode) + "%'";
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        private DataSet getCNItemList(int T)
        {
            // T is joined in as an int; the only caller in this class passes 0.
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ConsItemID,CitCode,ItName,ItParentId FROM ConsItem  " + Settings.dbNoLockString + " WHERE Type=2 AND R=0 AND T= " + T;
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// 根据料号、品名查询内部编号、料号、品名
        /// </summary>
        /// <param name="itCodeORName"></param>
        /// <returns></returns>
        public DataSet getCNIdItemNameByCodeORItname(string itCodeORName)
        {
            // Exact CitCode match first, then exact ItName, against ConsItem. Empty input returns
            // a DataSet with no tables.
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            string sqlString = "SELECT  ConsItemID, ItName, CitCode FROM ConsItem " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND (Type = 2) ";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                if (itCodeORName != string.Empty)
                {
                    //按料号
                    ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString + " AND CitCode ='" + escapeSql(itCodeORName) + "'");
                    //若无数据则按品名查询
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString + " AND ItName = '" + escapeSql(itCodeORName) + "'");
                    }
                }
            }
            return ds;
        }
        public DataSet getByConsItemID(string consItemID)
        {
            // Returns all ConsItem columns for the id, with the R = 0 and T = 0 filter applied.
            DataBase dataBase = new DataBase();
            DataSet ds;
            string sqlString = "SELECT ConsItem.* FROM ConsItem  " + Settings.dbNoLockString + "  WHERE (R = 0) AND (T = 0) AND  ConsItemId = '" + escapeSql(consItemID) + "'";
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted SQL literal it is joined
        /// into: O'Brien becomes O''Brien. Null becomes an empty string.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
