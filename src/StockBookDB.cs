/*
 * Reads stock books: the full list with R = 0 and T = 0, one book's Name or StockBookActid by its
 * ID, and the books sharing one StockBookActid. Each method opens its own connection and returns a
 * DataSet or a string, and IDs are quoted through escapeQuote.
 */
using System;
using System.Data;

namespace DataAccess
{
    public class StockBookDB
    {

        #region Constructors [ Default]
        public StockBookDB()
        {
        }
        #endregion
        public DataSet getStockBook()
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT StockBookId, Name,StockBookActid FROM StockBook WHERE (R = 0) AND (T = 0)";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Filters only on R = 0, so a book with a nonzero T is still found. A null scalar gives an
        /// empty string, and a DBNull value also becomes empty through ToString.
        /// </summary>
        public string getName(string stockBookID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT Name FROM StockBook WHERE (R = 0) AND StockBookId = '" + escapeQuote(stockBookID) +"'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            return obj == null ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// Returns StockBookId, Name, WorkId and ParentId for books with R = 0 and T = 0 whose
        /// StockBookActid matches.
        /// </summary>
        public DataSet getByActId(string actID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT StockBookId, Name, WorkId, ParentId " +
                "FROM StockBook WHERE (R = 0) AND (T = 0) AND StockBookActid = '" + escapeQuote(actID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Same lookup and filter as getName, reading StockBookActid instead; a null result gives
        /// an empty string.
        /// </summary>
        public string getStockBookActId(string stockBookID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT StockBookActid FROM StockBook WHERE (R = 0) AND StockBookId = '" + escapeQuote(stockBookID) +"'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            return obj == null ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// Doubles single quotes so the ID stays inside its SQL literal; null becomes an empty
        /// string.
        /// </summary>
        private static string escapeQuote(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
