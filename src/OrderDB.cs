/*
 * Saves and reads orders held in an OrderDS whose OrderMast table carries a single order header in
 * its first row. post assigns a tno to new orders and opens a transaction. Inside it, post runs
 * TrackUpdate and gives new orders a bill number. It then copies BillNo into the OrdtrackMast and
 * LogMast rows, writes the DataSet and commits. The read methods each open their own connection
 * and mostly return DataSets of live rows, with R and T equal to 0, keyed by OrderMastId or
 * BillNo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{
    public class OrderDB
    {
        #region Constructor
        public OrderDB() { }
        #endregion

        /// <summary>
        ///  Post to DataBase
        /// </summary>
        /// <param name="ds"></param>
        /// <returns>true: success</returns>
        /// <exception cref="DALException">Throw on fail</exception>
        public bool post(OrderDS ds, EntryEnum entry)
        {
            try
            {
                DataBase dataBase = new DataBase();
                //if Its fresh entry 
                if (entry == EntryEnum.New)
                {
                    // Only OrderMast.Rows[0] gets the new tno; an empty OrderMast table throws
                    // IndexOutOfRangeException, which post wraps in a DALException.
                    replanceTranNo(ds);
                }

                //Convert Blank String to DbNull
                dataBase.prepareDsForUpdation(ds, "OrderMast", entry);

                //Track
                //Update the DataSet
                using (IDbConnection cn = dataBase.GetConnection())
                {
                    IDbTransaction tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // TrackUpdate receives the same transaction and runs before numbering, so its
                    // work commits or fails together with the order.
                    dataBase.TrackUpdate(ds, entry, tran, "OrderMast", "OrderMastId");

                    if (entry == EntryEnum.New)
                    {
                        // Numbering must come before the two copies below, since TrackNo and
                        // LogDesc take the BillNo it assigns; for an edited order the BillNo
                        // already in the row is copied instead.
                        replanceNewNo(ds, tran, dataBase);
                    }

                    foreach (DataRow dr in ds.Tables["OrdtrackMast"].Rows)
                    {
                        // Deleted rows are skipped because their fields cannot be written; every
                        // live tracking row gets the header's BillNo as TrackNo.
                        if (dr.RowState == DataRowState.Deleted) { continue; }
                        dr["TrackNo"] = ds.Tables["OrderMast"].Rows[0]["BillNo"];
                    }
                    // Only the first LogMast row is updated, and only when one exists.
                    if (ds.Tables["LogMast"].Rows.Count > 0)
                    {
                        ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["OrderMast"].Rows[0]["BillNo"];
                    }
                    // The whole DataSet is written last, so the header and the copied numbers go
                    // out in the same transaction as the numbering.
                    dataBase.UpdateDataset(ds, entry, tran, "OrderMast", "OrderMastId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                // The original exception and the DataSet travel inside the DALException, so the
                // caller can inspect what failed to save.
                throw new DALException("Updataion failure", e, ds);
            }
        }

        private void replanceTranNo(OrderDS ds)
        {
            string tno = TranDB.getTranNo();
            DataRow dRow = ds.Tables["OrderMast"].Rows[0];
            dRow["tno"] = tno;
        }
        //replace bill no of the order
        private void replanceNewNo(OrderDS ds, IDbTransaction tran, DataBase dataBase)
        {
            // Works on the header row only, and branches on PrdTypeId: "0" draws a fresh number,
            // any other value rebuilds BillNo from the fields already on the row.
            DataRow dRow = ds.Tables["OrderMast"].Rows[0];
            LocDB locDb = new LocDB();
            // Prefixes for the order's location and section come from LocDB and are handed to
            // number generation.
            string pBrPfix = locDb.getBrPfix(dRow["LOCID"].ToString());
            string sBrPfix = locDb.getBrPfix(dRow["SECID"].ToString());
            if (dRow["PrdTypeId"].ToString() == "0")
            {
                string noMastId = dRow["NoMastId"].ToString();
                string locId = dRow["LocId"].ToString();
                string secId = dRow["SecId"].ToString();
                // DateTime.Parse reads the dt column's text with the current culture's date rules.
                DateTime dt = DateTime.Parse(dRow["dt"].ToString());
                NomastDB nomastDb = new NomastDB();
                // newBillNo gets the open transaction and DataBase, so the number is drawn inside
                // the same transaction as the save; its four parts go into BillNo, Pfix, Vcno and
                // Sfix.
                Number no = nomastDb.newBillNo(noMastId, locId, secId, pBrPfix, sBrPfix, dt, tran, dataBase);
                dRow["BillNo"] = no.no;
                dRow["Pfix"] = no.pPfix;
                dRow["Vcno"] = no.vcNo;
                dRow["Sfix"] = no.sPfix;
            }
            else
            {
                // Each part is trimmed before joining, e.g. Pfix "A/ ", Vcno "15", Sfix "/X" gives
                // BillNo "A/15/X".
                dRow["BillNo"] = dRow["Pfix"].ToString().Trim() + dRow["Vcno"].ToString().Trim() + dRow["Sfix"].ToString().Trim();
            }
        }

        #region FillByID
        /// <summary>
        /// Get order details by OrderMastId
        /// </summary>
        /// <param name="ds">DataSet</param>
        /// <param name="orderMastId">OrderMastId</param>
        public void fillByID(OrderDS ds, string orderMastId)
        {
            // FillDatasetByID receives the key column name and value; it loads the order into the
            // caller's OrderDS and nothing is returned.
            DataBase dataBase = new DataBase();

            using (IDbConnection cn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, cn, "OrderMastId", orderMastId);
            }
        }
        #endregion

        #region Get ItemList By OrderMastId
        /// <summary>
        /// Get the items of the order.
        /// OrderMastId = orderMastId
        /// </summary>
        public DataSet getItemnNoValueListByOrderMastId(string orderMastId)
        {
            DataBase dataBase = new DataBase();
            // Lists each order line's item with its name and code; both OrderDet and ItMast rows
            // must have R and T equal to 0.
            string strqry = " SELECT OrderDet.ItmastId, ItMast.ItName, ItMast.CitCode "
                        + " FROM OrderDet INNER JOIN ItMast  "
                        + " ON OrderDet.ItmastId = ItMast.ItMastID  "
                        + " WHERE OrderDet.R = 0 AND OrderDet.T = 0 AND ItMast.T = 0 AND ItMast.R = 0 "
                        + " AND OrderDet.OrderMastId = '" + escape(orderMastId) + "'";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strqry);
            }
        }
        #endregion

        #region GetByCondi
        /// <summary>
        /// Just to find the OrderMastId, BillNo and Date
        /// </summary>
        /// <param name="dCondi"></param>
        /// <param name="T"></param>
        /// <returns></returns>
        public DataSet getByCondi(string dCondi, int T)
        {
            DataBase dataBase = new DataBase();
            // dCondi is inserted verbatim as a SQL condition, so the caller must pass a full
            // predicate such as OrderMast.Dt >= '...'; T is an int and needs no quotes. The
            // highest tno comes first.
            string strqry = "SELECT OrderMast.OrderMastId, OrderMast.BillNo, OrderMast.Dt  " +
                            "FROM OrderMast  " +
                            "WHERE OrderMast.R = 0 " +
                            " AND OrderMast.T =" + T + " " +
                            " AND " + dCondi + " " +
                            ""
                            + " ORDER BY OrderMast.tno DESC ";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strqry);
            }
        }
        #endregion

        /// <summary>
        /// Get CountRec By OrdTrackMastId
        /// <example>
        /// 1) getReccountByOrderTrackMastId("'myOrdTrackMastIdList'");
        /// 2) getReccountByOrderTrackMastId
        ///    ("'myOrdTrackMastIdList','myOrdTrackMastIdList2'");
        /// </example>
        /// </summary>
        /// <param name="strOrdTrackMastIdList"></param>
        /// <returns></returns>
        public int getReccountByOrderTrackMastId(string strOrdTrackMastIdList)
        {
            DataBase dataBase = new DataBase();
            List<object> values = new List<object>();
            // inList receives the caller's list and the values collection, which is then passed to
            // ExecuteScalar as parameters, with null given as the command type.
            string strqry = "SELECT COUNT(OrdtrackDet.ordTrackMastId) AS totcntRec "
                            + " FROM OrdtrackDet WHERE OrdtrackDet.T = 0 AND OrdtrackDet.R = 0 "
                            + " AND  OrdtrackDet.ordTrackMastId IN (" + DataBase.inList(strOrdTrackMastIdList, values) + ")";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                object obj;
                obj = dataBase.ExecuteScalar(cn, null, strqry, values.ToArray());
                // The count is read through ToString and int.Parse, so any numeric type that SQL
                // returns is accepted.
                return int.Parse(obj.ToString());
            }
        }

        #region GetUnitList
        //for getting the unitlist by ordmastId
        public DataSet getUnitListByOrderMastId(string orderMastID)
        {
            DataBase dataBase = new DataBase();
            // Pairs each order line with its unit name; Unit rows need R and T equal to 0,
            // OrderDet rows only T equal to 0.
            string strqry = "SELECT OrderDet.OrderDetId,OrderDet.UnitId,Unit.UnitName "
                                 + "FROM OrderDet INNER JOIN Unit  ON OrderDet.UnitId = Unit.UnitId "
                                 + "WHERE Unit.T = 0 AND Unit.R = 0 AND OrderDet.T = 0 "
                                 + " AND OrderDet.OrdermastId ='" + escape(orderMastID) + "'";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strqry);
            }
        }
        #endregion

        #region GetBatchNoList
        //for getting the batchlist by ordmastId
        public DataSet getBatchNoListByOrderMastId(string orderMastID)
        {
            DataBase dataBase = new DataBase();
            // Pairs each order line with the batch number of its ItSub row, using the same filters
            // as the unit list.
            string strqry = "SELECT OrderDet.OrderDetId, OrderDet.ItSubId,ItSub.BatchNo "
                            + "FROM OrderDet INNER JOIN ItSub "
                            + " ON OrderDet.ItSubId = ItSub.ItSubId "
                            + "WHERE ItSub.T = 0 AND ItSub.R = 0 AND OrderDet.T = 0 "
                            + "AND OrderDet.OrdermastId ='" + escape(orderMastID) + "'";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strqry);
            }
        }
        #endregion

        #region
        //to getting the voucherid,vouchersubid,ordermastid
        public DataSet getentityproperty(string orderMastID)
        {
            DataBase dataBase = new DataBase();
            // Returns the voucher type, voucher subtype, PrdTypeId and mid of one order header.
            string strqry = "SELECT OrderMast.VcTypeId, OrderMast.VcTypeSubId, OrderMast.PrdTypeId, OrderMast.mid FROM OrderMast "
                            + "WHERE (OrderMast.R = 0) AND (OrderMast.T = 0) "
                            + "AND OrderMast.OrderMastId ='" + escape(orderMastID) + "'";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strqry);
            }
        }
        #endregion

        #region GetByBillNo
        //for getting the ordermastId by billNo
        /// <summary>
        /// Get the OrderMastId given the BillNo
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string strqry = " SELECT Ordermast.OrdermastId "
                            + " FROM Ordermast "
                            + " WHERE  OrderMast.R = 0 AND OrderMast.T = 0 "
                            + " AND OrderMast.BillNo = '" + escape(billNo) +  "'";
            string orderMastId;
            using (IDbConnection cn = dataBase.GetConnection())
            {
                // The scalar is cast straight to string and returned as the order's OrderMastId.
                orderMastId = (string)dataBase.ExecuteScalar(cn, CommandType.Text, strqry);
            }
            return orderMastId;
        }

        #endregion

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal; null is passed
        /// through as null.
        /// </summary>
        private static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
