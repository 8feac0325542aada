/*
 * Sends stock work to a third-party warehouse service picked by the WebTPLInfo: current-stock
 * queries, remote transfer inbound upload and status query, and offline sales outbound upload,
 * status query and cancel. Each public method resolves the same chain: an IWebTPL service from
 * SDKDispatcher, a converter from DataConverterManager, then the stock or order operator and
 * converter. The converter builds an XML request, the operator sends it, and the returned object
 * is cast to a specific response type. Rows to process come from TPLDAL and results go back
 * through TPLDAL save methods after the loop, so in most methods a failure on one row or page is
 * logged while the others still go through. No state is kept between calls; every method builds
 * its own services and result lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Kingdee.ECP.Model;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.SDKInterface.TPL;
using Kingdee.ECP.SDKInterface.TPL.XMLOperator;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Resources.TPL;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.Model.TPL;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
namespace Kingdee.ECP.DataDispatcher.TPL
{
    /// <summary>
    /// 第三方仓储库存管理转发器
    /// </summary>
    public class TPLStockDispatcher
    {
        /// <summary>
        /// 批量查询即时库存
        /// </summary>
        /// <param name="tplInfo"></param>
        public Dictionary<int, StockElement> InventoryQuery(WebTPLInfo tplInfo)
        {
            object response = null;
            // A fresh TaskInfo is created because this overload gets no task from its caller; it
            // is only handed to the logger, the converter and the operator.
            TaskInfo task = new TaskInfo();

            //获取接口对象
            IWebTPL stockService = SDKDispatcher.GetWebTPL(tplInfo);
            //获取转换对象
            ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
            //获取第三方仓储即时库存
            ITPLStockOperator opStockService = stockService.GetTPLStockOperator();
            //由DataConverter获得所对应的转换对象
            ITPLStockConverter convertStockSer = convertSer.GetTPLStockConverter();
            // 电商即时库存查询物料
            DataTable ItemDt = TPLDAL.GetInventoryQueryItems(tplInfo);

            // The page size depends on the warehouse type. Any type not listed in this switch,
            // including QMT and SHTYL in this overload, keeps 1, so each item gets its own
            // request.
            int pageSize = 1;

            switch (tplInfo.FWebtplType)
            {
                case TPLType.U8:
                    pageSize = 10;
                    break;
                case TPLType.WDT:
                    pageSize = 50;
                    break;
                case TPLType.DKH:
                    pageSize = 20;
                    break;
            }

            // Worked example: 23 item rows with U8 (pageSize 10) give ceil(2.3) = 3 pages. An
            // empty table gives 0 pages, so the loop never runs and an empty dictionary is
            // returned. The float cast keeps the division from truncating to 2.
            int page = (int)Math.Ceiling((float)ItemDt.Rows.Count / pageSize);

            // For WDT the whole item set goes out in one request whatever its size, so the page
            // count is forced to 1 even though pageSize is 50.
            if (tplInfo.FWebtplType == TPLType.WDT)
            {
                page = 1; // 旺店通不需要分页处理
            }

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("预计查询{0}个商品即时库存,共{1}页", ItemDt.Rows.Count, page));

            // Keyed by FItemID. A later write for the same item replaces the earlier one, so
            // within one page the Success or Error branch below overwrites entries already written
            // by the IsError branch.
            Dictionary<int, StockElement> dictStock = new Dictionary<int, StockElement>();
            for (int curpage = 1; curpage <= page; curpage++)
            {
                // Page 2 with pageSize 10 covers FID 11 through 20. This relies on the FID column
                // numbering the item rows consecutively from 1.
                int start = pageSize * (curpage - 1) + 1;
                int end = pageSize * curpage;

                // drs is the set of rows that the response is mapped back onto. WDT takes every
                // row to match its single page.
                DataRow[] drs = tplInfo.FWebtplType == TPLType.WDT ? ItemDt.Select() : ItemDt.Select("FID>=" + start + "And FID<=" + end);
                
                try
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("正在执行查询{0}页即时库存", curpage));
                    // The converter receives the whole table plus the page size and number, and
                    // picks that page's items itself. drs is only used here to map the response
                    // back to items.
                    string xml = convertStockSer.ConvertInventoryQueryItemToXml(task, tplInfo, ItemDt, pageSize, curpage);
                   response = opStockService.InventoryQuery(task, stockService, xml);
                    
                    // The operator returns a plain object. The as-cast gives null for any other
                    // type, and the dereference below then throws into the catch, which marks the
                    // page's items as errors.
                    TplInventoryQueryResponse invres = response as TplInventoryQueryResponse;
                    // A service error marks every item of the page as failed, with zero quantities
                    // and the sub and main messages joined. Processing then still checks Result
                    // below and may replace these entries.
                    if (invres.IsError)
                    {
                        foreach (DataRow dr in drs)
                        {
                            StockElement element = new StockElement();
                            element.FItemID = Convert.ToInt32(dr["FitemID"]);
                            element.FSyncQty = 0;
                            element.FLockQty = 0;
                            element.FIntimeQty = 0;
                            element.FErrorMsg = invres.SubErrMsg + invres.ErrMsg;
                            element.FIsError = true;
                            dictStock[element.FItemID] = element;
                        }                        
                    }
                    // On success each page item is looked up in the response by its SKU key. Items
                    // the service did not return get zero quantities without an error flag.
                    if (invres.Result == (int)ReturnResult.Success)
                    {
                        // A missing item list is replaced by an empty one so that Find below
                        // works; every item then falls into the zero branch.
                        if (invres.InventoryQueryItem == null) invres.InventoryQueryItem = new List<TPLInventoryQueryItem>();

                        foreach (DataRow dr in drs)
                        {
                            StockElement element = new StockElement();
                            string fitemid = dr["FitemID"].ToString();
                            // For DKH, QMT and U8 the response is matched on the row's FBarCode;
                            // for every other type it is matched on the FitemID text itself.
                            string skuNo = (tplInfo.FWebtplType == TPLType.DKH || tplInfo.FWebtplType == TPLType.QMT || tplInfo.FWebtplType == TPLType.U8) ? dr["FBarCode"].ToString() : fitemid;

                            // Find returns the first response line with that SKU; any later
                            // duplicate lines are ignored.
                            TPLInventoryQueryItem stockInfo = invres.InventoryQueryItem.Find(it => it.Sku_No == skuNo);
                            if (stockInfo != null)
                            {
                                element.FItemID = Convert.ToInt32(fitemid);
                                element.FSyncQty = Convert.ToInt64(stockInfo.Available_Stock);
                                // Negative available stock is clamped to 0 before the locked
                                // quantity is derived. For example, available -5 and on hand 12
                                // give sync 0 and lock 12; available 8 and on hand 12 give lock 4.
                                element.FSyncQty = element.FSyncQty < 0 ? 0 : element.FSyncQty;
                                element.FIntimeQty = Convert.ToInt64(stockInfo.On_hand_Stock);
                                element.FLockQty = element.FIntimeQty - element.FSyncQty;
                                element.FIsError = false;
                                dictStock[element.FItemID] = element;
                            }
                            else
                            {
                                //默认为0
                                element.FItemID = Convert.ToInt32(fitemid);
                                element.FSyncQty = 0;
                                element.FIntimeQty = 0;
                                element.FLockQty = 0;
                                element.FIsError = false;
                                dictStock[element.FItemID] = element;
                            }
                        }
                    }
                    else if (invres.Result == (int)ReturnResult.Error)
                    {
                        // An Error result may still carry stock lines. Quantities are filled the
                        // same way as on success, but every item of the page is flagged as an
                        // error and carries the response remark.
                        if (invres.InventoryQueryItem == null) invres.InventoryQueryItem = new List<TPLInventoryQueryItem>();

                        foreach (DataRow dr in drs)
                        {
                            string fitemid = dr["FitemID"].ToString();
                            string skuNo = (tplInfo.FWebtplType == TPLType.DKH || tplInfo.FWebtplType == TPLType.QMT || tplInfo.FWebtplType == TPLType.U8) ? dr["FBarCode"].ToString() : fitemid;

                            StockElement element = new StockElement();
                            TPLInventoryQueryItem stockInfo = invres.InventoryQueryItem.Find(it => it.Sku_No == skuNo);
                            if (stockInfo != null)
                            {
                                element.FItemID = Convert.ToInt32(fitemid);
                                element.FSyncQty = Convert.ToInt64(stockInfo.Available_Stock);
                                element.FSyncQty = element.FSyncQty < 0 ? 0 : element.FSyncQty;
                                element.FIntimeQty = Convert.ToInt64(stockInfo.On_hand_Stock);
                                element.FLockQty = element.FIntimeQty - element.FSyncQty;
                                element.FIsError = true;
                                element.FErrorMsg = invres.Remark;
                                dictStock[element.FItemID] = element;
                            }
                            else
                            {
                                //默认为0
                                element.FItemID = Convert.ToInt32(fitemid);
                                element.FSyncQty = 0;
                                element.FIntimeQty = 0;
                                element.FLockQty = 0;
                                element.FIsError = true;
                                element.FErrorMsg = invres.Remark;
                                dictStock[element.FItemID] = element;
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any exception in the page (building the XML, the call, a null response or a
                    // number conversion) flags all items in drs with the exception message. The
                    // caller therefore still gets an entry for each item of that page.
                    foreach (DataRow dr in drs)
                    {
                        StockElement element = new StockElement();
                        element.FItemID = Convert.ToInt32(dr["FitemID"]);
                        element.FSyncQty = 0;
                        element.FIntimeQty = 0;
                        element.FLockQty = 0;
                        element.FIsError = true;
                        element.FErrorMsg = exp.Message;
                        dictStock[element.FItemID] = element;
                    }
                    LogProxy.Logger().TPLWrite(task, tplInfo, "第三方仓储上传商品失败，失败原因：" + exp.Message, LogType.Error);
                }
            }

            // Items from a page whose Result was neither Success nor Error, and which had no
            // IsError, are missing from the dictionary.
            return dictStock;

        }

        /// <summary>
        /// 批量查询即时库存
        /// </summary>
        /// <param name="tplInfo"></param>
        public void InventoryQuery(TaskInfo task, WebTPLInfo tplInfo)
        {
                object response = null;

                //获取接口对象
                IWebTPL stockService = SDKDispatcher.GetWebTPL(tplInfo);
                //获取转换对象
                ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
                //获取第三方仓储即时库存
                ITPLStockOperator opStockService = stockService.GetTPLStockOperator();
                //由DataConverter获得所对应的转换对象
                ITPLStockConverter convertStockSer = convertSer.GetTPLStockConverter();
                // 电商即时库存查询物料
                DataTable ItemDt = null;
                ItemDt = TPLDAL.GetInventoryQueryItems(tplInfo);
                // Uses the same page sizes as the overload above, plus SHTYL at 100 and QMT at an
                // explicit 1. Other types fall back to 1.
                int pageSize = 1; ;
                switch (tplInfo.FWebtplType)
                {
                    case TPLType.U8:
                        pageSize = 10;
                        break;
                    case TPLType.WDT:
                        pageSize = 50;
                        break;
                    case TPLType.DKH:
                        pageSize = 20;
                        break;
                    case TPLType.SHTYL:
                        pageSize = 100;
                        break;
                    case TPLType.QMT:
                        pageSize = 1;
                        break;
                }
                    // Uses a double division. For example, 250 SHTYL items give ceil(2.5) = 3
                    // pages. Zero items give 0 pages, so only the start log and the save log run.
                    int page = (int)Math.Ceiling((double)ItemDt.Rows.Count / pageSize);

                    if (tplInfo.FWebtplType == TPLType.WDT)
                    {
                        page = 1; // 旺店通不需要分页处理
                    }

                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("预计查询{0}个商品即时库存,共{1}页", ItemDt.Rows.Count, page));
                    // Collects stock lines across all pages. Nothing is saved until every page has
                    // been tried.
                    List<TPLInventoryQueryItem> lstInv = new List<TPLInventoryQueryItem>();
                    for (int curpage = 1; curpage <= page; curpage++)
                    {
                        // msg is set here but never read in this loop.
                        string msg = string.Empty;
                        try
                        {
                            //检查任务是否取消
                            SQLServerDAL.TaskDAL.CheckTPLTaskCancel(task, tplInfo);

                            // The cancel check runs before the request is built and again just
                            // before the remote call. If it throws, the catch logs the failure and
                            // the loop goes on to the next page, where the check runs again.
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("正在执行查询{0}页即时库存", curpage));
                            string xml = convertStockSer.ConvertInventoryQueryItemToXml(task, tplInfo, ItemDt, pageSize, curpage);
                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, string.Empty, string.Format("正在执行查询{0}页即时库存,报文：{1}", curpage, xml));

                            //检查任务是否取消
                            SQLServerDAL.TaskDAL.CheckTPLTaskCancel(task, tplInfo);
                            response = opStockService.InventoryQuery(task, stockService, xml);

                            TplInventoryQueryResponse invres = response as TplInventoryQueryResponse;
                            // The raw response Body is logged before IsError is checked. A null
                            // invres from the cast throws here and is handled by the page catch.
                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, string.Empty, string.Format("正在执行查询{0}页即时库存,返回报文：{1}", curpage, invres.Body));

                            // A service error becomes an exception, so the page is logged through
                            // LogProxy and none of its lines are kept.
                            if (invres.IsError)
                            {
                                throw new Exception("调用第三方仓储查询即时库存服务异常！" + invres.ErrMsg + invres.SubErrMsg);
                            }

                            if (invres.Result == (int)ReturnResult.Success)
                            {
                                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("查询{0}{1}页即时库存成功！", tplInfo.FtplCategory, curpage));
                                // This assumes InventoryQueryItem is non-null on success; a null
                                // list throws here and the page is logged as failed.
                                if (invres.InventoryQueryItem.Count > 0)
                                {
                                    // For barcode-keyed types the response SKU is mapped back to
                                    // FItemID. Saved results are then keyed the same way as for
                                    // the other types, whose lines are added unchanged.
                                    if (tplInfo.FWebtplType == TPLType.DKH || tplInfo.FWebtplType == TPLType.QMT || tplInfo.FWebtplType == TPLType.U8)
                                    {
                                        DataRow[] fitemRow;
                                        TPLInventoryQueryItem invItem;
                                        foreach (TPLInventoryQueryItem item in invres.InventoryQueryItem)
                                        {
                                            // Takes the first item row with the matching barcode.
                                            // A barcode that is not in ItemDt leaves fitemRow
                                            // empty, the index throws, and the remaining lines of
                                            // the page are not added. Only total stock, on-hand
                                            // stock, expiration date and status are copied onto
                                            // the new item.
                                            fitemRow = ItemDt.Select("FBarCode='" + item.Sku_No + "'");
                                            invItem = new TPLInventoryQueryItem();
                                            invItem.Sku_No = fitemRow[0]["FItemID"].ToString();   //存FItemID
                                            invItem.Total_Stock = item.Total_Stock;
                                            invItem.On_hand_Stock = item.On_hand_Stock;
                                            invItem.Expiration_Date = item.Expiration_Date;
                                            invItem.Inventory_Sts = item.Inventory_Sts;
                                            lstInv.Add(invItem);
                                        }
                                    }
                                    else
                                    {
                                        lstInv.AddRange(invres.InventoryQueryItem);
                                    }
                                }
                            }
                            else if (invres.Result == (int)ReturnResult.Error)
                            {
                                // An Error result only logs the remark; no lines from that page
                                // are kept.
                                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("查询{0}即时库存失败！{1}", tplInfo.FtplCategory, invres.Remark));
                            }
                        }
                        catch (Exception exp)
                        {
                            LogProxy.Logger().TPLWrite(task, tplInfo, "第三方仓储第三方仓储查询即时库存失败，失败原因：" + exp.Message, LogType.Error);
                        }
                    }

                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("开始保存{0}即时库存查询结果！", tplInfo.FtplCategory));
                    // SaveInventoryQueryResult is not called when no page returned any lines.
                    if (lstInv.Count > 0)
                    {
                        TPLDAL.SaveInventoryQueryResult(tplInfo, lstInv);
                    }
        }

         /// <summary>
        /// 分页查询即时库存
        /// </summary>
        /// <param name="tplInfo"></param>
        public void InventoryPageQuery(TaskInfo task, WebTPLInfo tplInfo)
        {
            object response = null;

            //获取接口对象
            IWebTPL stockService = SDKDispatcher.GetWebTPL(tplInfo);
            //获取转换对象
            ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
            //获取第三方仓储即时库存
            ITPLStockOperator opStockService = stockService.GetTPLStockOperator();
            //由DataConverter获得所对应的转换对象
            ITPLStockConverter convertStockSer = convertSer.GetTPLStockConverter();
            // The loop ends either at the break, once the last reported page is reached, or when
            // an exception clears this flag. There is no other way out.
            bool isSuccess = true;
            int curpage = 1;
            // page starts at 0 and is only read after each response sets it from Total_Page.
            int page = 0;
            List<TPLInventoryQueryItem> lstInv = new List<TPLInventoryQueryItem>();
            while (isSuccess)
            {
                try
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("正在执行查询{0}页即时库存", curpage));
                    // Pages are requested 50 at a time with no local item list. The service picks
                    // the content and reports Total_Page.
                    string xml = convertStockSer.ConvertInventoryPageQueryItemToXml(task, tplInfo, string.Empty, 50, curpage);

                   response = opStockService.InventoryQuery(task, stockService, xml);

                    TplInventoryQueryResponse invres = response as TplInventoryQueryResponse;

                    if (invres.IsError)
                    {
                        throw new Exception("调用第三方仓储查询即时库存服务异常！" + invres.ErrMsg + invres.SubErrMsg);
                    }

                    // Total_Page is only logged from the first response, but it is read again from
                    // every response below.
                    if (curpage == 1)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("预计执行查询{0}页即时库存", invres.Total_Page));
                    }

                    if (invres.Result == (int)ReturnResult.Success)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("查询{0}{1}页即时库存成功！", tplInfo.FtplCategory, curpage));
                        // This assumes the item list is non-null on success; a null list throws,
                        // and the catch ends paging.
                        if (invres.InventoryQueryItem.Count > 0)
                        {
                            lstInv.AddRange(invres.InventoryQueryItem);
                        }
                    }
                    else if (invres.Result == (int)ReturnResult.Error)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("查询{0}分页即时库存失败！{1}", tplInfo.FtplCategory, invres.Remark));
                    }

                    // If a response reports Total_Page as 0 or 1, the loop stops after page 1
                    // because curpage >= page. An Error result also moves on to the next page
                    // after only logging the remark.
                    page = invres.Total_Page;
                    if (curpage >= page) break;

                    curpage++;
                }
                catch (Exception exp)
                {
                    LogProxy.Logger().TPLWrite(task, tplInfo, "第三方仓储第三方仓储分页查询即时库存失败，失败原因：" + exp.Message, LogType.Error);
                    // An exception ends paging completely. Lines gathered from earlier pages are
                    // still saved below.
                    isSuccess = false;
                }
            }

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("开始保存{0}即时库存查询结果！", tplInfo.FtplCategory));
            if (lstInv.Count > 0)
            {
                TPLDAL.SaveInventoryQueryResult(tplInfo, lstInv);
            }
        }

        /// <summary>
        /// 异地调拨入库单上传（该过程包含将数据入临时表后生成BOS入库单后上传第三方仓储）
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public void TransferUpload(TaskInfo task, WebTPLInfo tplInfo, DataRow order, DataTable dtEntry)
        {
            object response = null;

            //获取接口对象
            IWebTPL orderService = SDKDispatcher.GetWebTPL(tplInfo);
            //获取转换对象
            ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
            //获取第三方仓储订单操作对象
            ITPLOrdersOperator opOrderService = orderService.GetTPLOrderOperator();
            //由DataConverter获得所对应的转换对象
            ITPLOrdersConverter convertOrderSer = convertSer.GetTPLOrdersConverter();
            // The converter asks for entry rows through this callback. Here it ignores the order
            // and entry IDs and always returns the dtEntry passed in, so the caller decides which
            // entries are uploaded.
            Func<string, string, DataTable> funcOrderEntry = (forderid, fentrys) => { return dtEntry; };
            List<TplPurchaseOrderUploadResponse> lstSuccessOrder = new List<TplPurchaseOrderUploadResponse>();
            List<TplPurchaseOrderUploadResponse> lstfailOrder = new List<TplPurchaseOrderUploadResponse>();
            string orderType = "异地调拨入库单";
            string orderDes = string.Empty;

            // One StockParaInfo describes this bill: its number, internal ID and the FEntryID of
            // every entry row. The save call receives it to tie the result to those entries.
            List<StockParaInfo> lstPara = new List<StockParaInfo>();
            StockParaInfo stockPara = new StockParaInfo();
            try
            {
                stockPara.FBillNo = order["FBillNo"].ToString(); ;
                stockPara.FInterID = order["FInterID"].ToString();
                string[] fentryIDs = new string[dtEntry.Rows.Count];
                int row = 0;
                foreach(DataRow dr in dtEntry.Rows)
                {
                    fentryIDs[row] = dr["FEntryID"].ToString();
                    row++;
                }
                stockPara.FEntryIDS = fentryIDs;
                lstPara.Add(stockPara);

                // For example, entries 1, 2 and 5 give "1,2,5". The same string is used for the
                // unsynced-item check and for the converter.
                string fentryIDStr = string.Join(",", stockPara.FEntryIDS);

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("校验{1}{0}物料是否已经同步到第三方平台", order["FBillNo"].ToString(), orderType));
                // Any entry item not yet synced to the warehouse stops the upload. All their
                // FNumber values are joined into one message and thrown, so the bill is saved as
                // failed without a remote call.
                DataTable unUploadItem = TPLDAL.GetNotExistUploadItemForTransfer(tplInfo, stockPara.FInterID, fentryIDStr);
                if (unUploadItem != null && unUploadItem.Rows.Count > 0)
                {
                    string msg = string.Empty;
                    foreach (DataRow dr in unUploadItem.Rows)
                    {
                        msg += string.Format("物料{0}未同步至第三方平台;", dr["FNumber"].ToString());
                    }
                    throw new Exception(msg);
                }

                string xml = convertOrderSer.ConvertPurchaseOrderToXml(task, tplInfo, order, string.Join(",", stockPara.FEntryIDS), 0, 0, funcOrderEntry);
                // Logging the full payload sits inside an empty catch, so a logging failure cannot
                // stop the upload.
                try
                {
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("上传[{2}]{0},报文{1}", order["FBillNo"].ToString(), xml, orderType));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("上传[{2}]{0},报文{1}", order["FBillNo"].ToString(), xml, orderType));
                }
                catch
                {
                }

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("正在执行上传[{0}]{1}", order["FBillNo"].ToString(), orderType));
                // Transfer inbound bills go through the purchase order upload call, using the
                // purchase order converter and response type.
                response = opOrderService.UploadOnPurchaseOrder(task, orderService, xml);

                TplPurchaseOrderUploadResponse webtplres = response as TplPurchaseOrderUploadResponse;
                LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("上传[{2}]{0},返回报文{1}", order["FBillNo"].ToString(), webtplres.Body, orderType));
                // IsError is turned into an exception so that the catch below records the bill as
                // failed with the error text.
                if (webtplres.IsError)
                {
                    throw new Exception(webtplres.SubErrMsg + webtplres.ErrMsg);
                }

                if (webtplres.Result == (int)ReturnResult.Success)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("上传{0}{1}成功！", order["FBillNo"].ToString(), orderType));
                    lstSuccessOrder.Add(webtplres);
                }
                else
                {
                    // A failed response without an order ID gets the bill number, so the failure
                    // can still be matched to the bill when saved. The log line appends the
                    // failure count directly after the remark.
                    if (string.IsNullOrEmpty(webtplres.Orderid))
                    {
                        webtplres.Orderid = order["FBillNo"].ToString();
                    }
                    lstfailOrder.Add(webtplres);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("上传[{0}]{2}失败 {1}！", order["FBillNo"].ToString(), webtplres.Remark + lstfailOrder.Count, orderType));
                }
                orderDes = webtplres.Remark;
            }
            catch (Exception exp)
            {
                // Failures from validation, conversion, the call or the cast end up here as a
                // built Error response keyed by the bill number and carrying the exception
                // message.
                lstfailOrder.Add(new TplPurchaseOrderUploadResponse { Orderid = order["FBillNo"].ToString(), Result = (int)ReturnResult.Error, Remark = exp.Message });
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("同步[{0}]错误，原因：{1}", order["FBillNo"].ToString(), exp.Message));
            }
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, order["FBillNo"].ToString(), string.Format("保存同步{0}[{1}]结果", orderType, order["FBillNo"].ToString()));
                // Runs after either outcome, so a bill that failed before the remote call is still
                // saved as failed along with its entry list.
                TPLDAL.SaveWebOnUploadtplTransferResult(tplInfo, lstSuccessOrder, lstfailOrder, lstPara);
        }

        /// <summary>
        /// 异地调拨入库单状态查询
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public void TransferQuery(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo, bool isTimerCheck = false)
        {
            // Only U8 is handled; every other type returns at once without logging.
            if (tplInfo.FWebtplType != TPLType.U8) return;//（奇门不支持）
            object response = null;

            //获取接口对象
            IWebTPL orderService = SDKDispatcher.GetWebTPL(tplInfo);
            //获取转换对象
            ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
            //获取第三方仓储订单操作对象
            ITPLOrdersOperator opOrderService = orderService.GetTPLOrderOperator();
            //由DataConverter获得所对应的转换对象
            ITPLOrdersConverter convertOrderSer = convertSer.GetTPLOrdersConverter();

            DataTable uploadOrders = null;
            string orderType = "异地调拨单入库";
            // The timer path reads bills waiting for a status check. Otherwise the list comes from
            // GetWaitUploadTransfer with the task passed in.
            if (isTimerCheck)
                uploadOrders = TPLDAL.GetWaitTransferQueryStatus(tplInfo);
            else
                uploadOrders = TPLDAL.GetWaitUploadTransfer(tplInfo,task);


            if (uploadOrders == null || uploadOrders.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("没有需要执行查询的{0}.", orderType));
                return;
            }

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("预计查询{0}个{1}状态", uploadOrders.Rows.Count, orderType));

            List<TplPurchaseOrderQueryResponse> lstOrderSuccess = new List<TplPurchaseOrderQueryResponse>();
            List<TplPurchaseOrderQueryResponse> lstOrderClose = new List<TplPurchaseOrderQueryResponse>();
            foreach (DataRow dr in uploadOrders.Rows)
            {
                try
                {
                    // Each bill is queried on its own. A failure for one bill is logged in the
                    // catch and the loop moves on to the next.
                    string xml = convertOrderSer.ConvertQueryPurchaseOrderToXml(task, tplInfo, dr["FBillNo"].ToString(), 0, 0);
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("正在查询{0}{1},报文：{2}", dr["FBillNo"].ToString(), orderType, xml));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("正在查询{0}{1}", dr["FBillNo"].ToString(), orderType));
                    response = opOrderService.QueryOnPurchaseOrder(task, orderService, xml);
                    var webtplres = new TplPurchaseOrderQueryResponse();
                    // A failed cast leaves webtplres null, so the Body access throws. This inner
                    // catch rethrows it with the expected response type name appended.
                    try
                    {
                        webtplres = response as TplPurchaseOrderQueryResponse;
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("正在查询{0}{1},返回报文：{2}", dr["FBillNo"].ToString(), orderType, webtplres.Body));
                    }
                    catch(Exception ex)
                    {
                        throw new Exception(ex.Message + "TplPurchaseOrderQueryResponse");
                    }
                    if (webtplres.IsError)
                    {
                        // The whole message is used as the format string, so only the order type
                        // fills a placeholder; SubErrMsg is joined before formatting.
                        throw new Exception(string.Format("调用第三方仓储查询{0}状态服务异常！" + webtplres.SubErrMsg, orderType));
                    }

                    if (webtplres.Result == (int)ReturnResult.Success)
                    {
                        // A bill counts as finished only when the service reports a close date. A
                        // success without one is neither saved nor closed, so a later query can
                        // pick it up again.
                        if (webtplres.Close_Date != null)
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("查询{0}{2}成功，状态:{1}！", dr["FBillNo"].ToString(), "还未生成入库单", orderType));

                            //物料需从平台转换
                            string barcodes = string.Empty;
                            foreach (TPLQueryPurchaseOrder detail in webtplres.DetailList)
                            {
                                // Builds a quoted, comma-separated barcode list, doubling single
                                // quotes. For example, SKUs A'1 and B give 'A''1','B' once the
                                // trailing comma is cut off below. A null SKU becomes ''.
                                barcodes += "'" + (detail.Sku_no ?? string.Empty).Replace("'", "''") + "',";
                            }
                            if (!string.IsNullOrEmpty(barcodes))
                            {
                                DataTable barCodes = TPLDAL.GetFItemIDByBarCode(barcodes.Substring(0, barcodes.Length - 1));
                                foreach (TPLQueryPurchaseOrder detail in webtplres.DetailList)
                                {
                                    // Each detail's barcode is replaced by the first matching
                                    // FItemID. Barcodes with no match keep their original value.
                                    DataRow[] drs = barCodes.Select("FBarcode='" + detail.Sku_no + "'");
                                    if (drs.Length > 0)
                                    {
                                        detail.Sku_no = drs[0]["FItemID"].ToString();//存物料的内码
                                    }
                                }
                            }

                            lstOrderSuccess.Add(webtplres);
                        }
                    }
                    else
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("查询{0}{2}失败 {1}！", dr["FBillNo"].ToString(), webtplres.Remark, orderType));
                        if (webtplres.Result == (int)ReturnResult.Error)
                        {
                            // Only Error results whose remark says the order was not found or was
                            // cancelled are queued for closing. Other failures are only logged.
                            if (webtplres.Remark.Contains("订单信息未找到") || webtplres.Remark.Contains("已取消"))
                            {
                                lstOrderClose.Add(webtplres);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("执行{0}不成功，原因：{1}", dr["FBillNo"].ToString(), exp.Message));
                }
            }
            // Both lists are saved together once all bills are done, even when both are empty.
            TPLDAL.SaveWebOnQuerytplTransferResult(tplInfo, lstOrderSuccess, task, lstOrderClose);
        }

        /// <summary>
        /// 线下销售订单上传（该过程包含将数据入临时表后生成BOS销售出库单后上传第三方仓储）
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public void StockOutUpload(TaskInfo task, WebTPLInfo tplInfo)
        {
            // Only QMT is accepted. Other types throw to the caller, unlike the query methods,
            // which return quietly.
            if (tplInfo.FWebtplType != TPLType.QMT) { throw new Exception("当前只支持第三方仓储[奇门]。"); }
            object response = null;

            //获取接口对象
            IWebTPL stockService = SDKDispatcher.GetWebTPL(tplInfo);
            //获取转换对象
            ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
            //获取第三方仓储即时库存
            ITPLStockOperator opStockService = stockService.GetTPLStockOperator();
            //由DataConverter获得所对应的转换对象
            ITPLStockConverter convertStockSer = convertSer.GetTPLStockConverter();

            // TaskPara holds bills as FInterID|entry-entry items separated by commas. For example,
            // "101|1-2,102|3" gives bill 101 with entries 1 and 2, bill 102 with entry 3, and the
            // ID list "101,102". An item without '|' makes str[1] throw out of the method before
            // anything is uploaded.
            string idstrs = task.TaskPara;

            string[] idstr = idstrs.Split(new char[] { ',' });
            List<StockParaInfo> para = new List<StockParaInfo>();
            List<string> interids = new List<string>();
            foreach (string ids in idstr)
            {

                StockParaInfo p = new StockParaInfo();
                string[] str=ids.Split(new char[]{'|'});
                string finterid=str[0];
                string fentryids= str[1];
                p.FEntryIDS = fentryids.Split(new char[] { '-' });
                p.FInterID = finterid;
                para.Add(p); 
                interids.Add(finterid);
            }
            idstrs = string.Join(",", interids);

            DataTable uploadOrders = TPLDAL.GetWaitUploadStockOut(tplInfo, idstrs);
            // A null or empty table ends the task with one log line; no results are saved and
            // progress is not updated.
            if (uploadOrders == null || uploadOrders.Rows.Count==0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("该单据不存在或已经上传！"));
                return;
            }
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("预计上传{0}个单据", uploadOrders.Rows.Count));
            List<TplStockoutUploadResponse> lstOrderSuccess = new List<TplStockoutUploadResponse>();
            List<TplStockoutUploadResponse> lstfailOrder = new List<TplStockoutUploadResponse>();
            int curRow = 0;
            string strResult=string.Empty;
            // The converter pulls entry rows through this callback, which reads them from TPLDAL
            // for the bill and entry IDs it receives.
            Func<string, string, DataTable> funcOrderEntry = (forderid, fentrys) => { return Kingdee.ECP.SQLServerDAL.TPLDAL.GetStockOutEntry(tplInfo, task, forderid, fentrys); };
            foreach (DataRow dr in uploadOrders.Rows)
            {
                try
                {
                    // The counter goes up first so that the finally block reports the row as
                    // processed even when it fails.
                    curRow++;             
                    string fbillno = dr["FBillNo"].ToString();
                    // Matches the bill to its parsed TaskPara item by FInterID. If none matches,
                    // the dereference on the next line throws and the bill is recorded as failed.
                    StockParaInfo stockPara = para.Find(a => a.FInterID == dr["FInterID"].ToString());
                    stockPara.FBillNo = fbillno;
                    string fentryIDStr = string.Join(",", stockPara.FEntryIDS);
                    //校验未同步物料
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, fbillno, string.Format("校验单据{0}物料是否已经同步到第三方平台", dr["FBillNo"].ToString()));
                    // Any entry item not yet synced stops this bill with a message listing every
                    // FNumber, and the loop goes on to the next bill.
                    DataTable unUploadItem = TPLDAL.GetNotExistUploadItemForSEOrder(tplInfo, stockPara.FInterID, fentryIDStr);
                    if (unUploadItem != null && unUploadItem.Rows.Count > 0)
                    {
                        string msg = string.Empty;
                        foreach (DataRow unRow in unUploadItem.Rows)
                        {
                            msg += string.Format("物料{0}未同步至第三方平台;", unRow["FNumber"].ToString());
                        }
                        throw new Exception(msg);
                    }
                       
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, fbillno, string.Format("正在获取{0}单据数据",dr["FBillNo"].ToString()));
                    string xml = convertStockSer.ConvertStockOutToXml(task, tplInfo, dr, string.Join(",", stockPara.FEntryIDS), 0, 0, funcOrderEntry);
                    // Payload logging failures are swallowed so they cannot block the upload.
                    try
                    {
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, fbillno, string.Format("上传单据{0},报文{1}", dr["FBillNo"].ToString(), xml));
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, fbillno, string.Format("上传单据{0},报文{1}", dr["FBillNo"].ToString(), xml));
                    }
                    catch
                    {
                    }
                    response = opStockService.UploadOnStockOutOrder(task, stockService, xml);
                    // A failed cast gives null here, and the Body access on the next line throws
                    // into the catch.
                    var webtplres = response as TplStockoutUploadResponse;
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, fbillno, string.Format("上传单据{0},返回报文{1}", dr["FBillNo"].ToString(), webtplres.Body));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, fbillno, string.Format("上传单据{0},返回报文{1}", dr["FBillNo"].ToString(), webtplres.Body));
                    if (webtplres.IsError)
                    {
                        throw new Exception(webtplres.SubErrMsg + webtplres.ErrMsg);
                    }

                    if (webtplres.Result == (int)ReturnResult.Success)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, fbillno, string.Format("上传{0}单据成功！", dr["FBillNo"].ToString()));
                        lstOrderSuccess.Add(webtplres);
                    }
                    else
                    {
                        // The fallback DeliveryCode is the bill number, so a failed response can
                        // be tied back to its bill when saved.
                        if (string.IsNullOrEmpty(webtplres.DeliveryCode))
                        {//第三方仓储返回时无单号，手工给定值
                            webtplres.DeliveryCode = dr["FBillNo"].ToString();
                        }
                        lstfailOrder.Add(webtplres);
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, fbillno, string.Format("上传{0}单据失败 {1}！", dr["FBillNo"].ToString(), webtplres.Remark + lstfailOrder.Count));
                    }
                    //推送订单如果失败，保存原因
                    strResult = webtplres.Remark;
                }
                catch (Exception exp)
                {
                    // Failures are saved as built Error responses keyed by bill number in
                    // DeliveryCode.
                    lstfailOrder.Add(new TplStockoutUploadResponse { DeliveryCode = dr["FBillNo"].ToString(), Result = (int)ReturnResult.Error, Remark = exp.Message });
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("同步{0}错误，原因：{1}", dr["FBillNo"].ToString(), exp.Message));
                }
                finally
                {
                    // Progress is written after every bill as the processed count against the
                    // total, whatever the outcome.
                    TaskDAL.SetTPLProgressStatus(task.TaskId, curRow, uploadOrders.Rows.Count, strResult);
                }
            }
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("保存同步单据结果"));
            // All results are saved once, together with the parsed TaskPara items. Progress is
            // then set to 100 with the last remark.
            TPLDAL.SaveWebOnUploadtplStockoutResult(tplInfo, lstOrderSuccess, lstfailOrder,para);
            TaskDAL.SetTPLProgressStatus(task.TaskId, 100,strResult);
        }

        /// <summary>
        /// 线下销售出库单状态查询
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public void StockOutQuery(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo, bool isTimerCheck = false)
        {
            // Only QMT is handled; other types return without logging.
            if (tplInfo.FWebtplType != TPLType.QMT) { return; }//（目前奇门暂支持）
            object response = null;

            //获取接口对象
            IWebTPL stockService = SDKDispatcher.GetWebTPL(tplInfo);
            //获取转换对象
            ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
            //获取第三方仓储即时库存
            ITPLStockOperator opStockService = stockService.GetTPLStockOperator();
            //由DataConverter获得所对应的转换对象
            ITPLStockConverter convertStockSer = convertSer.GetTPLStockConverter();

            DataTable uploadOrders = null;
            string orderType = "单据";
            if (isTimerCheck)
                uploadOrders = TPLDAL.GetWaitStockOutStatus(tplInfo);
            else
                uploadOrders = TPLDAL.GetWaitUploadStockOut(tplInfo, task.TaskPara);
            if (uploadOrders == null || uploadOrders.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("没有需要执行查询的{0}.", orderType));
                return;
            }

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("预计查询{0}个{1}状态", uploadOrders.Rows.Count, orderType));

            List<TplStockoutQueryResponse> lstOrderSuccess = new List<TplStockoutQueryResponse>();
            List<TplStockoutQueryResponse> lstOrderClose = new List<TplStockoutQueryResponse>();
            // Bills are queried one by one. An exception for one bill is logged in the catch and
            // does not stop the loop.
            foreach (DataRow dr in uploadOrders.Rows)
            {
                try
                {
                    string xml = convertStockSer.ConvertQueryStockOutToXml(task, tplInfo, dr["FBillNo"].ToString(), 0, 0);
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("正在查询{0}{1},报文:{2}", dr["FBillNo"].ToString(), orderType, xml));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("正在查询{0}{1}", dr["FBillNo"].ToString(), orderType));
                    response = opStockService.QueryOnStockOutOrder(task, stockService, xml);
                    var webtplres = new TplStockoutQueryResponse();
                    // As in TransferQuery, a failed cast surfaces as an exception naming
                    // TplStockoutQueryResponse.
                    try
                    {
                        webtplres = response as TplStockoutQueryResponse;
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("正在查询{0}{1},返回报文:{2}", dr["FBillNo"].ToString(), orderType, webtplres.Body));
                    }
                    catch(Exception ex)
                    {
                        throw new Exception(ex.Message + "TplStockoutQueryResponse");
                    }
                    
                    if (webtplres.IsError)
                    {
                        throw new Exception(string.Format("调用第三方仓储查询{0}状态服务异常！" + webtplres.SubErrMsg, orderType));
                    }

                    if (webtplres.Result == (int)ReturnResult.Success)
                    {
                        // A success counts only when the service returns a DeliveryCode. Without
                        // one it is logged as a failure and is not saved.
                        if (!string.IsNullOrEmpty(webtplres.DeliveryCode) )
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("查询{0}{2}成功，状态:{1}！", dr["FBillNo"].ToString(), "还未生成出库单", orderType));
                            if (tplInfo.FWebtplType == TPLType.QMT)
                            {
                                //物料需从平台转换
                                string barcodes = string.Empty;
                                foreach (TplStockout detail in webtplres.OrderLines)
                                {
                                    // Same barcode mapping as in TransferQuery, applied to
                                    // OrderLines: quoted list, quotes doubled, then each barcode
                                    // replaced by the first matching FItemID.
                                    barcodes += "'" + (detail.Sku_no ?? string.Empty).Replace("'", "''") + "',";
                                }
                                if (!string.IsNullOrEmpty(barcodes))
                                {
                                    DataTable barCodes = TPLDAL.GetFItemIDByBarCode(barcodes.Substring(0, barcodes.Length - 1));
                                    foreach (TplStockout detail in webtplres.OrderLines)
                                    {
                                        DataRow[] drs = barCodes.Select("FBarcode='" + detail.Sku_no + "'");
                                        if (drs.Length > 0)
                                        {
                                            detail.Sku_no = drs[0]["FItemID"].ToString();//存物料的内码
                                        }
                                    }
                                }
                            }

                            lstOrderSuccess.Add(webtplres);
                        }
                        else
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("查询{0}{2}失败 {1}！", dr["FBillNo"].ToString(), "返回信息中的出库单号(DeliveryCode)为空", orderType)); 
                        }
                    }
                    else
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("查询{0}{2}失败 {1}！", dr["FBillNo"].ToString(), webtplres.Remark, orderType));
                    }
                }
                catch (Exception exp)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, dr["FBillNo"].ToString(), string.Format("执行{0}不成功，原因：{1}", dr["FBillNo"].ToString(), exp.Message));
                }
            }
            // Only successful results are saved, and nothing is written when none came back.
            if (lstOrderSuccess.Count > 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "保存单据已出库数据！");
                TPLDAL.SaveWebOnQuerytplStockOutResult(tplInfo, lstOrderSuccess, task);
            }
        }

        /// <summary>
        /// 线下销售订单取消（若BOS中的订单已经取消了，那么取消时不会同步到第三方仓储中，需要手工处理）
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public void StockOutCancel(TaskInfo task, string orderID, WebTPLInfo tplInfo, out string msg)
        {
            // msg is the method's only output. It is cleared first, and the unsupported-type path,
            // the error path, the "1", "2" and "3" branches and the catch each set it for the
            // caller.
            msg = string.Empty;
            try
            {
                object response = null;
                //获取接口对象
                IWebTPL stockService = SDKDispatcher.GetWebTPL(tplInfo);
                //获取转换对象
                ITPLDataConverter convertSer = DataConverterManager.GetTPLDataConverter(tplInfo);
                //获取第三方仓储即时库存
                ITPLStockOperator opStockService = stockService.GetTPLStockOperator();
                //由DataConverter获得所对应的转换对象
                ITPLStockConverter convertStockSer = convertSer.GetTPLStockConverter();

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("正在执行取消线下销售订单：{0}", orderID));
                string xml = string.Empty;
                // Only QMT can build the cancel request, passing the order ID with fixed values 1
                // and 1. For other types msg explains this and nothing is sent.
                if (tplInfo.FWebtplType == TPLType.QMT)
                {
                    xml = convertStockSer.ConvertStockOutCancelToXml(task, tplInfo, orderID, 1, 1);
                }
                else
                {
                    msg = "取消线下销售订单还不支持除奇门以外的第三方仓储。";                    
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, msg);
                    return;
                }
                try
                {
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, string.Empty, string.Format("取消线下销售订单{0},报文{1}", orderID, xml));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("取消线下销售订单{0},报文{1}", orderID, xml));
                }
                catch
                {
                }
                response = opStockService.CancelOnStockOutOrder(task, stockService, xml);

                TplStockoutCancelResponse webtplres = response as TplStockoutCancelResponse;
                LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.Normal, string.Empty, string.Format("取消线下销售订单{0},返回报文{1}", orderID, webtplres.Body));
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("取消线下销售订单{0},返回报文{1}", orderID, webtplres.Body));

                // IsError is checked before Result. Here Result is compared as a string rather
                // than against ReturnResult.
                if (webtplres.IsError)
                {
                    msg = webtplres.ErrMsg + webtplres.SubErrMsg;
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("执行取消订单号为：{0}线下销售订单错误，原因：{1}", orderID, msg));
                }
                else
                {
                    // Only the "1" branch, whose message reports success, saves the response
                    // through TPLDAL. "2" and "3" only set msg, and any other value leaves it
                    // empty.
                    if (webtplres.Result == "1")
                    {                        
                        msg = webtplres.DeliveryCode + "成功：" + webtplres.Remark;
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("执行取消订单号为：{0}线下销售订单成功。{1}", orderID, msg));
                        TPLDAL.SaveWebOnCanceltplStockOutResult(tplInfo, webtplres);
                    }
                    else if (webtplres.Result == "2")
                    {
                        msg = webtplres.DeliveryCode + "失败：" + webtplres.Remark;
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("执行取消订单号为：{0}线下销售订单失败，原因：{1}", orderID, msg));
                    }
                    else if (webtplres.Result == "3")
                    {
                        msg = webtplres.DeliveryCode + "取消中-" + webtplres.Remark;
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("执行取消订单号为：{0}线下销售订单取消中-{1}", orderID, msg));
                    }
                }
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, string.Format("执行取消订单号为：{0}线下销售订单结束！", orderID));
            }
            catch (Exception exp)
            {
                // Any exception, including a failed cast that is dereferenced at the Body log,
                // ends with its message in msg instead of being thrown to the caller.
                msg = exp.Message;
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, msg);
            }
        }
    }
}
