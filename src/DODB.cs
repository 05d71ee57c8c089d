/*
 * Reads and saves delivery-order records (DOMast header with DODet lines) through the shared
 * DataBase helper. post runs one save: it stamps a transaction number on new records, opens a
 * ReadCommitted transaction, assigns or builds the bill number, rejects duplicate manual numbers,
 * copies the number into the log row and writes the dataset. The remaining methods open a
 * short-lived connection, run a single text query and return the resulting DataSet. Only the first
 * DOMast row is read or changed, so callers must supply that row, and post also needs a LogMast
 * row.
 */
using Common;
using Common.Model;
using System;
using System.Data;

namespace DataAccess {
public class DODB {
    public DODB() {
    }
    /// <summary>
    /// Returns true after commit; any failure, including a duplicate number, is rethrown as
    /// DALException with " [Updatefailure]" appended to the message and the dataset attached. The
    /// connection is disposed in the finally block whether or not the commit ran.
    /// </summary>
    public bool post(DODS ds, EntryEnum entry) {
        DataBase dataBase = new DataBase();
        try {
            IDbConnection con;
            IDbTransaction tran;
            // The transaction number is stamped before preparation and outside the transaction,
            // and only for new records.
            if (entry == EntryEnum.ADD) {
                replanceTranNo(ds);
            }
            dataBase.prepareDsForUpdation(ds, "DOMast", entry);
            con = dataBase.GetConnection();
            try {
                tran = con.BeginTransaction(IsolationLevel.ReadCommitted);
                dataBase.TrackUpdate(ds, entry, tran, "DOMast", "DOMastId");
                if (entry == EntryEnum.ADD) {
                    // The bill number is assigned only after TrackUpdate and inside the same
                    // transaction, so the number lookup shares that transaction.
                    replanceNewNo(ds, tran, dataBase);
                }
                bool valid = validateNumber(ds, tran, dataBase);
                if (valid == false) {
                    throw new Exception("Duplicate Number");
                }
                // LogMast row 0 takes the final bill number, so it must run after replanceNewNo
                // and validateNumber.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["DOMast"].Rows[0]["BillNo"];
                dataBase.UpdateDataset(ds, entry, tran, "DOMast", "DOMastId");
                tran.Commit();
                return true;
            }
            finally {
                if (con != null) con.Dispose();
            }
        }
        catch (Exception ex) {
            throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
        }
    }

    private void replanceTranNo(DODS ds) {
        string strTranNo = TranDB.getTranNo();
        DataRow dr = ds.Tables["DOMast"].Rows[0];
        dr["TNo"] = strTranNo;
    }

    /// <summary>
    /// Both branch prefixes are looked up first, then NoEntryType "0" takes a number from
    /// NomastDB.newBillNo, which fills BillNo, Pfix, Vcno and Sfix. Any other type builds BillNo
    /// from the row's own parts, trimmed: Pfix " A", Vcno "12 " and Sfix "" give "A12".
    /// </summary>
    private void replanceNewNo(DODS ds, IDbTransaction tran, DataBase dataBase) {
        DataRow row = ds.Tables["DOMast"].Rows[0];
        LocDB loc = new LocDB();
        string pLocBrPfix = loc.getBrPfix(row["LOCID"].ToString());
        string sLocBrPfix = loc.getBrPfix(row["SECID"].ToString());
        if (row["NoEntryType"].ToString() == "0") {
            string noMastId = row["NoMastId"].ToString();
            string pLocId = row["LocId"].ToString();
            string sLocId = row["SecId"].ToString();
            // DateTime.Parse uses the current culture and throws if dt is empty or not a date;
            // post then wraps that error.
            DateTime dt = DateTime.Parse(row["dt"].ToString());
            NomastDB nomastDb = new NomastDB();
            Number no = nomastDb.newBillNo(noMastId, pLocId, sLocId, pLocBrPfix, sLocBrPfix, dt, tran, dataBase);
            row["BillNo"] = no.no;
            row["Pfix"] = no.pPfix;
            row["Vcno"] = no.vcNo;
            row["Sfix"] = no.sPfix;
        }
        else {
            row["BillNo"] = row["Pfix"].ToString().Trim() + row["Vcno"].ToString().Trim() + row["Sfix"].ToString().Trim();
        }
    }

    public void fillByID(DODS ds, string DOMastId) {
        DataBase dataBase = new DataBase();
        using (IDbConnection con = dataBase.GetConnection()) {
            dataBase.FillDatasetByID(ds, con, "DOMastId", DOMastId);
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal: O'Neil becomes
    /// O''Neil. A null stays null, and concatenating it yields an empty literal ''.
    /// </summary>
    private static string quote(string value) {
        return value == null ? null : value.Replace("'", "''");
    }

    public DataSet getItemnNoValueListByDOMastId(string DOMastId) {
        DataBase dataBase = new DataBase();
        string sqlCmd = " SELECT DODet.ItmastId, ItMast.ItName, ItMast.CitCode  FROM DODet INNER JOIN ItMast ON DODet.ItmastId = ItMast.ItMastID  WHERE DODet.R = 0 AND DODet.T = 0  AND DODet.DOMastId = '" + quote(DOMastId) + "'";
        DataSet ds;
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }

    /// <summary>
    /// T is the value matched against DOMast.T, and dCondi is added as-is after AND, so it must be
    /// a complete SQL condition. Results list the newest transaction numbers first.
    /// </summary>
    public DataSet getByCondi(string dCondi, int T) {
        DataBase dataBase = new DataBase();
        string sqlCmd = "SELECT DOMast.DOMastId, DOMast.BillNo, DOMast.Dt FROM DOMast" +
                        "  WHERE DOMast.R = 0 AND DOMast.T = " + T + " AND " + dCondi +
                        " ORDER BY  DOMast.TNO DESC ";

        DataSet ds;
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }

    public DataSet getUnitListByDOMastId(string DOMastID) {
        DataBase dataBase = new DataBase();
        string sqlCmd = "SELECT DODet.DODetId,DODet.UnitId,Unit.UnitName FROM DODet INNER JOIN Unit " +
        " ON DODet.UnitId = Unit.UnitId WHERE Unit.T = 0 AND Unit.R = 0 AND DODet.T = 0 " +
        " AND DODet.DOMastId ='" + quote(DOMastID) + "'";
        DataSet ds;
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }

    public DataSet getentityproperty(string DOMastID) {
        DataBase dataBase = new DataBase();

        string sqlCmd = "SELECT DOMast.VcTypeId, DOMast.VcTypeSubId, DOMast.NoMastId, DOMast.mid FROM DOMast " +
        "WHERE (DOMast.R = 0) AND (DOMast.T = 0) AND DOMast.DOMastId='" + quote(DOMastID) + "'";
        DataSet ds;
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }

    public DataSet getBatchNoListByDOMastId(string DOMastID) {
        DataBase dataBase = new DataBase();
        string sqlCmd = "SELECT DODet.DODetId, DODet.itsubid,itsub.BatchNo FROM DODet " +
        "INNER JOIN itsub  ON DODet.ItsubId = itsub.ItsubId WHERE ItSub.T = 0 AND ItSub.R = 0 AND DODet.T = 0 " +
        " AND DODet.DOMastId ='" + quote(DOMastID) + "'";

        DataSet ds;
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }

    public DataSet getAcSubNoListByDOMastId(string DOMastID) {
        DataBase dataBase = new DataBase();


        // Unlike the other detail queries, this filters DODet on R only, so detail rows with any T
        // value are returned.
        string sqlCmd = " SELECT  DODet.AcSubId, AcMast.Account , DODet.AcHeadId " +
                    "FROM DODet INNER JOIN Acmast ON DODet.AcSubId = AcMast.AcMastId " +
                    "WHERE Acmast.T = 0 AND Acmast.R = 0 AND DODet.R = 0 AND DODet.DOMastId = '" + quote(DOMastID) + "'";


        DataSet ds;
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }
    /// <summary>
    /// Only manual numbers (NoEntryType other than "0") are checked, through
    /// NomastDB.validateMannualNo against BillNo and Dt. Generated numbers return true without a
    /// check.
    /// </summary>
    private bool validateNumber(DODS ds, IDbTransaction tran, DataBase dataBase) {
        bool valid = true;
        if (ds.Tables["DOMast"].Rows[0]["NoEntryType"].ToString() != "0") {
            NomastDB nomasttDB = new NomastDB();
            valid = nomasttDB.validateMannualNo(
                ds.Tables["DOMast"].Rows[0],
                ds.Tables["DOMast"],
                "BillNo",
                "Dt",
                tran,
                dataBase
            );
        }
        return valid;
    }

    public DataSet getDODetailByID(string strDOMastID) {
        DataBase dataBase = new DataBase();
        DataSet ds = new DataSet();
        // The WHERE filters on DODet, unit and itmast columns, so a header with no matching live
        // detail, unit or item row returns no rows despite the left joins. The id is placed in an
        // IN list holding one quoted value.
        string sqlCmd = @"select DOMast.DOMastId,DODet.DODetId,DODet.rate,
            DODet.amount,DODet.discount,DODet.disrate,DODet.qty,
            DODet.TaxRate,DODet.Tax,itmast.itname,itmast.citcode,unit.unitname 
            from DOMast left join DODet on DOMast.DOMastid=DODet.DOMastid 
            left join unit on unit.unitid=DODet.unitid 
            left join itmast on DODet.itmastid=itmast.itmastid 
  where DOMast.T=0 and DOMast.R=0 and DODet.T=0 
            and DODet.R=0 and unit.T=0 and unit.R=0 and itmast.T=0 
            and itmast.R=0 and DOMast.DOMastId in ('" + quote(strDOMastID) + @"')
order by DODet.DOMastId, DODet.slno ";
        using (IDbConnection con = dataBase.GetConnection()) {
            ds = dataBase.ExecuteDataset(con, CommandType.Text, sqlCmd);
        }
        return ds;
    }
}
}
