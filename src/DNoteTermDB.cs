/*
 * Fetches the account number and name for each live DNoteTerm row whose QuotMastId matches the
 * given id, with the id escaped before it is embedded in the SQL text.
 */
using System;
using System.Data;



namespace DataAccess
{
    public class DNoteTermDB
    {

        public DNoteTermDB()
        {

        }

        /// <summary>
        /// Doubles every single quote so the value stays inside its quoted literal; null is
        /// returned as null and concatenates as empty text.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region getSubNoValuelistByDNoteMastId

        public DataSet getSubNoValuelistByDNoteMastId(string dNotemastID)
        {
            DataBase db = new DataBase();

           string sqlCmd = " SELECT  AcMast.Account,AcMast.Name,DNoteTerm.AcmastId,DNoteTerm.acheadid,DNoteTerm.AcSubId " + 
                           " FROM AcMast INNER JOIN DNoteTerm ON AcMast.AcMastId = DNoteTerm.AcSubId "+
                           " WHERE Acmast.R = 0 AND Acmast.T = 0 AND DNoteTerm.R = 0 AND DNoteTerm.T=0 AND DNoteTerm.QuotMastId = '" + SqlText(dNotemastID) + "'";

            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
        }
        #endregion
   }
}
