/*
 * Reads and writes the Company record and the financial-year setup for the current location, with
 * each method creating its own DataBase helper and connection. post(CompanyDS, EntryEnum) saves a
 * dataset by running change tracking and then the dataset update inside one ReadCommitted
 * transaction. The parameterless post copies the year dates from Settings.locationInfo into LocSec
 * and adds a FinPeriod row when none matches those dates. The getters read single columns from
 * Company rows with R = 0 and T = 0, and several of them append caller-supplied SQL condition text
 * directly to their WHERE clauses.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class CompanyDB
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, turning
        /// O'Neil into O''Neil. A null stays null, and string concatenation then treats it as empty
        /// text.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// TrackUpdate runs before UpdateDataset on the same transaction, and the commit happens
        /// only after both return. Every failure is rethrown as a DALException that carries the
        /// dataset and has " [Updatefailure]" appended to its message, so false is never returned.
        /// The finally block disposes the transaction whether or not it was committed.
        /// </summary>
        public bool post(CompanyDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // ExtendedProperties.Add throws on a duplicate key, so the flag is added only when
                // it is absent; this lets the same dataset be posted more than once.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }
              
                    using (IDbConnection cn = dataBase.GetConnection())
                    {
                        tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                        dataBase.TrackUpdate(ds, entry, tran,
                                "Company", "CompanyId");
                        
                        dataBase.UpdateDataset(ds, entry, tran,
                                   "Company", "CompanyId");

                        // Returning from inside the using block still disposes the connection, and
                        // the finally block then disposes the transaction.
                        tran.Commit();
                        return true;
                    
                }

            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
          
        /// <summary>
        /// The connection is opened only for this single fill and is disposed as soon as it
        /// finishes.
        /// </summary>
        public void fillByID(CompanyDS ds, string companyId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection cn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, cn, "CompanyId", companyId);
            }
        }


        /// <summary>
        /// Stamps every non-deleted row in every table of ds with one entry date taken from
        /// GetEntrydt. When the first Company row has a non-empty TNO, it also copies that TNO to
        /// those rows. A DBNull TNO becomes an empty string through ToString and is therefore not
        /// copied. Deleted rows are skipped because writing to them throws. An empty Company table
        /// makes Rows[0] throw.
        /// </summary>
        private void setData(CompanyDS ds)
        {
            DataBase dataBase = new DataBase();
            String tno = ds.Tables["Company"].Rows[0]["TNO"].ToString();
            object entrydt = dataBase.GetEntrydt();

            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState == System.Data.DataRowState.Deleted) { continue; }
                    
                    dr["EDT"] = entrydt;
                    if (tno != null && tno != String.Empty)
                    {
                        dr["TNO"] = tno;
                    }

                }

            }

        }
        /// <summary>
        /// Returns every column of the Company rows with R = 0 and T = 0. Settings.dbNoLockString
        /// is inserted after the table name in this query and in most of the getters below.
        /// </summary>
        public DataSet getCompanyInfo()
        {
            DataBase objdb = new DataBase();

            string strSelect =
            "SELECT Company.* FROM Company " + Settings.dbNoLockString + " "
            + "WHERE R = 0 "
            + "AND T = 0";

            DataSet ds;
            using (IDbConnection cn = objdb.GetConnection())
            {
                ds = objdb.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }

        /// <summary>
        /// Writes the year start and end dates from Settings.locationInfo to the location's LocSec
        /// row. It then inserts a FinPeriod row for that exact date pair only if none exists, and
        /// both steps share one transaction.
        /// </summary>
        public bool post()
        {
            DataBase objdb = new DataBase();

            String strYearStartDt = Settings.locationInfo.yearStartDt;
            String strYearEndDt = Settings.locationInfo.yearEndDt;

            String strLocUpdate = "UPDATE LocSec SET LocSec.YearStartDt = '" + escapeSql(strYearStartDt) + "'"
                            + ",LocSec.YearEndDt = '" + escapeSql(strYearEndDt) + "' "
                            + "WHERE LocSec.LocSecId = '" + escapeSql(Settings.locationInfo.locationID) + "' "
                            + "AND LocSec.R = 0 "
                            + "AND LocSec.T = 0 ";

            String strFinPeriodSelect = "SELECT FinPeriodId FROM FinPeriod "
                    + "WHERE     (R = 0) AND (T = 0) AND YearStartDt ='" + escapeSql(strYearStartDt) + "' AND YearEndDt ='" + escapeSql(strYearEndDt) + "'";

            String strFinPeriodId = "#F";

            // DateTime.Parse uses the current culture. An unparsable setting throws here, before
            // any connection is opened.
            DateTime yearStart = DateTime.Parse(strYearStartDt);
            String year1 = yearStart.Year.ToString();
            int yearrlen1 = year1.Length;

            DateTime yearEnd = DateTime.Parse(strYearEndDt);
            String year2 = yearEnd.Year.ToString();
            int yearrlen2 = year2.Length;

            // The period id is "#F" followed by the last two digits of the start year and then of
            // the end year. For example, years 2023 and 2024 give #F2324.
            strFinPeriodId = strFinPeriodId + year1.Substring((yearrlen1 - 2), 2);
            strFinPeriodId = strFinPeriodId + year2.Substring((yearrlen2 - 2), 2);

            String stInsertFinPeriod = "INSERT INTO FinPeriod (FinPeriodId,YearStartDt,YearEndDt,LocId) "
                    + " VALUES ('" + strFinPeriodId + "','" + escapeSql(strYearStartDt) + "','" + escapeSql(strYearEndDt) + "','" + escapeSql(Settings.locationInfo.locationID) + "')";

            try
            {
                using (System.Data.IDbConnection cn = objdb.GetConnection())
                {
                    IDbTransaction tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    objdb.ExecuteNonQuery(tran, CommandType.Text, strLocUpdate);

                    DataSet ds = objdb.ExecuteDataset(tran, CommandType.Text, strFinPeriodSelect);

                    // The insert runs only when the select finds no matching period, so posting
                    // the same year twice does not add a second row.
                    if (ds.Tables[0].Rows.Count == 0 && ds.Tables[0] != null)
                    {
                        objdb.ExecuteNonQuery(tran, CommandType.Text, stInsertFinPeriod);
                    }

                    tran.Commit();
                    return true;
                }

            }
            catch (Exception e)
            {
                // Exception.ToString includes the stack trace, so the new message holds the full
                // text of the original failure.
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// The update has no WHERE clause, so it sets softwareid on every Company row. It runs on
        /// its own connection without a transaction.
        /// </summary>
        public void updateSoftwareID(String softwareID)
        {
            String strUpdate = "UPDATE company set softwareid ='" + escapeSql(softwareID) + "'";

            DataBase objdb = new DataBase();
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                objdb.ExecuteNonQuery(cn, CommandType.Text, strUpdate);
            }
        }

        /// <summary>
        /// condiString is appended after "WHERE R = 0 AND", so it must be a complete SQL condition.
        /// Unlike the other getters, this one does not filter on T and instead returns T as a
        /// column. Rows come back ordered by CompanyName.
        /// </summary>
        public DataSet getCompanyListByCondi(String condiString)
        {
            DataBase objdb = new DataBase();

            String strSelect =
                "SELECT  CompanyId,ActivePhid, CompanyName, AddLockDt, EditLockDt,T "
                + " FROM Company " + Settings.dbNoLockString + " "
                + "WHERE R = 0 AND "
                + condiString + " ORDER BY CompanyName";

            DataSet ds;
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                ds = objdb.ExecuteDataset(cn, CommandType.Text, strSelect);
            }
            return ds;
        }



        /// <summary>
        /// The "as string" cast returns null when there is no row, when the value is DBNull, or
        /// when the column is not a string type.
        /// </summary>
        public String getMajorVer(String filterCondiString)
        {
            String strSelect = "SELECT MajorVer FROM Company " + Settings.dbNoLockString + " "
                + "WHERE R = 0 AND T = 0  AND " + filterCondiString;

            DataBase objdb = new DataBase();

            string majorversion;
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                majorversion = objdb.ExecuteScalar(cn, CommandType.Text, strSelect) as string;
            }
            return majorversion;

        }

        /// <summary>
        /// Follows the same pattern as getMajorVer, reading ScriptVer and returning null in the
        /// same cases.
        /// </summary>
        public String getScriptVer(String filterCondiString)
        {
            String strSelect = "SELECT ScriptVer FROM Company " + Settings.dbNoLockString + " "
                + "WHERE R = 0 AND T = 0  AND " + filterCondiString;

            DataBase objdb = new DataBase();

            string scriptversion;
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                scriptversion = objdb.ExecuteScalar(cn, CommandType.Text, strSelect) as string;
            }
            return scriptversion;

        }


        public string getSendTno()
        {
            string sendTno;
            string StrSelect = "SELECT sendTno FROM Company " + Settings.dbNoLockString + " "
                + "WHERE R = 0 AND T = 0 ";

            DataBase objdb = new DataBase();
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                // ToString is called on the scalar with no null check. A null result throws
                // NullReferenceException here, while a DBNull value becomes an empty string.
                sendTno = objdb.ExecuteScalar(cn, CommandType.Text, StrSelect).ToString();
            }
            objdb = null;
            return sendTno;
        }

        public string getVersionDt()
        {
            string StrSelect = "SELECT VersionDt FROM Company " + Settings.dbNoLockString + " "
                + "WHERE R = 0 AND T = 0";

            object obj;
            DataBase objdb = new DataBase();
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                obj = objdb.ExecuteScalar(cn, CommandType.Text, StrSelect);
            }
            // Both a null scalar and DBNull come back as an empty string, DBNull through ToString.
            return (obj == null) ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// A non-empty strConnection builds a DataBase from the default provider name and that
        /// connection string; otherwise the default connection is used. MAX over no rows returns
        /// NULL, so both null and DBNull map to an empty string. No dbNoLockString is added to this
        /// query.
        /// </summary>
        public string getLastSendTNo(string strConnection)
        {
            DataBase objdb;
            if (strConnection != null && strConnection != string.Empty)
            {
                objdb = new DataBase(DataBase.getDefaultProviderName(), strConnection);
            }
            else
            {
                objdb = new DataBase();
            }
            string StrSelect = "SELECT MAX(LastSendTNo) FROM Company "
                + "WHERE R = 0 AND T = 0";

            object obj;
            using (System.Data.IDbConnection cn = objdb.GetConnection())
            {
                obj = objdb.ExecuteScalar(cn, CommandType.Text, StrSelect);
            }
            return ((obj == DBNull.Value || obj == null)) ? string.Empty : obj.ToString() ;
        }

        public string getActivePhID()
        {
             string StrSelect = "SELECT ActivePhID FROM Company " + Settings.dbNoLockString + " "
                + "WHERE R = 0 AND T = 0";

             DataBase objdb = new DataBase();
             string strActivePhid;
             using (System.Data.IDbConnection cn = objdb.GetConnection())
             {
                 // The "as string" cast returns null when there is no row, when the value is
                 // DBNull, or when the value is not a string.
                 strActivePhid = objdb.ExecuteScalar(cn, CommandType.Text, StrSelect) as string;
             }
              return strActivePhid;
        }
    }
}
