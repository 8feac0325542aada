/*
 * Turns numeric task codes into sync modes and runs each mode by handing it to the matching
 * business class, either for web shops or for third-party warehouses. TaskToMakeKing and
 * TPLTaskToMakeKing map a code to a StartSyncDataMode or TPLStartSyncDataMode, store it on the
 * task and return a start message. Execute and TPLExecute switch on such a mode and call the
 * order, refund, goods, logistics, finance, stock or warehouse routine for it. Execute also
 * records the shop's last sync time and writes the mode into the static Config.mode before
 * dispatching. Both executors catch every exception and log it, so failures never reach the
 * caller.
 */
using Kingdee.ECP.Bussiness.TPL;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using System;
using System.Collections.Generic;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Bussiness.CloudErp;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// Has no fields; state that outlives a call lives in the static Config members that Execute
    /// writes.
    /// </summary>
    public static class TaskExecute
    {
        /// <summary>
        /// 自动任务执行
        /// </summary>
        /// <param name="task">任务实体类</param>
        /// <param name="shopInfo">网店参数</param>
        public static void Execute(TaskInfo task, WebShopInfo shopInfo, StartSyncDataMode mode, Dictionary<string,WebShopInfo> lstWebshopInfoList)
        {
            
            // The whole body sits in one try, so an exception from the timestamp update or from
            // any handler ends this call and is logged below instead of propagating.
            try
            {
                //更新同步任务上次同步时间
                TaoBaoDAL.SetLastSyncTime(task, shopInfo);
                //执行
                Config.mode = Convert.ToInt32(mode);
                // Modes without a case here leave the switch having done only the timestamp update
                // and the Config.mode write.
                switch (mode)
                {
                    case StartSyncDataMode.DownIncrementOrderByTid://增量按网上订单号
                        // The extra empty-string argument selects the three-argument
                        // DownIncrementGet overload for the by-online-order-number variant; the
                        // plain incremental case below uses the two-argument overload.
                        OrderBLL.DownIncrementGet(task, shopInfo, "");
                        break;
                    case StartSyncDataMode.DownIncrement://增量
                        OrderBLL.DownIncrementGet(task, shopInfo);
                        break;
                    case StartSyncDataMode.DownMatchering://订单下载
                        // The bool selects merged download (false in these two cases, true in the
                        // Spell cases) and the int selects which order set is fetched, 1 or 2.
                        OrderBLL.DownWebshopOrders(task, shopInfo, false, 1);//交易中存在
                        break;
                    case StartSyncDataMode.DownWait://下载待处理
                        OrderBLL.DownWebshopOrders(task, shopInfo, false, 2);//待下载
                        break;
                    case StartSyncDataMode.DownMatcheringSpell://合并订单下载
                        OrderBLL.DownWebshopOrders(task, shopInfo, true, 1);//交易中存在
                        break;
                    case StartSyncDataMode.DownWaitSpell://合并下载待处理
                        OrderBLL.DownWebshopOrders(task, shopInfo, true, 2);//待下载
                        break;
                    case StartSyncDataMode.DownTid:
                        OrderBLL.DownloadWebshopOrdersByTids(task, shopInfo);
                        break;
                    case StartSyncDataMode.RefundRefuse://拒绝退款，强制发货
                        // Each refund case builds its own RefundBLL bound to this shop before
                        // calling it.
                        RefundBLL refundBLL1 = new RefundBLL(shopInfo);
                        refundBLL1.TBRefundRefuse(task);
                        break;
                    case StartSyncDataMode.RefundAgree://同意退款
                        RefundBLL refundBLL2 = new RefundBLL(shopInfo);
                        // Only shops whose ShopCategory equals one of these two exact strings get
                        // ReturngoodsAgree; both branches make the same call, and any other
                        // category does nothing for this mode.
                        if (shopInfo.ShopCategory == "淘宝")
                        {
                            refundBLL2.ReturngoodsAgree(task);
                        }
                        else if (shopInfo.ShopCategory == "天猫商城")
                        {
                            refundBLL2.ReturngoodsAgree(task);
                        }
                        break;
                    case StartSyncDataMode.RefundReturnAgree://退货退款申请同意退货
                        RefundBLL refundBLL3 = new RefundBLL(shopInfo);
                        refundBLL3.TMReturnGoodsAgree(task);
                        break;
                    case StartSyncDataMode.DownItems://下载商品资料
                        GoodsBLL.DownloadAllGoodsInfo(task, shopInfo, false);
                        break;
                    case StartSyncDataMode.DownItemsByModifyTime://按商品更新时间下载商品资料
                        GoodsBLL.DownloadAllGoodsInfo(task, shopInfo, true);
                        break;
                    case StartSyncDataMode.DownGoodsbyNumIID://按网店货品ID下载商品资料
                        GoodsBLL.DownloadGoodsInfoByNumIID(task, shopInfo);
                        break;
                    case StartSyncDataMode.DownLogistics:
                        // Logistics download, inventory update and Down203 work from the whole
                        // shop dictionary passed in rather than from shopInfo.
                        LogisticsBLL.DownloadLogistics(task, lstWebshopInfoList);
                        break;
                    case StartSyncDataMode.DownArea:
                        AreaBLL.DownloadArea(task);
                        break;
                    // A new StockBLL is created per call, so no stock state carries over between
                    // runs.
                    case StartSyncDataMode.UpdateInventory:
                        //更新商品库存
                        StockBLL stockInfo = new StockBLL();
                        stockInfo.UpdateAvailableStockToWebshop(task, lstWebshopInfoList);
                        break;
                    case StartSyncDataMode.WebOrderOfflineStatus:
                        LogisticsBLL.WebOrderOfflineStatus(task, shopInfo);
                        break;
                    case StartSyncDataMode.WebOrderOnlienSend://线上发货
                        LogisticsBLL.WebOrderOnlienSend(task, shopInfo);
                        break;
                    case StartSyncDataMode.GetLogisticsAddress://卖家地址库下载
                        LogisticsBLL.GetLogisticsAddress(task, shopInfo);
                        break;
                    case StartSyncDataMode.DownClientWebAccounts://客户端下载淘宝账号
                        FinanceBLL.DownloadWebAccounts(task, shopInfo);
                        break;
                    case StartSyncDataMode.DownClientWebFinanceData:
                        // AssignTime is set on the static Config before the finance download; the
                        // client and server finance modes run identical code and differ only in
                        // the value stored in Config.mode.
                        Config.AssignTime = true;
                        FinanceBLL.DownloadFinanceData(task, shopInfo);
                        Config.AssignTime = true;
                        break;
                    case StartSyncDataMode.DownServerWebFinanceData:
                        Config.AssignTime = true;
                        FinanceBLL.DownloadFinanceData(task, shopInfo);
                        Config.AssignTime = true;
                        break;
                    // Down203 takes the shop dictionary, unlike the other finance download, which
                    // takes a single shop.
                    case StartSyncDataMode.Down203:
                        FinanceBLL.Down203(task, lstWebshopInfoList);
                        break;
                    case StartSyncDataMode.UpGoodsNumber://上传商家编码
                        GoodsBLL.UpdateOuterID(task, shopInfo);
                        break;
                    case StartSyncDataMode.GenADS:
                        GenReportDataBLL.DealAndGenADSData(task,shopInfo);
                        break;
                    case StartSyncDataMode.UpdateShipment:
                        UpdateShipmentStatus.UpdateShipment(task, shopInfo);
                        break;
                    case StartSyncDataMode.DownRefund://下载退款信息
                    // The one-off refund download and the incremental refresh share this handler,
                    // with a fresh TradeRefundHelper per call.
                    case StartSyncDataMode.RefreshRefund:
                        TradeBLL.TradeRefundHelper refundHelper=new TradeBLL.TradeRefundHelper();
                        refundHelper.DownRefunds(task, shopInfo);
                        break;
                    case StartSyncDataMode.SyncGoodsCldERP:
                        SynchBLL cldGoods = new SynchBLL();
                        // The cloud ERP syncs ignore both shopInfo and the shop dictionary and
                        // pass an empty string.
                        cldGoods.CreateItem("");
                        break;
                    case StartSyncDataMode.SyncOutStorageCldERP:
                        SynchBLL cldOut = new SynchBLL();
                        cldOut.CreateICStockBill("");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged, at Debug level and tagged with the
                // task and shop; the exception is swallowed.
                LogManager.GetLogger().Write(task, shopInfo, string.Format("Execute 异常:Message:{0},StackTrace:{1}", ex.Message, ex.StackTrace), LogType.Debug);
            }
        }

        /// <summary>
        /// Runs one third-party warehouse mode for the given warehouse, mirroring Execute but with
        /// no timestamp update and no Config write.
        /// </summary>
        public static void TPLExecute(TaskInfo task, WebTPLInfo tplInfo, TPLStartSyncDataMode mode, List<WebTPLInfo> lstWebtplInfo)
        {
            try
            {
                // Only these four warehouse types are dispatched; for any other FWebtplType the
                // call returns with no work and no log entry.
                if (tplInfo.FWebtplType == TPLType.IRetail || tplInfo.FWebtplType == TPLType.Jushuitan || tplInfo.FWebtplType == TPLType.WDT || tplInfo.FWebtplType == TPLType.Taikang)
                {
                    switch (mode)
                    {
                        case TPLStartSyncDataMode.UploadItems:
                            //上传货品
                            TPLGoodsBLL.UploadItems(task, tplInfo);
                            break;
                        case TPLStartSyncDataMode.UploadBatchSailOrders:
                            //上传批量销售订单
                            TPLOrdersBLL.UploadBatchSailOrders(task, tplInfo, lstWebtplInfo);
                            break;
                        case TPLStartSyncDataMode.UploadPurchaseOrder:
                            //上传采购订单
                            TPLOrdersBLL.UploadPurchaseOrder(task, tplInfo);
                            break;
                        case TPLStartSyncDataMode.InventoryQuery:
                            //库存查询
                            TPLStockBLL.InventoryQuery(task, tplInfo);
                            break;
                        case TPLStartSyncDataMode.PurchaseOrderStatusQuery:
                            //查询采购单状态
                            TPLOrdersBLL.QueryPurchaseOrder(task, tplInfo, lstWebtplInfo);
                            break;
                        case TPLStartSyncDataMode.VendorUpload:
                            //供应商上传
                            TPLVendorBLL.VendorUpload(task, tplInfo);
                            break;
                        case TPLStartSyncDataMode.SailOrdersUpload:
                            //线下销售订单上传
                            TPLStockBLL.UploadStockOut(task, tplInfo);
                            break;
                        case TPLStartSyncDataMode.UploadStockOutOrder:
                            //上传单个出库单                       
                            TPLOrdersBLL.UploadReturn(task, tplInfo);
                            break;
                        // Modes without a case, including None from an unknown code in
                        // TPLTaskToMakeKing, do nothing.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged through TPLWrite against the warehouse rather than a shop, at Debug
                // level, and not rethrown.
                LogManager.GetLogger().TPLWrite(task, tplInfo, string.Format("第三方仓储Execute 异常:Message:{0},StackTrace:{1}", ex.Message, ex.StackTrace), LogType.Debug);
            }
        }

        /// <summary>
        /// TaskToMakeKing
        /// </summary>
        /// <param name="task"></param>
        /// <param name="fTaskType"></param>
        public static string TaskToMakeKing(TaskInfo task, int fTaskType)
        {
            // This starting value is what an unknown code leaves on the task: DownIncrement with
            // an empty message.
            StartSyncDataMode mode = StartSyncDataMode.DownIncrement;
            string TmpStr = string.Empty;
            // Example: code 1112 sets DownWaitSpell, which Execute turns into
            // DownWebshopOrders(task, shopInfo, true, 2); codes 100 and 101 both yield
            // DownMatchering and differ only in the message.
            switch (fTaskType)
            {
                case 88://GetTaskListData自动下载订单
                    TmpStr = "开始执行按网上订单号自动下载";
                    mode = StartSyncDataMode.DownIncrementOrderByTid;
                    break;
                case 99://GetTaskListData自动下载订单
                    TmpStr = "开始执行定时自动下载订单";
                    mode = StartSyncDataMode.DownIncrement;
                    break;
                case 100://GetTaskListData自动下载订单
                    TmpStr = "开始执行客户端的订单下载设置-立即下载...";
                    mode = StartSyncDataMode.DownMatchering;
                    break;
                case 101://GetTaskListData按条件处理订单
                    TmpStr = "开始执行客户端的订单处理-订单下载...";
                    mode = StartSyncDataMode.DownMatchering;//在交易中存在
                    break;
                case 111://GetTaskListData立即下载订单
                    TmpStr = "开始执行客户端的订单处理-订单下载...";
                    mode = StartSyncDataMode.DownMatcheringSpell;//合并 在交易中存在
                    break;
                // 1012 and 1112 form a pair like 101 and 111: the same message, with the 11xx code
                // choosing the merged (Spell) variant.
                case 1012://GetTaskListData立即下载订单
                    TmpStr = "开始执行客户端的订单处理-订单下载...";
                    mode = StartSyncDataMode.DownWait;
                    break;
                case 1112://GetTaskListData立即下载订单
                    TmpStr = "开始执行客户端的订单处理-订单下载...";
                    mode = StartSyncDataMode.DownWaitSpell;//合并下载
                    break;
                case 1101://GetTaskListData按网上订单号下载订单
                    TmpStr = "开始执行客户端的订单处理-订单按单号下载...";
                    mode = StartSyncDataMode.DownTid;
                    break;
                case 112:
                    TmpStr = "开始执行拒绝退款，强制发货";
                    mode = StartSyncDataMode.RefundRefuse;
                    break;
                case 113:
                    TmpStr = "开始执行同意发货";
                    mode = StartSyncDataMode.RefundAgree;
                    break;
                case 114:
                    TmpStr = "开始执行批量退款";
                    mode = StartSyncDataMode.RefundRefuseBatch;
                    break;
                case 115:
                    TmpStr = "下载退款信息";
                    mode = StartSyncDataMode.DownRefund;
                    break;
                case 102:
                    TmpStr = "开始执行客户端的网店商品对应设置-下载商品信息...";
                    mode = StartSyncDataMode.DownItems;//下载商品
                    break;
                case 103://GetTaskListData立即下载物流
                    TmpStr = "开始执行客户端的物流设置-下载...";
                    mode = StartSyncDataMode.DownLogistics;
                    break;
                case 104:
                    TmpStr = "开始执行客户端的地区选择-下载最新资料...";
                    mode = StartSyncDataMode.DownArea;
                    break;
                case 105:
                    TmpStr = "开始执行客户端的库存同步";
                    mode = StartSyncDataMode.UpdateInventory;
                    break;
                case 106:
                    TmpStr = "开始执线下发货";
                    mode = StartSyncDataMode.WebOrderOfflineStatus;
                    break;
                case 107:
                    TmpStr = "开始执行线上发货";
                    mode = StartSyncDataMode.WebOrderOnlienSend;
                    break;
                case 108:
                    TmpStr = "开始执行卖家地址库下载";
                    mode = StartSyncDataMode.GetLogisticsAddress;
                    break;
                case 201:
                    TmpStr = "开始执行客户端的网店科目设置-下载最新资料";//GetTaskListData下载淘宝账户资料
                    mode = StartSyncDataMode.DownClientWebAccounts;
                    break;
                case 202://GetTaskListData下载淘宝对账单
                    TmpStr = "开始执行客户端的淘宝账单处理-下载最新资料";
                    mode = StartSyncDataMode.DownClientWebFinanceData;
                    break;
                // 205 and 202 lead to the same finance download in Execute; only the stored mode
                // differs.
                case 205://通过服务端执行
                    TmpStr = "开始执行财务数据自动下载";
                    mode = StartSyncDataMode.DownServerWebFinanceData;
                    break;
                case 203://GetTaskListData下载淘宝对账单
                    TmpStr = "开始执行客户端的淘宝账单处理-下载最新资料";
                    mode = StartSyncDataMode.Down203;
                    break;
                case 109:
                    TmpStr = "开始执行上传商家编码";
                    mode = StartSyncDataMode.UpGoodsNumber;
                    break;
                case 3001:
                    TmpStr = "开始执行报表生成";
                    mode = StartSyncDataMode.GenADS;
                    break;
                case 3002:
                    TmpStr = "开始更新调拨单状态";
                    mode = StartSyncDataMode.UpdateShipment;
                    break;
                // 4001 and 115 both reach the same refund handler in Execute, via RefreshRefund
                // and DownRefund.
                case 4001:
                    TmpStr = "开始增量下载退款单";
                    mode = StartSyncDataMode.RefreshRefund;
                    break;
                case 9001:
                    TmpStr = "开始同步云ERP商品";
                    mode = StartSyncDataMode.SyncGoodsCldERP;
                    break;
                case 9002:
                    TmpStr = "开始同步云ERP出库单";
                    mode = StartSyncDataMode.SyncOutStorageCldERP;
                    break;
                case 8001:
                    TmpStr = "开始按修改时间下载商品";
                    mode = StartSyncDataMode.DownItemsByModifyTime;
                    break;
                case 8002:
                    //按网店货品ID查询
                    TmpStr = "开始下载指定网店货品ID商品";
                    mode = StartSyncDataMode.DownGoodsbyNumIID;
                    break;
                default:
                    break;
            }
            // The mode is written into the task as a side effect; the returned string is only the
            // start message, empty for unknown codes.
            task.TaskType = mode;
            return TmpStr;
        }




        /// <summary>
        /// TPL TaskToMakeKing
        /// </summary>
        /// <param name="task"></param>
        /// <param name="fTaskType"></param>
        public static string TPLTaskToMakeKing(TaskInfo task, int fTaskType)
        {
            // None is the fallback for codes matching no case, and TPLExecute has no case for it.
            TPLStartSyncDataMode mode = TPLStartSyncDataMode.None;
            string TmpStr = string.Empty;
            // These codes are separate from the ones in TaskToMakeKing: 100 here means uploading
            // goods to the warehouse, not downloading orders. Example: 180 sets
            // UploadStockOutOrder, which TPLExecute runs as TPLOrdersBLL.UploadReturn.
            switch (fTaskType)
            {                  
                case 100://GetTaskListData立即上传商品
                    TmpStr = "开始执行客户端的第三方仓储设置-立即上传商品...";
                    mode = TPLStartSyncDataMode.UploadItems;//上传货品
                    break;
                case 130://GetTaskListData立即批量上传销售订单
                    TmpStr = "开始执行客户端的第三方仓储设置-批量上传销售订单...";
                    mode = TPLStartSyncDataMode.UploadBatchSailOrders;//批量上传销售订单
                    break;
                case 120://GetTaskListData立即上传采购订单
                    TmpStr = "开始执行客户端的第三方仓储设置-单个上传采购订单...";
                    mode = TPLStartSyncDataMode.UploadPurchaseOrder;//上传采购订单
                    break;
                case 110://GetTaskListData立即库存查询
                    TmpStr = "开始执行客户端的第三方仓储设置-即时库存查询...";
                    mode = TPLStartSyncDataMode.InventoryQuery;
                    break;
                case 140://GetTaskListData立即查询采购订单状态
                    TmpStr = "开始执行客户端的第三方仓储设置-采购订单状态查询...";
                    mode = TPLStartSyncDataMode.PurchaseOrderStatusQuery;
                    break;
                case 150://GetTaskListData立即上传供应商
                    TmpStr = "开始执行客户端的第三方仓储设置-供应商信息上传...";
                    mode = TPLStartSyncDataMode.VendorUpload;
                    break;
                case 160://GetTaskListData线下销售订单信息上传
                    TmpStr = "开始执行客户端的第三方仓储设置-线下销售订单信息上传...";
                    mode = TPLStartSyncDataMode.SailOrdersUpload;
                    break;
                case 180:
                    TmpStr = "开始执行客户端的第三方仓储设置-单个上传退货入库单...";
                    mode = TPLStartSyncDataMode.UploadStockOutOrder;//上传退货入库单
                    break;
                default:
                    break;
            }
            // The warehouse mode goes into TaskTPLType, leaving TaskType untouched, so a task can
            // carry both kinds of mode.
            task.TaskTPLType = mode;
            return TmpStr;
        }
    }
}
