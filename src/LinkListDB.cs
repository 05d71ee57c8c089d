/*
 * Builds a balance report for accounts whose voucher rows carry the given AcSubID, returning one
 * row per account with its closing balance, the period's credit and debit totals and a derived
 * opening balance.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// // getLinkedListByAcMastID
	/// </summary>
	public  class LinkListDB
	{
        public DataSet getLinkedListByAcMastID(string strAcMastId, string strFDt, string strTDt, string strYrStartDt, string strLocID, string strSecID)
		{
            DataBase dataBase = new DataBase();

            string strQry;

            // InnerQuery totals Cr and Dr per account between strFDt and strTDt for one location
            // and section, skipping rows where AcMastId equals AcHeadId; OuterSql takes Cr minus
            // Dr up to strTDt as ClBal. OpBal backs the period out: ClBal 500, Cr 200, Dr 50 gives
            // 500-200+50 = 350, and with no period movement OpBal equals ClBal. Accounts without
            // an Account row where linksub = 1 get 'xxx' and are dropped by the HAVING clause.
            strQry = " Select isnull(account.Account,'xxx') as Account ,Outersql.*,ISNULL(ClBal,0)-ISNULL(Cr,0)+ISNULL(Dr,0) as OpBal " +
                " from  (select Distinct(Voucher.AcMAstID)as AcMastId,   sum(voucher.Cr)-sum(voucher.Dr) as ClBal  " +
                " ,innerquery.Cr,InnerQuery.Dr " +
                " from Voucher Left Join  (  select acmast.AcMAstID, sum(voucher.Cr) as Cr, Sum(Voucher.Dr) as DR " +
                " from acmast  inner join Voucher on Voucher.AcMastId= AcMast.AcMastId   " +
                " where voucher.AcMastId <> Voucher.AcHeadId and voucher.r = 0 and voucher.t = 0 and " +
                " voucher.acsubid ='" + escape(strAcMastId) + "' and Voucher.Dt >='" + escape(strFDt) + "' and Voucher.Dt <= '" + escape(strTDt) + "' " +
                " and voucher.LocID = '" + escape(strLocID) + "' and Voucher.SecId ='" + escape(strSecID) + "' " +
                " group by acmast.AcMastId " +
                " ) as InnerQuery  on Voucher.Acmastid = innerquery.acMastId" +
                " Where Voucher.AcSubID = '" + escape(strAcMastId) + "' and voucher.Dt<='" + escape(strTDt) + "' " +
                " and Voucher.T= 0 and Voucher.R = 0 group by voucher.AcMastID,innerquery.Cr,InnerQuery.Dr ) as OuterSql " +
                " left join Account on Outersql.AcMastId = account.AcmastId and Account.linksub = 1 group by account,Outersql.acmastid,clbal,Outersql.Cr,Outersql.DR " +
                " having Account <>'xxx'";

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strQry);
            }
		}

        private static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
	}
}
