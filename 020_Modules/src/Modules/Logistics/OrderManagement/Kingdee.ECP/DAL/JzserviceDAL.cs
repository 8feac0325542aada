/*
 * Runs read queries for orders flagged FIs_jzservice_order = 'Y' and for logistics companies,
 * returning raw DataTables from MidData.ExecuteDt. Exceptions are not caught here, so they reach
 * the caller.
 */
namespace Kingdee.ECP.SQLServerDAL
{
    using System;
    using System.Data;

    public static class JzserviceDAL
    {
        public static DataTable GetJzserviceInfobyFID(string fid)
        {
            // Apostrophes in fid are doubled, and null becomes an empty string, before the value
            // is placed in quotes. with(nolock) reads without shared locks, so uncommitted rows
            // can appear.
            string sql = string.Format("select FID,FOrderID ,FSiteOrderID,FWebshopID  from IC_Web2ERPOrders with(nolock) where FIs_jzservice_order='Y' and FID = '{0}'", (fid ?? string.Empty).Replace("'", "''"));
            return MidData.ExecuteDt(sql);
        }

        public static DataTable GetLogistics()
        {
            // The text has no placeholders and no arguments are passed, so string.Format returns
            // it unchanged.
            string sql = string.Format("select FItemID ,FNumber  from IC_Logistics ", new object[0]);
            return MidData.ExecuteDt(sql);
        }

        public static DataTable GetOrderJzwithinsConsig(int fsiteorderid)
        {
            // The integer argument is matched against t1.FID. Service data is joined on the
            // order's FTpCode, and log data on the logistics company's FNumber. Missing values
            // fall back to empty strings or 0.
            string sql = string.Format("select t1.FLogisticsID,t1.FID,t1.FOrderID ,t1.FSiteOrderID,t1.FWebshopID,t1.FIs_jzservice_order,ISNULL(t3.FIsVirtualTp,0) as  FIsVirtualTp,\r\n                            ISNULL(t3.FServiceType,0)as FServiceType ,ISNULL(t2.FTpCode,'') FTpCode,ISNULL(t3.FTpName,'')as FTpName ,ISNULL(t4.FName,'') AS FCompanyName,ISNULL(t4.FContactPhone,'') as FTelephone   \r\n                            ,ISNULL(t4.FMobile  ,'') as FMobile,ISNULL(t5.FTpCode,'') as FTpLogCode ,ISNULL(t5.FTpName,'') as FTpLogName,ISNULL(t5.FIsVirtualTp,0) as  FIsVirtualTpLog \r\n                            ,ISNULL(t5.FServiceType,0)as FServiceTypeLog,ISNULL(t5.FJZNumber,'') as FJZNumber from IC_Web2ERPOrders t1 with(nolock)\r\n                            left join IC_Web2ERPOrdersEx t2 with(nolock) on t1.FID =t2.FID \r\n                            left join IC_Logistics t4 with(nolock) on t4.FItemID =t1.FLogisticsID \r\n                            left join IC_OrderJzserviceInfo t3 with(nolock) on t2.FID =t3.FID  and t2.FTpCode=t3.FTpCode \r\n                            left join IC_OrderJzserviceLogInfo t5 with(nolock) on t1.FID =t5.FID and t4.FNumber=t5.FTpCode\r\n                            where t1.FIs_jzservice_order='Y' and  t1.FID ={0}", fsiteorderid);
            return MidData.ExecuteDt(sql);
        }
    }
}
