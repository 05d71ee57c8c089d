/*
 * Reads and saves meta-table definitions. post saves a MetaTableDS inside one transaction. The
 * fill methods load the MetaTable and MetaField tables for one ID or for a caller's condition, and
 * the list and lookup methods return MetaTable columns as DataSets or as a scalar. Each method
 * creates its own DataBase helper and connection, so calls share no state. Values placed in SQL
 * text pass through escapeQuote, except the integer T and the raw condition string.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class MetaDB
    {

        #region Constructors [ Default]
        public MetaDB()
        {
        }
        #endregion
        /// <summary>
        /// Order matters here. The transaction number is stamped before prepareDsForUpdation, and
        /// TrackUpdate runs before UpdateDataset on the same transaction, which is committed only
        /// if both return. Any exception, including one from a missing MetaTable row, is rethrown
        /// as a DALException carrying the message with an [Updatefailure] suffix, the original
        /// exception and the dataset. The method returns true or throws, and never returns false.
        /// </summary>
        public bool post(MetaTableDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            try
            {


                // Only an Add entry gets a fresh transaction number; other entries keep the tno
                // already in the row.
                if (entry == EntryEnum.Add)
                {
                    replanceTranNo(ds);
                }

                dataBase.prepareDsForUpdation(ds, "MetaTable", entry);

                using (IDbConnection conn = dataBase.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(ds, entry, tran, "MetaTable", "MetaTableID");
                    dataBase.UpdateDataset(ds, entry, tran, "MetaTable", "MetaTableID");
                    tran.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                DALException dalException = new DALException(ex.Message + " [Updatefailure]", ex, ds);
                throw dalException;
            }


        }

        /// <summary>
        /// Writes the number from TranDB.getTranNo into the tno column of the first MetaTable row,
        /// so the table must already hold at least one row.
        /// </summary>
        private void replanceTranNo(MetaTableDS ds)
        {
            string fmtTranNo = string.Empty;
            fmtTranNo = TranDB.getTranNo();
            DataRow row = ds.Tables["MetaTable"].Rows[0];
            row["tno"] = fmtTranNo;
        }

        /// <summary>
        /// Fills both MetaTable and MetaField into the caller's dataset over one connection,
        /// keeping only rows with R=0 and T=0, and returns that same dataset instance.
        /// </summary>
        public DataSet fillByID(MetaTableDS ds, string metaTableID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDataset(conn, CommandType.Text, "Select * from MetaTable Where R=0 and T=0 and MetaTableID='" + escapeQuote(metaTableID) + "'", ds, new string[] { "MetaTable" });
                dataBase.FillDataset(conn, CommandType.Text, "Select * from MetaField Where R=0 and T=0 and MetaTableID='" + escapeQuote(metaTableID) + "'", ds, new string[] { "MetaField" });
                return ds;
            }

        }

        /// <summary>
        /// condiString is inserted as-is after "and" in both queries, so it must be a complete SQL
        /// predicate whose columns exist in both MetaTable and MetaField.
        /// </summary>
        public DataSet fillByCondi(MetaTableDS ds, string condiString)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDataset(conn, CommandType.Text, "Select * from MetaTable Where R=0 and T=0 and " + condiString + "", ds, new string[] { "MetaTable" });
                dataBase.FillDataset(conn, CommandType.Text, "Select * from MetaField Where R=0 and T=0 and " + condiString + "", ds, new string[] { "MetaField" });
                return ds;
            }

        }
        /// <summary>
        /// Same list as the overload, with T fixed at 0.
        /// </summary>
        public DataSet getMetaTableList()
        {
            return this.getMetaTableList(0);
        }
        /// <summary>
        /// T is an int, so it is concatenated into the SQL without quotes.
        /// </summary>
        public DataSet getMetaTableList(int T)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string strSql = "SELECT MetaTableID,MetaTableName,FieldListType FROM MetaTable where R=0 and T=" + T + "";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// The scalar result is cast to string. It is MetaTableID, the first selected column, so
        /// the other two selected columns are never read.
        /// </summary>
        public string getByName(string name)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT MetaTableID,MetaTableName,FieldListType FROM MetaTable WHERE R=0 AND T=0 AND MetaTableName='" + escapeQuote(name) + "'";
            string metaTableID=string.Empty;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                metaTableID = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            return metaTableID;
        }

        public DataSet getentityproperty(string metaTableID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string strSql = "SELECT mid FROM MetaTable WHERE R=0 AND T=0 AND MetaTableID='" + escapeQuote(metaTableID) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Builds a lookup table of four fixed field-type rows in memory, with no database access.
        /// </summary>
        public DataTable builtFieldType()
        {
            DataTable dt = new DataTable("FieldType");
            dt.Columns.Add("FieldTypeID", typeof(string));
            dt.Columns.Add("FieldTypeName", typeof(string));

            dt.Rows.Add(new object[] { "I", "Inbuilt Account" });
            dt.Rows.Add(new object[] { "U", "UserField" });
            dt.Rows.Add(new object[] { "P", "Programmer" });
            dt.Rows.Add(new object[] { string.Empty, "None" });
            return dt;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; null becomes
        /// an empty string.
        /// </summary>
        private static string escapeQuote(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    
    }
}
