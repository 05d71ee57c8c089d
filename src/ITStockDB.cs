/*
 * Reads item stock totals using a SQL filter supplied by the caller. Each method builds one
 * aggregate query and opens its own connection for it, then returns either a single decimal or a
 * DataSet grouped by location.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	/// <summary>
	/// This class is used for retreiving item stock from database
	/// </summary>
	public class ITStockDB
	{
		public decimal getCurrentItStock(string filterCondiString)
		{
			// The filter text goes into the WHERE clause unchanged, so it must be valid SQL
			// against Trig_CurItem.
			string strSQL = " SELECT SUM(PhyBalQty) AS PhyBalQty FROM Trig_CurItem "+Settings.dbNoLockString+" WHERE " + filterCondiString +"";
			
			DataBase myDataBase = new DataBase();
			object obj; 
			using (IDbConnection conn = myDataBase.GetConnection())
			{
				obj	= myDataBase.ExecuteScalar(conn,CommandType.Text,strSQL);
			}
			// SUM over no matching rows yields NULL, which arrives as DBNull and is returned as 0.
			// Rows of 5 and 3.5 return 8.5.
			return (obj==System.DBNull.Value?0:decimal.Parse(obj.ToString()));
		}
        
		public DataSet getCurrentItStockLocWise(string filterCondiString)
		{
            // The inner join keeps only locations that have a LocSec row whose R is 0, so stock
            // held elsewhere is left out.
            string strSQL = " SELECT Trig_CurItem.LocId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty , LocSec.name AS LocName " +
                " FROM Trig_CurItem " + Settings.dbNoLockString +
                " INNER JOIN  LocSec ON Trig_CurItem.LocId = LocSec.LocSecId AND LocSec.R = 0" +
                " WHERE " + filterCondiString + " GROUP BY Trig_CurItem.LocId,LocSec.name";
			DataBase myDataBase = new DataBase();
			DataSet ds = new DataSet(); 
			using (IDbConnection conn = myDataBase.GetConnection())
			{
				ds	= myDataBase.ExecuteDataset(conn,CommandType.Text,strSQL);
			}
			return ds;
        }
        public decimal getItAcStock(string filterString)
        {
           
                // The balance is total purchases minus total sales. For example, purchases of 10
                // and 5 with sales of 4 give 11, and no matching rows give 0.
                string strSQL = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty FROM Trig_DayItem " + Settings.dbNoLockString +
                    " WHERE " + filterString+"";
           
            DataBase myDataBase = new DataBase();
            object obj;
            using (IDbConnection conn = myDataBase.GetConnection())
            {
                obj = myDataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            return (obj==System.DBNull.Value?0:decimal.Parse(obj.ToString()));
        }
	}
}
