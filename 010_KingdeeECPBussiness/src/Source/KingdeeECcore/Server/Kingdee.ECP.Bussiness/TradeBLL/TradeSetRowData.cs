/*
 * Turns downloaded online-shop trades into rows of the shared TradeDAL data set, and writes refund
 * records straight to the database as it goes. SaveMemerydatatable runs each trade in parallel
 * through SetTradeHeadRow. That method builds the order head row and, through Web2ERPOrdersEntry,
 * the entry rows; it also spreads freight and bill discount across lines and collects FIDs for
 * auto-check. IC_Trade and IC_Weborder then build the raw trade row and raw line rows. Each trade
 * is built in its own clone of the data set and merged under a lock, with duplicates removed by
 * TId. Buffered data is saved through TradeDAL when the head table passes 5000 rows or when the
 * caller runs FinalSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Manager;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TimeoutException = Kingdee.ECP.Resources.TimeoutException;
using Kingdee.ECP.SDKInterface;
using Trade = Kingdee.ECP.Model.Trade;

namespace Kingdee.ECP.Bussiness.TradeBLL
{
    /// <summary>
    /// One instance serves one shop and task. Its caches, counters, TId set and FID lists build up
    /// across every SaveMemerydatatable call until the instance is dropped.
    /// </summary>
    internal class TradeSetRowData
    {
        //来自于线程的订单下载数据
        private readonly DataSet tradeDS;
        /// <summary>
        /// Supplies the stock ID, shop ID, shop category and the auto-check switch read throughout
        /// the class.
        /// </summary>
        private readonly WebShopInfo shopInfo;
        private readonly TaskInfo task;
        /// <summary>
        /// Parsed once from shopInfo in the constructor and written into every head row and raw
        /// trade row.
        /// </summary>
        private readonly int WebShopType;
        private readonly int ShopOrderType;

        /// <summary>
        /// TIds already merged into tradeDS by this instance. A later trade with the same TId is
        /// thrown away, so the first copy to reach the merge lock wins, across batches as well as
        /// within one.
        /// </summary>
        private readonly HashSet<string> tids;
        /// <summary>
        /// When true, a trade whose status parses to the value 38194 is marked invalid and kept out
        /// of the auto-check FID list in Web2ERPOrdersEntry.
        /// </summary>
        private readonly bool isTradeSuccessDown2fpNoVerify;//交易成功订单,不生成发票
        /// <summary>
        /// Stays null unless auto-check is on both globally and for this shop. Web2ERPOrdersEntry
        /// passes it to needAutoCheck only under those same two conditions.
        /// </summary>
        private readonly DataTable autoCheckConditions;
        /// <summary>
        /// Global auto-check switch, read once. It is combined with shopInfo.FSyncCheckOrder == 1
        /// wherever it is used.
        /// </summary>
        private readonly bool bSynchCheckEnable;
        /// <summary>
        /// Profile value that picks the rule at the end of Web2ERPOrdersEntry. "1" needs every kept
        /// line to match an item, "2" needs the trade to have at least one line, and any other
        /// value accepts the trade.
        /// </summary>
        private readonly string isNoGoodsNoSave;
        /// <summary>
        /// When this is "1", gift lines are skipped both when entry rows are built and when raw
        /// line rows are built, so both loops number the kept lines the same way.
        /// </summary>
        private readonly string isDownOrderGiftInfo;//参数  赠品也要下载售后
        /// <summary>
        /// Blacklist switch. When true, trades from buyers in buyerNick are marked invalid for
        /// auto-check.
        /// </summary>
        private readonly bool isNotAllowCheckBlackListOrder;
        /// <summary>
        /// Static, so FinalSave calls from every instance in the process run one at a time.
        /// </summary>
        private static object objLockSaveData = new object();
        /// <summary>
        /// Loaded only when isNotAllowCheckBlackListOrder is true. The blacklist test checks that
        /// flag first, so the list is not read when it was never loaded.
        /// </summary>
        private List<string> buyerNick;

        /// <summary>
        /// FIDs of new trades that passed every auto-check condition. The parallel loop appends to
        /// it under lockAddFid.
        /// </summary>
        private List<int> fids;
        /// <summary>
        /// FIDs of every trade that reaches the end of Web2ERPOrdersEntry, new or existing, whether
        /// or not it is merged later.
        /// </summary>
        private List<int> allfids;
        /// <summary>
        /// FIDs of new trades only, whether or not they qualify for auto-check.
        /// </summary>
        private List<int> insertFids;

        /// <summary>
        /// Owns tradeDS and does the actual save in FinalSave. It also supplies the settings read
        /// in the constructor.
        /// </summary>
        private TradeDAL tradeDAL;
        /// <summary>
        /// When false, a cash-on-delivery trade with no known logistics company gets logistics ID
        /// 0, and its memo is not searched.
        /// </summary>
        private readonly bool isSetLogisticsByCodOrder;
        /// <summary>
        /// Logistics company cache with FItemID, FName and FNumber. It is matched by code in
        /// GetLogisticsID and by name in GetFLogisticsID.
        /// </summary>
        private readonly DataTable dtLogistics;
        /// <summary>
        /// Remark rule cache that AnalysisSellerRemarks filters by field name.
        /// </summary>
        private readonly DataTable dtRemarkConfig;
        /// <summary>
        /// Employee cache that GetFEmpID matches by name.
        /// </summary>
        private readonly DataTable dtEmp;
        /// <summary>
        /// Captures the text inside the first pair of curly braces in a seller memo. That text is
        /// compared with logistics company names.
        /// </summary>
        private readonly Regex logisticsRegex = new Regex(@"\{([^\}]+)\}");
        /// <summary>
        /// Captures the text inside the first pair of square brackets in a seller memo. That text
        /// is compared with employee names.
        /// </summary>
        private readonly Regex empRegex = new Regex(@"\[([^\]]+)\]");
        /// <summary>
        /// 用于同步【流水表】的序列
        /// </summary>
        private object lockFid = new object();
        /// <summary>
        /// 用于同步tradeDS的操作
        /// </summary>
        private object lockDS = new object();
        /// <summary>
        /// Guards fids, allfids and insertFids, which the Parallel.ForEach bodies append to at the
        /// same time.
        /// </summary>
        private object lockAddFid = new object();
        
        /// <summary>
        /// Reads every setting and lookup table up front, so the parallel per-trade code only reads
        /// fields. Failures from TradeDAL or the profile reads reach the caller. The three cache
        /// loaders catch their own errors and return an empty table instead.
        /// </summary>
        public TradeSetRowData(WebShopInfo webshopInfo, TaskInfo task)
        {
            this.shopInfo = webshopInfo;
            this.task = task;
            // tradeDS is the data set held by this TradeDAL, so rows merged into tradeDS are the
            // ones SaveData later sees through tradeDAL.TradeDataset.
            this.tradeDAL = new TradeDAL(webshopInfo); 
            this.tradeDS = tradeDAL.TradeDataset; 

            fids = new List<int>();
            allfids = new List<int>();
            insertFids = new List<int>();
            tids = new HashSet<string>();


            // Convert.ToInt32 throws if the shop's type text is not a number, which stops the
            // instance from being created.
            this.WebShopType = Convert.ToInt32(shopInfo.WebShopType);
            this.ShopOrderType = Convert.ToInt32(shopInfo.ShopOrderType);
            isNoGoodsNoSave = TaoBaoDAL.GetValueFromSystemProfile("EC", "isNoGoodsNoSave");
            isDownOrderGiftInfo = TaoBaoDAL.GetValueFromSystemProfile("EC", "DownOrderGiftInfo");
            isNotAllowCheckBlackListOrder = tradeDAL.GetCheckBlackListOrderPara();
            isTradeSuccessDown2fpNoVerify = tradeDAL.CheckTradeSuccessDown2fpNoVerify();
            //是否启用自动审核
            bSynchCheckEnable = tradeDAL.isSynchCheckEnable();
            // Auto-check conditions are loaded only when both the global switch and the shop
            // switch are on. Otherwise autoCheckConditions stays null.
            if (bSynchCheckEnable && shopInfo.FSyncCheckOrder == 1)
            {
                autoCheckConditions = tradeDAL.getAutoCheckProfile();
            }
            // The buyer list is loaded only when the blacklist switch is on, so buyerNick is null
            // otherwise.
            if (this.isNotAllowCheckBlackListOrder)
            {
                this.buyerNick = this.tradeDAL.GetBuyerNick();
            }
            this.isSetLogisticsByCodOrder = TaoBaoDAL.GetBoolParamter("SetLogisticsWhenCODOrder");
            // These three caches are filled once per instance. Later changes to logistics, remark
            // rules or employees are not seen until a new instance is made.
            this.dtLogistics = this.GetLogistics(); //获取物流公司资料缓存
            this.dtRemarkConfig = this.GetRemarksConfig(); //获取备注配置资料缓存
            this.dtEmp = this.GetEmpData(); //获取员工资料缓存
        }

        /// <summary>
        /// Running total of head rows handed to SaveData. It changes only inside FinalSave, under
        /// the static lock.
        /// </summary>
        private int saveNum = 0;
        /// <summary>
        /// 已经保存成功的行数
        /// </summary>
        public int GetSaveNum
        {
            // Read without a lock, so a value read while another thread is inside FinalSave may
            // not yet include that save.
            get { return saveNum; }
        }

        /// <summary>
        /// 取消自动审核的FID
        /// 2016.9.8 当sql where in 条件过多时，导致sql查询执行变慢
        /// </summary>
        public List<int> Fids
        {
            // Returns the live list, not a copy, and it keeps growing with each batch.
            get { return fids; }
        }
        /// <summary>
        /// 新插入的记录
        /// </summary>
        public List<int> AllFids
        { get { return allfids; } }

        /// <summary>
        /// 插入新单且需自动审核的订单FID
        /// 2016.9.8 当sql where in 条件过多时，导致sql查询执行变慢
        /// </summary>
        public List<int> InsertFids
        {
            // Returns the live list of FIDs of new trades, in the order the parallel loop reached
            // them, not the input order.
            get { return insertFids; }
        }

        /// <summary>
        /// Next FID to give a new trade. It is reset from the database at the start of each batch
        /// that has new trades, and moved on under lockFid.
        /// </summary>
        private int iFID = 0;

        /// <summary>
        /// 将Trade订单放入到TradeDataset内存表中
        /// </summary>
        /// <param name="tradeList"></param>
        public void SaveMemerydatatable(IEnumerable<Trade> tradeList)
        {
            // Counts the new trades so that many FIDs can be reserved before the parallel loop
            // starts. A batch with no new trades leaves iFID as it was.
            int newItemsNum = tradeList.Count(item => item.IsNewInsert == true);
            // For example, if the returned value is 1000 and three trades are new, they get FIDs
            // 1000, 1001 and 1002, and order IDs WD1000 to WD1002, in whatever order the parallel
            // loop reaches them.
            if (newItemsNum > 0) iFID = DownLoadDAL.GetMaxWeb2ERPOrderFID(newItemsNum);
            Parallel.ForEach(tradeList, Trade =>
            {
                // Each trade is built in an empty clone with the same schema, so the parallel
                // bodies never write to tradeDS while building.
                DataSet ds = tradeDS.Clone();

                // Returns false when Web2ERPOrdersEntry rejects the trade. IC_Trade is then
                // skipped and Tables[0] of the clone stays empty.
                bool isVlid = this.SetTradeHeadRow(ds, Trade);

                if (isVlid)
                {
                    this.IC_Trade(ds, Trade);
                }

                // Only the merge is serialized; building the rows runs in parallel. An exception
                // thrown by a trade's body reaches the caller from Parallel.ForEach as an
                // AggregateException.
                lock (lockDS)
                {
                    // The duplicate check runs after the trade is built. FIDs added and refund SQL
                    // run inside Web2ERPOrdersEntry therefore stay in place even for a trade
                    // dropped here.
                    if (tids.Contains(Trade.TId))
                    {
                        return;
                    }
                    // An empty Tables[0] marks a rejected trade, and nothing from its clone is
                    // merged.
                    if (ds.Tables[0].Rows.Count < 1)
                    {
                        return;
                    }
                    // Rows are copied by ItemArray because a DataRow belongs to one table and
                    // cannot be added to another table directly.
                    tradeDS.Tables[0].Rows.Add(ds.Tables[0].Rows[0].ItemArray);
                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        tradeDS.Tables[1].Rows.Add(row.ItemArray);
                    }

                    // Tables[2] gets exactly one head row for each merged trade, so its row count
                    // is the number of buffered trades.
                    tradeDS.Tables[2].Rows.Add(ds.Tables[2].Rows[0].ItemArray);
                    foreach (DataRow row in ds.Tables[3].Rows)
                    {
                        tradeDS.Tables[3].Rows.Add(row.ItemArray);
                    }
                    tids.Add(Trade.TId);
                }
            });
            try
            {
                // Saves once more than 5000 head rows are buffered. Smaller buffers wait for the
                // caller's own FinalSave. A failed save is logged as a warning and not rethrown.
                if (tradeDAL.TradeDataset.Tables[2].Rows.Count > 5000)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.INFO, string.Empty,
                        "开始数据保存:" + tradeDAL.TradeDataset.Tables[2].Rows.Count);

                    this.FinalSave();
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.INFO, string.Empty, "完成数据保存");
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.WARN, string.Empty, "数据保存出错：" + ex.Message);
            }

        }

        /// <summary>
        /// Counts the head rows before calling SaveData and adds them to saveNum whatever SaveData
        /// returns. The static lock keeps the count and the save together across instances.
        /// </summary>
        public bool FinalSave()
        {
            bool result = false;
            int tmpRows = 0;
            lock (objLockSaveData)
            {
                tmpRows = tradeDAL.TradeDataset.Tables[2].Rows.Count;
                result = tradeDAL.SaveData();
                saveNum += tmpRows;
            }
            return result;
        }

        /// <summary>
        /// 新单插入到IC_Web2ERPOrder表中
        /// </summary>
        /// <param name="ds">需要保存的数据源</param>
        /// <param name="trade"></param>
        /// <returns></returns>
        private bool SetTradeHeadRow(DataSet ds, Trade trade)
        {
            // strOrderID stays empty for an existing trade, so its head row and entry rows carry
            // an empty order ID.
            string strOrderID = string.Empty;
            //订单原始金额
            double dAmount = DownLoadDAL.GetTradeAmount(trade);
            //订单折扣金额
            double dDiscountFee = DownLoadDAL.GetTradeDiscountFee(trade);
            // A missing post fee becomes 0 here; the same value is written to the freight column
            // below.
            double dPostFee = Convert.ToDouble(DownLoadDAL.parser.NullColumnDouble(trade.PostFee));

            // A local with the same name as the field. For a new trade it takes the field's
            // current value while the field moves one step on, under lockFid, so two parallel
            // trades never get the same FID. An existing trade reuses its stored Id.
            int iFID = 0;
            if (trade.IsNewInsert)
            {
                lock (lockFid)
                {
                    iFID = this.iFID++;
                    //线上流水号
                    strOrderID = "WD" + iFID.ToString();
                }
            }
            else
            {
                iFID = trade.Id;
            }
            // The row is filled by position: each value goes to the next column index. The order
            // must match the column order of Tables[2] exactly, and adding or removing one line
            // shifts every later column.
            DataRow row = ds.Tables[2].NewRow();

            int i = 0;
            row[i++] = WebShopType;//--来源平台类型
            row[i++] = trade.WebShopFID;//--客户执行的仓库FID
            row[i++] = trade.WebshopID; //--客户的店铺ID
            row[i++] = iFID;//--sc的FID
            row[i++] = (int)TransActionState.SalesOrder; //--为订单类型 销售订单
            row[i++] = DownLoadDAL.parser.NullDateValueDbVal(trade.CreatedTime); //--创建时间
            row[i++] = trade.TId;//--TID
            row[i++] = strOrderID;//--订单流水号
            row[i++] = ShopOrderType;//--订单类型 0为单品 1为赠品, 并行订阅
            row[i++] = dAmount; //--实收金额..原始订单金额
            row[i++] = trade.BuyerNick; //--买家账号
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.Buyername); //--买家姓名
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.ReceiverName); //--收件人姓名
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.ReceiverPhone); //--联系电话
            row[i++] = trade.ReceiverZip;//--邮政编码
            row[i++] = trade.ReceiverAddress;//--地址
            // Tries the platform's company code first, then the memo rules, then a braced name in
            // the memo. See GetLogisticsID.
            row[i++] = GetLogisticsID(trade.IsCod, trade.LogisticsCompany, trade.Seller_Memo);//--物流类型
            row[i++] = String.Empty;//--送货方式
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.InvoiceNo);//--运单号
            row[i++] = 0;//--收款状态
            row[i++] = 0;//--发货状态
            row[i++] = dPostFee;//--物流费
            row[i++] = String.Empty; //--发货备注
            row[i++] = 0;//--导入状态
            // Enum.Parse throws for a status name that is not a TransActionState member, and this
            // method does not catch it.
            row[i++] = Convert.ToInt32(Enum.Parse(typeof(TransActionState), trade.Status)); //--单据状态
            row[i++] = string.Empty;//--最后操作人
            row[i++] = Convert.ToInt32(trade.IsBuyerRate);//--是否评价
            row[i++] = 1;//--是否阅读
            row[i++] = 0;//--同步状态
            row[i++] = 0; //--是否新客户
            row[i++] = string.Empty;//--业务员
            row[i++] = 0; //--是不是商城[默认0，移出去]
            row[i++] = 0; //定时订阅
            // Gives 1 when any configured invoice marker appears in the seller memo, and 0
            // otherwise.
            row[i++] = AnalysisSellerRemarks<int>("FInvoiceStatus", trade.Seller_Memo);//--发票状态
            row[i++] = 0;//加收金额
            row[i++] = 0;//积分
            row[i++] = 0;//客户差价
            row[i++] = 0;//--打印次数
            row[i++] = string.Empty;//是否回写标准价
            row[i++] = trade.TradeMemo; //--备注
            row[i++] = string.Empty;//--业务提示
            row[i++] = System.DateTime.Now;//--开架售日期,暂时用此栏位保存到最新提交时间，给售后自动审核用，回写下载的时候这个字段
            row[i++] = System.DBNull.Value;//--移动终端
            row[i++] = string.Empty;//--线上下单时的留言
            row[i++] = shopInfo.StockID;//--订单默认发货仓库
            // A missing flag becomes 0 and is then looked up in the memo rules. If the rules also
            // give 0 and the platform sent no flag, 1 is stored. An explicit flag of 0 with no
            // memo match stays 0, and any nonzero platform flag is stored as is.
            int sellerflag = trade.SellerFlag == null ? 0 : trade.SellerFlag.Value;
            if (sellerflag == 0)
            {
                sellerflag = AnalysisSellerRemarks<int>("FOrderFlag", trade.Seller_Memo);
                if (sellerflag == 0 && trade.SellerFlag == null)
                {
                    sellerflag = 1;
                }
            }
            row[i++] = sellerflag;
            row[i++] = 0;//是否网上分销订单
            row[i++] = 0;//订单业务类型
            row[i++] = 0;//是否拆单生成订单
            row[i++] = DBNull.Value;//签收时间 
            AreaInfo areaInfo = new AreaInfo
            {
                Country = DownLoadDAL.parser.NullColumnString(trade.ReceiverCountry),
                Province = DownLoadDAL.parser.NullColumnString(trade.ReceiverState),
                City = DownLoadDAL.parser.NullColumnString(trade.ReceiverCity),
                District = DownLoadDAL.parser.NullColumnString(trade.ReceiverDistrict),
                ZipCode = DownLoadDAL.parser.NullColumnString(trade.ReceiverZip)
            };
            // An empty country gets the default before lookup. The AreaInfo returned by
            // DataBuffer.GetIdByName then supplies the four region columns.
            areaInfo.Country = string.IsNullOrEmpty(areaInfo.Country) ? "中国" : areaInfo.Country;
            areaInfo = DataBuffer.GetIdByName(areaInfo);
            row[i++] = areaInfo.Country;//实际行政区域
            row[i++] = areaInfo.Province;//实际行政区域
            row[i++] = areaInfo.City;//实际行政区域
            row[i++] = areaInfo.District;//实际行政区域
            row[i++] = DownLoadDAL.parser.NullDateValueDbVal(trade.CreatedTime);//下单时间 
            row[i++] = DownLoadDAL.parser.NullDateValueDbVal(trade.EndTime);//成交时间
            row[i++] = DownLoadDAL.parser.NullDateValueDbVal(trade.PayTime);//客户支付时间
            row[i++] = 0;//清空发件人信息
            row[i++] = 0;//清空发件人信息
            row[i++] = trade.ReceiverMobile;//送货方式[临时存放收件人手机号码]
            row[i++] = string.Empty;//火速送
            // The shipping type name is upper-cased and parsed into the ShippingType enum. A null
            // or empty value writes 38125, and a name that is not in the enum makes Enum.Parse
            // throw.
            row[i++] = trade.ShippingType != null && !String.IsNullOrEmpty(trade.ShippingType) ?
                Convert.ToInt32(Enum.Parse(typeof(ShippingType), trade.ShippingType.ToUpper())) : 38125;//获取淘宝物流服务类型
            row[i++] = DownLoadDAL.parser.NullDateValueDbVal(trade.ModifyTime);//更新时间 
            row[i++] = DownLoadDAL.parser.NullColumnDouble(trade.BuyerCodFee);//货到付款 
            row[i++] = 0;
            row[i++] = 0;//线上获取订单状态
            row[i++] = 0;//原始状态
            row[i++] = string.Empty;//修改人
            row[i++] = string.Empty;//淘宝用户确认收货时间
            row[i++] = string.Empty;
            row[i++] = 0;//是否礼物
            // The buyer message is cut to its first 500 characters. Entry rows and the raw trade
            // row follow the same rule.
            if (string.IsNullOrEmpty(trade.Buyer_message))//--买家备注[drow["buyer_message"]为空赋值""]
                row[i++] = "";
            else
                row[i++] = trade.Buyer_message.Length > 500 ? trade.Buyer_message.Substring(0, 500) : trade.Buyer_message;
            row[i++] = trade.Seller_Memo;//--卖家备注
            row[i++] = string.Empty;//--对账编号
            row[i++] = string.Empty;//-对账商品数量
            row[i++] = 2;//WMS调拨单明细下载状态
            row[i++] = dDiscountFee;//订单折扣金额
            row[i++] = 0;//KMS订单状态
            row[i++] = DownLoadDAL.parser.NullDateValueDbVal(trade.ConsignTime);//发货时间
            row[i++] = string.Empty;//新增HK发票信息
            row[i++] = 0; //小数下载折扣方案
            row[i++] = string.Empty;//发票联系人
            row[i++] = 0;//满足条件处理策略
            row[i++] = 0;
            row[i++] = 16394;//配置套件规则
            row[i++] = DBNull.Value;//线上订单填写时间
            row[i++] = 0;//物流状态
            row[i++] = DBNull.Value;//物流报送时间
            row[i++] = 0;//淘宝交易来源
            row[i++] = 0;//退货明细标记，1：退货退款，2：维修退货退款
            row[i++] = trade.BuyerEmail;
            row[i++] = DBNull.Value; //极速订单金额
            row[i++] = 0;//线上关闭
            row[i++] = 0;//关闭原因
            row[i++] = DownLoadDAL.parser.NullColumnDouble(trade.DiscountFee);//折扣金额
            // Employee ID comes from the memo rules first, then from a bracketed name. It is 0
            // when neither matches.
            row[i++] = GetEmpID(trade.Seller_Memo);//员工ID  20170505 增加更新员工ID
            row[i++] = 0;//推广渠道FID
            // Convert.ToDecimal turns a null payment into 0.
            row[i++] = Convert.ToDecimal(trade.ReceivedPayment);//实收金额（支付宝实收）
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.InvoiceName);//发票名称 20170905
            row[i++] = trade.TradeFrom;//下单来源 1PC 2无线pc 3手机  20170905
            row[i++] = trade.IsCod;//是否货到付款 20170905
            row[i++] = trade.IsUpdateAmount;//是否修改过价格 20170905
            row[i++] = trade.IsNewInsert;//是否新插入   //为实现分布式下载重构设计 20180211
            row[i++] = trade.BuyerPayMode;//为实现分布式下载重构设计A-已付款，0-未付款
            row[i++] = trade.SendID;// 是物流公司给淘宝的物流编码用于查询物流（如 申通物流是：5000361601742） //为实现分布式下载重构设计
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.Is_jzservice_order);//为实现分布式下载重构设计
            // An empty currency and "CNY" both become "RMB"; any other code is kept.
            row[i++] = string.IsNullOrEmpty(trade.PaymentCurrency) ? "RMB" : (trade.PaymentCurrency == "CNY" ? "RMB" : trade.PaymentCurrency);//货币
            row[i++] = DownLoadDAL.parser.NullColumnString(trade.DeliveryTime);//为实现分布式下载重构设计
            // Entry rows are built before the head row is added. The head row is added only when
            // Web2ERPOrdersEntry returns true, so a rejected trade leaves its clone's Tables[2]
            // empty.
            bool hasEntryRow = Web2ERPOrdersEntry(ds.Tables[3], trade, iFID, strOrderID, dDiscountFee);
            if (hasEntryRow)
            {
                ds.Tables[2].Rows.Add(row);
            }


            return hasEntryRow;
        }

        /// <summary>
        /// 保存订单分录信息
        /// </summary>
        /// <param name="orderDT"></param>
        /// <param name="trade"></param>
        /// <param name="iFID"></param>
        /// <param name="strOrderID"></param>
        /// <param name="dDiscountFee"></param>
        /// <returns></returns>
        private bool Web2ERPOrdersEntry(DataTable orderDT, Trade trade, int iFID, string strOrderID, double dDiscountFee)
        {
            // index is the SEQ written to entry rows and keeps counting across all unboxed rows of
            // the trade. orderIndex counts only the lines that are not skipped as gifts.
            int index = 1;
            int orderIndex = 0;
            int tmpindex = 0;
            int matchedNum = 0;


            #region 处理整单和差价金额平摊
            //整单退款标记
            bool isRequiredSingleRefound = false;
            bool isValidate = true;
            //明细是否已关闭
            bool isOrderClosed = false;
            // Counts every line, including gifts that are skipped below.
            int totalNum = trade.orders.Count;//订单总行数

            int EffectNum = 0;
            decimal postFeecontain = 0;
            // Starts as the platform total. It is replaced by the sum of line amounts only in the
            // multi-line case with a positive fee below.
            double? totalFee = trade.TotalFee;
            decimal billBillDiscountFeeContain=0;
            decimal billPostFee = 0;
            decimal billDiscountFee = 0;
            decimal maxBillTotalPrice = 0;
           
            // maxPostFeeIndex and maxBillDiscountFeeIndex are sums of the rounded per-line shares.
            // billPostFee and billDiscountFee are what rounding leaves over.
            decimal maxPostFeeIndex = 0; //各行平摊运费合计
            decimal maxBillDiscountFeeIndex = 0;//各行平摊订单优惠合计
            // Set once a line has taken the leftover amounts, so no second line takes them.
            bool isaddlast = false;


            //订单是否已经退款
            bool isTradeClosed = Convert.ToInt32(Enum.Parse(typeof(TransActionState), trade.Status)) == 38194;
            #region 生成分录
            // A line amount here is quantity times price, minus line discount, plus adjust fee,
            // with nulls counted as 0. maxBillTotalPrice stays 0 when neither fee is positive.
            if (totalNum > 1 && (trade.PostFee > 0 || trade.DiscountFee > 0))
            {
                maxBillTotalPrice = System.Convert.ToDecimal(trade.orders.Max(or => (or.Num ?? 0) * (or.Price ?? 0) - (or.DiscountFee ?? 0) + (or.AdjustFee ?? 0)));
                totalFee = trade.orders.Sum(or => (or.Num ?? 0) * (or.Price ?? 0) - (or.DiscountFee ?? 0) + (or.AdjustFee ?? 0));
            }
            //平摊物流费
            if (totalNum > 1 && totalFee != 0 && trade.PostFee > 0)
            {
                // Each line's freight share is PostFee times line amount divided by totalFee,
                // rounded to two places by formatting. For example, PostFee 10 over three lines of
                // amount 1 gives 3.33 each, a sum of 9.99 and a leftover of 0.01.
                maxPostFeeIndex = trade.orders.Sum(or => Convert.ToDecimal(Convert.ToDecimal(trade.PostFee * ((or.Num ?? 0) * (or.Price ?? 0) - (or.DiscountFee ?? 0) + (or.AdjustFee ?? 0)) / totalFee).ToString("0.00")));
                billPostFee = Convert.ToDecimal(trade.PostFee) - maxPostFeeIndex;
            }

            //平摊订单优惠金额
            if (totalNum > 1 && totalFee != 0 && trade.DiscountFee > 0)
            {
                // Same split for the bill discount. For example, DiscountFee 5 over lines of 2 and
                // 1 gives 3.33 and 1.67, which sum to 5.00 and leave nothing over.
                maxBillDiscountFeeIndex = trade.orders.Sum(or => Convert.ToDecimal(Convert.ToDecimal(trade.DiscountFee * ((or.Num ?? 0) * (or.Price ?? 0) - (or.DiscountFee ?? 0) + (or.AdjustFee ?? 0)) / totalFee).ToString("0.00")));
                billDiscountFee = Convert.ToDecimal(trade.DiscountFee) - maxBillDiscountFeeIndex;
            }

            //获取最后一行实收金额大于0的行号
            foreach (WebOrder tkOrder in trade.orders)
            {
                // EffectNum ends as the 1-based position, counting all lines including gifts, of
                // the last line whose price times quantity minus discount and adjust fee is
                // positive. It is 0 when no line is positive. tmpindex ends equal to the total
                // line count.
                tmpindex = tmpindex + 1;
                if (System.Convert.ToDecimal(tkOrder.Price) * System.Convert.ToDecimal(tkOrder.Num) - (Convert.ToDecimal(tkOrder.DiscountFee ?? 0) + Convert.ToDecimal(tkOrder.AdjustFee ?? 0)) > 0)
                {
                    EffectNum = tmpindex;
                }
            }
            foreach (WebOrder tkOrder in trade.orders)
            {
                // Gift lines are skipped only when the profile value is exactly "1". They then get
                // no Index and no entry row.
                if (tkOrder.IsGift == true && !String.IsNullOrEmpty(isDownOrderGiftInfo) && isDownOrderGiftInfo == "1")
                {
                    continue;
                }
                tkOrder.Index = ++orderIndex;

                //添加分录
                WebSaleOrderEntry webOrderEntry = DownLoadDAL.ConvertToWebSaleOrderEntry(
                    task,
                    shopInfo,
                    trade,
                    tkOrder,
                    iFID,
                    strOrderID,
                    Convert.ToDecimal(totalFee),
                    Convert.ToDecimal(dDiscountFee),
                    this.tradeDAL);
                // Counts lines whose converted entry found an item ID above 0. The no-goods rule
                // compares this count with orderIndex.
                if (webOrderEntry.FItemID > 0)
                {
                    matchedNum++;
                }

                //平摊差价 除了一行以外的分录差价金额都直接传到递延收入中，保证分录的差价和TID中的差价一致
                if (totalNum > 1 && isaddlast == false && webOrderEntry.FAfterDiscountAmount == maxBillTotalPrice)
                {
                    webOrderEntry.FBuyerFreight = webOrderEntry.FBuyerFreight + billPostFee;
                    webOrderEntry.FEntryBillDiscountFee = webOrderEntry.FEntryBillDiscountFee + billDiscountFee;
                    billBillDiscountFeeContain += webOrderEntry.FEntryBillDiscountFee;
                    postFeecontain += webOrderEntry.FBuyerFreight;
                    isaddlast = true;
                }
                //如果是单行订单或总金额为0，运费和订单折扣全部放到这一行
                else if (totalNum == 1 || totalFee == 0)
                {
                    webOrderEntry.FBuyerFreight = Convert.ToDecimal(trade.PostFee);
                    webOrderEntry.FEntryBillDiscountFee = Convert.ToDecimal(trade.DiscountFee);
                    isaddlast = true;
                }
                else
                {
                    // Other lines add to the running sums. The line at EffectNum instead takes the
                    // trade totals minus what has been summed so far, so the lines add up to the
                    // trade values.
                    if (EffectNum != orderIndex)
                    {
                        billBillDiscountFeeContain += webOrderEntry.FEntryBillDiscountFee;
                        postFeecontain += webOrderEntry.FBuyerFreight;
                    }
                    else
                    {
                        webOrderEntry.FEntryBillDiscountFee = Convert.ToDecimal(trade.DiscountFee) - billBillDiscountFeeContain;
                        webOrderEntry.FBuyerFreight = Convert.ToDecimal(trade.PostFee) - postFeecontain;
                    }
                }

                // When no line has a positive amount, every line before the last adds an even
                // share, rounded to two places, to the running sums, and the last line takes the
                // rest. For example, freight 10 over three lines sums 3.33 and 3.33, and the last
                // line gets 3.34.
                if (EffectNum == 0)
                {
                    if (tmpindex != orderIndex)
                    {
                        billBillDiscountFeeContain += Convert.ToDecimal((Convert.ToDecimal(trade.DiscountFee) / tmpindex).ToString("0.00"));
                        postFeecontain += Convert.ToDecimal((Convert.ToDecimal(trade.PostFee) / tmpindex).ToString("0.00"));
                    }
                    else
                    {
                        webOrderEntry.FEntryBillDiscountFee = Convert.ToDecimal(trade.DiscountFee) - billBillDiscountFeeContain;
                        webOrderEntry.FBuyerFreight = Convert.ToDecimal(trade.PostFee) - postFeecontain;
                    }
                    
                }

                #region 售后状态处理

                // A refund status above 0 on any line keeps the whole trade out of auto-check. A
                // line with status TRADE_CLOSED does the same through isOrderClosed.
                if (webOrderEntry.FRefundStatus > 0)
                {
                    isRequiredSingleRefound = true;
                }

                if (tkOrder.Status == "TRADE_CLOSED")
                {
                    isOrderClosed = true;
                }

                // One entry may become several rows. The flag passed is true for trades that are
                // not new.
                List<WebSaleOrderEntry> orders = tradeDAL.UnboxWebSaleOrderEntry(webOrderEntry, !(trade.IsNewInsert));
                
                foreach (var order in orders)
                {
                    // The row is attached before it is filled. Columns are filled by position and
                    // must match the column order of Tables[3].
                    DataRow newRow = orderDT.NewRow();
                    orderDT.Rows.Add(newRow);
                    int num = 0;

                    newRow[num++] = iFID; //--ERP流水的FID
                    newRow[num++] = index++; //--SEQ
                    newRow[num++] = trade.TId;//--TID号
                    newRow[num++] = strOrderID;//--ERP订单流水号
                    newRow[num++] = order.FItemID; //--明细中的FItemID
                    newRow[num++] = order.FUnitID; //--单位
                    newRow[num++] = order.FQuantity; //--数量
                    newRow[num++] = DownLoadDAL.parser.NullColumnDouble(order.FPrice);//--单价
                    newRow[num++] = order.FAmount;//--实收金额（备注!)填写
                    newRow[num++] = 0; //--赠送
                    if (string.IsNullOrEmpty(trade.Buyer_message))//--买家给验货员的留言[drow["buyer_message"]为空赋值""]
                        newRow[num++] = "";
                    else
                        newRow[num++] = trade.Buyer_message.Length > 500 ? trade.Buyer_message.Substring(0, 500) : trade.Buyer_message;
                    newRow[num++] = trade.Seller_Memo;//--卖家给验货员的备忘录
                    newRow[num++] = tkOrder.Status;//--交易状态
                    newRow[num++] = 0;//--商品总优惠，暂时为0   没有可以设置为0
                    newRow[num++] = 0;//--实付金额
                    newRow[num++] = DownLoadDAL.parser.NullDateValueDbVal(tkOrder.CreatedTime);//--创建时间;
                    newRow[num++] = System.DBNull.Value;//--付款时间
                    newRow[num++] = tkOrder.IsBuyerRate.ToString();//--是否已评价
                    newRow[num++] = String.Empty;//--评价日期
                    newRow[num++] = tkOrder.IsSellerRate.ToString();//--是否已给买家评价
                    newRow[num++] = String.Empty;//--给买家评价日期 
                    newRow[num++] = tkOrder.OID.ToString();//--Order ID号
                    newRow[num++] = 0;//--是否已赠送
                    newRow[num++] = order.FRefundStatus;//--退款状态
                    newRow[num++] = order.FRefundID;//--退款单号
                    newRow[num++] = order.FRefusedQuantity;//--拒收数量
                    newRow[num++] = DownLoadDAL.parser.NullDateValueDbVal(order.FRefuseddate); //--拒收日期
                    newRow[num++] = shopInfo.StockID; //--发货仓库
                    newRow[num++] = order.FBackMan;//--退回人员
                    newRow[num++] = tkOrder.NumIId.ToString();//--商品ID：1010
                    // A missing SKU ID is stored as "0", the same as in the raw line rows.
                    newRow[num++] = string.IsNullOrEmpty(tkOrder.SkuId) ? "0" : tkOrder.SkuId;                //--SKU  ：0101
                    newRow[num++] = 0;//--IsMustMatch是否匹配
                    newRow[num++] = 0;//--UOMQTY,--基本单位数量
                    newRow[num++] = order.FDiscountFee;//--每行的折扣金额   订单形成后需要回头更新TID的折扣金额
                    newRow[num++] = order.FIsProductMeal;//--系统码商品,--套件主料品标识  是否是套件
                    newRow[num++] = tkOrder.MealId;//--套件ID配置码
                    newRow[num++] = tkOrder.ItemMealName;//--配置套件名称
                    newRow[num++] = order.FRefuseRem;//--拒收说明
                    newRow[num++] = String.Empty;//--系统用硬保存标识
                    newRow[num++] = order.FSaleStatus;//--KIS的订单状态  按照系统参数，从关闭移到已关闭，并且发生拒收，这里不为空。
                    newRow[num++] = System.DBNull.Value;//--KIS的开架售日期 放窑口状态
                    newRow[num++] = String.Empty;//--KIS的顾客属性
                    newRow[num++] = Convert.ToInt32(tkOrder.IsBuyerRate);//--KIS套装拆分标记
                    newRow[num++] = order.FCheckedQuantity;// --验货数量
                    newRow[num++] = order.FBuyerFreight; //--分摊的运费
                    newRow[num++] = order.FRefundAmount;//--退款金额
                    newRow[num++] = order.FAfterDiscountAmount;//--实际优惠金额
                    newRow[num++] = order.FAttrCode ?? 0;
                    newRow[num++] = string.IsNullOrEmpty(order.FBarCode) ? "" : order.FBarCode;
                    newRow[num++] = order.FPackagedGoods;
                    newRow[num++] = order.FPackagedGoodsFIndex;
                    newRow[num++] = DownLoadDAL.parser.NullDateValueDbVal(order.FRefundModify);
                    newRow[num++] = order.FRefundStatusDetails;
                    // The item code comes from OuterIID when there is no SKU or the SKU ID is "0",
                    // and from OuterSkuId otherwise.
                    newRow[num++] = (string.IsNullOrEmpty(tkOrder.SkuId) || tkOrder.SkuId == "0") ? tkOrder.OuterIID : tkOrder.OuterSkuId;//物料编码
                    newRow[num++] = tkOrder.Title;//宝贝名称
                    newRow[num++] = tkOrder.OrderFrom;//下单来源 网页 ios android wap 等  20170927新增加的
                    newRow[num++] = trade.Is_jzservice_order;
                    newRow[num++] = order.FEntryBillDiscountFee;//每一行的订单折扣
                    newRow[num++] = tkOrder.IsShShip ?? false;//是否生成送货单
                    newRow[num++] = tkOrder.Shipper ?? "";//物流公司
                    newRow[num++] = tkOrder.StoreCode ?? "";//排期单ID




                    #region 退款单信息
                    // Refund SQL runs against the database at once for each unboxed row whose
                    // entry carries a refund. It does not go through tradeDS, so it takes effect
                    // even if the trade is later dropped.
                    if (webOrderEntry.RefundObj != null)
                    {
                        Refund refund = (Refund)webOrderEntry.RefundObj;
                        SaveRefundInfo(this.task, refund, shopInfo, trade, order, strOrderID);
                    }
                    #endregion

                }
                #endregion

            }
            #endregion

            // The flag is checked first, because buyerNick is loaded only when that flag is set.
            if (isNotAllowCheckBlackListOrder && buyerNick.Contains(trade.BuyerNick))
            {
                isValidate = false;
            }

            #endregion
            if (isTradeSuccessDown2fpNoVerify)
            {
                if (isTradeClosed)
                {
                    isValidate = false;
                }
            }
            //将有效单据插入到待自动审核的FID中
            #region 生成自动审核FID集合
            if (!isRequiredSingleRefound
                && "TRADE_SELLER_CONSIGNED_PART" != trade.Status
                && "TRADE_CLOSED" != trade.Status && trade.IsNewInsert)
            {
                if (isValidate && !isOrderClosed && bSynchCheckEnable && shopInfo.FSyncCheckOrder == 1 && needAutoCheck(trade, autoCheckConditions) == true)
                {
                    lock (lockAddFid)
                    {
                        fids.Add(iFID);
                    }
                }
            }
            #endregion
            #region 记录所有的FID
            // Every trade that reaches this point is recorded. For an existing trade, iFID already
            // equals trade.Id, so both branches store that trade's FID.
            lock (lockAddFid)
            {
                if (trade.IsNewInsert)
                {
                    allfids.Add(iFID);
                }
                else
                {
                    allfids.Add(trade.Id);
                }
            }
            #endregion
            #region 记录新Insert的FID
            lock (lockAddFid)
            {
                if (trade.IsNewInsert)
                {
                    insertFids.Add(iFID);
                }
            }
            #endregion

            // For example, with "1", three kept lines of which two matched give 2 against 3, and
            // the trade is rejected. With "2", only a trade with no lines at all is rejected.
            switch (this.isNoGoodsNoSave)
            {
                case "1":
                    return matchedNum == orderIndex;
                case "2":
                    return totalNum > 0;
            }
            return true;

        }



        /// <summary>
        /// 订单转为数据库存储对象
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="trade"></param>
        private void IC_Trade(DataSet ds, Trade trade)
        {
            // An EndTime earlier than the constructed lower bound is raised to it. This changes
            // the Trade object the caller holds as well as the row.
            if (trade.EndTime < new DateTime(1900, 1, 1))
            {
                trade.EndTime = new DateTime(1900, 1, 1);
            }


            //tao_trade_fullinfo_get表
            DataRow row1 = ds.Tables[0].NewRow();
            ds.Tables[0].Rows.Add(row1);

            // Filled by position like the head row, so the order must match the column order of
            // Tables[0].
            int j = 0;
            row1[j++] = WebShopType;//web_ShopType来源平台类型
            row1[j++] = trade.WebShopFID;//WebShopFID客户执行的仓库FID
            row1[j++] = trade.WebshopID;//web_shopid客户的店铺ID
            row1[j++] = DownLoadDAL.parser.NullDateValueDbVal(trade.EndTime); //成交时间
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.BuyerCodFee);//买家货到付款服务费
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.SellerCodFee);//卖家货到付款服务费
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.ExpressAgency);//物流发货类型
            row1[j++] = trade.SellerNick;//卖家昵称
            row1[j++] = trade.BuyerNick;//买家昵称
            row1[j++] = trade.Title;//交易标题
            row1[j++] = trade.Type;//交易类型
            row1[j++] = DownLoadDAL.parser.NullDateValueDbVal(trade.CreatedTime);//交易创建时间
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.Price);//价格
            row1[j++] = trade.Num;//数量
            row1[j++] = trade.TId;//交易编号
            row1[j++] = trade.ShippingType;//物流服务类型
            row1[j++] = trade.AlipayNo;//支付宝交易号
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.Payment);//实付金额
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.DiscountFee);//商品打折金额
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.AdjustFee);//费用修改金额
            row1[j++] = trade.Status;//交易状态
            row1[j++] = trade.IsSellerRate;//是否已评价
            row1[j++] = trade.IsBuyerRate;//是否已评价
            row1[j++] = trade.TradeMemo;//交易备注
            row1[j++] = DownLoadDAL.parser.NullDateValueDbVal(trade.PayTime);//付款时间
            row1[j++] = DownLoadDAL.parser.NullDateValueDbVal(trade.ModifyTime);//更新时间
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.TotalFee);//订单折扣后的总金额=SUM(weborder.totalfee)
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.PostFee);//邮费post_fee 
            row1[j++] = trade.BuyerAlipayNo;//买家支付宝账号
            row1[j++] = trade.ReceiverName;//收货人姓名
            row1[j++] = trade.ReceiverCountry ?? "";//收货国家字段类型不对
            row1[j++] = trade.ReceiverState;//收货省份
            row1[j++] = trade.ReceiverCity;//收货城市
            row1[j++] = trade.ReceiverDistrict;//收货区县
            row1[j++] = trade.ReceiverAddress;//收货详细地址
            row1[j++] = trade.ReceiverZip;//收货地址邮编
            row1[j++] = trade.ReceiverMobile;//收货人手机
            row1[j++] = trade.ReceiverPhone;//收货人电话
            row1[j++] = DownLoadDAL.parser.NullDateValueDbVal(trade.ConsignTime);//发货完成时间
            row1[j++] = trade.BuyerEmail;//买家邮箱
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.CommissionFee);//交易佣金
            row1[j++] = trade.SellerAlipayNo;//卖家支付宝账号
            row1[j++] = trade.SellerMobile;//卖家手机
            row1[j++] = trade.SellerPhone;//卖家固定电话
            row1[j++] = trade.SellerName;//卖家姓名
            row1[j++] = trade.SellerEmail;//卖家邮箱
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.AvailableConfirmFee);//可确认收货金额
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.HasPostFee);//含邮费
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.ReceivedPayment);//卖家实际收到的支付宝打款金额
            row1[j++] = DownLoadDAL.parser.NullValueDbVal(trade.CodFee);//货到付款服务费
            row1[j++] = trade.CodStatus;//货到付款物流状态
            row1[j++] = DownLoadDAL.parser.NullDateValueDbVal(trade.TimeoutActionTime);//超时未付款自动关闭交易时间
            row1[j++] = trade.BuyerFlag;//买家备注旗帜
            row1[j++] = trade.SellerFlag;//卖家备注旗帜
            row1[j++] = trade.NumiId;//商品ID
            row1[j++] = trade.Promotion;//促销活动标记[套装标志]
            row1[j++] = DownLoadDAL.parser.NullColumnString(trade.InvoiceName);//发票抬头
            row1[j++] = trade.TradeFrom;//订单的突出来源
            row1[j++] = trade.AlipayURL;//表示该笔交易的买家支付宝交易地址
            row1[j++] = trade.NeedWriteBackState;
            if (string.IsNullOrEmpty(trade.Buyer_message))//--买家备注[drow["buyer_message"]为空赋值""]
                row1[j++] = "";
            else
                row1[j++] = trade.Buyer_message.Length > 500 ? trade.Buyer_message.Substring(0, 500) : trade.Buyer_message;
            row1[j++] = trade.Seller_Memo; //--卖家备注
            row1[j++] = trade.PaymentCurrency ?? "";
            row1[j++] = trade.SendID;

            // Raw line rows go into Tables[1] of the same clone and are merged only together with
            // this row.
            IC_Weborder(ds.Tables[1], trade);
        }

        /// <summary>
        /// Writes one raw row per line that is not skipped, filled by position in Tables[1] order.
        /// </summary>
        private void IC_Weborder(DataTable dt, Trade trade)
        {
            int j = 0;
            string tprice = "";
            foreach (WebOrder tkOrder in trade.orders)
            {
                if (tkOrder.IsGift == true && !String.IsNullOrEmpty(isDownOrderGiftInfo) && isDownOrderGiftInfo == "1")
                {
                    continue;
                }
                // j and Index both become the next 1-based position among lines that are not
                // gifts. This matches the numbering Web2ERPOrdersEntry gave the same lines.
                tkOrder.Index = j = ++j;
                DataRow row1 = dt.NewRow();
                dt.Rows.Add(row1);
                int i = 0;

                row1[i++] = tkOrder.Index;//--序号
                row1[i++] = tkOrder.NumIId;//--商品ID
                row1[i++] = tkOrder.OuterIID;//--商家编码
                row1[i++] = DownLoadDAL.parser.NullValueDbVal(tkOrder.CId);//--商品所属类目ID
                row1[i++] = DownLoadDAL.parser.NullValueDbVal(tkOrder.TotalFee);//--商品总金额
                row1[i++] = DownLoadDAL.parser.NullValueDbVal(tkOrder.DiscountFee);
                row1[i++] = DownLoadDAL.parser.NullValueDbVal(tkOrder.AdjustFee);//--明细商品卖家手工调整金额
                row1[i++] = DownLoadDAL.parser.NullValueDbVal(tkOrder.Payment);//--明细商品实付金额
                row1[i++] = string.IsNullOrEmpty(tkOrder.SkuId) ? "0" : tkOrder.SkuId;//--每个明细当前商品值SKU对象的ID加入行1行5
                row1[i++] = tkOrder.OuterSkuId;//--sku自己定义的skuID
                row1[i++] = tkOrder.SkuProperties;//--SKU种用户自己填写的附加属性名称排序
                row1[i++] = tkOrder.ItemMealName;//--每个明细对应的套餐明细
                row1[i++] = tkOrder.Num;//--购买数量
                row1[i++] = tkOrder.Title;//--宝贝标题
                // A null price becomes 0, and so does a price whose text starts with a character
                // that is not numeric, such as -5. The change is made on the WebOrder itself.
                if (tkOrder.Price == null)
                {
                    tkOrder.Price = 0D;
                }
                tprice = tkOrder.Price.ToString();
                if (tprice.Length > 0)
                    tprice = tprice.Substring(0, 1);
                if (!Microsoft.VisualBasic.Information.IsNumeric(tprice))
                {
                    tkOrder.Price = 0D;
                }
                row1[i++] = DownLoadDAL.parser.NullValueDbVal(tkOrder.Price);//价格=sku对象里的item_price
                row1[i++] = tkOrder.SellerNick;//是对卖家可见的对买家不可见
                row1[i++] = tkOrder.BuyerNick;//str
                row1[i++] = tkOrder.SellerType;//--
                row1[i++] = tkOrder.Type;//--所有索引
                row1[i++] = DownLoadDAL.parser.NullDateValueDbVal(tkOrder.CreatedTime);
                row1[i++] = tkOrder.RefundStatus;
                row1[i++] = tkOrder.RefundID;
                row1[i++] = tkOrder.OID;//--表示卖家商品维度交易状态
                row1[i++] = tkOrder.Status;//--所有索引：表示卖家商品维度交易状态
                row1[i++] = DownLoadDAL.parser.NullDateValueDbVal(tkOrder.TimeoutAction);
                row1[i++] = tkOrder.IsBuyerRate;
                row1[i++] = tkOrder.IsSellerRate;
                row1[i++] = DownLoadDAL.parser.NullDateValueDbVal(tkOrder.ModifyTime);
                row1[i++] = tkOrder.OverSold ?? false;//布尔类型
                row1[i++] = tkOrder.TradeId;
                row1[i++] = tkOrder.IsShShip ?? false;//订单明细中如果是false则不能生成送货单
                row1[i++] = tkOrder.Shipper ?? "";//物流公司
                row1[i++] = tkOrder.StoreCode ?? "";//排期ID
            }
        }


        /// <summary>
        /// 下载售后单
        /// </summary>
        /// <param name="refund">退款信息</param>
        /// <param name="trade"></param>
        private void SaveRefundInfo(TaskInfo task, Refund refund, WebShopInfo shopInfo, Trade trade, WebSaleOrderEntry webOrderEntry, string sOrderID)
        {
            // refundType is 2 when goods are returned and 1 otherwise. manageType starts at the
            // value the insert path checks to decide whether a change record is needed.
            int refundType = refund.HasGoodReturn ? 2 : 1;
            int serviceSource = 1;
            // The status name is upper-cased and parsed into TAORefundStatus. An unknown name
            // throws before the try block, so that exception leaves this method.
            TAORefundStatus refundStatus = (TAORefundStatus)System.Enum.Parse(typeof(TAORefundStatus), refund.Status.ToUpper());//退款状态 
            string fStatus = "0";
            string manageType = "38468";

            // Maps the platform status to the stored service status code. Statuses not listed keep
            // "0".
            switch (refundStatus)
            {
                case TAORefundStatus.TERMINATE:
                    fStatus = "38436";
                    break;
                case TAORefundStatus.CLOSED:
                    fStatus = "38436";
                    break;
                case TAORefundStatus.SUCCESS:
                    fStatus = "38435";
                    break;
                case TAORefundStatus.WAIT_SELLER_AGREE:
                    fStatus = "38433";
                    break;
                case TAORefundStatus.WAIT_SELLER_CONFIRM_REFUND:
                    fStatus = refund.HasGoodReturn ? "38430" : "38431";
                    break;
                case TAORefundStatus.SELLER_REFUSE_BUYER:
                    fStatus = "38433";
                    break;
            }




            try
            {
                List<TmallEaiOrderRefundGetResponse> refunds = null;
                StringBuilder sb = new StringBuilder();
                // Looks for an existing refund record with this refund code, shop and item. Values
                // are quoted through EscapeSql.
                DataTable dt = MidData.ExecuteDt(string.Format(@"
                                Select FID,FLastModifyDate,FIsRefuse,FNum,FReceiveQty,FRefundStatus
                                From IC_RefundInfo with(nolock) Where FRefundCode ='{0}' And [FWebShopID] = '{1}' And FItemID = {2}",
                                EscapeSql(refund.RefundId),
                                EscapeSql(shopInfo.WebshopID),
                                webOrderEntry.FItemID));
                if (dt.Rows.Count < 1)
                {
                    #region 第一次插入退款单
                    // The fast-refund flag starts from AdvanceStatus above 0.
                    bool isFastRefund = Convert.ToInt64(refund.AdvanceStatus) > 0;
                    string tagList = "";
                    // For this shop category the refund is fetched again through RefundBLL. A
                    // matching tag key sets the fast flag, and every tag is appended to tagList as
                    // a "[key,name]" pair.
                    if (shopInfo.ShopCategory == "天猫商城")
                    {
                        refunds = new RefundBLL(shopInfo).GetRefundTmall(task, new string[] { refund.RefundId.ToString() }, 0);
                        if (refunds.Count > 0)
                        {
                            refunds[0].RefundBill.TagList.ForEach(tm =>
                            {
                                if (tm.TagKey == "refund_jisutuikuan")
                                {
                                    isFastRefund = true;
                                }
                                tagList += string.Format("[{0},{1}]", tm.TagKey, tm.TagName);
                            });
                        }
                    }

                    // Inserts a new record whose service status comes from the status mapping
                    // above.
                    sb.AppendLine(@"--新增退款单的时候，直接根据当前退款状态设置售后状态
                                Insert Into IC_RefundInfo([FSiteOrderID],[FChildOrderID],[FRefundCode],[FRefundStatus]
                                 ,[FCreateDate] ,[FLastModifyDate],[FIsRetrunGoods] ,[FRefundReason]
                                ,[FRefundMemo] ,[FRefundAmount] ,[FItemID],[FReturnDate]
                                ,[FNum],[FLogisticsCompany],[FLogisticsCode],[FReturnAddress]
                                ,[FOutDate],[FCsStatus],[FWebShopID],[FServiceType]
                                ,[FServiceSource],[FServiceStatus],[FEntryID],[FBuyerNick]
                                ,[FItemName],[FOrderID],[FIsFastRefund],[FTagList],[FAdvanceStatus])");
                    sb.AppendLine(string.Format(@"Values('{0}','{1}','{2}','{3}',
                                                '{4}','{5}',{6},'{7}',
                                                '{8}',{9},{10},'{11}',
                                                {12},'{13}','{14}','{15}',
                                                '{16}','{17}','{18}',{19},
                                                {20},{21},{22},'{23}',
                                                '{24}','{25}',{26},'{27}',{28})",
                                EscapeSql(refund.Tid),
                                EscapeSql(refund.Oid),
                                EscapeSql(refund.RefundId),
                                EscapeSql(refund.Status),
                                EscapeSql(refund.Created),
                                EscapeSql(refund.Modified),
                                refund.HasGoodReturn ? "1" : "0",
                                ReplaceString(refund.Reason),
                                ReplaceString(refund.Desc),
                                webOrderEntry.FRefundAmount,
                                webOrderEntry.FItemID,
                                EscapeSql(refund.GoodReturnTime),
                                webOrderEntry.FRefusedQuantity,
                                EscapeSql(refund.CompanyName),
                                EscapeSql(refund.Sid),
                                EscapeSql(refund.Address),
                                EscapeSql(refund.RefundRemindTimeout == null ? "" : refund.RefundRemindTimeout.Timeout),
                                EscapeSql(refund.CsStatus),
                                EscapeSql(shopInfo.WebshopID),
                                refundType,
                                serviceSource,
                                fStatus,
                                0,
                                EscapeSql(trade.BuyerNick),
                                EscapeSql(webOrderEntry.FItemName),
                                EscapeSql(sOrderID),
                                isFastRefund ? 1 : 0, EscapeSql(tagList), refund.AdvanceStatus));
                    // Type numbers passed to ExecuteSql appear only in the error log text, so
                    // failures can be told apart.
                    this.ExecuteSql(1, ref sb, webOrderEntry);

                    sb.AppendLine("--插入退款申请记录");
                    // The application record uses the refund's creation date and the entry's
                    // amount and quantity.
                    GetInsertRefundRecord(sb, refund, shopInfo, webOrderEntry, refundType, manageType, false);
                    this.ExecuteSql(3, ref sb, webOrderEntry);
                    // The current status then picks a change-record type. Only when it differs
                    // from the starting value is a second record written, dated with the
                    // modification date.
                    if (refundStatus == TAORefundStatus.TERMINATE || refundStatus == TAORefundStatus.CLOSED)
                    {
                        manageType = "38453";
                    }
                    if (refundStatus == TAORefundStatus.SUCCESS)
                    {
                        manageType = "38452";
                    }
                    if (refundStatus == TAORefundStatus.WAIT_SELLER_AGREE || refundStatus == TAORefundStatus.SELLER_REFUSE_BUYER)
                    {
                        manageType = "38454";
                    }
                    if (manageType != "38468")
                    {
                        sb.AppendLine("--插入退款变更记录");
                        GetInsertRefundRecord(sb, refund, shopInfo, webOrderEntry, refundType, manageType, true);
                        this.ExecuteSql(3, ref sb, webOrderEntry);
                    }
                    #endregion
                }
                else
                {
                    #region 修改退款单状态
                    // bIsModify adds FIsRefuse = 0 to the update below, and isResetEntryID adds
                    // FEntryID = 0.
                    bool bIsModify = false;
                    bool isResetEntryID = false;
                    var dr = dt.Rows[0];

                    sb.AppendLine("--修改退款记录和订单分录状态");
                    // Each branch writes a change record only when the platform's Modified date is
                    // later than the stored FLastModifyDate. Downloading the same refund again
                    // therefore adds no duplicate records. The closed branch also needs FIsRefuse
                    // to read "False".
                    if (refundStatus == TAORefundStatus.TERMINATE || refundStatus == TAORefundStatus.CLOSED)
                    {
                        DateTime d1 = Convert.ToDateTime(refund.Modified);
                        DateTime d2 = Convert.ToDateTime(dr["FLastModifyDate"]);
                        if (dr["FIsRefuse"].ToString() == "False" && d2 < d1)
                        {
                            sb.AppendLine("--插入线上关闭记录,处理类型为38462-线上关闭退款");
                            manageType = "38462";
                            GetInsertRefundRecord(sb, refund, shopInfo, webOrderEntry, refundType, manageType);
                            this.ExecuteSql(3, ref sb, webOrderEntry);
                            bIsModify = true;
                        }
                    }
                    else if (refundStatus == TAORefundStatus.WAIT_SELLER_CONFIRM_REFUND)
                    {
                        DateTime d1 = Convert.ToDateTime(refund.Modified);
                        DateTime d2 = Convert.ToDateTime(dr["FLastModifyDate"]);
                        // Handles both a reopened closed refund and a changed request still
                        // waiting for confirmation.
                        if (d2 < d1 && (dr["FRefundStatus"].ToString() == TAORefundStatus.CLOSED.ToString() ||
                            dr["FRefundStatus"].ToString() == TAORefundStatus.WAIT_SELLER_CONFIRM_REFUND.ToString()))
                        {

                            sb.AppendLine("--插入修改记录,处理类型为38461-修改申请");
                            manageType = "38461";
                            GetInsertRefundRecord(sb, refund, shopInfo, webOrderEntry, refundType, manageType);
                            this.ExecuteSql(3, ref sb, webOrderEntry);
                            bIsModify = true;
                        }
                    }
                    else if (refundStatus == TAORefundStatus.SELLER_REFUSE_BUYER || refundStatus == TAORefundStatus.WAIT_SELLER_AGREE)
                    {
                        DateTime d1 = Convert.ToDateTime(refund.Modified);
                        DateTime d2 = Convert.ToDateTime(dr["FLastModifyDate"]);
                        if (d2 < d1 && (dr["FRefundStatus"].ToString() == TAORefundStatus.CLOSED.ToString() ||
                            dr["FRefundStatus"].ToString() == TAORefundStatus.SELLER_REFUSE_BUYER.ToString() ||
                            dr["FRefundStatus"].ToString() == TAORefundStatus.WAIT_SELLER_CONFIRM_REFUND.ToString()))
                        {
                            fStatus = "38433";
                            sb.AppendLine("--插入修改记录,处理类型为38462-线上变更");
                            manageType = "38462";
                            GetInsertRefundRecord(sb, refund, shopInfo, webOrderEntry, refundType, manageType);
                            this.ExecuteSql(3, ref sb, webOrderEntry);
                            bIsModify = true;
                            isResetEntryID = true;
                        }
                    }
                    else if (refundStatus == TAORefundStatus.SUCCESS)
                    {
                        DateTime d1 = Convert.ToDateTime(refund.Modified);
                        DateTime d2 = Convert.ToDateTime(dr["FLastModifyDate"]);
                        if (d2 < d1 && dr["FRefundStatus"].ToString() != TAORefundStatus.SUCCESS.ToString())
                        {
                            sb.AppendLine("--插入修改记录,处理类型为38461-线上变更");
                            manageType = "38461";
                            GetInsertRefundRecord(sb, refund, shopInfo, webOrderEntry, refundType, manageType);
                            this.ExecuteSql(3, ref sb, webOrderEntry);
                            bIsModify = true;
                        }
                    }

                    // refunds is still null in this branch, so for this shop category the refund
                    // is always fetched again here. Other shops take the fast flag from
                    // AdvanceStatus.
                    bool isFastRefund = false;
                    string tagList = "";
                    if (shopInfo.ShopCategory == "天猫商城")
                    {
                        if (refunds == null)
                            refunds = new RefundBLL(shopInfo).GetRefundTmall(task, new string[] { refund.RefundId.ToString() }, 0);
                        if (refunds.Count > 0)
                        {
                            refunds[0].RefundBill.TagList.ForEach(tm =>
                            {
                                if (tm.TagKey == "refund_jisutuikuan")
                                {
                                    isFastRefund = true;
                                }
                                tagList += string.Format("[{0},{1}]", tm.TagKey, tm.TagName);
                            });
                        }
                    }
                    else
                    {
                        isFastRefund = refund.AdvanceStatus > 0;
                    }
                  

                    //下载最新退款单的状态
                    string strSql = @"
                        Update IC_RefundInfo Set
                        FRefundStatus = '{0}',
                        FLastModifyDate = '{1}',
                        FReturnDate = '{2}',
                        FLogisticsCompany = '{3}',
                        FLogisticsCode = '{4}',
                        FReturnAddress = '{5}',
                        FOutDate = '{6}',
                        FCsStatus = '{7}',
                        FIsRetrunGoods = {8},
                        FAdvanceStatus = {9},

                        FRefundMemo = '{11}',";
                    if (bIsModify)
                    {
                        strSql += "FIsRefuse = 0,";
                    }
                    if (isResetEntryID)
                    {
                        strSql += "FEntryID = 0,";
                    }
                    strSql += @"
                        FServiceStatus = {14},
                        FIsFastRefund = {15},
                        FTagList = '{16}',
                        FRefundAmount='{17}'
                        Where FRefundCode = '{12}' and FWebshopID = '{13}'";
                    sb.Append(string.Format(strSql,
                                        EscapeSql(refund.Status),
                                        EscapeSql(refund.Modified),
                                        EscapeSql(refund.GoodReturnTime),
                                        EscapeSql(refund.CompanyName),
                                        EscapeSql(refund.Sid),
                                        EscapeSql(refund.Address),
                                        EscapeSql(refund.RefundRemindTimeout == null ? "" : refund.RefundRemindTimeout.Timeout),
                                        EscapeSql(refund.CsStatus),
                                        refund.HasGoodReturn ? 1 : 0,
                                        refund.AdvanceStatus,
                                        refund.AdvanceStatus > 0 ? 1 : 0,
                                        ReplaceString(refund.Desc),
                                        EscapeSql(refund.RefundId),
                                        EscapeSql(shopInfo.WebshopID),
                                        fStatus,
                                        isFastRefund ? 1 : 0, EscapeSql(tagList), EscapeSql(refund.RefundFee)));
                    this.ExecuteSql(4, ref sb, webOrderEntry);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Errors inside the try, including date conversion, are logged against the site
                // order ID and not rethrown.
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.ERROR, webOrderEntry.FSiteOrderID, "SaveRefundInfo 发现预期外结果:" + ex.Message);
            }
        }


        /// <summary>
        /// 生成售后相关的操作记录
        /// </summary>
        /// <param name="sb">StringBuilder</param>
        /// <param name="refund">退款单</param>
        /// <param name="webOrderEntry">网店订单</param>
        /// <param name="manageType">售后处理类型ID</param>
        private void GetInsertRefundRecord(StringBuilder sb, Refund refund, WebShopInfo shopInfo, WebSaleOrderEntry webOrderEntry, int serviceType, string manageType, bool bIsModify)
        {
            // Appends one record whose values come straight from the refund and the entry. The
            // date is Modified for a change record and Created otherwise, and FEntryID is 0.
            sb.AppendLine(string.Format(@"--插入当前状态的相关记录
                                        Insert into IC_RefundRecord(
                                        [FRecordDate]
                                        ,[FSource]
                                        ,[FType]
                                        ,[FManageType]
                                        ,[FRefundAmount]
                                        ,[FQty]
                                        ,[FOnlineReason]
                                        ,[FRemark]
                                        ,[FRefundCode]
                                        ,[FItemID]
                                        ,[FEntryID])Values('{0}',1,{1},{2},{3},{4},'{5}','{6}','{7}',{8},0)",
                                            EscapeSql(bIsModify ? refund.Modified : refund.Created),
                                            serviceType,
                                            manageType,
                                            webOrderEntry.FRefundAmount,
                                            webOrderEntry.FRefusedQuantity,
                                            ReplaceString(refund.Reason),
                                            string.IsNullOrEmpty(ReplaceString(refund.Desc)) ? "" : ReplaceString(refund.Desc),
                                            EscapeSql(refund.RefundId),
                                            webOrderEntry.FItemID));
        }

        /// <summary>
        /// 生成售后相关的操作记录
        /// </summary>
        /// <param name="sql">StringBuilder</param>
        /// <param name="refund">退款单</param>
        /// <param name="webOrderEntry">网店订单</param>
        /// <param name="manageType">售后处理类型ID</param>
        private void GetInsertRefundRecord(StringBuilder sql, Refund refund, WebShopInfo shopInfo, WebSaleOrderEntry webOrderEntry, int serviceType, string manageType)
        {
            // Appends an INSERT ... SELECT that copies source, amount, quantity and item from
            // IC_RefundInfo rows with this refund code. It relies on that record already existing,
            // writes one record per matching row, and writes none when no row matches.
            sql.AppendLine("Insert into IC_RefundRecord(");
            sql.AppendLine("FRecordDate");
            sql.AppendLine(",FRecorder");
            sql.AppendLine(",FSource");
            sql.AppendLine(",FType");
            sql.AppendLine(",FManageType");
            sql.AppendLine(",FServiceType");
            sql.AppendLine(",FRefundAmount");
            sql.AppendLine(",FQty");
            sql.AppendLine(",FOnlineReason");
            sql.AppendLine(",FRemark");
            sql.AppendLine(",FEntryID");
            sql.AppendLine(",FItemID");
            sql.AppendLine(",FRefundCode)");
            sql.AppendLine("Select ");
            sql.AppendLine(string.Format("'{0}'", EscapeSql(refund.Modified)));
            sql.AppendLine(",0");
            sql.AppendLine(",FServiceSource");
            sql.AppendLine("," + serviceType);
            sql.AppendLine("," + manageType);
            sql.AppendLine(",0");
            sql.AppendLine(",FRefundAmount");
            sql.AppendLine(",FNum");
            sql.AppendLine(string.Format(",'{0}'", ReplaceString(refund.Reason)));
            sql.AppendLine(string.Format(",'{0}'", ReplaceString(refund.Desc)));
            sql.AppendLine(",0");
            sql.AppendLine(",FItemID");
            sql.AppendLine(string.Format(",'{0}'", EscapeSql(refund.RefundId)));
            sql.AppendLine("From IC_RefundInfo Where FRefundCode = '" + EscapeSql(refund.RefundId) + "'");

        }

        /// <summary>
        /// Replaces each ASCII apostrophe with a typographic quote instead of doubling it, so
        /// reason and memo text change when stored. Null and empty become empty.
        /// </summary>
        private string ReplaceString(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }
            return value.Replace("'", "‘");
        }

        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string EscapeSql(object value)
        {
            // Doubles each apostrophe, and a null object becomes empty. For example, O'Neil
            // becomes O''Neil.
            return (Convert.ToString(value) ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 执行sql
        /// </summary>
        /// <param name="type"></param>
        /// <param name="sb"></param>
        /// <param name="webOrderEntry"></param>
        private void ExecuteSql(int type, ref StringBuilder sb, WebSaleOrderEntry webOrderEntry)
        {
            // The builder is replaced only on success. After a failure its text stays in sb, the
            // caller's next statements are appended to it, and the next call sends both. The
            // failure is logged, not rethrown, so later steps still run.
            try
            {
                MidData.ExecuteSql(sb.ToString());
                sb = new StringBuilder();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.ERROR, webOrderEntry.FSiteOrderID, String.Format("SaveRefundInfo ({0})发现预期外结果:{1}", type, ex.Message));
            }
        }



        /// <summary>
        /// 根据编码得到物流公司code
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private int GetLogisticsID(string number)
        {
            // Scans the cached logistics table for an exact FNumber match. It returns 0 for an
            // empty code or when nothing matches.
            if (String.IsNullOrEmpty(number))
            {
                return 0;
            }
            foreach (DataRow row in dtLogistics.Rows)
            {
                if (row["FNumber"].ToString() == number)
                {
                    return Convert.ToInt32(row["FItemID"]);
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取组织物流公司信息
        /// </summary>
        /// <returns></returns>
        private DataTable GetLogistics()
        {
            // On failure this returns an empty table and logs only when LogLevel is above 3.
            // Lookups against that table then return 0.
            DataTable dtLogisticsRule = new DataTable();

            try
            {
                string sSql = String.Empty;

                sSql = @"Select FItemID,FName,FNumber From IC_Logistics WHERE FUnUsed=0";

                dtLogisticsRule = MidData.ExecuteDt(sSql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogManager.GetLogger().Write("GetLogisticsRuleData 异常" + ex.Message);
                }
            }
            return dtLogisticsRule;
        }

        /// <summary>
        /// 获取物流公司id
        /// </summary>
        /// <param name="isCod">是否货到付款订单</param>
        /// <param name="logisticsCompany">淘宝用户订单下单时选择的物流公司</param>
        /// <param name="smemo">卖家备忘录</param>
        /// <returns></returns>
        private int GetLogisticsID(bool isCod, string logisticsCompany, string smemo)
        {
            // The company code sent by the platform wins. The memo is searched only when that
            // gives 0, and for cash-on-delivery trades only when isSetLogisticsByCodOrder is set.
            int logisticsID = GetLogisticsID(DownLoadDAL.parser.NullColumnString(logisticsCompany));
            if (logisticsID == 0)
            {
                if (isCod)//货到付款订单
                {
                    if (this.isSetLogisticsByCodOrder)
                    {
                        logisticsID = AnalysisSellerRemarks<int>("FLogisticsID", smemo);
                        if (logisticsID == 0)
                        {
                            logisticsID = GetFLogisticsID(smemo);
                        }
                    }
                    else
                    {
                        logisticsID = 0;
                    }
                }
                else
                {
                    logisticsID = AnalysisSellerRemarks<int>("FLogisticsID", smemo);
                    if (logisticsID == 0)
                    {
                        logisticsID = GetFLogisticsID(smemo);
                    }
                } 
            }
            return logisticsID;
        }

        /// <summary>
        /// 获取备注配置信息
        /// </summary>
        /// <returns></returns>
        private DataTable GetRemarksConfig()
        {
            DataTable remarkConfig = new DataTable();

            try
            {
                string sSql = string.Empty;

                // Loads only result rows whose field name has a visible config entry. Hidden rules
                // never reach AnalysisSellerRemarks.
                sSql = @"SELECT t.FID,t.FFieldName,t.FKey,t.FPrefix,t.FSuffix,t.FValue
	FROM IC_RemarksResult t 
	WHERE EXISTS(SELECT 1 FROM IC_RemarksConfig WHERE FVisible=1 AND FFieldName=t.FFieldName)";

                remarkConfig = MidData.ExecuteDt(sSql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogManager.GetLogger().Write("GetRemarksConfig 异常" + ex.Message);
                }
            }
            return remarkConfig;
        }

        /// <summary>
        /// 根据备注配置获取物流公司ID
        /// </summary>
        /// <param name="smemo">自选关键字</param>
        /// <returns></returns>
        private int GetFLogisticsID(string smemo)
        {
            if (string.IsNullOrEmpty(smemo))
            {
                return 0;
            }
            string strTemp = string.Empty;
            try
            {
                // Only the first braced part is used. With no match, Groups[1].Value is empty and
                // the method returns 0. For example, the memo "send via {ABC}" gives "ABC", which
                // is compared exactly with FName.
                GroupCollection groups = logisticsRegex.Match(smemo).Groups;
                if (groups.Count > 0)
                {
                    strTemp = groups[1].Value;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
            if (string.IsNullOrEmpty(strTemp))
            {
                return 0;
            }
            foreach (DataRow row in dtLogistics.Rows)
            {
                if (row["FName"].ToString() == strTemp)
                {
                    return Convert.ToInt32(row["FItemID"]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Employee cache, loaded like the logistics cache: errors give an empty table and are
        /// logged only above log level 3.
        /// </summary>
        private DataTable GetEmpData()
        {
            DataTable dtEmp = new DataTable();

            try
            {
                string sSql = string.Empty;

                sSql = @"select FItemID,FNumber,FName from t_Item Where FItemClassID=3";

                dtEmp = MidData.ExecuteDt(sSql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogManager.GetLogger().Write("GetEmpData 异常" + ex.Message);
                }
            }
            return dtEmp;
        }

        private int GetEmpID(string smemo)
        {
            // Memo rules win. A bracketed name is tried only when they give 0.
            int empID = AnalysisSellerRemarks<int>("FEmpID", smemo);
            if (empID == 0)
            {
                empID = GetFEmpID(smemo);
            }
            return empID;
        }

        private int GetFEmpID(string smemo)
        {
            if (string.IsNullOrEmpty(smemo))
            {
                return 0;
            }
            string strTemp = string.Empty;
            try
            {
                // The regex runs on the memo as given. Full-width brackets are converted only
                // inside AnalysisSellerRemarks, on its own copy of the string, so only ASCII
                // brackets are matched here.
                GroupCollection groups = empRegex.Match(smemo).Groups;
                if (groups.Count > 0)
                {
                    strTemp = groups[1].Value;
                }
            }
            catch
            {
                return 0;
            }
            if (string.IsNullOrEmpty(strTemp))
            {
                return 0;
            }
            foreach (DataRow row in dtEmp.Rows)
            {
                if (row["FName"].ToString() == strTemp)
                {
                    return Convert.ToInt32(row["FItemID"]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the value of the first remark rule for fieldName whose marker appears in the
        /// memo, or default(T) when none does or anything throws.
        /// </summary>
        private T AnalysisSellerRemarks<T>(string fieldName, string smemo)
        {
            T result = default(T);
            if (String.IsNullOrEmpty(smemo))
            {
                return result;
            }
            try
            {
                // Full-width brackets are turned into ASCII ones, so a marker set up with [ ]
                // matches either form in the memo.
                smemo = smemo.Replace("【", "[").Replace("】", "]");
                // fieldName goes into a DataTable filter. This class only passes literal field
                // names.
                DataRow[] results = dtRemarkConfig.Select(string.Format("FFieldName='{0}'", fieldName));
                foreach (DataRow row in results)
                {
                    string prefix = Convert.ToString(row["FPrefix"]);
                    string suffix = Convert.ToString(row["FSuffix"]);
                    string key = Convert.ToString(row["FValue"]);//要提取的值
                    // Rows missing a prefix, suffix or value are skipped. A null FKey formats as
                    // empty.
                    if (row.IsNull("FPrefix") || row.IsNull("FSuffix") || row.IsNull("FValue"))
                    {
                        continue;
                    }
                    string temp = string.Format("{0}{1}{2}", prefix, row["FKey"], suffix);
                    // IndexOf on an empty string returns 0, so the emptiness check is what stops
                    // an empty marker from matching every memo. For example, prefix "[", key "SF",
                    // suffix "]" and FValue 5 make FLogisticsID return 5 for the memo "note [SF]".
                    if (smemo.IndexOf(temp) > -1 && !string.IsNullOrEmpty(temp))
                    {
                        if (fieldName == "FInvoiceStatus")
                        {
                            // Invoice status returns 1 whatever FValue holds.
                            result = (T)Convert.ChangeType(1, typeof(T));
                        }
                        else
                        {
                            result = (T)Convert.ChangeType(row["FValue"], typeof(T));
                        }

                        return result;
                    }
                }
            }
            catch
            {
                // Any failure, such as an FValue that cannot be converted to T, returns the
                // default, which is 0 for int.
                return result;
            }
            return result;
        }

        //判断是否需要自动审核
        private bool needAutoCheck(Trade trade, DataTable conditions)
        {
            // Returns false as soon as one enabled condition rejects the trade, and true
            // otherwise.
            bool ret = false;
            // With no conditions, every trade qualifies.
            if (conditions == null || conditions.Rows.Count == 0)
                return true;

            foreach (DataRow row in conditions.Rows)
            {
                switch (row["FKey"].ToString().Trim())
                {
                    case "AutoCheck_chk_BuyerMsg":
                        // A value of "1" enables the rule, which rejects any trade with a buyer
                        // message.
                        if (row["FValue"].ToString().Trim() == "1" && !string.IsNullOrEmpty(trade.Buyer_message))
                            return false;
                        break;

                    case "AutoCheck_chk_SellerRmk":
                        if (row["FValue"].ToString().Trim() == "1" && !string.IsNullOrEmpty(trade.Seller_Memo))
                            return false;
                        break;

                    case "AutoCheck_chk_NoMark":
                        // When enabled, this rejects a trade with no seller flag or with any
                        // nonzero flag.
                        if (row["FValue"].ToString().Trim() == "1" && (trade.SellerFlag == null || trade.SellerFlag.Value != 0))
                            return false;
                        break;

                    case "AutoCheck_chk_Money":
                        // This only arms the amount test. AutoCheck_tb_Money is checked only if an
                        // enabled AutoCheck_chk_Money row comes earlier in the table.
                        if (row["FValue"].ToString().Trim() == "1")
                            ret = true;
                        break;

                    case "AutoCheck_tb_Money":
                        if (!ret) break;
                        // double.Parse throws on a threshold that is not a number, and nothing
                        // here catches it.
                        double money = double.Parse(row["FValue"].ToString());
                        // For example, amount 200, GetTradeDiscountFee 20, post fee 10 and
                        // DiscountFee 5 give 185. With a threshold of 150 the trade is rejected.
                        double oriAmount = DownLoadDAL.GetTradeAmount(trade) - DownLoadDAL.GetTradeDiscountFee(trade) + Convert.ToDouble(DownLoadDAL.parser.NullColumnDouble(trade.PostFee));
                        double? discount = DownLoadDAL.parser.NullColumnDouble(trade.DiscountFee);
                        double? subTotal = null;
                        if (discount != null)
                        {
                            subTotal = oriAmount - (double)discount;
                        }
                        // When DiscountFee is null, subTotal is null, the comparison is false, and
                        // the amount limit rejects nothing.
                        if (subTotal >= money) return false;
                        break;

                }
            }

            // ret only controls whether the amount threshold is checked; it never changes this
            // return value.
            return true;
        }
    }
}
