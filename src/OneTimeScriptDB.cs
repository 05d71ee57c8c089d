/*
 * Reports whether a script name is already recorded by counting OneTimeScript rows with that name
 * and R and T equal to 0.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class OneTimeScriptDB
    {
        public bool isScriptUpdated(string scriptFileName)
        {
            string strqry = "SELECT COUNT(*) AS TotRec FROM  OneTimeScript"
                            + "  WHERE R = 0 AND T = 0 AND ScriptName = '" + escape(scriptFileName) + "'";
            int totRec;
            DataBase dataBase = new DataBase();
            using (IDbConnection cn = dataBase.GetConnection())
            {
                // The (int) unboxing needs the scalar to come back as an int; a count of 1 or more
                // yields true.
                totRec = (int)dataBase.ExecuteScalar(cn, CommandType.Text, strqry);
            }
            return ((totRec == 0) ? false : true);
        }

        private static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }


}
