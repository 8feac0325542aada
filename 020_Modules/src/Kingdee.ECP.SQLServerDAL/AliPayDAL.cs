/*
 * Reads ERP data for export and records, per shop, which days have been sent. GetTrade,
 * GetXiaodaiService and PurchaseOrder share one loop. Each reads a stored start date for its own
 * key through GetlassSendTime and runs its query one calendar day at a time. It passes each
 * non-empty day's DataTable to the caller's callback, then stores the next day through
 * SavelassSendTime. The stored row in IC_SynchSetting is keyed by setting name and FWebShopFID, so
 * each shop and each data kind progress separately. SQL text is built by string formatting, and
 * text values pass through EscapeSql.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Kingdee.ECP.SQLServerDAL
{
    public static class AliPayDAL
    {
        /// <summary> 
        /// 获取公司名称 
        /// </summary> 
        /// <returns></returns> 
        public static string GetCompanyName()
        {

            var strSql = "select FValue from t_systemprofile where FCategory ='General' and fkey ='CompanyName'";

            object obj = MidData.ExecuteScalar(strSql);

            if (obj == DBNull.Value || obj == null)
            {
                return "No CompanyName";
            }

            return obj.ToString();
        }

        /// <summary>
        /// 获取服务窗口
        /// </summary>
        /// <returns></returns>
        public static DataTable GetShopList()
        {
            // Returns every column of the rows whose FUnUsed is 0. When none match, the table is
            // empty.
            return MidData.ExecuteDt(string.Format(@"select  * from ic_webshoptostorage where FUnUsed=0"));
        }

        /// <summary>
        /// 获取交易数据
        /// </summary>
        /// <param name="act"></param>
        public static void GetTrade(string webshopid, int webshopfid, Action<DataTable> act)
        {
            string sKeyName = "alipayTradeTime";
            // The loop below runs while dtSend is before yesterday, so yesterday itself is not
            // sent until the following day's run.
            DateTime dtEnd = DateTime.Today.AddDays(-1);

            //获取最后发送时间
            DateTime dtSend = Convert.ToDateTime(GetlassSendTime(webshopfid, webshopid, sKeyName));
            string strSql;
            DataTable dtTemp;

            // Example: if the stored date is three days before today, the loop sends that day and
            // the next one. It stops once dtSend reaches yesterday. If the stored date is today,
            // the loop does not run.
            while (dtSend < dtEnd)
            {
                // Selects order lines with an outbound quantity above zero or transaction status
                // 38194, for this shop, whose header modify date falls within the single day
                // dtSend. The day bounds come from the yyyy-MM-dd text plus fixed start and end
                // times.
                strSql = string.Format(@"select a.FSiteModifydate, a.FSitePayDate,a.FPickDate,a.FAppraisalStatus,b.FSiteOrderID,b.FQuantity,b.FPrice,b.FOrderID,b.FItemID from IC_Web2ERPOrders  a
inner join IC_Web2ERPOrdersEntry b on a.FID = b.FID where (b.FOutStockQuantity>0 or FTransactionStatus=38194) and a.FSiteModifydate  between '{0} 00:00:00' and '{0} 23:59:59' and a.FWebshopID='{1}'", dtSend.ToString("yyyy-MM-dd"), EscapeSql(webshopid));
                dtTemp = MidData.ExecuteDt(strSql);
                if (dtTemp.Rows.Count > 0)
                {
                    // The callback runs only for days with rows. If it throws, the date for that
                    // day is never saved, so the next run starts again from that day.
                    act(dtTemp);
                }
                dtSend = dtSend.AddDays(1);
                // The saved value is the next day to process, written after every day. An
                // interrupted run therefore resumes at the first day not yet handed to the
                // callback.
                SavelassSendTime(webshopid, webshopfid, dtSend.ToString("yyyy-MM-dd"), sKeyName);      //更新发货同步时间
            }

        }

        /// <summary>
        /// 获取小贷服务
        /// </summary>
        /// <param name="webshopid"></param>
        /// <param name="webshopfid"></param>
        /// <param name="act"></param>
        public static void GetXiaodaiService(string webshopid, int webshopfid, Action<DataTable> act)
        {
            // Uses its own progress key, so refund sending advances independently of order sending
            // for the same shop.
            string sKeyName = "alipayServiceTime";
            DateTime dtEnd = DateTime.Today.AddDays(-1);

            //获取最后发送时间
            DateTime dtSend = Convert.ToDateTime(GetlassSendTime(webshopfid, webshopid, sKeyName));
            string strSql;
            DataTable dtTemp;

            while (dtSend < dtEnd)
            {
                // Selects successful refunds for this shop whose FLastModifyDate falls within the
                // day being processed.
                strSql = string.Format(@"select FSiteOrderID,FItemID,FReturnDate,FRefundAmount,FCreateDate from IC_RefundInfo
 where FRefundStatus='SUCCESS' and FWebShopID ='{1}' and FLastModifyDate  between '{0} 00:00:00' and '{0} 23:59:59'", dtSend.ToString("yyyy-MM-dd"), EscapeSql(webshopid));
                dtTemp = MidData.ExecuteDt(strSql);
                if (dtTemp.Rows.Count > 0)
                {
                    act(dtTemp);
                }
                dtSend = dtSend.AddDays(1);
                SavelassSendTime(webshopid, webshopfid, dtSend.ToString("yyyy-MM-dd"), sKeyName);      //更新发货同步时间
            }

        }

        /// <summary>
        /// 群报单-采购单
        /// </summary>
        /// <param name="act"></param>
        public static void PurchaseOrder(string webshopid, int webshopfid, Action<DataTable> act)
        {
            // Unlike the other two loops, the query below has no shop filter. Only the stored
            // progress is per shop, so each shop's run goes over the same purchase orders day by
            // day.
            string sKeyName = "alipayPurchaseTime";
            DateTime dtEnd = DateTime.Today.AddDays(-1);

            //获取最后发送时间
            DateTime dtSend = Convert.ToDateTime(GetlassSendTime(webshopfid, webshopid, sKeyName));
            string strSql;
            DataTable dtTemp;

            while (dtSend < dtEnd)
            {
                // Joins purchase order headers to their entries and keeps rows whose header FDate
                // falls within the day being processed.
                strSql = string.Format(@"select  FBillNo,a.FDate,b.FItemID,b.FQty,b.FPrice from POOrder as a inner join POOrderEntry b
on a.FInterID= b.FInterID where a.FDate  between '{0} 00:00:00' and '{0} 23:59:59' ", dtSend.ToString("yyyy-MM-dd"), webshopid);
                dtTemp = MidData.ExecuteDt(strSql);
                if (dtTemp.Rows.Count > 0)
                {
                    act(dtTemp);
                }
                dtSend = dtSend.AddDays(1);
                SavelassSendTime(webshopid, webshopfid, dtSend.ToString("yyyy-MM-dd"), sKeyName);      //更新发货同步时间
            }
        }

        /// <summary>
        /// 获取小贷商品及库存数
        /// </summary>
        /// <param name="act"></param>
        public static void XiaodaiItem(Action<DataTable> act)
        {
            // One-shot read with no stored date. The left join keeps inventory rows that have no
            // matching t_Item row, with null FNumber and FName.
            string strSql = @"select it.FNumber,it.FName,iv.FQty from ICInventory as iv left join t_Item as it on iv.FItemID= it.FItemID";
            DataTable tempDT = MidData.ExecuteDt(strSql);
            if (tempDT.Rows.Count > 0)
            {
                act(tempDT);
            }
        }




        #region 数据提交/查看发送时间
        /// <summary>
        /// Returns the stored start date as text. When no setting exists, it derives one from the
        /// earliest matching source row instead.
        /// </summary>
        private static string GetlassSendTime(int webshopfid, string webshopid, string keyname)
        {
            string sqlTime = "select FSettingValue from IC_SynchSetting where FSettingName='" + EscapeSql(keyname) + "' and FWebShopFID =" + webshopfid;
            object oDate = MidData.ExecuteScalar(sqlTime);
            // Both no row and a NULL FSettingValue count as "never sent".
            if (oDate == DBNull.Value || oDate == null)
            {
                // Fallback when nothing can be derived. Returning today makes the caller's loop
                // run zero times.
                DateTime dtTime = DateTime.Today;
                // Each known key picks the earliest date from its own source table, using the same
                // filters as its daily query. For an unknown key, sqlTime keeps the settings
                // query, which yields nothing again, so today is returned.
                switch (keyname)
                {
                    case "alipayTradeTime":
                        sqlTime = " select MIN(FSiteModifydate) from IC_Web2ERPOrders where  FTransactionStatus=38194 and FWebshopID='" + EscapeSql(webshopid) + "'";
                        break;
                    case "alipayServiceTime":
                        sqlTime = " select MIN(FLastModifyDate) from IC_RefundInfo where   FRefundStatus='SUCCESS' and FWebShopID ='" + EscapeSql(webshopid) + "' ";
                        break;
                    case "alipayPurchaseTime":
                        sqlTime = " select MIN(fdate) from POOrder";
                        break;
                    default:
                        break;
                }

                oDate = MidData.ExecuteScalar(sqlTime);
                if (oDate != DBNull.Value && oDate != null)
                {
                    dtTime = Convert.ToDateTime(oDate);
                    // Caps the back-fill at 720 days. Example: an earliest row 800 days old gives
                    // a start 720 days before today.
                    if ((DateTime.Today - dtTime).TotalDays > 720.0)
                    {
                        dtTime = DateTime.Today.AddDays(-720.0);
                    }
                }
                // The full date-time text is parsed back by Convert.ToDateTime in the caller.
                return dtTime.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // The stored text is returned as is; SavelassSendTime writes it in yyyy-MM-dd form.
            return Convert.ToString(oDate);
        }

        public static void SavelassSendTime(string webshopid, int webshopfid, string dtime, string keyname)
        {
            // One batch that inserts the setting row when it is missing, with placeholder value
            // '1', then always updates it to dtime. After the batch the row holds the real date
            // whether it existed before or not.
            var strSql = string.Format(@"if not exists(select * from  IC_SynchSetting where FSettingName='{0}' and FWebShopFID={2})
   Insert into IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged,FDesc,FWebShopFID,FWebShopID)values('{0}','1',1,'阿里金融小贷',{2},'{3}');
  update IC_SynchSetting set FSettingValue='{1}' where FSettingName='{0}' and FWebShopFID={2} ", EscapeSql(keyname), EscapeSql(dtime), webshopfid, EscapeSql(webshopid));

            MidData.ExecuteSql(strSql);
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so a value stays inside its SQL string literal. Null passes
            // through as null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

    }
}
