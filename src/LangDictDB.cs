/*
 * Saves language dictionary rows and looks up translated words, refusing a save whose English word
 * already belongs to another entry. post runs the duplicate check and all writes inside one
 * read-committed transaction on its own connection. Each lookup opens a separate connection.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// This class is used for saving, modifying and retriveing language dictionary records to and from database
	/// </summary>
	public class LangDictDB
	{
		public bool post(LangDictDS langDictDS,EntryEnum entry)
		{
			DataBase dataBase=new DataBase();
			IDbTransaction tran = null;
			try
			{
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    // The duplicate check and the writes share this transaction. An exception
                    // before Commit leaves it uncommitted, and finally disposes it.
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Only the first LangDict row is checked. The check runs before any write, so
                    // a duplicate stops the save with nothing written.
                    if (validateEngWord(langDictDS.Tables["LangDict"].Rows[0], entry, tran, dataBase) == false)
                    { throw new Exception("DUPLICATE : THIS ENGLISH WORD ALREADY FOUND"); }
                    dataBase.prepareDsForUpdation(langDictDS, "LangDict", entry);
                    dataBase.TrackUpdate(langDictDS, entry, tran, "LangDict", "LangDictId");
                    dataBase.UpdateDataset(langDictDS, entry, tran, "LangDict", "LangDictId");
                    tran.Commit();
                }
				return true;
			}
			catch(Exception excp)
			{
				throw excp;
			}
            finally
            {
                if (tran != null) tran.Dispose();
            }
		}

		public void fillByID(LangDictDS langDictDS,string langDictId)
		{
			DataBase myDataBase=new DataBase();
            using (IDbConnection conn = myDataBase.GetConnection())
			{
				myDataBase.FillDatasetByID(langDictDS,conn,"LangDictId",langDictId);
			}
		}

		public string getWordByEnglisth(string englishWord)
		{
			// Returns the word for the current language setting, taken only from rows whose R and
			// T are both 0.
			string strSQL = "SELECT LangWord FROM LangDict " + Settings.dbNoLockString +
				" WHERE R = 0 AND T = 0 AND EngWord ='" + escapeSql(englishWord) +
                "' AND Lang ='" + Settings.generalSetting.lang + "'";
			DataBase dataBase = new DataBase();
			object val;
			using (IDbConnection conn = dataBase.GetConnection())
			{
				val = dataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			// A null scalar becomes an empty string.
			return val==null?string.Empty:val.ToString();
		}

		private bool validateEngWord(DataRow myLangDictRow,EntryEnum entry,IDbTransaction tran,DataBase dataBase)
		{
			bool flag = true;
			// An empty English word skips the check. For a new entry any match is a duplicate.
			// When editing, a match passes only if it carries this row's own id: row A1 finding A1
			// passes, while finding B2 fails.
			if (myLangDictRow["EngWord"].ToString() != string.Empty)
			{
				string langDictId = getLangDictIdByEngWord(Utility.CleanString(myLangDictRow["EngWord"].ToString()),tran,dataBase);
	
				if (langDictId != null && langDictId != string.Empty) 
				{
					if (entry == EntryEnum.New ) 
					{
						flag = false;
					}
					else 
					{
						if (langDictId != myLangDictRow["LangDictId"].ToString()) 
						{
							flag = false;
						}
					}
				}
			}
			return flag;
		}

		private string getLangDictIdByEngWord(string engWord,IDbTransaction tran, DataBase dataBase)
		{
			// Unlike getWordByEnglisth, this lookup does not filter on R, T or language, so every
			// row counts as a possible duplicate.
			string strSQL = "SELECT LangDictId FROM LangDict " + Settings.dbNoLockString +  " WHERE  EngWord ='" + escapeSql(engWord) + "'";
			return (string)dataBase.ExecuteScalar(tran,CommandType.Text,strSQL);
		}

		private static string escapeSql(string value)
		{
			// Doubles single quotes so the value stays inside its quoted SQL literal, for example
			// it's becomes it''s.
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
