/*
 * Saves and queries goods entries in which the first GoodsMast row of a GoodsDS drives numbering
 * and tracking for its ItRefMast, ItRefDet and LogMast rows. post runs on a transaction and
 * DataBase supplied by the caller. It tracks the update, assigns a bill number to new entries,
 * copies the header TNO to the child tables, validates a manually entered number and sets track
 * numbers. It then writes ItRefMast before the GoodsMast group. The other public methods are
 * independent reads that open and dispose their own connections, building SQL by concatenation or,
 * for IN lists, through DataBase.inList with a list of values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class GoodsDB
    {
        #region Constructor

        public GoodsDB()
        {

        }

        #endregion

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal, and returns null
        /// for null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The caller owns tran and dataBase and must commit or roll back, because this method
        /// never commits. The order of steps matters: BillNo has to be assigned before
        /// validateNumber, updateTrackNo and the LogMast copy read it. replanceTranNo is not called
        /// here, so whatever TNO the header already holds is what gets copied to the child rows.
        /// Every exception, including the duplicate-number one, is rethrown as a DALException with
        /// " [Updatefailure]" appended.
        /// </summary>
        public bool post(GoodsDS ds, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            try
            {

                dataBase.TrackUpdate(ds, entry, tran,
                                 "GoodsMast", "GoodsMastId");

                if (entry == EntryEnum.AddOpt)
                {
                    // Only new entries get a number here; on edits the existing BillNo is neither
                    // regenerated nor rebuilt from its parts.
                    replanceNewNo(ds, tran, dataBase);
                }

                replanceTranNoToOthers(ds);

                if (!validateNumber(ds, tran, dataBase))
                {
                    throw new Exception("Duplicate Number");
                }

                updateTrackNo(ds, tran, dataBase);

                // The LogMast table must hold at least one row, because Rows[0] throws on an empty
                // table.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["GoodsMast"].Rows[0]["BillNo"];

                // ItRefMast is written on its own, before the main update of the GoodsMast group.
                dataBase.UpdateDataset(ds, entry, tran, ds.Tables["ItRefMast"]);

                // Add throws ArgumentException when PrepareDSForUpdation is already present, so
                // the dataset must not carry that property when it enters post.
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);

                dataBase.UpdateDataset(ds, entry, tran  ,"GoodsMast" ,"GoodsMastId");

                return true;

            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }

        }

        /// <summary>
        /// Takes a fresh number from TranDB.getTranNo for the first GoodsMast row. post later
        /// copies this TNO to the child rows.
        /// </summary>
        public void replanceTranNo(GoodsDS ds)
        {
            ds.Tables["GoodsMast"].Rows[0]["TNO"] = TranDB.getTranNo();   
        }

        /// <summary>
        /// Every non-deleted row in the three child tables receives the header's TNO. Deleted rows
        /// are skipped because writing to them throws DeletedRowInaccessibleException.
        /// </summary>
        private void replanceTranNoToOthers(GoodsDS ds)
        {
            foreach (DataRow dr in ds.Tables["ItRefMast"].Rows)
            {
                if (dr.RowState == System.Data.DataRowState.Deleted) { continue; }

                dr["TNO"] = ds.Tables["GoodsMast"].Rows[0]["TNO"];

            }
            foreach (DataRow dr in ds.Tables["ItRefDet"].Rows)
            {
                if (dr.RowState == System.Data.DataRowState.Deleted) { continue; }

                dr["TNO"] = ds.Tables["GoodsMast"].Rows[0]["TNO"];
            }
            foreach (DataRow dr in ds.Tables["LogMast"].Rows)
            {
                if (dr.RowState == System.Data.DataRowState.Deleted) { continue; }

                dr["TNO"] = ds.Tables["GoodsMast"].Rows[0]["TNO"];
            }
        }

        /// <summary>
        /// When NoEntryType is "0", LocDB.getBrPfix supplies prefixes for LocId and SecId.
        /// NomastDB.newBillNo then returns a number on the same transaction, and its parts fill
        /// BillNo, Pfix, Vcno and Sfix. Any other NoEntryType keeps the entered parts and joins
        /// them, trimmed, into BillNo; for example, Pfix "GR/", Vcno " 15 " and Sfix "" give
        /// "GR/15".
        /// </summary>
        private void replanceNewNo(GoodsDS ds, IDbTransaction tran, DataBase dataBase)
        {

            DataRow drNewRec = ds.Tables["GoodsMast"].Rows[0];  
            if (drNewRec["NoEntryType"].ToString() == "0")
            {
                LocDB objLocDB = new LocDB();
                String strLocationprofix = objLocDB.getBrPfix(drNewRec["LOCID"].ToString());
                String strSublocationPrefix = objLocDB.getBrPfix(drNewRec["SECID"].ToString());

                string noMastId = drNewRec["NoMastId"].ToString();
                string locId = drNewRec["LocId"].ToString();
                string secId = drNewRec["SecId"].ToString();
                // The dt value is turned into text and parsed back with the current culture, and
                // unparsable text throws FormatException.
                DateTime entrydt = DateTime.Parse(drNewRec["dt"].ToString());

                NomastDB nomastDB = new NomastDB();
                Common.Model.Number number = nomastDB.newBillNo(noMastId, locId, secId, strLocationprofix, strSublocationPrefix, entrydt, tran, dataBase);
                drNewRec["BillNo"] = number.no;
                drNewRec["Pfix"] = number.pPfix;
                drNewRec["Vcno"] = number.vcNo;
                drNewRec["Sfix"] = number.sPfix;
            }
            else 
            { 
                drNewRec["BillNo"] = drNewRec["Pfix"].ToString().Trim() + drNewRec["Vcno"].ToString().Trim() + drNewRec["Sfix"].ToString().Trim();
            }   
        }

        /// <summary>
        /// Each non-deleted ItRefMast row gets the header BillNo as its trackno unless the first
        /// GoodsAdd row's StockAge is not "0" and the row's RefType is "1". For example, StockAge
        /// "1" with RefType "1" keeps the old trackno, while StockAge "0" overwrites every row.
        /// GoodsAdd must have at least one row.
        /// </summary>
        private void updateTrackNo(GoodsDS ds, IDbTransaction tran, DataBase dataBase)
        {
            DataRow dr;

            for (int i = 0; i < ds.Tables["ItRefMast"].Rows.Count; i++)
            {

                dr = ds.Tables["ItRefMast"].Rows[i];

                if (dr.RowState == System.Data.DataRowState.Deleted) { continue; }


                
                if (ds.Tables["GoodsAdd"].Rows[0]["StockAge"].ToString() == "0" || ds.Tables["ItRefMast"].Rows[i]["RefType"].ToString() != "1")
                {
                    // "Goodsmast" still finds the GoodsMast table because DataTableCollection
                    // falls back to a case-insensitive name match when only one table matches.
                    dr["trackno"] = ds.Tables["Goodsmast"].Rows[0]["BillNo"];
                }

            }
        }

        /// <summary>
        /// The connection exists only for the duration of this one fill.
        /// </summary>
        public void fillByID(GoodsDS ds, string goodsMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection cn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, cn, "GoodsMastId", goodsMastId);
            }
        }

        /// <summary>
        /// Only entries whose NoEntryType is not "0" are checked, using NomastDB.validateMannualNo
        /// against the BillNo and Dt columns inside the caller's transaction. Generated numbers
        /// return true without a query.
        /// </summary>
        private Boolean validateNumber(GoodsDS ds, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            Boolean isValid = true;
            if(ds.Tables["Goodsmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
            NomastDB ojbNomastDB = new NomastDB();
            isValid = ojbNomastDB.validateMannualNo(ds.Tables["Goodsmast"].Rows[0], ds.Tables["Goodsmast"], "BillNo", "Dt", tran, dataBase);
            }
            return isValid;

        }
        /// <summary>
        /// Joins the detail lines of one entry to ItMast rows that have R = 0 and T = 0. A line
        /// whose item fails that test is left out.
        /// </summary>
        public DataSet getItemnNoValueListByGoodsMastId(string goodsMastId)
        {
            DataBase dataBase = new DataBase();
            string strSelect =
           " SELECT GoodsDet.ItmastId, ItMast.ItName, ItMast.CitCode "
            + " FROM GoodsDet INNER JOIN ItMast ON GoodsDet.ItmastId = ItMast.ItMastID "
            + " WHERE GoodsDet.R = 0 AND ItMast.T = 0 AND ItMast.R = 0 "
            + " AND GoodsDet.GoodsMastId = '" + escapeSql(goodsMastId) + "'";

            DataSet ds;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }
        public string getMid(string goodsMastID)
        {
            DataBase objdb = new DataBase();


            string strSelect = "SELECT mid FROM GoodsMast WHERE (R = 0) "
                + "AND GoodsMastId = '" + escapeSql(goodsMastID) + "'";

            Object obj;
            using (IDbConnection cn = objdb.GetConnection())
            {
                obj = objdb.ExecuteScalar(cn, CommandType.Text, strSelect);
            }
            // A null scalar gives an empty string, and DBNull also becomes empty through ToString.
            // Only R is filtered here, not T.
            return (obj == null) ? string.Empty : obj.ToString();
        }
        /// <summary>
        /// dCondi is appended as a complete SQL condition. The left joins keep entries that have no
        /// GoodsAdd or Account row, and those columns come back as nulls. The newest TNo comes
        /// first.
        /// </summary>
        public DataSet getGoodsListByCondi(string dCondi)
        {
            DataBase objdb = new DataBase();


           string strSelect = "SELECT GoodsMast.GoodsMastId,GoodsMast.BillNo,GoodsMast.VcNo,GoodsMast.Dt" 
            + ",GoodsMast.Totamt, GoodsMast.LocId, GoodsMast.SecId, GoodsAdd.Name,GoodsAdd.Add1" 
            + ",GoodsAdd.add2, GoodsAdd.Add3, GoodsAdd.post, GoodsAdd.PinCode" 
            + ",GoodsAdd.PhoneCode,GoodsAdd.PhoneNo,Account.Account,Account.Pfix,GoodsMast.Remark "
            + " FROM GoodsMast LEFT OUTER JOIN GoodsAdd ON GoodsMast.GoodsmastId = GoodsAdd.GoodsmastId AND GoodsAdd.R = 0 "
            + " LEFT OUTER JOIN Account ON Goodsmast.AcmastId = Account.AcmastId "
            + " WHERE GoodsMast.R = 0 "
            + " AND " + dCondi 
            +" ORDER BY GoodsMast.TNo DESC ";

            DataSet ds;
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                ds = objdb.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }


        public DateTime getGrnDnDt(string goodsmastID)
        {
            DataBase objdb = new DataBase();


            string strSelect = "SELECT Dt  FROM GoodsMast "
            + " WHERE R = 0 AND GoodsMastId = '" + escapeSql(goodsmastID) + "'";

            Object obj;
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                obj = objdb.ExecuteScalar(cn, CommandType.Text, strSelect);
            }
            // Parsing needs a row with a value: a null scalar throws NullReferenceException, and
            // DBNull becomes empty text that makes DateTime.Parse throw FormatException.
            return DateTime.Parse(obj.ToString());
        }

        public DataSet getBatchNoListByGoodsMastId(string GoodsMastID)
        {
            DataBase dataBase = new DataBase();
           string strSelect = "SELECT GoodsDet.GoodsDetId, GoodsDet.ItSubId,ItSub.BatchNo " 
            + " FROM GoodsDet INNER JOIN ItSub "
            + " ON GoodsDet.ItSubId = ItSub.ItSubId "
            + " WHERE ItSub.T = 0 AND ItSub.R = 0 AND GoodsDet.R = 0 "
            + " AND GoodsDet.GoodsmastId ='" + escapeSql(GoodsMastID) + "'";


            DataSet ds;
            using (System.Data.IDbConnection cn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds; ;
        }
       /// <summary>
       /// The list passed to DataBase.inList is then handed to ExecuteDataset as an array together
       /// with the SQL, so the two must be used as a pair. The ids are matched against ItRefBaseID.
       /// </summary>
       public DataSet getEntryRefIdListByItRefmastIdList(string itRefmastIdList)
       {
        DataBase dataBase = new DataBase();
        List<object> values = new List<object>();
        string strSelect = "SELECT itRefDetId, EntryRefId, ItRefBaseId, itRefMastId  "
        + "FROM ItRefDet WHERE ItRefDet.R = 0 AND ItRefDet.ItRefBaseID IN(" + DataBase.inList(itRefmastIdList, values) + ")";
        
         DataSet ds;
         using (IDbConnection cn = dataBase.GetConnection())
         {
             ds = dataBase.ExecuteDataset(cn, strSelect, values.ToArray());
         }
         return ds;
       }

        public int getReccountByItRefMastId(string strItRefMastIdList)
        {
            DataBase dataBase = new DataBase();
            List<object> values = new List<object>();

            string strSelect = "SELECT COUNT(ItRefDet.ItRefmastId) AS totcntRec " 
            + " FROM ItRefDet WHERE ItRefDet.R = 0 AND  ItRefDet.ItRefMastID IN (" + DataBase.inList(strItRefMastIdList, values) + ")";
            Object  obj;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(cn, null, strSelect, values.ToArray());
            	// COUNT over no rows returns 0 rather than NULL, and the result is converted by
            	// parsing its text.
            	return obj == null ? (0) : (int.Parse(obj.ToString()));
            }
        }

        /// <summary>
        /// Returns each detail line's unit name. Lines whose Unit row fails the R = 0 and T = 0
        /// test are dropped by the inner join.
        /// </summary>
        public DataSet getUnitListByGoodsMastId(string goodsMastID)
        {
            DataBase dataBase = new DataBase();
           string strSelect =
             " SELECT GoodsDet.GoodsDetId,GoodsDet.UnitId,Unit.UnitName" 
            + " FROM GoodsDet INNER JOIN Unit "
            + " ON GoodsDet.UnitId = Unit.UnitId"
            + " WHERE Unit.T = 0 AND Unit.R = 0 AND GoodsDet.R = 0 "
            + " AND GoodsDet.GoodsmastId ='" + escapeSql(goodsMastID) + "'";


            DataSet ds;
            using (System.Data.IDbConnection cn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds; ;
        }

        /// <summary>
        /// A dataset is returned instead of a scalar because three columns are read. The result is
        /// empty when no row with R = 0 matches.
        /// </summary>
        public DataSet getentityproperty(string goodsMastID)
        {
            DataBase dataBase = new DataBase();

           string strSelect = "SELECT GoodsMast.VcTypeId, GoodsMast.VcTypeSubId, GoodsMast.mid "
+ "FROM GoodsMast WHERE (GoodsMast.R = 0) "
+ "AND GoodsMast.GoodsMastId ='" + escapeSql(goodsMastID) + "'";
            DataSet ds;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }
       public string getByBillNo(string billNo)
       {
           DataBase objDB = new DataBase();
           string goodsMastId;
         string strSelect = " SELECT Goodsmast.GoodsmastId"
        +" FROM Goodsmast "
        +" WHERE  GoodsMast.R = 0 AND GoodsMast.T = 0 AND GoodsMast.BillNo = '" + escapeSql(billNo) + "'";

            using (IDbConnection cn = objDB.GetConnection())
            {
                // The direct cast gives null when no row is found but throws InvalidCastException
                // if the scalar is DBNull.
                goodsMastId = (string)objDB.ExecuteScalar(cn, CommandType.Text, strSelect);
            }
            return goodsMastId;
       }

        /// <summary>
        /// The location filter starts as "1=1" and appends LOCID and SECID tests unless the value
        /// is "#ALL". For example, "L1" and "#ALL" give "1=1 AND Goodsmast.LOCID ='L1'".
        /// </summary>
        public DataSet getVchWiseDailyTransaction(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {


            string strLocSection = "1=1";
            if (strLocation != "#ALL")
            {
                strLocSection = strLocSection + " AND Goodsmast.LOCID ='" + escapeSql(strLocation) + "'";
            }

            if (strSubLocation != "#ALL")
            {
                strLocSection = strLocSection + " AND Goodsmast.SECID ='" + escapeSql(strSubLocation) + "'";
            }

            // Upper-casing first lets the case-sensitive Replace catch billmast written in any
            // letter case. It also upper-cases any quoted values in the text.
            condiString = condiString.ToUpper();
            condiString = condiString.Replace("BILLMAST", "goodsmast");

            orderString = orderString.ToUpper();
            orderString = orderString.Replace("BILLMAST", "GOODSMAST");
            // The inner joins drop entries that lack a GoodsAdd, Nomast, VoucherBillType or LocSec
            // match. LocSec is joined twice, plainly for the location name and as LOCSEC_A for the
            // sub-location name. The dates are compared as quoted text, so their format must be
            // one the server can convert.
            string strSelect = "SELECT GoodsMast.GoodsMastId,GoodsMast.DT,GoodsMast.Totamt AS CR,GoodsMast.BILLNO, GoodsMast.RefNo, GoodsMast.LocId, GoodsMast.SecId, "
            + " GoodsMast.REMARK As Narration,GoodsMast.mid, GoodsAdd.NAME, GoodsMast.AcsubId, GoodsMast.AcheadId, GoodsMast.Pfix,GoodsMast.Vcno,GoodsMast.Sfix, "
            + " ISNULL(ACCOUNT.PFIX,' ') AS ACPFIX,ISNULL(ACSUB.ACCOUNT,' ') AS SUBNO, "
            + " ISNULL(ACCOUNT.PFIX,'') + '-' + ISNULL(GoodsAdd.Name,'') AS PARTICULARS, "
            + " Nomast.Abrv,VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix, "
            + " LocSec.Name AS LOCNAME,LocSec_A.NAME AS SecName "
            + " FROM "
            + " GoodsMast INNER JOIN GoodsAdd ON GoodsMast.GoodsMastId = GoodsAdd.GoodsMastId AND GoodsAdd.R = 0 "
            + " LEFT OUTER JOIN Account ON GoodsMast.AcmastId = Account.AcMastId "
            + " LEFT OUTER JOIN Acsub ON "
            + " GoodsMast.AcsubId = Acsub.acmastid "
            + " INNER JOIN Nomast ON GoodsMast.NomastId = Nomast.NomastId AND Nomast.R = 0 "
            + " INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillTypeID "
            + " INNER JOIN LOCSEC ON GoodsMast.LocId = LOCSEC.locsecId AND LocSec.R = 0 "
            + " INNER JOIN LOCSEC LOCSEC_A ON GoodsMast.SecId = LocSec_A.LocSecID AND LocSec_A.R = 0 "
            + " WHERE GoodsMast.T = 0 AND GoodsMast.R = 0 AND " + strLocSection + " AND " + condiString + " AND GoodsMast.Dt >='" + escapeSql(fromDate) + "' AND GoodsMast.Dt <='" + escapeSql(toDate) + "' "
            + " ORDER BY " + orderString + " ";

            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }
 
        public DataSet getGoodsTranList(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString)
        {
            DataBase dataBase = new DataBase();
            String strLocSection = "1=1";
            if (strLocID != "#ALL")
            {
                strLocSection = strLocSection + " AND Goodsmast.LOCID ='" + escapeSql(strLocID) + "'";
            }
           
            if (strSecID != "#ALL")
            {
                strLocSection = strLocSection + " AND Goodsmast.SECID ='" + escapeSql(strSecID) + "'";
            }

            // Unlike getVchWiseDailyTransaction, no upper-casing is done, so only the lower-case
            // "billmast" is replaced.
            condiString = condiString.Replace("billmast", "goodsmast");

            // The query returns one row per live GoodsDet line, with item, account and party
            // details. It is ordered by voucher sub-type, date and then the Pfix, Vcno and Sfix
            // number parts.
            string strSelect = " SELECT GoodsMast.GoodsmastId,Goodsmast.BillmastId, Goodsmast.Dt, Goodsmast.BillNo, Goodsmast.RefNo, " 
            +" Goodsmast.VcTypeSubId,Goodsmast.AcmastId,Goodsmast.AcSubId,GoodsMast.Remark, "
            +" GoodsDet.ItmastId,GoodsDet.Rate, GoodsDet.Amount,GoodsDet.Qty, GoodsDet.MQty, GoodsDet.Tqty, GoodsDet.PurchQty,GoodsDet.MPurchQty,GoodsDet.TPurchQty,GoodsDet.SalesQty,GoodsDet.MSalesQty,GoodsDet.TSalesQty, "
            +" ItAll.ItName, ItAll.UnitName, Account.Account,Account.Pfix As AcPfix,GoodsAdd.Name, GoodsAdd.PartyBillNo, GoodsAdd.PartyDt ,NoMast.Abrv, "
            +" VoucherBillType.Pfix As VcSubTypePfix "
            +" FROM GoodsMast INNER JOIN GoodsDet ON GoodsMast.GoodsmastId = GoodsDet.GoodsmastId AND GoodsDet.R = 0 "
            +" INNER JOIN Account ON GoodsMast.AcmastID = Account.AcMastId AND Account.R = 0 " 
            +" INNER JOIN GoodsAdd ON GoodsMast.GoodsmastId = GoodsAdd.GoodsmastId AND GoodsAdd.R = 0 "
            +" INNER JOIN NoMast ON GoodsMast.NoMastId = NoMast.NoMastId AND Nomast.R = 0 "
            +" INNER JOIN ItAll ON GoodsDet.ItmastId = ItAll.ItMastID  "
            +" INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillType.VoucherBillTypeId "
            +" WHERE GoodsMast.T = 0 AND GoodsMast.R = 0 AND " + condiString + " AND " + strLocSection + " AND GoodsMast.DT >='" + escapeSql(fromDate) + "' AND GoodsMast.DT <='" + escapeSql(toDate) + "'"
            +" ORDER BY GoodsMast.VCTYPESUBID,GoodsMast.DT,GoodsMast.PFIX,GoodsMast.VCNO,GoodsMast.SFIX";

            DataSet ds;
            using (System.Data.IDbConnection cn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }

        public DataSet getGoodsDetailByID(string strGoodsmastID)
        {
            DataBase objdb = new DataBase();
            DataSet objds = new DataSet();
            // Although these are left joins, the WHERE tests on the goodsdet, unit and itmast
            // columns drop any header that lacks those rows.
            string strSelect = "select goodsmast.goodsmastid,goodsdet.goodsdetid,goodsdet.rate,goodsdet.amount,goodsdet.discount,goodsdet.disrate,goodsdet.qty,goodsdet.TaxRate,goodsdet.Tax,itmast.itname,itmast.citcode,unit.unitname from goodsmast left join goodsdet on goodsmast.goodsmastid=goodsdet.goodsmastid left join unit on unit.unitid=goodsdet.unitid ";
            strSelect = strSelect + " left join itmast on goodsdet.itmastid=itmast.itmastid ";
            strSelect = strSelect + " where goodsmast.T=0 and goodsmast.R=0 and goodsdet.T=0 and goodsdet.R=0 ";
            strSelect = strSelect + " and unit.T=0 and unit.R=0 and itmast.T=0 and itmast.R=0";
            // The escaped id sits inside one quoted literal, so the IN clause matches a single id.
            strSelect = strSelect + " and goodsmast.goodsmastId in ('" + escapeSql(strGoodsmastID) + "') order by goodsdet.goodsmastid, goodsdet.slno ";
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                objds = objdb.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return objds;
        }

        public decimal getDiscountByCondi(string strCondi)
        {
            DataBase objDB = new DataBase();
            string strSelect = "SELECT avg(GoodsDet.Discount) as Discount " 
            + " FROM GoodsDet WHERE (Goodsdet.R = 0) AND " + strCondi;

            object discount;
            using (System.Data.IDbConnection cn = objDB.GetConnection())
            {
                discount = objDB.ExecuteScalar(cn, CommandType.Text, strSelect);
            }
            // AVG over no matching rows yields NULL, which maps to 0. Any other value is parsed
            // from its text by decimal.Parse in the current culture.
            return (discount != null && discount != DBNull.Value) ? decimal.Parse(discount.ToString()) : 0;

        }

    }
}
