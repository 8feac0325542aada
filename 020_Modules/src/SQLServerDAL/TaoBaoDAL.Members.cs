/*
 * Static data-access helpers over the ERP database, all running through MidData. They read system
 * and sync settings, write sync logs, maintain goods and stock data, look up orders and refunds,
 * save areas, logistics companies and Alipay account data, and run the reconciliation rules. Most
 * methods build SQL text with string.Format and EscapeSqlLiteral; the log insert uses SqlParameter
 * instead. The batch save methods collect many statements in one StringBuilder and run them in one
 * ExecuteSql call, skipping the call when the batch is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Kingdee.ECP.Model;
using Kingdee.ECP.Model.Finance;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// TaoBaoDAL中其他片段调用而未包含的成员
    /// </summary>
    public partial class TaoBaoDAL
    {
        #region 系统参数
        /// <summary>
        /// 系统参数（t_SystemProfile），没有时返回"0"
        /// </summary>
        public static string GetValueFromSystemProfile(string category, string key)
        {
            // A missing row and a NULL value both map to "0", so callers that compare with "1"
            // treat an absent setting as off.
            object value = MidData.ExecuteScalar(string.Format("SELECT FValue FROM t_SystemProfile WHERE FCategory='{0}' AND FKey='{1}'", EscapeSqlLiteral(category), EscapeSqlLiteral(key)));
            return value == null || value == DBNull.Value ? "0" : value.ToString();
        }

        public static bool GetBoolParamter(string key)
        {
            // Reads the EC category; only the exact text "1" counts as true.
            return GetValueFromSystemProfile("EC", key) == "1";
        }

        public static bool GetAutoCheck(TaskInfo task, WebShopInfo shopInfo, string webshopID)
        {
            return GetValueFromSystemProfile("EC", "AutoCheck_chk_Enable") == "1";
        }

        /// <summary>
        /// Returns the raw VIP setting text, or "0" when absent.
        /// </summary>
        public static string GetAutoToVIP()
        {
            return GetValueFromSystemProfile("VIP", "AutoToVIP");
        }

        /// <summary>
        /// 是否下载仓库中的商品（IC_SynchSetting.DownInventoryGoods）
        /// </summary>
        public static bool GetDownInventoryGoods()
        {
            // Convert.ToString turns a missing row (null) into an empty string, so the setting is
            // off unless it is exactly "1".
            return Convert.ToString(MidData.ExecuteScalar("SELECT FSettingValue FROM IC_SynchSetting WHERE FSettingName='DownInventoryGoods'")) == "1";
        }

        /// <summary>
        /// 会员营销配置
        /// </summary>
        public static DataTable GetMarketingConfig()
        {
            return MidData.ExecuteDt("SELECT * FROM IC_VIPMarketingConfig ORDER BY FID");
        }
        #endregion

        #region 日志与任务
        /// <summary>
        /// 保存执行日志到 IC_SynchLog
        /// </summary>
        public static void InsertSynchLogIntoERP(KLogInfo logInfo)
        {
            try
            {
                // A null description becomes empty, and a long one is cut to
                // ECPConfig.LogInfoMaxLen characters before insertion.
                string desc = logInfo.Desc ?? string.Empty;
                if (desc.Length > ECPConfig.LogInfoMaxLen)
                    desc = desc.Substring(0, ECPConfig.LogInfoMaxLen);
                // Null shop, task and order IDs are sent as empty strings, and the time is taken
                // when the log is written.
                SqlParameter[] paras =
                {
                    new SqlParameter("@FCreateTime", SqlDbType.DateTime) { Value = DateTime.Now },
                    new SqlParameter("@FWebshopID", logInfo.WebshopID ?? string.Empty),
                    new SqlParameter("@FLogDesc", desc),
                    new SqlParameter("@FTaskId", logInfo.TaskId ?? string.Empty),
                    new SqlParameter("@FRecordType", SqlDbType.Int) { Value = logInfo.RecordType },
                    new SqlParameter("@FLogTypeCode", SqlDbType.Int) { Value = logInfo.TypeCode },
                    new SqlParameter("@FWebOrderID", logInfo.OrderID ?? string.Empty)
                };
                MidData.ExecuteSql(@"INSERT INTO IC_SynchLog(FCreateTime,FWebshopID,FLogDesc,FTaskId,FRecordType,FLogTypeCode,FWebOrderID)
VALUES(@FCreateTime,@FWebshopID,@FLogDesc,@FTaskId,@FRecordType,@FLogTypeCode,@FWebOrderID)", paras);
            }
            catch (Exception)
            {
                // Logging errors are swallowed so that a failed insert does not stop the running
                // task. When ECPConfig.LogLevel is above 3, the error is rethrown instead.
                if (ECPConfig.LogLevel > 3)
                    throw;
            }
        }

        /// <summary>
        /// 任务心跳，返回任务状态
        /// </summary>
        public static TaskStatus TaskHeartBeat(TaskInfo task)
        {
            return TaskDAL.TaskHeartBeat(task.TaskId);
        }

        /// <summary>
        /// GetWebOrderValue 存储过程参数，第2个为输出参数
        /// </summary>
        private static SqlParameter[] GetProcSqlParams(string webshopID, int isEntry, int isHead, string erpFieldName, string id, int entryID)
        {
            // @FValue is declared as an output NVARCHAR(255), so its value is available in this
            // array only after the procedure has run.
            return new[]
            {
                new SqlParameter("@FWebshopID", webshopID),
                new SqlParameter("@FValue", SqlDbType.NVarChar, 255) { Direction = ParameterDirection.Output },
                new SqlParameter("@FIsEntry", isEntry),
                new SqlParameter("@FIsHead", isHead),
                new SqlParameter("@FERPFieldName", erpFieldName),
                new SqlParameter("@FID", id),
                new SqlParameter("@FEntryID", entryID)
            };
        }

        /// <summary>
        /// 转换返回-1~-4时记录不能导单的日志
        /// </summary>
        private static void ConvertLog(TaskInfo task, WebShopInfo shopInfo, string ret, string tid, string erpFieldName, int isEntry, ref string message)
        {
            // Only the codes -1 to -4 are logged and copied into message; any other result leaves
            // message unchanged.
            if (ret == "-1" || ret == "-2" || ret == "-3" || ret == "-4")
            {
                LogProxy.Logger().Write(task, shopInfo, tid, erpFieldName, ret);
                message = ret;
            }
        }
        #endregion

        #region 商品与库存
        /// <summary>
        /// 是否为指定属性的物料（t_ICItem.FErpClsID，5为虚拟件）
        /// </summary>
        public static bool IsVirtualItem(int itemID, int erpClsID)
        {
            // Counts matching rows, so true means the item exists with exactly that class ID.
            return Convert.ToInt32(MidData.ExecuteScalar(string.Format("SELECT COUNT(1) FROM t_ICItem WHERE FItemID={0} AND FErpClsID={1}", itemID, erpClsID))) > 0;
        }

        /// <summary>
        /// 安全库存设置：比例/数量/方式
        /// </summary>
        public static void GetReservedStorage(WebShopInfo shopInfo, ref decimal reservedQty, ref long orderQty, ref int thresholdState)
        {
            DataTable dt = MidData.ExecuteDt(string.Format("SELECT FReservedRatio,FReservedQty,FReservedMode FROM IC_WebshopToStorage WHERE FWebshopID='{0}'", EscapeSqlLiteral(shopInfo.WebshopID)));
            // With no row for the shop, the ref arguments keep the values the caller passed in.
            if (dt.Rows.Count == 0)
                return;
            // When the shop has several rows, only the first one is read.
            reservedQty = Convert.ToDecimal(dt.Rows[0]["FReservedRatio"]);
            orderQty = Convert.ToInt64(dt.Rows[0]["FReservedQty"]);
            thresholdState = Convert.ToInt32(dt.Rows[0]["FReservedMode"]);
        }

        public static DataTable GetUpdateStock(WebShopInfo shopInfo, string sql)
        {
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 套装商品各子件可组成的套数（FCount）
        /// </summary>
        public static DataTable GetPackagedAvailableStock(WebShopInfo shopInfo, string numIID, string itemID, string unitID)
        {
            // For each component with a positive per-set quantity, FCount is the stock summed over
            // the shop's warehouse divided by that quantity; for example, 24 units at 2 per set
            // gives 12. Missing stock counts as 0. itemID must be numeric text, or Convert.ToInt32
            // throws.
            return MidData.ExecuteDt(string.Format(@"SELECT e.FItemID,e.FQty,ISNULL(SUM(v.FQty),0)/e.FQty AS FCount
FROM t_PackagedGoods p INNER JOIN t_PackagedGoodsEntry e ON e.FID=p.FID
INNER JOIN IC_WebshopToStorage s ON s.FWebshopID='{0}'
LEFT JOIN ICInventory v ON v.FItemID=e.FItemID AND v.FStockID=s.FStockID
WHERE p.FGoodsCode={1} AND e.FQty>0 GROUP BY e.FItemID,e.FQty", EscapeSqlLiteral(shopInfo.WebshopID), Convert.ToInt32(itemID)));
        }

        /// <summary>
        /// 商家编码与对应物料代码不同的SKU
        /// </summary>
        public static List<WebSKU> GetUpdateOuterID(TaskInfo task, WebShopInfo shopInfo)
        {
            // A SKU is returned when its outer ID, with NULL read as empty, differs from the
            // mapped material code. OuterId in the result holds the material code, not the old
            // outer ID.
            DataTable dt = MidData.ExecuteDt(string.Format(@"SELECT s.FNumIID,s.FSkuID,s.FProperties,g.FMaterielCode FROM IC_SKU s
INNER JOIN IC_GoodsToMateriel g ON g.FWebshopID=s.FWebshopID AND g.FNumIID=s.FNumIID AND g.FSkuID=s.FSkuID
WHERE s.FWebshopID='{0}' AND ISNULL(s.FOuterID,'')<>g.FMaterielCode", EscapeSqlLiteral(shopInfo.WebshopID)));
            return dt.Rows.Cast<DataRow>().Select(r => new WebSKU
            {
                NumIid = r["FNumIID"].ToString(),
                SkuId = r["FSkuID"].ToString(),
                Properties = r["FProperties"].ToString(),
                OuterId = r["FMaterielCode"].ToString(),
                WebshopID = shopInfo.WebshopID
            }).ToList();
        }

        /// <summary>
        /// 类目下的属性ID，逗号分隔
        /// </summary>
        public static string GetPropValuesList(string webshopID, string cid)
        {
            DataTable dt = MidData.ExecuteDt(string.Format("SELECT FPid FROM IC_WebAttrName WHERE FCid='{0}'", EscapeSqlLiteral(cid)));
            // An empty result gives an empty string.
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["FPid"].ToString()));
        }

        /// <summary>
        /// 重新下载前删除指定商品
        /// </summary>
        public static void SetGoodsDeleted(string webshopID, string numIIDs)
        {
            // Deletes SKUs first and then the goods rows, in one batch. numIIDs is placed inside
            // IN ('...') as given, so several IDs must already be joined in the form 1','2.
            MidData.ExecuteSql(string.Format("DELETE FROM IC_SKU WHERE FWebshopID='{0}' AND FNumIID IN ('{1}')\r\nDELETE FROM IC_WebshopGoods WHERE FWebshopID='{0}' AND FNumIID IN ('{1}')", EscapeSqlLiteral(webshopID), numIIDs));
        }

        /// <summary>
        /// 重新下载前删除修改时间在范围内的商品
        /// </summary>
        public static void SetGoodsDeleted(string webshopID, DateTime? startTime, DateTime? endTime)
        {
            // A missing start becomes the smallest SQL Server datetime and a missing end becomes
            // DateTime.MaxValue, so a null bound leaves that side open.
            string where = string.Format("FWebshopID='{0}' AND FModifiedTime>='{1:yyyy-MM-dd HH:mm:ss}' AND FModifiedTime<='{2:yyyy-MM-dd HH:mm:ss}'",
                EscapeSqlLiteral(webshopID), startTime ?? System.Data.SqlTypes.SqlDateTime.MinValue.Value, endTime ?? DateTime.MaxValue);
            // SKUs are found through a subquery on IC_WebshopGoods, so their delete must come
            // before the goods delete. In the reverse order the subquery would find no goods left
            // to match.
            MidData.ExecuteSql(string.Format("DELETE FROM IC_SKU WHERE FWebshopID='{0}' AND FNumIID IN (SELECT FNumIID FROM IC_WebshopGoods WHERE {1})\r\nDELETE FROM IC_WebshopGoods WHERE {1}", EscapeSqlLiteral(webshopID), where));
        }

        /// <summary>
        /// 商品上下架状态转换（onsale/instock）
        /// </summary>
        public static void SetOnSaleGoodsInStock(TaskInfo task, WebShopInfo shopInfo, string fromStatus, string toStatus)
        {
            // Every goods row of the shop that has fromStatus moves to toStatus; for example, all
            // onsale rows become instock.
            MidData.ExecuteSql(string.Format("UPDATE IC_WebshopGoods SET FApproveStatus='{2}' WHERE FWebshopID='{0}' AND FApproveStatus='{1}'", EscapeSqlLiteral(shopInfo.WebshopID), EscapeSqlLiteral(fromStatus), EscapeSqlLiteral(toStatus)));
        }

        /// <summary>
        /// 删除网上已不存在的SKU
        /// </summary>
        public static void SetSkusDeleted(string webshopID, List<WebshopGoods> goodsList)
        {
            StringBuilder sql = new StringBuilder();
            foreach (WebshopGoods goods in goodsList)
            {
                // Builds a quoted list of the SKU IDs still on the shop. Goods with no SKUs get no
                // NOT IN filter, so all of their stored SKUs are deleted.
                string skus = goods.Skus == null ? "" : string.Join(",", goods.Skus.Select(s => "'" + s.SkuId + "'"));
                sql.AppendFormat("DELETE FROM IC_SKU WHERE FWebshopID='{0}' AND FNumIID='{1}'{2}", EscapeSqlLiteral(webshopID), goods.Numiid,
                    skus.Length == 0 ? "" : " AND FSkuID NOT IN (" + skus + ")").AppendLine();
            }
            if (sql.Length > 0)
                MidData.ExecuteSql(sql.ToString());
        }

        /// <summary>
        /// 按商家编码更新商品对应中的网店商品ID
        /// </summary>
        public static void UpNumIID(WebShopInfo shopInfo)
        {
            // Matches rows by shop, outer ID equal to material code, and SKU ID, then copies the
            // listing ID onto the mapping row. Mapping rows without a match are left untouched.
            MidData.ExecuteSql(string.Format(@"UPDATE g SET g.FNumIID=s.FNumIID FROM IC_GoodsToMateriel g
INNER JOIN IC_SKU s ON s.FWebshopID=g.FWebshopID AND s.FOuterID=g.FMaterielCode AND s.FSkuID=g.FSkuID
WHERE g.FWebshopID='{0}'", EscapeSqlLiteral(shopInfo.WebshopID)));
        }
        #endregion

        #region 订单与退款
        /// <summary>
        /// 发货用的网上订单号
        /// </summary>
        public static string GetSendID(string orderID)
        {
            // Accepts either the ERP order number or the site order number. When no order matches,
            // the input itself is returned.
            object tid = MidData.ExecuteScalar(string.Format("SELECT TOP 1 FSiteOrderID FROM IC_Web2ERPOrders WHERE FOrderID='{0}' OR FSiteOrderID='{0}'", EscapeSqlLiteral(orderID)));
            return tid == null || tid == DBNull.Value ? orderID : tid.ToString();
        }

        public static string GetQianMiSendData(string orderID)
        {
            return GetSendID(orderID);
        }

        /// <summary>
        /// 退款单FID对应的退款编号
        /// </summary>
        public static Hashtable GetRefundIDByFID(string fids)
        {
            Hashtable refundIDs = new Hashtable();
            // fids is a comma-separated ID list placed inside IN (...). Keys and values are stored
            // as strings, so look up with the FID's text.
            DataTable dt = MidData.ExecuteDt(string.Format("SELECT FID,FRefundCode FROM IC_RefundInfo WHERE FID IN ({0})", EscapeSqlLiteral(fids)));
            foreach (DataRow row in dt.Rows)
                refundIDs[row["FID"].ToString()] = row["FRefundCode"].ToString();
            return refundIDs;
        }
        #endregion

        #region 基础资料
        /// <summary>
        /// 保存地区
        /// </summary>
        public static void SaveArea(TaskInfo task, List<Area> areas)
        {
            if (areas == null || areas.Count == 0)
                return;
            // Clears the whole table and reloads it from the list in one batch, then resets the
            // cached area data so that readers see the new rows. A null or empty list leaves both
            // the table and the cache untouched.
            StringBuilder sql = new StringBuilder("DELETE FROM IC_Area\r\n");
            foreach (Area area in areas)
                sql.AppendFormat("INSERT INTO IC_Area(FID,FName,FParentID,FType,FZipCode) VALUES({0},'{1}',{2},{3},'{4}')\r\n", area.Id, EscapeSqlLiteral(area.Name), area.ParentId, area.Type, EscapeSqlLiteral(area.Zip));
            MidData.ExecuteSql(sql.ToString());
            DataBuffer.ReSetAreaData();
        }

        /// <summary>
        /// 保存物流公司（IC_Logistics），没有网店时按淘宝平台保存
        /// </summary>
        public static void SaveLogistics(List<LogisticsCompany> companies, WebShopInfo shopInfo)
        {
            if (companies == null)
                return;
            int shopType = shopInfo == null ? (int)ShopType.TaoBao : (int)shopInfo.WebShopType;
            StringBuilder sql = new StringBuilder();
            foreach (LogisticsCompany company in companies)
            {
                // Upserts by code and shop type: an existing row keeps its FUnUsed and only gets
                // its name and company ID updated, while new rows start with FUnUsed 0.
                sql.AppendFormat(@"IF NOT EXISTS(SELECT 1 FROM IC_Logistics WHERE FNumber='{0}' AND FWebShopType={2})
INSERT INTO IC_Logistics(FNumber,FName,FLogiCompanyID,FWebShopType,FUnUsed) VALUES('{0}','{1}',{3},{2},0)
ELSE UPDATE IC_Logistics SET FName='{1}',FLogiCompanyID={3} WHERE FNumber='{0}' AND FWebShopType={2}", EscapeSqlLiteral(company.Code), EscapeSqlLiteral(company.Name), shopType, company.Id).AppendLine();
            }
            if (sql.Length > 0)
                MidData.ExecuteSql(sql.ToString());
        }
        #endregion

        #region 财务
        /// <summary>
        /// 网店的支付宝账户
        /// </summary>
        public static List<string> GetAccountList(WebShopInfo shopInfo)
        {
            // DISTINCT returns each account ID once, even if it is stored in several rows.
            DataTable dt = MidData.ExecuteDt(string.Format("SELECT DISTINCT FAccountID FROM IC_WebAccount WHERE FWebshopID='{0}'", EscapeSqlLiteral(shopInfo.WebshopID)));
            return dt.Rows.Cast<DataRow>().Select(r => r["FAccountID"].ToString()).ToList();
        }

        public static void SaveWebAccount(TaskInfo task, WebShopInfo shopInfo, List<WebAccount> accounts)
        {
            if (accounts == null)
                return;
            StringBuilder sql = new StringBuilder();
            foreach (WebAccount account in accounts)
            {
                // Each account replaces its earlier row by delete-then-insert, keyed on shop ID
                // and account ID.
                sql.AppendFormat(@"DELETE FROM IC_WebAccount WHERE FWebshopID='{0}' AND FAccountID={1}
INSERT INTO IC_WebAccount(FWebshopID,FAccountID,FAccountCode,FAccountName,FAccountType,FGmtCreate,FGmtModified,FRelatedOrder,FStatus)
VALUES('{0}',{1},'{2}','{3}',{4},'{5}','{6}',{7},{8})", EscapeSqlLiteral(shopInfo.WebshopID), account.AccountId, EscapeSqlLiteral(account.AccountCode), EscapeSqlLiteral(account.AccountName),
                    account.AccountType, EscapeSqlLiteral(account.GmtCreate), EscapeSqlLiteral(account.GmtModified), account.RelatedOrder, account.Status).AppendLine();
            }
            if (sql.Length > 0)
                MidData.ExecuteSql(sql.ToString());
        }

        public static void SaveAlipayBalance(AlipayBalance balance, TaskInfo task, WebShopInfo shopInfo)
        {
            if (balance == null)
                return;
            // Keeps one balance row per shop: the old row is deleted, and the new one is stamped
            // with the database server's GETDATE().
            MidData.ExecuteSql(string.Format(@"DELETE FROM IC_AlipayBalance WHERE FWebshopID='{0}'
INSERT INTO IC_AlipayBalance(FWebshopID,FAlipayUserID,FFreezeAmount,FTotalAmount,FAvailableAmount,FUpdateTime)
VALUES('{0}','{1}','{2}','{3}','{4}',GETDATE())", EscapeSqlLiteral(shopInfo.WebshopID), EscapeSqlLiteral(balance.Alipay_user_id), EscapeSqlLiteral(balance.Alipay_freeze_amount),
                EscapeSqlLiteral(balance.Alipay_total_amount), EscapeSqlLiteral(balance.Alipay_available_amount)));
        }

        /// <summary>
        /// 按对账规则处理下载的账单
        /// </summary>
        public static void SyncAccountData(TaskInfo task, WebShopInfo shopInfo, string beginDate, string endDate, bool bTime)
        {
            // The rules run one after another in this fixed order with the same date range and
            // flag. An exception in one rule stops the rules after it.
            SaveAlipayRule8(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRule9(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRule10(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRuleA(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRuleB(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRuleC(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRuleD(task, shopInfo, beginDate, endDate, bTime);
            SaveAlipayRuleE(task, shopInfo, beginDate, endDate, bTime);
        }
        #endregion
    }
}
