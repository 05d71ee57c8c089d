using System;
using System.Data;
using Common.Model;

namespace DataAccess
{
	public class NomastDB
	{
		public NomastDB()
		{
		}

		/// <summary>
		/// The next automatic number of a numbering master, counted per master, location and section
		/// in the caller's transaction: the branch prefixes and the master's Pfix before the counter,
		/// its Sfix after.
		/// </summary>
		public Number newBillNo(string noMastId, string locId, string secId, string pLocBrPfix, string sLocBrPfix, DateTime dt, IDbTransaction tran, DataBase dataBase)
		{
			DataSet ds = dataBase.ExecuteDataset(tran, "SELECT Pfix, Sfix, NoWidth FROM NoMast WHERE NoMastId = @p0", noMastId);
			if (ds.Tables[0].Rows.Count == 0)
				throw new Exception("Numbering master " + noMastId + " not found");
			DataRow noMast = ds.Tables[0].Rows[0];

			string counterCondi = " WHERE NoMastId = @p0 AND LocId = @p1 AND SecId = @p2";
			if (dataBase.ExecuteNonQuery(tran, "UPDATE NoCounter SET LastNo = LastNo + 1" + counterCondi, noMastId, locId, secId) == 0)
				dataBase.ExecuteNonQuery(tran, "INSERT INTO NoCounter (NoMastId, LocId, SecId, LastNo) VALUES (@p0, @p1, @p2, 1)", noMastId, locId, secId);
			long lastNo = Convert.ToInt64(dataBase.ExecuteScalar(null, tran, "SELECT LastNo FROM NoCounter" + counterCondi, noMastId, locId, secId));

			int width = noMast["NoWidth"] == DBNull.Value ? 0 : Convert.ToInt32(noMast["NoWidth"]);
			Number number = new Number();
			number.pPfix = (pLocBrPfix + sLocBrPfix + noMast["Pfix"].ToString()).Trim();
			number.vcNo = lastNo.ToString().PadLeft(width, '0');
			number.sPfix = noMast["Sfix"].ToString().Trim();
			number.no = number.pPfix + number.vcNo + number.sPfix;
			return number;
		}

		/// <summary>
		/// False when another row of the table already has this number.
		/// </summary>
		public bool validateMannualNo(DataRow row, DataTable table, string noField, string dtField, IDbTransaction tran, DataBase dataBase)
		{
			string sql = "SELECT COUNT(*) FROM " + table.TableName + " WHERE " + noField + " = @p0";
			object[] values = new object[] { row[noField] };
			if (table.PrimaryKey.Length == 1)
			{
				sql += " AND " + table.PrimaryKey[0].ColumnName + " <> @p1";
				values = new object[] { row[noField], row[table.PrimaryKey[0]] };
			}
			return Convert.ToInt32(dataBase.ExecuteScalar(null, tran, sql, values)) == 0;
		}

		/// <summary>
		/// A number composed from the given parts, without the database.
		/// </summary>
		public Number newAcNoByManual(string acBrPfix, string pfix, string brPfix, string counter, string vcMastId, int editVersion, string vcType)
		{
			Number number = new Number();
			number.pPfix = acBrPfix + pfix + brPfix;
			number.vcNo = counter;
			number.sPfix = string.Empty;
			number.no = number.pPfix + number.vcNo + number.sPfix;
			return number;
		}
	}
}
