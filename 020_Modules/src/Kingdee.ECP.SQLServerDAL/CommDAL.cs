/*
 * Reads and writes the shared sync settings, the area and seller address tables, per-shop download
 * end times and downloaded-order status in the middle database through MidData. Each setting
 * getter goes through GetSetting, which reads one column from the IC_SynchSetting row with the
 * given setting name. Most text values are placed inside quoted SQL literals after Escape doubles
 * their single quotes. SaveStatusOrNotToSave and IsUpdateAmount both find an order by shop ID and
 * site order ID in IC_Web2ERPOrders, so a download loop can decide whether to save a fetched order
 * or refresh its amounts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 公共设置（IC_SynchSetting）、地址库与下载状态
    /// </summary>
    public static class CommDAL
    {
        private static string GetSetting(string settingName, string column)
        {
            // The column name goes into the select list unquoted, so callers pass a fixed column
            // such as FTaskId, FWebShopID or FSettingValue.
            object value = MidData.ExecuteScalar(string.Format("SELECT {0} FROM IC_SynchSetting WHERE FSettingName='{1}'", column, settingName));
            // A missing row and a NULL value both become an empty string, so callers never get
            // null back.
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>
        /// 订单100账套令牌（SetTokenFlag保存于GetToken设置行）
        /// </summary>
        public static string GetToken()
        {
            // The token is kept in the FTaskId column of the GetToken row, not in FSettingValue;
            // GetTokenID reads FWebShopID from that same row.
            return GetSetting("GetToken", "FTaskId");
        }

        public static string GetTokenID()
        {
            return GetSetting("GetToken", "FWebShopID");
        }

        /// <summary>
        /// 订单100接口地址
        /// </summary>
        public static string GetAPIUrl()
        {
            return GetSetting("APIUrl", "FSettingValue");
        }

        public static string GetCloundAPIUrl()
        {
            return GetSetting("CloundAPIUrl", "FSettingValue");
        }

        /// <summary>
        /// 淘宝消息服务地址
        /// </summary>
        public static string GetTmcURL()
        {
            return GetSetting("TmcURL", "FSettingValue");
        }

        /// <summary>
        /// 每页下载条数
        /// </summary>
        public static int GetPageSize(WebShopInfo shopInfo)
        {
            int pageSize;
            // Falls back to ECPConfig.OrderMaxNum when the setting is empty, not numeric, zero or
            // negative: "abc" or "0" give OrderMaxNum, while "50" gives 50. The shopInfo argument
            // is not used.
            return int.TryParse(GetSetting("PageSize", "FSettingValue"), out pageSize) && pageSize > 0 ? pageSize : ECPConfig.OrderMaxNum;
        }

        /// <summary>
        /// 地区ID，找不到返回0
        /// </summary>
        public static int GetAreaID(int parentId, string name)
        {
            // Matches an exact name under one parent; TOP 1 picks a single row if the name appears
            // more than once under that parent.
            object id = MidData.ExecuteScalar(string.Format("SELECT TOP 1 FID FROM IC_Area WHERE FParentID={0} AND FName='{1}'", parentId, Escape(name)));
            // 0 is the "not found" value, and also what is returned for a NULL FID.
            return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
        }

        /// <summary>
        /// 保存卖家地址库
        /// </summary>
        public static void SaveAddress(List<AddressResult> addresses, string webshopID)
        {
            // A null list leaves the stored addresses untouched, but an empty list still runs the
            // DELETE and so clears every address of the shop.
            if (addresses == null)
                return;
            StringBuilder sql = new StringBuilder();
            // Delete-then-insert in one batch replaces the shop's whole address set; without the
            // DELETE first, each save would add another copy of every address.
            sql.AppendFormat("DELETE FROM IC_SellerAddress WHERE FWebshopID='{0}'", Escape(webshopID)).AppendLine();
            foreach (AddressResult addr in addresses)
            {
                // Each address adds one INSERT line to the same batch, all sent by the single
                // ExecuteSql call below.
                sql.AppendFormat(@"INSERT INTO IC_SellerAddress(FWebshopID,FContactID,FContactName,FAddr,FZipCode,FPhone,FMobilePhone,FProvince,FCity,FCountry,FSellerCompany,FMemo)
VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}')", Escape(webshopID), addr.ContactId, Escape(addr.ContactName), Escape(addr.Addr),
                    Escape(addr.ZipCode), Escape(addr.Phone), Escape(addr.MobilePhone), Escape(addr.Province), Escape(addr.City), Escape(addr.Country), Escape(addr.SellerCompany), Escape(addr.Memo)).AppendLine();
            }
            MidData.ExecuteSql(sql.ToString());
        }

        /// <summary>
        /// 上次自动下载的终止时间（IC_WebAccountSettingTime）
        /// </summary>
        public static string GetLastAutoModifyTime(WebShopInfo shopInfo)
        {
            object value = MidData.ExecuteScalar(string.Format("SELECT FAutoEndModifyTime FROM IC_WebAccountSettingTime WHERE FWebShopID='{0}'", Escape(shopInfo.WebshopID)));
            // Returns the stored end time as "yyyy-MM-dd HH:mm:ss" on a 24-hour clock, or an empty
            // string when the shop has no row or the value is NULL.
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static void SaveLastAutoModifyTime(WebShopInfo shopInfo, string modifyTime)
        {
            // Upsert: updates the shop's row if one exists, otherwise inserts it. modifyTime is
            // sent as a string literal, so the database must be able to convert its format to a
            // date.
            MidData.ExecuteSql(string.Format(@"IF EXISTS(SELECT 1 FROM IC_WebAccountSettingTime WHERE FWebShopID='{0}')
UPDATE IC_WebAccountSettingTime SET FAutoEndModifyTime='{1}' WHERE FWebShopID='{0}'
ELSE INSERT INTO IC_WebAccountSettingTime(FWebShopID,FAutoEndModifyTime) VALUES('{0}','{1}')", Escape(shopInfo.WebshopID), Escape(modifyTime)));
        }

        /// <summary>
        /// 订单是否需要保存：0 新订单；正数 已有订单的FID，网上修改时间更新需要保存；负数 已有订单未修改，不保存
        /// </summary>
        public static int SaveStatusOrNotToSave(WebShopInfo shopInfo, string tid, DateTime modified)
        {
            DataTable dt = MidData.ExecuteDt(string.Format("SELECT FID,FSiteModifydate FROM IC_Web2ERPOrders WHERE FWebshopID='{0}' AND FSiteOrderID='{1}'", Escape(shopInfo.WebshopID), Escape(tid)));
            // 0 means the order has not been downloaded yet.
            if (dt.Rows.Count == 0)
                return 0;
            int fid = Convert.ToInt32(dt.Rows[0]["FID"]);
            // If the stored site-modified time is not older than the fetched one, the order is
            // unchanged and the FID is negated. For example, with FID 42 stored at 10:00, a
            // fetched time of 10:00 gives -42 and 10:05 gives 42. A NULL stored time counts as
            // changed and gives 42.
            if (!dt.Rows[0].IsNull("FSiteModifydate") && Convert.ToDateTime(dt.Rows[0]["FSiteModifydate"]) >= modified)
                return -fid;
            return fid;
        }

        /// <summary>
        /// 已下载的订单尚未付款时，付款后需更新金额
        /// </summary>
        public static bool IsUpdateAmount(WebShopInfo shopInfo, string tid, DateTime modified)
        {
            object status = MidData.ExecuteScalar(string.Format("SELECT FTransactionStatus FROM IC_Web2ERPOrders WHERE FWebshopID='{0}' AND FSiteOrderID='{1}'", Escape(shopInfo.WebshopID), Escape(tid)));
            // True only when the order row exists and its status number is below
            // WAIT_SELLER_SEND_GOODS; a missing row or NULL status gives false. The modified
            // argument is not used.
            return status != null && status != DBNull.Value && Convert.ToInt32(status) < (int)TransActionState.WAIT_SELLER_SEND_GOODS;
        }

        /// <summary>
        /// 清除30天前的同步日志
        /// </summary>
        public static void ClearLog()
        {
            // Two DELETE statements in one batch, each removing rows created more than 30 days
            // ago. The cutoff comes from GETDATE(), so it follows the database server's clock.
            MidData.ExecuteSql("DELETE FROM IC_SynchLog WHERE FCreateTime<DATEADD(day,-30,GETDATE())\r\nDELETE FROM IC_SynchTPLLog WHERE FCreateTime<DATEADD(day,-30,GETDATE())");
        }

        /// <summary>
        /// 卖家的CRM网店
        /// </summary>
        public static WebShopInfo GetCrmWebshopToStorages(string sellerName)
        {
            // Loads the full CRM shop list on each call and returns the first shop whose
            // SellerAccount equals sellerName, or null if none does.
            return TaoBaoDAL.GetCrmWebshopToStorages().Find(s => s.SellerAccount == sellerName);
        }

        private static string Escape(object value)
        {
            // Doubles single quotes so a value can sit inside a '...' SQL literal; null becomes an
            // empty string.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
