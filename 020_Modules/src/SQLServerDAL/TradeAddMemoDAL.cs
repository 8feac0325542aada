/*
 * Looks up order lines, with shop type and logistics name, for every order sharing a site order ID
 * with the given FIDs, sorted by site order ID then FID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.SQLServerDBUtility;
using System.Data;
using Kingdee.ECP.Model;
using Kingdee.ECP.Utility;
using Kingdee.ECP.Resources;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Exceptiones;

namespace Kingdee.ECP.SQLServerDAL
{
    public static class TradeAddMemoDAL
    {
        /// <summary>
        /// 根据fid获取仓库订单数据
        /// </summary>
        public static DataTable GetTradeInfo(List<string> sfids)
        {
            // Keeps only non-null ids that parse as a long after trimming, so " 12 " becomes 12
            // and "abc" is dropped.
            List<string> safeIds = sfids
                .Where(s => { long v; return s != null && long.TryParse(s.Trim(), out v); })
                .Select(s => s.Trim())
                .ToList();

            // The subquery widens the FIDs to their site order IDs. Rows need a site order ID, a
            // logistics ID and a logistics number, and a missing shop type or logistics name
            // becomes 0 or empty.
            string sql = string.Format(@"select distinct t1.FID,t2.FWebshopID,Isnull(t5.FWebShopType,0) as FWebShopType         
,t1.FOrderID ,t1.FSiteOrderID ,t2.FLogisticsOrder,isNull(t4.FName,'') as FLogisticsName  
 from IC_Web2ERPOrdersEntry t1 with(nolock) inner join 
IC_Web2ERPOrders t2 with(nolock) on t1.FID =t2.FID  
left join IC_Logistics t4 with(nolock) on t2.FLogisticsID =t4.FItemID  
left join ic_webshoptostorage t5 with(nolock) on t2.FWebshopID =t5.FWebshopID 
where t1.FSiteOrderID<>'' and t2.FLogisticsID<>0 and t2.FLogisticsOrder<>'' and
 t1.FSiteOrderID in(
SELECT distinct t2.FSiteOrderID  FROM IC_Web2ERPOrders t1 WITH(NOLOCK) LEFT JOIN 
 IC_Web2ERPOrdersEntry t2 with(nolock) on t1.FID =t2.FID 
where t1.FID in ({0})) 
 order by t1.FSiteOrderID,t1.FID  "
                                      , string.Join(",", safeIds));
            return MidData.ExecuteDt(sql);
        }
    }
}
