/*
 * Pushes ERP stock quantities to online shops and records what was sent. Shop lists come from
 * TaoBaoDAL and are keyed by shop ID. SyncStockToWebshop checks the auto-sync switch, builds a
 * DataSet of result tables and sends each non-CRM shop down one of three paths: Taobao/Tmall,
 * DangDang, or one item per call. Those paths read goods and package rows through SyncStockDAL and
 * send quantities through StockDispatcher, in chunks of 20 or singly. Access-code failures are
 * deferred for one retry after a one-second pause, and every outcome is added to the shared
 * DataSet, which SaveResult stores with a summary. UpdateAvailableStockToWebshop is a separate
 * task-driven path that computes quantities in SQL and keeps a per-shop baseline table, so only
 * changed rows are uploaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Kingdee.ECP.Model;
using System.Data;
using Kingdee.ECP.Bussiness.TPL;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// Holds no fields, so all state of a sync run travels in the arguments: the DataSet, the log
    /// StringBuilder, the dispatcher and the success and failure counters passed by ref.
    /// </summary>
    public class StockBLL
    {
        /// <summary>
        ///  获取同步方式为“电商系统到WMS同步可用库存”对应的网店资料
        ///   
        /// </summary>
        /// <returns></returns>
        public List<WebShopInfo> GetWebShopToStorage(int mode)
        {
            // Returns the DAL list unchanged. The mode value goes straight to
            // GetWebshopToStorages, and the parameterless overload below always asks for mode 2.
            List<WebShopInfo> tplLst = TaoBaoDAL.GetWebshopToStorages(mode);
            return tplLst;

        }

        /// <summary>
        /// 获取网点信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, WebShopInfo> GetWebShopToStorage()
        {
            // Mode 2 is fixed here, so callers of this overload only get the shops that
            // GetWebshopToStorages returns for that mode.
            List<WebShopInfo> lstWebshopInfoList = GetWebShopToStorage(2);
            Dictionary<string, WebShopInfo> dctWebshopInfoList = new Dictionary<string, WebShopInfo>();

            foreach (WebShopInfo shopInfo in lstWebshopInfoList)
            {
                // When the DAL returns the same shop ID more than once, the first row wins and
                // later duplicates are dropped. For example, rows A, B, A' give the keys A and B,
                // and A keeps the data of the first row.
                if (!dctWebshopInfoList.ContainsKey(shopInfo.WebshopID))
                {
                    dctWebshopInfoList[shopInfo.WebshopID] = shopInfo;
                }
            }

            return dctWebshopInfoList;
        }

        /// <summary>
        /// 获取网店信息(CRM)
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, WebShopInfo> GetCrmWebShopToStorage()
        {
            // Keyed the same way as the overload above, but the shop list comes from the CRM query
            // instead of a mode-filtered one.
            List<WebShopInfo> lstWebshopInfoList = TaoBaoDAL.GetCrmWebshopToStorages();
            Dictionary<string, WebShopInfo> dctWebshopInfoList = new Dictionary<string, WebShopInfo>();

            foreach (WebShopInfo shopInfo in lstWebshopInfoList)
            {
                // Only the first row per shop ID is kept. Later rows with the same ID are ignored,
                // not merged.
                if (!dctWebshopInfoList.ContainsKey(shopInfo.WebshopID))
                {
                    dctWebshopInfoList[shopInfo.WebshopID] = shopInfo;
                }
            }

            return dctWebshopInfoList;
        }

        /// <summary>
        /// 自动同步库存到网店
        /// </summary>
        /// <param name="dctWebShops"></param>
        public void SyncStockToWebshop(Dictionary<string, WebShopInfo> dctWebShops)
        {
            // 判断当前系统是否自动同步可用库存到网店
            if (!SyncStockDAL.IsEnableAutoSyncStock())
            {
                // With auto-sync switched off, the method returns before any DataSet or dispatcher
                // is created, so nothing is logged or saved.
                return;
            }

            // The DataSet is shared by every shop in the loop. The update paths read table 0 for
            // per-item results, table 1 for inventory actually sent, and tables 2 and 3 for goods
            // and SKUs reported missing. SaveResult receives the whole set once at the end.
            using (DataSet ds = new DataSet())
            {
                // Both counters are passed by ref through every path below, so they total all
                // items of all shops in this run.
                int success = 0;
                int failure = 0;
                StringBuilder sbLog = new StringBuilder();
                // One dispatcher is shared by all shops. In the Taobao and DangDang paths, its
                // UpdateStockZero flag decides whether items with a quantity of zero or below are
                // still sent.
                StockDispatcher dispatcher = new StockDispatcher();

                // CreateTempleTable must run before the loop, because every update path indexes
                // ds.Tables[0] to [3] directly.
                SyncStockDAL.CreateTempleTable(ds);

                foreach (var itor in dctWebShops)
                {
                    WebShopInfo shopInfo = itor.Value;

                    // CRM shops never take part in this push, whatever the dictionary contains.
                    if (shopInfo.WebShopType == ShopType.CRM)
                    {
                        continue;
                    }
                    // Each shop is checked on its own, so one shop that cannot sync does not stop
                    // the others.
                    bool isCanSync = SyncStockDAL.GetWebShopIsCanSync(shopInfo);
                    if (isCanSync)
                    {
                        //根据不同类型网店更新商品库存
                        if (shopInfo.WebShopType == ShopType.TAOBAO || shopInfo.WebShopType == ShopType.TMALL)
                        {
                            // Taobao and Tmall share the path that batches SKU rows per platform
                            // item ID. bEnableTPL is false on every call from this loop.
                            this.UpdateTaobaoStock(dispatcher, ds, shopInfo, sbLog, false, ref success, ref failure);
                        }
                        else if (shopInfo.WebShopType == ShopType.DangDang)
                        {
                            // DangDang batches goods and SKUs together in one list, without
                            // grouping them by item ID.
                            this.UpdateDangDangStock(dispatcher, ds, shopInfo, sbLog, false, ref success, ref failure);
                        }
                        else
                        {
                            // Every other shop type goes to the path that sends each item with its
                            // own call.
                            this.UpdateStockBySingle(dispatcher, ds, shopInfo, sbLog, false, ref success, ref failure);
                        }
                    }
                }

                // A run in which no item was attempted saves nothing. Otherwise, 10 successes and
                // 2 failures give the summary 共同步商品：12，成功：10，失败：2.
                if (success + failure > 0)
                {
                    string logResult = string.Format("共同步商品：{0}，成功：{1}，失败：{2}。", success + failure, success, failure);
                    SyncStockDAL.SaveResult(ds, logResult);
                }
            }
        }

        /// <summary>
        /// 更新可用库存到网店
        /// </summary>
        /// <param name="task"></param>
        /// <param name="m_lstWebshopInfoList"></param>
        public void UpdateAvailableStockToWebshop(TaskInfo task, Dictionary<string, WebShopInfo> m_lstWebshopInfoList)
        {
            // Progress starts at 5 before any shop is processed. It then moves to each shop's
            // share of 100 as the loop advances.
            TaskDAL.SetProgressStatus(task.TaskId, 5, "开始更新可用库存");

            Dictionary<string, WebShopInfo> dctWebshopInfoList = m_lstWebshopInfoList;
            int iWebShopCount = dctWebshopInfoList.Count;
            // iCursor is 1-based after its increment, so the last shop reports exactly 100. With
            // three shops the values are 33, 66 and 100, because integer division truncates.
            int iCursor = 0;

            foreach (var itor in dctWebshopInfoList)
            {
                iCursor++;
                // Shops for which IsSynchStorage is false still count toward progress, but nothing
                // is uploaded for them.
                bool bSynchStorage = TaoBaoDAL.IsSynchStorage(itor.Value);
                WebShopInfo shopInfo = itor.Value;

                if (bSynchStorage)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("开始同步网店库存：{0}", shopInfo.WebshopName));
                    // An exception here is logged and rethrown by updateStockTowebShop. It ends
                    // this loop, so later shops are not processed.
                    updateStockTowebShop(task, shopInfo, bSynchStorage);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("完成同步网店库存：{0}", shopInfo.WebshopName));
                }
                TaskDAL.SetProgressStatus(task.TaskId, iCursor * 100 / iWebShopCount, "完成网店库存同步：" + shopInfo.WebshopName);
            }
        }

        /// <summary>
        /// 同步库存
        /// </summary>
        /// <param name="task">任务信息</param>
        private void updateStockTowebShop(TaskInfo task, WebShopInfo shopInfo, bool bSynchStorage)
        {
            try
            {
                // These locals exist only to be passed by ref into DoUpdateStock. Their values
                // afterwards are not read here.
                bool bHaveSKU = false;				//是否有商品
                bool bHaveAuxID = false;			//是否含辅助属性  
                long? lQuantities = 0;  			//商品库存数量
                int iAuxItemClassID = 0;			//辅助属性大类ID
                int iAuxType = 0;				//辅助属性选项数目
                int? iAuxPropID = 0;  			//辅助属性ID
                string strProperties = string.Empty;	//SKU属性组合
                string strXMLBody = string.Empty;		//商品XMl
                string strMaterilCode = string.Empty;	//商品代码
                DataTable dtSKU = null; 			//SKU资料
                DataTable dtStock = null;			//库存资料

                //存储套装商品
                DataTable dtPackageGoods = TaoBaoDAL.GetPackageWebshopGoods(shopInfo);

                // Package goods are loaded first and passed in, so DoUpdateStock can include them
                // in its progress total before it starts uploading.
                DoUpdateStock(task, shopInfo, ref bHaveSKU, ref bHaveAuxID, ref lQuantities, ref iAuxItemClassID, ref iAuxType, ref iAuxPropID, ref strProperties, ref strXMLBody, ref strMaterilCode, ref dtSKU, ref dtStock, dtPackageGoods);
            }
            catch (Exception ex)
            {
                // The error is logged against the task and shop, then rethrown with its original
                // stack, so the caller's shop loop stops.
                LogManager.GetLogger().Write(task, shopInfo, "UpdateAvailableStockToWebshop:" + ex.Message, LogType.Error);
                throw;
            }
        }

        /// <summary>
        /// 同步库存
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="bHaveSKU"></param>
        /// <param name="bHaveAuxID"></param>
        /// <param name="lQuantities"></param>
        /// <param name="iAuxItemClassID"></param>
        /// <param name="iAuxType"></param>
        /// <param name="iAuxPropID"></param>
        /// <param name="strProperties"></param>
        /// <param name="strXMLBody"></param>
        /// <param name="strMaterilCode"></param>
        /// <param name="dtSKU"></param>
        /// <param name="dtStock"></param>
        private void DoUpdateStock(TaskInfo task, WebShopInfo shopInfo, ref bool bHaveSKU, ref bool bHaveAuxID, ref long? lQuantities, ref int iAuxItemClassID, ref int iAuxType, ref int? iAuxPropID, ref string strProperties, ref string strXMLBody, ref string strMaterilCode, ref DataTable dtSKU, ref DataTable dtStock, DataTable dtPackageGoods)
        {
            //淘宝商城商品编码
            string strNumIID = string.Empty;

            long FItemID = 0;
            long FUnitID = 0;

            //淘宝商城商品Sku编码
            string strSkuID = string.Empty;
            StringBuilder sbSql = new StringBuilder();
            decimal iReservedQty = 0;
            long FOrderQty = 0;
            Int32 iThresholdState = 0;

            decimal iTolPackStock = 0;
            double iCount = 0;

            //已处理数据计数器
            int iCount1 = 0;

            // Order states in this list are left out when open order quantity is deducted below.
            // They are compared as text with either the entry status or the header transaction
            // status.
            string sql = "'TRADE_WAIT_BUYER_CONFIRM_GOODS','TRADE_FINISHED','TRADE_CLOSED','38193','38194','38195'";

            StockDispatcher updateStock = new StockDispatcher();
            // GetReservedStorage fills the threshold settings by ref. iThresholdState picks the
            // rule applied to each row, iReservedQty is used as a percentage, and FOrderQty is
            // used as a fixed deduction.
            TaoBaoDAL.GetReservedStorage(shopInfo, ref iReservedQty, ref FOrderQty, ref iThresholdState);

            // NOCOUNT keeps the row-count messages of the INSERT INTO and UPDATE steps out of the
            // reply. ANSI_WARNINGS OFF suppresses warnings such as the one SQL Server raises when
            // SUM skips NULLs. This leaves the final SELECT as the result GetUpdateStock reads.
            sbSql.Append(" SET NOCOUNT ON SET ANSI_WARNINGS OFF").AppendLine();
            sbSql.Append(" /*获取当前库存*/").AppendLine();
            // #Stock_1 holds the on-hand quantity per platform item, SKU, ERP item and warehouse,
            // summed over ICInventory rows. It only includes warehouses mapped to this shop and
            // goods mappings of the same shop. FOrderQty starts at 0 and is filled by the UPDATE
            // below.
            sbSql.Append(" SELECT t2.FName,t1.FNumIID,t1.FSkuID,t2.FItemID,t3.FStockID,SUM(t3.FQty) AS FQty,0 AS FOrderQty ,t5.FWebshopID,IC_SKU.FProperties").AppendLine();
            sbSql.Append(" INTO #Stock_1 FROM IC_GoodsToMateriel t1 ").AppendLine();
            sbSql.Append(" INNER JOIN t_ICItem t2 ON t1.FMaterielCode=t2.FNumber  ").AppendLine();
            sbSql.Append(" INNER JOIN ICInventory t3 ON t2.FItemID=t3.FItemID  ").AppendLine();
            sbSql.Append(" INNER JOIN t_Stock t4 ON t3.FStockID=t4.FItemID  ").AppendLine();
            sbSql.Append(" INNER JOIN IC_WebshopToStorage t5 ON t5.FStorage=t4.FNumber  ").AppendLine();
            // The LEFT JOIN keeps goods that have no IC_SKU row; their FProperties is NULL.
            sbSql.Append(" left JOIN IC_SKU ON IC_SKU.FSkuID=t1.FSkuID").AppendLine();

            // The shop ID is embedded as a quoted literal, so EscapeSql doubles any quote in it.
            // Both the warehouse mapping and the goods mapping must belong to the same shop.
            sbSql.Append(string.Format(" WHERE t5.FWebshopID='{0}' AND t1.FWebshopID='{0}'", EscapeSql(shopInfo.WebshopID))).AppendLine();
            sbSql.Append(" GROUP BY  t2.FName,t1.FNumIID,t1.FSkuID, t2.FItemID ,t3.FStockID , t5.FWebshopID ,IC_SKU.FProperties").AppendLine();

            sbSql.Append(" /*扣减未关闭且未发货订单数量*/").AppendLine();
            //订单存在已审核或预出库，销售订单未关闭
            sbSql.Append(" UPDATE #Stock_1 ").AppendLine();
            // Open order quantity is subtracted from the on-hand figure and kept in FOrderQty. The
            // join is on FItemID only, so an item held in two warehouses has the full order total
            // subtracted from each row: 10 and 10 on hand with 3 ordered become 7 and 7.
            sbSql.Append(" \tSET FQty= t1.FQty-t2.FOrderQty,FOrderQty = t2.FOrderQty  ");
            sbSql.Append(" FROM #Stock_1 t1  ").AppendLine();
            sbSql.Append(" \tinner JOIN (SELECT t1.FItemID,SUM(FQuantity) AS FOrderQty ").AppendLine();
            sbSql.Append(" \t\t\t   FROM IC_Web2ERPOrdersEntry  t1  ").AppendLine().AppendLine();
            sbSql.Append(" \t               INNER JOIN IC_Web2ERPOrders t2 ON t1.FId=t2.FID ").AppendLine();
            // An order line counts as open when bit 8 of the header FOrderStatus is clear, the
            // line is not closed, and its status is not in the excluded list. An empty line status
            // falls back to the header transaction status, cast to text.
            sbSql.Append(" \t\t\t   WHERE t2.FOrderStatus & 8 <> 8 AND  t1.FIsRowClose=0 ").AppendLine();
            sbSql.Append(" AND (CASE WHEN t1.FStatus = '' THEN CAST(t2.FTransactionStatus as varchar) else t1.FStatus end) NOT IN (" + sql + ") ").AppendLine();
            sbSql.Append(" And t1.FEntryID not in").AppendLine();
            // Order lines are left out of the deduction when they are the source entry of a stock
            // bill that has FSourceTranType 1014301 and a sum of FUpStockWhenSave and FStatus
            // above zero.
            sbSql.Append(" (select FSourceEntryId from ICStockBillEntry t3    inner join ICStockBill t4 on t3.FInterID = t4.FInterID    where t4.FUpStockWhenSave + t4.FStatus > 0 and t3.FSourceTranType = '1014301')  ").AppendLine();
            // Only orders that were pre-checked or checked are deducted. When the EC profile key
            // PreCheckOnStock is 0, the EXISTS is true for every order, and that condition no
            // longer filters anything.
            sbSql.Append(" And (t2.FPreChkMan > 0 Or t2.FCheckStatus = 1 Or ");
            sbSql.Append(" Exists(Select 1 From t_SystemProfile Where FCategory = 'EC' And FKey = 'PreCheckOnStock' And FValue = 0))");
            sbSql.Append("             GROUP BY  t1.FItemID) t2 ON t1.FItemID=t2.FItemID ").AppendLine();

            sbSql.Append(" /*取上次同步差异数量*/").AppendLine();
            // #Stock_2 keeps only rows that have no record yet, or whose computed quantity differs
            // from the one last recorded in ICInventory_WebShop for the same item, warehouse and
            // shop. Rows with no record have FWebShopQty NULL, which UpdateStock later uses to
            // choose INSERT over UPDATE.
            sbSql.Append(" SELECT t1.*,t2.FQty AS FWebShopQty  INTO #Stock_2 FROM #Stock_1 t1  ").AppendLine();
            sbSql.Append(" LEFT JOIN ICInventory_WebShop t2 ON t1.FItemID=t2.FItemID AND t1.FStockID=t2.FStockID  AND   t1.FWebshopID=t2.FWebshopID  ").AppendLine();
            sbSql.Append(" WHERE t1.FQty <> ISNULL(t2.FQty,0)  OR t2.FQty IS null   ").AppendLine();

            // The final SELECT joins back to IC_GoodsToMateriel on item and SKU ID to add FUnitID.
            // It is the only result set the batch returns before the temp tables are dropped.
            sbSql.Append(" SELECT s1.*,g1.FUnitID FROM #Stock_2 s1 ").AppendLine();
            sbSql.Append(" inner join IC_GoodsToMateriel g1 on  s1.FNumIID=g1.FNumIID AND s1.FSkuID=g1.FSkuID ").AppendLine();
            sbSql.Append(" DROP TABLE #Stock_1 DROP TABLE #Stock_2").AppendLine();

            // A null table ends the run for this shop before any progress update or package
            // handling.
            DataTable dtUpdateStock = TaoBaoDAL.GetUpdateStock(shopInfo, sbSql.ToString());
            if (dtUpdateStock == null)
            {
                return;
            }
            // The progress total counts both changed rows and package rows, so each upload moves
            // progress from 10 toward 100 in proportion.
            int countN = dtUpdateStock.Rows.Count;
            TaskDAL.SetProgressStatus(task.TaskId, 10, "");
            if (dtPackageGoods != null)
            {
                countN = countN + dtPackageGoods.Rows.Count;
            }
            // iCount is a double, which makes 90 * iCount1 / iCount a floating-point division. The
            // 5th of 20 rows gives 450 / 20.0 = 22.5, cast to 22 and reported as 32.
            iCount = countN;
            LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, "待同步商品数量:" + iCount);
            foreach (DataRow dr in dtUpdateStock.Rows)
            {
                iCount1 = iCount1 + 1;
                string webshopid = dr["FWebshopID"].ToString();
                strSkuID = dr["FSkuID"].ToString();
                strNumIID = Convert.ToString(dr["FNumiid"]);
                // FQty is already net of open orders from the SQL above. The row's FOrderQty is
                // that order total and is only used in the log lines.
                lQuantities = Convert.ToInt64(dr["FQty"]);
                long orderQty = Convert.ToInt64(dr["FOrderQty"]);
                string name = dr["FName"].ToString();
                // An item without a SKU is sent with SKU ID "0", which the dispatcher call and the
                // rest of this class treat as a whole-item update.
                if (string.IsNullOrEmpty(strSkuID))
                {
                    strSkuID = "0";
                }
                // State 2 subtracts the fixed FOrderQty from GetReservedStorage; state 1 and any
                // other value reserve a percentage. With 200 available and iReservedQty 10, the
                // result is 200 - 2000/100 = 180. With 7 and 15, it is 7 - 1.05 = 5.95, truncated
                // to 5 by the cast.
                switch (iThresholdState)
                {
                    case 1:
                    default:
                        lQuantities = (long?)(lQuantities - (lQuantities * iReservedQty / 100));

                        break;
                    case 2:
                        lQuantities = lQuantities - FOrderQty;
                        break;
                }

                // Negative results from either rule are clamped to 0, so an oversold item is
                // uploaded as 0 and never below.
                lQuantities = lQuantities > 0 ? lQuantities : 0;
                strProperties = Convert.ToString(dr["FProperties"]);
                try
                {
                    // The logged on-hand figure adds FOrderQty back to FQty, to show stock before
                    // the order deduction.
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("开始上传库存,商品:{5},ID：{0},SKU:{1},当前即时库存：{2},占用库存:{3},实际上传数量:{4}", strNumIID, strSkuID, Convert.ToInt64(dr["FQty"]) + Convert.ToInt64(dr["FOrderQty"]), orderQty, lQuantities, name));

                    // An empty or null return from the dispatcher means success. Any other text is
                    // the platform's error message.
                    string result_UpdateStock = updateStock.UpdateStock(task, shopInfo, strNumIID, strSkuID, lQuantities);
                    if (string.IsNullOrEmpty(result_UpdateStock))
                    {
                        // Only successful uploads update the baseline, so a failed row still
                        // differs next run and is sent again. The baseline stores the
                        // order-adjusted FQty from the query, which is what #Stock_2 compares
                        // against, not the threshold-adjusted quantity actually sent.
                        UpdateStock(dtUpdateStock, dr);
                        LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("上传库存成功,商品:{5},ID：{0},SKU:{1},当前即时库存：{2},占用库存:{3},实际上传数量:{4}", strNumIID, strSkuID, Convert.ToInt64(dr["FQty"]) + Convert.ToInt64(dr["FOrderQty"]), orderQty, lQuantities, name));
                    }
                    else
                    {
                        LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("上传库存失败：{0},商品:{3},ID：{1},SKU:{2},", result_UpdateStock, strNumIID, strSkuID, name));
                    }
                }
                catch (Exception ex)
                {
                    // An exception for one row is logged against the shop, and the loop goes on
                    // with the next row.
                    LogManager.GetLogger().Write(shopInfo, string.Format("上传库存失败：{0},商品:{3},ID：{1},SKU:{2},", ex.Message, strNumIID, strSkuID, name));
                }

                TaskDAL.SetProgressStatus(task.TaskId, 10 + (int)(90 * iCount1 / iCount), "");
            }

            iCount1 = 0;
            //同步套装商品库存
            if (dtPackageGoods != null)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, "开始同步套装商品库存");
                foreach (DataRow dr in dtPackageGoods.Rows)
                {
                    strNumIID = Convert.ToString(dr["FNumIID"]);
                    FItemID = long.Parse(dr["FItemID"].ToString());
                    FUnitID = long.Parse(dr["FUnitID"].ToString());
                    strSkuID = dr["FSkuID"].ToString();
                    strProperties = dr["FProperties"].ToString();
                    if (string.IsNullOrEmpty(strSkuID))
                    {
                        strSkuID = "0";
                    }

                    // Package stock is read per platform item, ERP item and unit. The rows
                    // returned carry an FCount column, which GetMinCount reduces to one number.
                    dtStock = TaoBaoDAL.GetPackagedAvailableStock(shopInfo, strNumIID.ToString(), FItemID.ToString(), FUnitID.ToString());

                    // Packages with no component stock rows are skipped, without an upload or a
                    // log line.
                    if (dtStock != null && dtStock.Rows.Count != 0)
                    {
                        // The smallest component FCount, floored, becomes the package quantity.
                        // For example, components with 5, 3.5 and 8 give 3.
                        iTolPackStock = GetMinCount(shopInfo, dtStock);
                        //获取安全库存

                        if (strSkuID == "0")
                        {
                            // The same threshold rules as for single goods apply, but here the
                            // cast is applied to a decimal. 3 with a 10 percent reserve gives 3 -
                            // 0.3 = 2.7, truncated to 2.
                            switch (iThresholdState)
                            {
                                case 1:
                                default:
                                    lQuantities = (long)(iTolPackStock -
                                                         (iTolPackStock * iReservedQty / 100));
                                    break;
                                case 2:
                                    lQuantities = (long)(iTolPackStock - FOrderQty);
                                    break;
                            }
                            lQuantities = lQuantities > 0 ? lQuantities : 0;

                            // The per-package log line is only written when ECPConfig.LogLevel is
                            // above 5.
                            if (ECPConfig.LogLevel > 5)
                            {
                                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("开始更新库存，商品ID：{0},数量：{1}，Properties:无", strNumIID, lQuantities));
                            }
                            // Package uploads do not look at the dispatcher's return value and do
                            // not write the ICInventory_WebShop baseline, so every run sends them
                            // again.
                            updateStock.UpdateStock(task, shopInfo, strNumIID, "0", lQuantities);
                        }
                        else
                        {
                            switch (iThresholdState)
                            {
                                case 1:
                                default:
                                    lQuantities = (long)(iTolPackStock -
                                                         (iTolPackStock * iReservedQty / 100));
                                    break;
                                case 2:
                                    lQuantities = (long)(iTolPackStock - FOrderQty);
                                    break;
                            }
                            lQuantities = lQuantities > 0 ? lQuantities : 0;

                            if (ECPConfig.LogLevel > 5)
                            {
                                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Log, string.Empty, string.Format("开始更新库存，商品ID：{0},数量：{1}，Properties:{2}", strNumIID, lQuantities, strProperties));
                            }
                            // Works like the branch above, except that the real SKU ID is sent and
                            // the properties appear in the log line.
                            updateStock.UpdateStock(task, shopInfo, strNumIID, strSkuID, lQuantities);
                        }

                        TaskDAL.SetProgressStatus(task.TaskId, 10 + (int)(90 * iCount1 / iCount), "");
                    }
                }
            }
        }

        /// <summary>
        /// 确定数据是否有更新
        /// </summary>
        /// <param name="dtUpdateStock"></param>
        /// <param name="dr"></param>
        /// <returns></returns>
        private bool UpdateStock(DataTable dtUpdateStock, DataRow dr)
        {
            StringBuilder sbsql = new StringBuilder();
            // FWebShopQty is NULL when the LEFT JOIN in DoUpdateStock found no baseline row. So
            // the first successful upload inserts, and later ones update.
            if (dr["FWebShopQty"] == DBNull.Value)
            {
                decimal FNumIID = Convert.ToDecimal(dr["FNumIID"]);
                decimal FSkuid = Convert.ToDecimal(dr["FSkuid"]);
                int FItemID = Convert.ToInt32(dr["FItemID"]);
                int FStockID = Convert.ToInt32(dr["FStockID"]);
                decimal FQty = Convert.ToDecimal(dr["FQty"]);
                string FWebshopID = dr["FWebshopID"].ToString();
                // Numeric columns are formatted straight into the statement; only the shop ID is
                // quoted and escaped. FNumIID and FSkuid go through Convert.ToDecimal, so a
                // non-numeric ID throws here, inside the caller's try block.
                sbsql.AppendFormat("INSERT INTO ICInventory_WebShop(FNumIID,FSkuid,FItemID,FStockID,FQty,FWebshopID)values({0},{1},{2},{3},{4},'{5}');", FNumIID, FSkuid, FItemID, FStockID, FQty, EscapeSql(FWebshopID));//FOrderQty(Qty-OrderQty)
            }
            else if (dr["FQty"] != DBNull.Value)
            {
                decimal FQty = Convert.ToDecimal(dr["FQty"]);
                string FItemID = Convert.ToString(dr["FItemID"]);
                string FStockID = Convert.ToString(dr["FStockID"]);
                string FWebshopID = Convert.ToString(dr["FWebshopID"]);
                // The update is keyed on item, warehouse and shop, the same keys the LEFT JOIN
                // uses to find the baseline.
                sbsql.AppendFormat("UPDATE ICInventory_WebShop SET FQty ={0}  where FItemID={1} and  FStockID={2} and FWebshopID='{3}';", FQty, FItemID, FStockID, EscapeSql(FWebshopID));//FOrderQty(Qty-OrderQty)
                sbsql.AppendLine();
            }
            MidData.ExecuteSql(sbsql.ToString());
            // The return value is always true, and the shown caller does not read it.
            return true;
        }

        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value can sit inside a '...' SQL literal: ab'c
            // becomes ab''c. A null value becomes an empty string.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 获取库存数最小值
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="dtStock"></param>
        /// <returns></returns>
        private decimal GetMinCount(WebShopInfo shopInfo, DataTable dtStock)
        {
            // An empty table leaves dMinQty at 0, so the method returns 0.
            decimal dQty = 0.0m;
            decimal dMinQty = new decimal(0);
            try
            {
                //获取最小值
                for (int i = 0; i < dtStock.Rows.Count; i++)
                {
                    // The first row sets the starting minimum. If its FCount does not parse, the
                    // start is 0, and since later rows only replace a larger minimum, the result
                    // then stays at 0 or goes below.
                    if (i == 0)
                    {
                        if (decimal.TryParse(dtStock.Rows[i]["FCount"].ToString(), out dQty))
                        {
                            dMinQty = dQty;
                        }
                        else
                        {
                            dMinQty = 0.0m;
                        }
                    }
                    else
                    {
                        // After the first row, FCount values that do not parse are skipped, not
                        // treated as 0.
                        if (decimal.TryParse(dtStock.Rows[i]["FCount"].ToString(), out dQty))
                        {
                            if (dMinQty > dQty)
                            {
                                dMinQty = dQty;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write(shopInfo, "GetMinCount:" + ex.Message);
                throw;
            }
            // Math.Floor rounds toward negative infinity, so 2.7 gives 2 and -0.5 gives -1.
            return Math.Floor(dMinQty);
        }

        /// <summary>
        /// 异步生成销售出库单
        /// </summary>
        public void AsyncCreateStockBill()
        {
            try
            {
                // Failures are only logged; this method never throws to its caller.
                LogManager.GetLogger().Write("开始执行生成销售出库单");

                K3MWebOrder k3mWebOrder = new K3MWebOrder();
                // Delivery receives MidData.PropString and the value 5000. An empty reply counts
                // as success, and any text as an error message.
                string strMsg = k3mWebOrder.Delivery(MidData.PropString, 5000);
                if (!string.IsNullOrEmpty(strMsg))
                {
                    LogManager.GetLogger().Write("异步生成销售出库单出错：" + strMsg);
                }
                else
                {
                    LogManager.GetLogger().Write("执行生成销售出库单完成");
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("异步生成销售出库单异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 会员营销（发送短信）
        /// </summary>
        public void SendMarkingMessage(string sType)
        {
            try
            {
                LogManager.GetLogger().Write("开始执行会员营销发送短信");

                K3MWebOrder k3mWebOrder = new K3MWebOrder();
                // sType is passed on unchanged. As with delivery, an empty reply means success,
                // and exceptions are logged with their full text, stack included.
                string strMsg = k3mWebOrder.SendVIPMarkingMessage(MidData.PropString, sType);
                if (!string.IsNullOrEmpty(strMsg))
                {
                    LogManager.GetLogger().Write("会员营销发送短信出错：" + strMsg);
                }
                else
                {
                    LogManager.GetLogger().Write("会员营销发送短信完成");
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("会员营销发送短信异常：" + ex.ToString());
            }
        }

        #region 淘宝、天猫
        /// <summary>
        /// 更新商品库存(Taobao and Tmall)
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="shopInfo"></param>
        /// <param name="log"></param>
        /// <param name="bEnableTPL"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        private void UpdateTaobaoStock(StockDispatcher dispatcher, DataSet ds, WebShopInfo shopInfo, StringBuilder log, bool bEnableTPL, ref int success, ref int failure)
        {
            string message = null;
            // No task is supplied by the caller, so an empty TaskInfo is created and passed to
            // every dispatcher call in this path.
            TaskInfo task = new TaskInfo();
            DataTable dt = ds.Tables[0];
            // failElements collects whole-item updates that an access-code error put off.
            // dctFailElements does the same for SKU chunks, keyed by platform item ID. Both get
            // exactly one more attempt at the end.
            List<StockElement> failElements = new List<StockElement>();
            Dictionary<string, List<StockElement>> dctToSynchElements = new Dictionary<string, List<StockElement>>();
            Dictionary<string, List<StockElement>> dctFailElements = new Dictionary<string, List<StockElement>>();
            bool updateZero = dispatcher.UpdateStockZero;
            // GetSyncStocks and GetGoodsSyncType decide which goods GetUpdateGoods returns. A null
            // table comes with a message that is added to the log, and the package pass still
            // runs.
            string syncStocks = SyncStockDAL.GetSyncStocks(shopInfo, bEnableTPL);
            int iSyncType = SyncStockDAL.GetGoodsSyncType(shopInfo);
            DataTable dtGoods = SyncStockDAL.GetUpdateGoods(shopInfo, iSyncType, syncStocks, bEnableTPL, out message);
            if (dtGoods == null)
            {
                log.Append(message);
            }
            else
            {
                foreach (DataRow dr in dtGoods.Rows)
                {
                    int itemID = Convert.ToInt32(dr["FItemID"]);
                    string skuID = Convert.ToString(dr["FSkuID"]);
                    string numID = Convert.ToString(dr["FNumIID"]);
                    int reservedQty = Convert.ToInt32(dr["FReservedQty"]);
                    long orderQty = Convert.ToInt64(dr["FOrderQty"]);
                    long quantity = Convert.ToInt64(dr["FQty"]);//库存基数
                    // FSyncNum is the quantity that will be sent. FQty and FOrderQty are only kept
                    // on the element for the result row.
                    long syncQty = Convert.ToInt64(dr["FSyncNum"]);
                    string name = Convert.ToString(dr["FName"]);
                    skuID = string.IsNullOrEmpty(skuID) ? "0" : skuID;

                    //商品基础数据
                    StockElement model = new StockElement()
                    {
                        FIntimeQty = quantity,
                        FItemID = itemID,
                        FLockQty = orderQty,
                        FName = name,
                        FNumIID = numID,
                        FSKUID = skuID,
                        FReservedQty = reservedQty,
                        FPackagedGoods = 0,
                        FSyncQty = syncQty
                    };
                    // SKU rows are not sent here; they are grouped per platform item ID for the
                    // batch call below. Unless the dispatcher allows zero updates, a zero or
                    // negative quantity is recorded as failed with 库存为0不同步 and never sent.
                    if (skuID != "0")
                    {
                        if (!updateZero && syncQty <= 0)
                        {
                            failure += 1;
                            AddResult(dt, shopInfo, model, 0, "库存为0不同步");
                            log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存为0不同步；",
                                name, numID, skuID).AppendLine();
                            continue;
                        }
                        if (!dctToSynchElements.ContainsKey(numID))
                        {
                            dctToSynchElements[numID] = new List<StockElement>();
                        }
                        dctToSynchElements[numID].Add(model);
                        continue;
                    }

                    // Whole-item rows are sent one at a time with tryAgain true. A false return
                    // means an access-code error put the item off, so it is queued for the retry
                    // pass.
                    Thread.Sleep(10);
                    if (!this.UpdateStockBySingle(shopInfo, dispatcher, ds, task, log, model, true, ref success, ref failure))
                    {
                        failElements.Add(model);
                    }
                }

                dtGoods.Dispose();
            }

            DataTable dtPackageGoods = SyncStockDAL.GetPackageGoods(shopInfo, iSyncType, out message);
            if (dtPackageGoods == null)
            {
                log.Append(message);
            }
            else
            {
                #region 套装商品
                // A one-second pause separates the goods pass from the package pass.
                Thread.Sleep(1000);
                // The PackagedElement is loaded once per shop and asked, for each package, whether
                // the computed quantity needs sending. Packages it turns down are neither sent nor
                // recorded.
                PackagedElement model = SyncStockDAL.GetPackagedElement(shopInfo.WebshopID);
                foreach (DataRow dr in dtPackageGoods.Rows)
                {
                    int itemID = Convert.ToInt32(dr["FItemID"]);
                    string numID = Convert.ToString(dr["FNumIID"]);
                    string skuID = Convert.ToString(dr["FSkuID"]);
                    int reservedQty = Convert.ToInt32(dr["FReservedQty"]);
                    int unitID = Convert.ToInt32(dr["FUnitID"]);
                    string name = dr["FName"].ToString();
                    skuID = string.IsNullOrEmpty(skuID) ? "0" : skuID;
                    DataTable dtStock = SyncStockDAL.GetPackagedStock(shopInfo, itemID, unitID);

                    if (dtStock != null && dtStock.Rows.Count != 0)
                    {
                        // GetMinCount returns the smallest component count, and through its out
                        // parameters the in-time and locked stock kept on the element. The reserve
                        // is subtracted and the result clamped: minimum 12 with reserve 5 gives 7,
                        // minimum 3 with reserve 5 gives 0.
                        long minCount = SyncStockDAL.GetMinCount(shopInfo, dtStock, out long inTimeStock, out long onLockStock);//各个套装组成行的最小库存
                        long tolPackStock = minCount - reservedQty;            //套装商品累计库存
                        tolPackStock = tolPackStock > 0 ? tolPackStock : 0;

                        if (model.NeedSync(itemID, numID, skuID, tolPackStock))
                        {

                            //获取安全库存
                            StockElement ele = new StockElement()
                            {
                                FIntimeQty = inTimeStock,
                                FItemID = itemID,
                                FLockQty = onLockStock,
                                FName = name,
                                FNumIID = numID,
                                FSKUID = skuID,
                                FReservedQty = reservedQty,
                                FPackagedGoods = itemID,
                                FSyncQty = tolPackStock
                            };
                            // FPackagedGoods holds the package's own item ID, which marks its
                            // result and inventory rows as package rows. SKU packages join the
                            // same per-item batches as plain SKUs.
                            if (skuID != "0")
                            {
                                if (!updateZero && tolPackStock <= 0)
                                {
                                    failure += 1;
                                    AddResult(dt, shopInfo, ele, 0, "库存为0不同步");
                                    log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存为0不同步；",
                                        name, numID, skuID).AppendLine();
                                    continue;
                                }

                                if (!dctToSynchElements.ContainsKey(numID))
                                {
                                    dctToSynchElements[numID] = new List<StockElement>();
                                }
                                dctToSynchElements[numID].Add(ele);
                                continue;
                            }

                            Thread.Sleep(10);
                            if (!this.UpdateStockBySingle(shopInfo, dispatcher, ds, task, log, ele, true, ref success, ref failure))
                            {
                                failElements.Add(ele);
                            }
                        }
                    }
                }
                dtPackageGoods.Dispose();
                #endregion
            }

            #region 批量更新商品库存

            // Each platform item's SKUs are sent in chunks by the batch overload, which may add
            // chunks to dctFailElements.
            foreach (var kvp in dctToSynchElements)
            {
                UpdateTaobaoStock(dispatcher, shopInfo, ds, dctFailElements, kvp, task, log, true, ref success, ref failure);
            }

            // With nothing put off, there is no retry and no extra pause.
            if (failElements.Count + dctFailElements.Count == 0)
            {
                return;
            }

            Thread.Sleep(1000);

            foreach (StockElement model in failElements)
            {
                // The retry passes tryAgain false, so an access-code error now counts as a failure
                // instead of being put off again. Each item therefore gets at most two attempts.
                this.UpdateStockBySingle(shopInfo, dispatcher, ds, task, log, model, false, ref success, ref failure);
            }

            Thread.Sleep(1000);

            foreach (var kvp in dctFailElements)
            {
                // dctFailElements is passed as null here, because with tryAgain false the batch
                // overload never reaches the code that adds to it.
                UpdateTaobaoStock(dispatcher, shopInfo, ds, null, kvp, task, log, false, ref success, ref failure);
            }

            #endregion
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="ds"></param>
        /// <param name="dctFailElements"></param>
        /// <param name="kvpElements"></param>
        /// <param name="task"></param>
        /// <param name="log"></param>
        /// <param name="tryAgain"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        private void UpdateTaobaoStock(
            StockDispatcher dispatcher,
            WebShopInfo shopInfo, DataSet ds,
            Dictionary<string, List<StockElement>> dctFailElements,
            KeyValuePair<string, List<StockElement>> kvpElements,
            TaskInfo task, StringBuilder log, bool tryAgain,
            ref int success, ref int failure)
        {
            // Each call carries at most 20 SKUs, so 45 SKUs go out as chunks of 20, 20 and 5.
            int chunkSize = 20;//分片商品查询大小 （受限于商品编码识别数限制）

            #region 平台弹性代码解析规则   
            string numID = kvpElements.Key;
            // listStock is the caller's own list, and RemoveRange empties it chunk by chunk, so it
            // is empty when the method returns.
            List<StockElement> listStock = kvpElements.Value;

            HashSet<string> accessCodes = SyncStockDAL.AccessCodes;
            HashSet<string> ignoreCodes = SyncStockDAL.IgnoreCodes;
            #endregion

            #region 分页更新商品库存

            DataTable dtResultStock = ds.Tables[0];
            DataTable dtInventory = ds.Tables[1];
            DataTable dtResultGoods = ds.Tables[2];
            DataTable dtResultSKU = ds.Tables[3];

            // The loop only ends because every path removes the current chunk, either in the catch
            // block or right after the call, before it continues.
            while (listStock.Count > 0)
            {
                List<StockElement> chunkStocks = listStock.Take(chunkSize).ToList();
                int resultCount = chunkStocks.Count;

                SkusQuantityUpdateResponse response = null;
                string skuOrSyncQty = null;

                try
                {
                    // The request pairs each SKU with its quantity, for example 101:5;102:0 for
                    // two SKUs of the same platform item.
                    skuOrSyncQty = string.Join(";", chunkStocks.Select(g => string.Format("{0}:{1}", g.FSKUID, g.FSyncQty)));
                    // A response of any other type becomes null through as, and is handled like no
                    // response.
                    response = dispatcher.UpdateSkuStock(task, shopInfo, numID, skuOrSyncQty) as SkusQuantityUpdateResponse;
                }
                catch (Exception ex)
                {
                    // A call that throws fails the whole chunk with the exception message; such a
                    // chunk is not put off for retry.
                    failure += resultCount;
                    listStock.RemoveRange(0, resultCount);

                    foreach (var ele in chunkStocks)
                    {
                        AddResult(dtResultStock, shopInfo, ele, 0, ex.Message);
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", ele.FName, ele.FNumIID, ele.FSKUID, ex.Message).AppendLine();
                    }

                    continue;
                }

                // The chunk is removed before the response is read, so chunks that are put off
                // leave this list and only go on through dctFailElements.
                listStock.RemoveRange(0, resultCount);
                Thread.Sleep(10);

                if (response == null)
                {
                    failure += resultCount;
                    foreach (var ele in chunkStocks)
                    {
                        AddResult(dtResultStock, shopInfo, ele, 0, "库存同步接口无响应");
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存同步接口无响应；",
                            ele.FName, ele.FNumIID, ele.FSKUID).AppendLine();
                    }
                    continue;//进行下一步的循环
                }

                if (response.IsError)
                {
                    failure += resultCount;
                    // SubErrMsg is preferred; ErrMsg is used when it is null.
                    string result = response.SubErrMsg ?? response.ErrMsg;

                    // On the first pass, an access code puts the whole chunk into dctFailElements
                    // under the same item ID. On the retry pass, the message is replaced with
                    // 库存同步接口无响应.
                    if (accessCodes.Contains(response.SubErrCode))
                    {
                        if (tryAgain)
                        {
                            //将商品ID当出平台弹性代码来尝试
                            if (!dctFailElements.ContainsKey(numID))
                            {
                                dctFailElements[numID] = new List<StockElement>();
                            }
                            dctFailElements[numID].AddRange(chunkStocks);
                            continue;//进行下一步循环处理
                        }
                        else
                        {
                            result = "库存同步接口无响应";
                        }
                    }

                    // Ignore codes mark the chunk's goods or SKUs as missing on the platform. SKU
                    // ID "0" goes to the goods table and any other to the SKU table; each element
                    // still gets a failed result row.
                    bool isIgnore = ignoreCodes.Contains(response.SubErrCode);
                    // 访问错误或商品-平台弹性代码不存在
                    foreach (var ele in chunkStocks)
                    {
                        if (isIgnore)
                        {
                            if (ele.FSKUID == "0")
                            {
                                this.AddGoods(dtResultGoods, shopInfo.WebshopID, ele);
                            }
                            else
                            {
                                this.AddSKU(dtResultSKU, shopInfo.WebshopID, ele);
                            }
                        }

                        AddResult(dtResultStock, shopInfo, ele, 0, result);
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", ele.FName, ele.FNumIID, ele.FSKUID, result).AppendLine();
                    }

                    continue;//本分片循环结束，进行下一步循环处理分片商品
                }

                //进行分片结果商品解析
                this.ParseBatchUpdateItems(
                    shopInfo, ds, log, chunkStocks,
                    response.Item, true, ref success, ref failure);
            }
            #endregion
        }

        /// <summary>
        /// 更新商品库存
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="shopInfo"></param>
        /// <param name="log"></param>
        /// <param name="bEnableTPL"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        private void UpdateStockBySingle(
            StockDispatcher dispatcher, DataSet ds,
            WebShopInfo shopInfo, StringBuilder log, bool bEnableTPL,
            ref int success, ref int failure)
        {
            // Reads goods and packages like the Taobao path, but every element, SKU or not, is
            // sent with its own call, and no zero-quantity filter is applied.
            string message = null;
            TaskInfo task = new TaskInfo();
            List<StockElement> failElements = new List<StockElement>();
            string syncStocks = SyncStockDAL.GetSyncStocks(shopInfo, bEnableTPL);
            int iSyncType = SyncStockDAL.GetGoodsSyncType(shopInfo);
            DataTable dtGoods = SyncStockDAL.GetUpdateGoods(shopInfo, iSyncType, syncStocks, bEnableTPL, out message);
            if (dtGoods == null)
            {
                log.Append(message);
            }
            else
            {
                foreach (DataRow dr in dtGoods.Rows)
                {
                    int itemID = Convert.ToInt32(dr["FItemID"]);
                    string skuID = Convert.ToString(dr["FSkuID"]);
                    string numID = Convert.ToString(dr["FNumIID"]);
                    int reservedQty = Convert.ToInt32(dr["FReservedQty"]);
                    long orderQty = Convert.ToInt64(dr["FOrderQty"]);
                    long quantity = Convert.ToInt64(dr["FQty"]);//库存基数
                    long synchQty = Convert.ToInt64(dr["FSyncNum"]);//待同步库存
                    string name = Convert.ToString(dr["FName"]);

                    //商品基础数据
                    StockElement model = new StockElement()
                    {
                        FIntimeQty = quantity,
                        FItemID = itemID,
                        FLockQty = orderQty,
                        FName = name,
                        FNumIID = numID,
                        FSKUID = skuID,
                        FReservedQty = reservedQty,
                        FPackagedGoods = 0,
                        FSyncQty = synchQty
                    };
                    // A false return means an access-code error on the first attempt, so the
                    // element is queued and sent once more after a pause.
                    if (!this.UpdateStockBySingle(shopInfo, dispatcher, ds, task, log, model, true, ref success, ref failure))
                    {
                        failElements.Add(model);
                    }
                }

                dtGoods.Dispose();
            }

            DataTable dtPackageGoods = SyncStockDAL.GetPackageGoods(shopInfo, iSyncType, out message);
            if (dtPackageGoods == null)
            {
                log.Append(message);
            }
            else
            {
                #region 套装商品
                Thread.Sleep(1000);
                // Package rows go through the same NeedSync check and quantity rule as in the
                // Taobao path.
                PackagedElement model = SyncStockDAL.GetPackagedElement(shopInfo.WebshopID);
                foreach (DataRow dr in dtPackageGoods.Rows)
                {
                    int itemID = Convert.ToInt32(dr["FItemID"]);
                    string numID = Convert.ToString(dr["FNumIID"]);
                    string skuID = Convert.ToString(dr["FSkuID"]);
                    int reservedQty = Convert.ToInt32(dr["FReservedQty"]);
                    int unitID = Convert.ToInt32(dr["FUnitID"]);
                    string name = dr["FName"].ToString();
                    DataTable dtStock = SyncStockDAL.GetPackagedStock(shopInfo, itemID, unitID);

                    if (dtStock != null && dtStock.Rows.Count != 0)
                    {
                        long minCount = SyncStockDAL.GetMinCount(shopInfo, dtStock, out long inTimeStock, out long onLockStock);//各个套装组成行的最小库存
                        long tolPackStock = minCount - reservedQty;            //套装商品累计库存
                        tolPackStock = tolPackStock > 0 ? tolPackStock : 0;

                        if (model.NeedSync(itemID, numID, skuID, tolPackStock))
                        {
                            //获取安全库存
                            StockElement ele = new StockElement()
                            {
                                FIntimeQty = inTimeStock,
                                FItemID = itemID,
                                FLockQty = onLockStock,
                                FName = name,
                                FNumIID = numID,
                                FSKUID = skuID,
                                FReservedQty = reservedQty,
                                FPackagedGoods = itemID,
                                FSyncQty = tolPackStock
                            };

                            if (!this.UpdateStockBySingle(
                                shopInfo, dispatcher, ds,
                                task, log, ele, true, ref success, ref failure))
                            {
                                failElements.Add(ele);
                            }
                        }
                    }
                }
                dtPackageGoods.Dispose();
                #endregion
            }

            #region 单件更新失败，再进行补偿更新
            // With no elements put off, the method returns without the extra pause.
            if (failElements.Count == 0)
            {
                return;
            }

            Thread.Sleep(1000);

            foreach (StockElement model in failElements)
            {
                // tryAgain false makes any access-code error final, so this loop ends each
                // element's attempts.
                this.UpdateStockBySingle(shopInfo, dispatcher, ds, task, log, model, false, ref success, ref failure);
            }
            #endregion
        }

        /// <summary>
        /// 单件商品库存更新（重试补偿机制）
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="ds"></param>
        /// <param name="task"></param>
        /// <param name="log"></param>
        /// <param name="element"></param>
        /// <param name="tryAgain"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        /// <returns></returns>
        private bool UpdateStockBySingle(
            WebShopInfo shopInfo, StockDispatcher dispatcher, DataSet ds,
            TaskInfo task, StringBuilder log,
            StockElement element, bool tryAgain,
            ref int success, ref int failure)
        {
            // dispatchResult is 1 for success and 0 for failure, and it is written to FState of
            // the result row.
            int dispatchResult = 1;
            string dispatchMsg = string.Empty;
            HashSet<string> accessCodes = SyncStockDAL.AccessCodes;
            HashSet<string> ignoreCodes = SyncStockDAL.IgnoreCodes;

            DataTable dtResult = ds.Tables[0];
            DataTable dtInventory = ds.Tables[1];
            DataTable dtGoods = ds.Tables[2];
            DataTable dtSKU = ds.Tables[3];

            try
            {
                // The dispatcher receives both code sets, and its return is compared with them as
                // a whole string. Empty means success, a string found in either set selects that
                // branch, and any other text is the error message.
                string err_msg = dispatcher.UpdateStock(
                    task, shopInfo, element.FNumIID, element.FSKUID, element.FSyncQty,
                    accessCodes, ignoreCodes);

                Thread.Sleep(10);

                if (String.IsNullOrEmpty(err_msg))
                {
                    dispatchResult = 1;
                    success += 1;
                    // Only successful sends add an inventory row, and that row records the
                    // quantity actually sent.
                    AddInventory(dtInventory, shopInfo.WebshopID, element);
                }
                else if (accessCodes.Contains(err_msg))
                {
                    if (tryAgain)
                    {
                        // On the first attempt, an access code returns false before anything is
                        // counted or recorded, so the element leaves no trace until the retry
                        // decides its outcome.
                        return false;
                    }

                    dispatchResult = 0;
                    failure += 1;
                    dispatchMsg = "库存同步接口无响应";
                    log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存同步接口无响应；", element.FName, element.FNumIID, element.FSKUID).AppendLine();
                }
                else if (ignoreCodes.Contains(err_msg))
                {
                    // An ignore code records the element as missing: SKU ID "0" adds a goods row,
                    // any other value adds a SKU row.
                    dispatchResult = 0;
                    failure += 1;
                    if (element.FSKUID == "0")
                    {
                        AddGoods(dtGoods, shopInfo.WebshopID, element);
                    }
                    else
                    {
                        AddSKU(dtSKU, shopInfo.WebshopID, element);
                    }
                    dispatchMsg = "商品id对应的商品不存在或已经被删除";
                    log.AppendFormat("商品:{0},ID:{1},SKU:{2},商品id对应的商品不存在或已经被删除；", element.FName, element.FNumIID, element.FSKUID).AppendLine();
                }
                else
                {
                    dispatchResult = 0;
                    failure += 1;
                    dispatchMsg = err_msg;
                    log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", element.FName, element.FNumIID, element.FSKUID, err_msg).AppendLine();
                }
            }
            catch (Exception ex)
            {
                // Exceptions count as failures just like error replies, and the full exception
                // text also goes to the logger.
                dispatchResult = 0;
                failure += 1;
                dispatchMsg = ex.Message;

                log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", element.FName, element.FNumIID, element.FSKUID, ex.Message).AppendLine();
                LogManager.GetLogger().Write("UpdateStockBySingle:"
                    + ex.ToString());
            }

            // Every path except the first-attempt access-code case ends here, so each counted
            // outcome gets exactly one result row.
            AddResult(dtResult, shopInfo, element, dispatchResult, dispatchMsg);


            // True means the outcome is final, whether it is a success or a failure.
            return true;
        }

        /// <summary>
        /// Matches each sent element to the per-item entries of a batch reply and records success,
        /// platform error or absence. isTop true matches on both item ID and SKU ID, as the Taobao
        /// batch sends them. False matches goods by item ID and SKUs by comparing their SKU ID with
        /// NumIid, which is the form the DangDang batch uses.
        /// </summary>
        private void ParseBatchUpdateItems(
            WebShopInfo shopInfo, DataSet ds, StringBuilder log,
            List<StockElement> elements, List<ItemsUpdateNum> updateItems,
            bool isTop,
            ref int success, ref int failure)
        {
            int status = 0;
            string reason = string.Empty;
            string webShopID = shopInfo.WebshopID;
            DataTable dtResult = ds.Tables[0];
            DataTable dtInventory = ds.Tables[1];
            DataTable dtGoods = ds.Tables[2];
            DataTable dtSKU = ds.Tables[3];

            foreach (StockElement ele in elements)
            {
                ItemsUpdateNum matchItem = null;
                string numID = ele.FNumIID;
                string skuID = ele.FSKUID;
                bool goods = (skuID == "0");//商品

                if (isTop)
                {
                    matchItem = updateItems.Find(s => s.NumIid == numID && s.SkuId == skuID);
                }
                else if (goods)
                {
                    matchItem = updateItems.Find(s => s.NumIid == numID);
                }
                else
                {
                    // For non-top replies, a SKU's entry carries the SKU ID in NumIid, because the
                    // DangDang request sent SKU IDs in place of item IDs.
                    matchItem = updateItems.Find(s => s.NumIid == skuID);
                }

                if (matchItem != null)
                {
                    if (matchItem.IsError)
                    {
                        status = 0;
                        failure += 1;
                        reason = matchItem.ErrorMsg;
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", ele.FName, numID, skuID, matchItem.ErrorMsg).AppendLine();
                    }
                    else
                    {
                        status = 1;
                        success += 1;
                        // Only matched entries without an error add an inventory row and count as
                        // success.
                        AddInventory(dtInventory, webShopID, ele);
                    }
                }
                else
                {
                    // An element with no matching entry in the reply is treated as missing on the
                    // platform and added to the goods or SKU table.
                    status = 0;
                    failure += 1;
                    if (goods)
                    {
                        AddGoods(dtGoods, webShopID, ele);
                    }
                    else
                    {
                        AddSKU(dtSKU, webShopID, ele);
                    }
                    reason = "商品id对应的商品不存在或已经被删除";
                    log.AppendFormat("商品:{0},ID:{1},SKU:{2},商品id对应的商品不存在或已经被删除；", ele.FName, numID, skuID).AppendLine();
                }

                AddResult(dtResult, shopInfo, ele, status, reason);
            }
        }

        /// <summary>
        /// 增加执行结果
        /// </summary>
        /// <param name="dtResult"></param>
        /// <param name="shopInfo"></param>
        /// <param name="element"></param>
        /// <param name="state"></param>
        /// <param name="result"></param>
        private void AddResult(DataTable dtResult, WebShopInfo shopInfo, StockElement element,
            int state, string result)
        {
            // Every column named below must exist in table 0 as built by CreateTempleTable, or the
            // DataRow indexer throws.
            DataRow drResult = dtResult.NewRow();
            drResult["FWebShopID"] = shopInfo.WebshopID;
            drResult["FWebShopType"] = (int)shopInfo.WebShopType;
            drResult["FNumID"] = element.FNumIID;
            drResult["FSkuID"] = element.FSKUID;
            drResult["FItemID"] = element.FItemID;
            drResult["FPackagedGoods"] = element.FPackagedGoods;
            //以下暂作传递变量
            drResult["FInTimeQty"] = element.FIntimeQty;
            drResult["FLockQty"] = element.FLockQty;
            // FAvailableQty and FOnlineQty both receive the quantity that was sent. FSyncDate is
            // local time.
            drResult["FAvailableQty"] = element.FSyncQty;
            drResult["FOnlineQty"] = element.FSyncQty;

            drResult["FReservedQty"] = element.FReservedQty;
            drResult["FState"] = state;
            drResult["FSyncDate"] = DateTime.Now;
            drResult["FSyncResult"] = result;

            dtResult.Rows.Add(drResult);
        }

        /// <summary>
        /// 增加Inventory数据
        /// </summary>
        /// <param name="dtInventory"></param>
        /// <param name="webShopID"></param>
        /// <param name="element"></param>
        private void AddInventory(DataTable dtInventory, string webShopID, StockElement element)
        {
            DataRow drResult = dtInventory.NewRow();
            drResult["FNumIID"] = element.FNumIID;
            drResult["FSKUID"] = element.FSKUID;
            drResult["FItemID"] = element.FItemID;
            // FQty records FSyncQty, the quantity sent, not the on-hand figure.
            drResult["FQty"] = element.FSyncQty;
            drResult["FWebshopID"] = webShopID;
            drResult["FPackagedGoods"] = element.FPackagedGoods;

            dtInventory.Rows.Add(drResult);
        }

        /// <summary>
        /// 增加商品数据
        /// </summary>
        /// <param name="dtGoods"></param>
        /// <param name="webShopID"></param>
        /// <param name="element"></param>
        private void AddGoods(DataTable dtGoods, string webShopID, StockElement element)
        {
            // Goods reported missing only keep the platform item ID and the shop.
            DataRow drResult = dtGoods.NewRow();
            drResult["FNumIID"] = element.FNumIID;
            drResult["FWebshopID"] = webShopID;
            dtGoods.Rows.Add(drResult);
        }

        /// <summary>
        /// 增加商品SKU数据
        /// </summary>
        /// <param name="dtSKU"></param>
        /// <param name="webShopID"></param>
        /// <param name="element"></param>
        private void AddSKU(DataTable dtSKU, string webShopID, StockElement element)
        {
            // Missing SKUs keep the platform item ID, SKU ID and shop.
            DataRow drResult = dtSKU.NewRow();
            drResult["FNumIID"] = element.FNumIID;
            drResult["FSkuID"] = element.FSKUID;
            drResult["FWebshopID"] = webShopID;
            dtSKU.Rows.Add(drResult);
        }
        #endregion

        #region 当当库存更新
        /// <summary>
        /// 更新商品库存
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="shopInfo"></param>
        /// <param name="log"></param>
        /// <param name="bEnableTPL"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        private void UpdateDangDangStock(StockDispatcher dispatcher, DataSet ds, WebShopInfo shopInfo, StringBuilder log, bool bEnableTPL, ref int success, ref int failure)
        {
            // DangDang collects goods and packages into one list, which is sent in chunks of 20,
            // with a single retry pass fed by failElements.
            string message = null;
            TaskInfo task = new TaskInfo();
            DataTable dt = ds.Tables[0];
            List<StockElement> failElements = new List<StockElement>();
            List<StockElement> listStok = new List<StockElement>();
            bool updateZero = dispatcher.UpdateStockZero;
            string syncStocks = SyncStockDAL.GetSyncStocks(shopInfo, bEnableTPL);
            int iSyncType = SyncStockDAL.GetGoodsSyncType(shopInfo);
            DataTable dtGoods = SyncStockDAL.GetUpdateGoods(shopInfo, iSyncType, syncStocks, bEnableTPL, out message);
            if (dtGoods == null)
            {
                log.Append(message);
            }
            else
            {
                foreach (DataRow dr in dtGoods.Rows)
                {
                    int itemID = Convert.ToInt32(dr["FItemID"]);
                    string skuID = Convert.ToString(dr["FSkuID"]);
                    string numID = Convert.ToString(dr["FNumIID"]);
                    int reservedQty = Convert.ToInt32(dr["FReservedQty"]);
                    long orderQty = Convert.ToInt64(dr["FOrderQty"]);
                    long quantity = Convert.ToInt64(dr["FQty"]);//库存基数
                    long syncQty = Convert.ToInt64(dr["FSyncNum"]);
                    string name = Convert.ToString(dr["FName"]);
                    skuID = string.IsNullOrEmpty(skuID) ? "0" : skuID;

                    //商品基础数据
                    StockElement model = new StockElement()
                    {
                        FIntimeQty = quantity,
                        FItemID = itemID,
                        FLockQty = orderQty,
                        FName = name,
                        FNumIID = numID,
                        FSKUID = skuID,
                        FReservedQty = reservedQty,
                        FPackagedGoods = 0,
                        FSyncQty = syncQty
                    };

                    // Unlike the Taobao path, the zero-quantity filter here applies to whole items
                    // as well as SKUs, unless the dispatcher allows zero updates.
                    if (!updateZero && syncQty <= 0)
                    {
                        failure += 1;
                        AddResult(dt, shopInfo, model, 0, "库存为0不同步");
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存为0不同步；",
                            name, numID, skuID);
                        continue;
                    }

                    listStok.Add(model);
                }

                dtGoods.Dispose();
            }

            DataTable dtPackageGoods = SyncStockDAL.GetPackageGoods(shopInfo, iSyncType, out message);
            if (dtPackageGoods == null)
            {
                log.Append(message);
            }
            else
            {
                #region 套装商品
                // No pause comes before the package pass in this path.
                PackagedElement model = SyncStockDAL.GetPackagedElement(shopInfo.WebshopID);
                foreach (DataRow dr in dtPackageGoods.Rows)
                {
                    int itemID = Convert.ToInt32(dr["FItemID"]);
                    string numID = Convert.ToString(dr["FNumIID"]);
                    string skuID = Convert.ToString(dr["FSkuID"]);
                    int reservedQty = Convert.ToInt32(dr["FReservedQty"]);
                    int unitID = Convert.ToInt32(dr["FUnitID"]);
                    string name = dr["FName"].ToString();
                    skuID = string.IsNullOrEmpty(skuID) ? "0" : skuID;
                    DataTable dtStock = SyncStockDAL.GetPackagedStock(shopInfo, itemID, unitID);

                    if (dtStock != null && dtStock.Rows.Count != 0)
                    {
                        long minCount = SyncStockDAL.GetMinCount(shopInfo, dtStock, out long inTimeStock, out long onLockStock);//各个套装组成行的最小库存
                        long tolPackStock = minCount - reservedQty;            //套装商品累计库存
                        tolPackStock = tolPackStock > 0 ? tolPackStock : 0;

                        if (model.NeedSync(itemID, numID, skuID, tolPackStock))
                        {
                            //获取安全库存
                            StockElement ele = new StockElement()
                            {
                                FIntimeQty = inTimeStock,
                                FItemID = itemID,
                                FLockQty = onLockStock,
                                FName = name,
                                FNumIID = numID,
                                FSKUID = skuID,
                                FReservedQty = reservedQty,
                                FPackagedGoods = itemID,
                                FSyncQty = tolPackStock
                            };

                            // Packages pass the same zero-quantity filter as goods before they
                            // join the shared list.
                            if (!updateZero && tolPackStock <= 0)
                            {
                                failure += 1;
                                AddResult(dt, shopInfo, ele, 0, "库存为0不同步");
                                log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存为0不同步；",
                                    name, numID, skuID);
                                continue;
                            }

                            listStok.Add(ele);
                        }
                    }
                }
                dtPackageGoods.Dispose();
                #endregion
            }

            #region 批量更新商品库存
            // The first pass runs with tryAgain true, so chunks hit by an access code are
            // collected in failElements.
            UpdateDangDangStock(dispatcher, shopInfo, ds, failElements, listStok, task, log, true, ref success, ref failure);

            if (failElements.Count == 0)
            {
                return;
            }

            Thread.Sleep(1000);

            // The retry pass gets null for failElements, which is not read when tryAgain is false.
            // It empties the collected list as it sends.
            UpdateDangDangStock(dispatcher, shopInfo, ds, null, failElements, task, log, false, ref success, ref failure);
            #endregion
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="ds"></param>
        /// <param name="failElements"></param>
        /// <param name="elements"></param>
        /// <param name="task"></param>
        /// <param name="log"></param>
        /// <param name="tryAgain"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        private void UpdateDangDangStock(
            StockDispatcher dispatcher,
            WebShopInfo shopInfo, DataSet ds,
            List<StockElement> failElements,
            List<StockElement> elements,
            TaskInfo task, StringBuilder log, bool tryAgain,
            ref int success, ref int failure)
        {
            int chunkSize = 20;//分片商品查询大小 （受限于商品编码识别数限制）

            #region 平台弹性代码解析规则   
            // Only access codes are checked here. Ignore codes get no special handling, so such
            // chunks are recorded with the platform's message only.
            HashSet<string> accessCodes = SyncStockDAL.AccessCodes;
            #endregion

            #region 分页更新商品库存

            DataTable dtResultStock = ds.Tables[0];
            DataTable dtInventory = ds.Tables[1];
            DataTable dtResultGoods = ds.Tables[2];
            DataTable dtResultSKU = ds.Tables[3];

            while (elements.Count > 0)
            {
                List<StockElement> chunkStocks = elements.Take(chunkSize).ToList();
                int resultCount = chunkStocks.Count;

                SkusQuantityUpdateResponse response = null;
                string skuOrSyncQty = null;

                try
                {
                    // The request mixes goods and SKUs: goods are named by platform item ID and
                    // SKUs by SKU ID, for example 9001:4;A12:0. The item ID argument is left
                    // empty.
                    skuOrSyncQty = string.Join(";", chunkStocks.Select(g => string.Format("{0}:{1}", g.FSKUID == "0" ? g.FNumIID : g.FSKUID, g.FSyncQty)));
                    response = dispatcher.UpdateSkuStock(task, shopInfo, "", skuOrSyncQty) as SkusQuantityUpdateResponse;
                }
                catch (Exception ex)
                {
                    failure += resultCount;
                    elements.RemoveRange(0, resultCount);

                    foreach (var ele in chunkStocks)
                    {
                        AddResult(dtResultStock, shopInfo, ele, 0, ex.Message);
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", ele.FName, ele.FNumIID, ele.FSKUID, ex.Message).AppendLine();
                    }

                    continue;
                }

                elements.RemoveRange(0, resultCount);
                Thread.Sleep(10);

                if (response == null)
                {
                    failure += resultCount;
                    foreach (var ele in chunkStocks)
                    {
                        AddResult(dtResultStock, shopInfo, ele, 0, "库存同步接口无响应");
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},库存同步接口无响应；",
                            ele.FName, ele.FNumIID, ele.FSKUID).AppendLine();
                    }
                    continue;//进行下一步的循环
                }

                if (response.IsError)
                {
                    failure += resultCount;
                    string result = response.SubErrMsg ?? response.ErrMsg;

                    if (accessCodes.Contains(response.SubErrCode))
                    {
                        // On the first pass, the whole chunk moves to failElements for the retry
                        // call, and no result rows are written for it yet.
                        if (tryAgain)
                        {
                            //将商品ID当出平台弹性代码来尝试
                            failElements.AddRange(chunkStocks);
                            continue;//进行下一步循环处理
                        }
                        else
                        {
                            result = "库存同步接口无响应";
                        }
                    }

                    // 访问错误或商品-平台弹性代码不存在
                    foreach (var ele in chunkStocks)
                    {
                        AddResult(dtResultStock, shopInfo, ele, 0, result);
                        log.AppendFormat("商品:{0},ID:{1},SKU:{2},{3}；", ele.FName, ele.FNumIID, ele.FSKUID, result).AppendLine();
                    }

                    continue;//本分片循环结束，进行下一步循环处理分片商品
                }

                //进行分片结果商品解析
                this.ParseBatchUpdateItems(
                    shopInfo, ds, log, chunkStocks,
                    response.Item, false, ref success, ref failure);
            }
            #endregion
        }
        #endregion

        #region TPL库存获取
        /// <summary>
        /// Collects stock from every TPL configuration, merges it per warehouse and item, marks all
        /// earlier TPL inventory rows invalid, and saves the merged set.
        /// </summary>
        private void QueryTplStock()
        {
            List<WebTPLInfo> tplLst = TPLDAL.GetWebTplToStorages();
            var tplStocks = new Dictionary<int, Dictionary<int, StockElement>>();
            foreach (var tplInfo in tplLst)
            {
                // Configurations whose query returns nothing add no warehouse entry.
                var queryResult = TPLStockBLL.InventoryQuery(tplInfo);
                if (queryResult.Count == 0)
                {
                    continue;
                }

                // Results are grouped by the configuration's StockID, so several configurations
                // mapped to one warehouse are combined.
                int fStockID = tplInfo.StockID;
                if (!tplStocks.ContainsKey(fStockID))
                {
                    tplStocks[fStockID] = new Dictionary<int, StockElement>();
                }

                foreach (var kvp in queryResult)
                {
                    int fItemID = kvp.Key;
                    StockElement eCurrElement = kvp.Value;
                    if (!tplStocks[fStockID].ContainsKey(fItemID))
                    {
                        tplStocks[fStockID][fItemID] = eCurrElement;
                        continue;
                    }

                    StockElement eOldElement = tplStocks[fStockID][fItemID];
                    // Quantities add up across configurations. Two queries reporting 5 and 7 for
                    // item 100 in warehouse 3 give one element with 12.
                    eOldElement.FSyncQty += eCurrElement.FSyncQty;
                    eOldElement.FIntimeQty += eCurrElement.FIntimeQty;
                    eOldElement.FLockQty += eCurrElement.FLockQty;

                    //明细错误信息组合
                    if (!string.IsNullOrWhiteSpace(eOldElement.FErrorMsg))
                    {
                        // Error messages are joined with a space when both are present. When the
                        // stored one is blank, the new message replaces it, or an empty string
                        // does if the new one is null.
                        if (!string.IsNullOrWhiteSpace(eCurrElement.FErrorMsg))
                        {
                            eOldElement.FErrorMsg = eOldElement.FErrorMsg + ' ' + eCurrElement.FErrorMsg;
                        }
                    }
                    else
                    {
                        eOldElement.FErrorMsg = eCurrElement.FErrorMsg ?? "";//为了支持直接错误代码覆盖
                    }
                }
            }

            // 首先使历史上传库存失效
            var updTplGoodsInvSql = "UPDATE IC_TplGoodsInventory SET FIsValid = 0";
            // All rows are marked invalid before saving, so a run that finds no stock leaves no
            // valid row.
            MidData.ExecuteSql(updTplGoodsInvSql);

            // 保存最新库存数据
            if (tplStocks.Count > 0)
            {
                // SaveTplInventory is only called when at least one warehouse has results.
                SyncStockDAL.SaveTplInventory(tplStocks);
            }
        }
        #endregion
    }
}
