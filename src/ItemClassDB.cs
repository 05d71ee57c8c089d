/*
 * Lookup queries over the pipe classification tables (product, dimension, size, gauge, make) and
 * over the pipe lengths stored on ItMast. The ByCondi methods take a raw condition and a raw ORDER
 * BY list from the caller and place them after the R=0 and T=0 test. Four tree methods take no
 * arguments and pair each live classification row with the id combinations of the live items that
 * use it. getLengthTree returns the distinct lengths. Each method runs one text query and returns
 * the DataSet before its connection is disposed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Security;
using Common;

namespace DataAccess
{
    public class ItemClassDB
    {

        public ItemClassDB()
        {

        }
        #region GetProductByCondition
        /// <summary>
        /// Both arguments are inserted verbatim without escaping, so each must be a complete SQL
        /// fragment. An empty condition or order list leaves the statement ending in and or ORDER
        /// BY, and the database rejects it. For example, Type = 1 with Name gives WHERE R=0 and T=0
        /// and Type = 1 ORDER BY Name.
        /// </summary>
        public DataSet getProductByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT PipeProductId,Name,Code,StockCount,Mcolumn,Tcolumn,Type,ParentId FROM PipeProduct WHERE R=0 and T=0 and " + commonCondiString +
                            " ORDER BY " + commonOrderString;

            // Returning inside using disposes the connection only after the DataSet is filled; a
            // DataSet remains readable once its connection is closed.
            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

        }
        #endregion

        #region GetDimByCondition
        /// <summary>
        /// Same contract as getProductByCondi, applied to PipeDim.
        /// </summary>
        public DataSet getDimByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT PipeDimId,Name,Code,Type,ParentId FROM PipeDim WHERE R=0 and T=0 and " + commonCondiString +
                            " ORDER BY " + commonOrderString;

            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

        }
        #endregion

        #region GetSizeByCondition

        /// <summary>
        /// Same contract, applied to PipeSize. PipeDimId is returned as dimId, the column name the
        /// tree queries use for an item's dimension.
        /// </summary>
        public DataSet getSizeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT PipeSizeId,Name,Code,SizePara,Type,ParentId,PipeDimId as dimId FROM PipeSize WHERE R=0 and T=0 and " + commonCondiString +
                            " ORDER BY " + commonOrderString;

            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

        }
        #endregion

        #region GetGaugeByCondition

        /// <summary>
        /// Same contract, applied to PipeGauge, returning gaugePara.
        /// </summary>
        public DataSet getGaugeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT PipeGaugeId,Name,Code,gaugePara,Type,ParentId FROM PipeGauge WHERE R=0 and T=0 and " + commonCondiString +
                            " ORDER BY " + commonOrderString;

            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

        }
        #endregion

        #region GetMakeByCondition

        /// <summary>
        /// Same contract, applied to MakeMast.
        /// </summary>
        public DataSet getMakeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT MakeMastId,Name,Code,Type,ParentId FROM MakeMast WHERE R=0 and T=0 and " + commonCondiString +
                            " ORDER BY " + commonOrderString;

            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

        }
        #endregion

        #region GetAvailLengthByFormatId
        /// <summary>
        /// Returns the distinct pipemtr values of live ItMast rows. Because of SELECT DISTINCT, SQL
        /// Server only accepts ORDER BY items that appear in the select list, so the order list
        /// must use pipemtr.
        /// </summary>
        public DataSet getLengthByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT  distinct pipemtr FROM ItMast WHERE R=0 and T=0 and " + commonCondiString +
                            " ORDER BY " + commonOrderString;

            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }

        }
        #endregion
        #region treeTableQueries
        /// <summary>
        /// Pairs each PipeDim row with the make, product, gauge, size and dimension ids of the
        /// items that point to it. PipeDim is the outer side of the RIGHT JOIN, but the WHERE tests
        /// ItMast.R and ItMast.T, which are null for an unmatched dimension. As a result only live
        /// dimensions used by at least one live item come back. GROUP BY over every selected column
        /// acts as DISTINCT.
        /// </summary>
        public DataSet getDimTree()
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT     PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                            " FROM ItMast RIGHT OUTER JOIN PipeDim ON ItMast.pipedimid = PipeDim.PipeDimId AND PipeDim.R = 0 AND " +
                            " PipeDim.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                            " GROUP BY PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, joined through ItMast.pipesizeid to PipeSize.
        /// </summary>
        public DataSet getSizeTree()
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT     PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                            " FROM ItMast RIGHT OUTER JOIN PipeSize ON ItMast.pipesizeid = PipeSize.PipeSizeId AND PipeSize.R = 0 AND " +
                            " PipeSize.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                            " GROUP BY PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, joined through ItMast.pipegaugeid to Pipegauge.
        /// </summary>
        public DataSet getGaugeTree()
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT     Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                            " FROM ItMast RIGHT OUTER JOIN Pipegauge ON ItMast.pipegaugeid = Pipegauge.PipeGaugeId AND Pipegauge.R = 0 AND " +
                            " Pipegauge.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                            " GROUP BY Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, joined on MakeMastId. For every returned row, makeId repeats
        /// MakeMast.MakeMastId because the join makes them equal.
        /// </summary>
        public DataSet getMakeTree()
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT     MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                            " FROM ItMast RIGHT OUTER JOIN MakeMast ON ItMast.MakeMastId = MakeMast.MakeMastId AND MakeMast.R = 0 AND " +
                            " MakeMast.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                            " GROUP BY MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
        }

        /// <summary>
        /// Distinct pipemtr across all live items, with no condition and no ordering;
        /// getLengthByCondi is the filtered, ordered form.
        /// </summary>
        public DataSet getLengthTree()
        {
            DataBase db = new DataBase();

            string sqlCmd = "SELECT    distinct pipemtr  from ItMast WHERE  (ItMast.R = 0) AND (ItMast.T = 0) ";
            using (IDbConnection oConn = db.GetConnection())
            {
                return db.ExecuteDataset(oConn, CommandType.Text, sqlCmd);
            }
        }
        #endregion

    }
}
