/*
 * Works out promotional gift rows for web-shop orders and writes them into IC_Web2ErpOrdersEntry.
 * AddGift takes a pay-date window, or a comma-separated id list plus any ids left in AddGiftError,
 * and first cancels the existing gifts. It then runs DoBatchAddGift on chunks of up to 100 orders,
 * using parallel tasks when there are more than 100. For each order, the promotions of its
 * MoneyAndGift activities go through the buy-based, amount-reached and whole-order paths, which
 * pick promotions, compute multiples and reserve gift quotas before GetGift builds the rows.
 * InsertGiftEntry merges and saves those rows, then runs the stock procedure once per shop. All
 * batches share _cacheEntities, the lock _objLock, one stopwatch and one log cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections;

namespace Kingdee.Store.PromotionService
{
    public partial class AddGiftForWebShop
    {
        public delegate void WriteLogDelegate(string strLog);
        public event WriteLogDelegate WriteLogEvent;

        /// <summary>
        /// Plugin hook raised once per batch in DoBatchAddGift after the built-in promotions have
        /// run. It receives the batch ids, three lookups backed by _cacheEntities and a starting
        /// gift list by ref. Whatever non-empty list the handler leaves in dtResult is appended to
        /// the batch's gifts and saved with them.
        /// </summary>
        public delegate void AfterAddGiftBeforeSaveDelegate(List<int> lstFids, Func<List<int>, List<Order>> GetOrderByFids, Func<List<int>, List<OrderEntry>> GetOrderEntryByFids, Func<int, DataRow> GetItemInfo, ref List<GiftItem> dtResult);

        /// <summary>
        /// Times single steps of a batch: activity filtering, the database insert and the stock
        /// update. The same instance is reset and restarted by every batch of one AddGift call,
        /// including batches running in parallel tasks.
        /// </summary>
        private Stopwatch watch;
        /// <summary>
        /// Times a whole AddGift call; it is reset at the start of each call and its elapsed
        /// milliseconds are logged at the end.
        /// </summary>
        private Stopwatch total;
        /// <summary>
        /// Guards the gift-quota check and its deduction in GetGift and the handing back of quota
        /// there, so parallel batches cannot both take the last units of one gift. It also wraps
        /// the parsing of id strings in AddGift and CancelGift.
        /// </summary>
        private object _objLock;
        /// <summary>
        /// The only data source this class uses: orders, entries, activities, promotions, buy and
        /// gift rows, package components, gift quotas and the database helper all come through it.
        /// </summary>
        private CacheEntities _cacheEntities;

        /// <summary>
        /// 缓存日志
        /// </summary>
        private CacheLog _cacheLog;

        /// <summary>
        /// 添加赠品后、保存赠品前的操作
        /// </summary>
        public event AfterAddGiftBeforeSaveDelegate AfterAddGiftBeforeSaveEvent;

        /// <summary>
        /// The properties string is handed unchanged to CacheEntities, and everything else is built
        /// on top of that instance. All fields are created here, so each instance carries its own
        /// lock and quota view.
        /// </summary>
        public AddGiftForWebShop(string sPropsString)
        {
            this._cacheEntities = new CacheEntities(sPropsString);

            this.watch = new Stopwatch();
            this.total = new Stopwatch();
            this._objLock = new object();
            // The log cache is bound to the same cache entities. AddGift clears it in its finally
            // block, and the WriteLog methods recreate it whenever it is null.
            this._cacheLog = new CacheLog(this._cacheEntities);
        }



        /// <summary>
        /// begin 处理活动 买就送
        /// </summary>
        private List<GiftItem> DoPromotionByFID_GiftByBuy(int fid, List<Promotion> lstPros)
        {

            ///1\根据订单实际体，判断所有订单明细项能够符合的方案(如果订单已经加过赠品，将本次赠品去掉判断)       判断规则  先判断套内，再判断套外
            ///未配置活动，没有符合条件的方案，如果方案有多个，选择金额大的方案
            ///均不满足的情况下，移除方案；继续1查询新的满足满省套外之外的方案    判断套外时，取满减金额过滤
            ///根据满足的方案获取赠品(赠品一起 套外方案最后取赠品，最后判断总金额 减去满减金额  保存在ctx中)
            ///检查赠品限量，如果赠品不够，回到1查询新的满足满省套外之外的方案
            ///将赠品添加的订单明细表，保存

            List<GiftItem> lstGifts = new List<GiftItem>();

            // Snapshot of the promotion ids, taken only for logging; the promotions themselves are
            // filtered per activity below.
            List<int> lstPid = lstPros.Select(a => a.FPromotionID).ToList();
            // Cached entries for the order. Each activity works on copies of them, so quantities
            // deducted while matching one activity never reach the next activity or the cache.
            List<OrderEntry> lstentries = this._cacheEntities.GetOrderEntryByFid(fid);
            List<OrderEntry> entries = new List<OrderEntry>();
            List<PackageGoods> packages = new List<PackageGoods>();
            this.WriteLogFormat("开始买就送：订单号={0} 判断的方案ID有：{1}", fid, string.Join(",", lstPid));

            // Distinct activity ids in ascending order. Each activity is matched on its own
            // against the full order quantities, and the gifts of all activities are added to one
            // list.
            List<int> lstActivity = this.GetActivityIDByPromotions(lstPros);
            foreach (int ctx in lstActivity)
            {
                Activity actById = this._cacheEntities.GetActivityByActivityID(ctx);
                this.WriteLogFormat("开始处理活动：订单号={0} 判断的活动：{1}", fid, actById.ToString());
                List<Promotion> curPros = lstPros.FindAll(p => p.FActivityID == ctx).ToList();
                curPros.ForEach(p =>
                {
                    this.WriteLog(string.Format("活动{0} 方案列表项:{1}", p.FActivityID, p.ToString()));
                });
                // Both lists are rebuilt for every activity, so deductions made by
                // RemoveInvalid_Buy in an earlier activity do not carry over.
                entries.Clear();
                packages.Clear();
                lstentries.ForEach(e =>
                {
                    entries.Add(e.Copy());
                    // For a packaged entry, every component row is copied and scaled by the number
                    // of packages bought. For example, an entry quantity of 3 with 2 components
                    // per package gives FQtyScrap 6. The (int) cast drops any fraction of the
                    // entry quantity.
                    if (e.FPackagedGoods > 0)
                    {
                        foreach (var pg in this._cacheEntities.GetPackageGoods(e.FItemID))
                        {
                            PackageGoods p = pg.Copy();
                            p.FQtyScrap = (int)e.FQuantity * pg.FQtyScrap;
                            packages.Add(p);
                        }
                    }
                });
                Promotion curPro = null;
                // times and Qtys are set by TryGetNextMaxPro_GiftByBuy when it succeeds. Qtys then
                // carries the chosen promotion's bought quantity to GetGift, where it drives the
                // extra-quantity bonus of CalcuteGiftQty.
                int times = 1;
                decimal Qtys = 0;
                // BuyByPro grants the best promotion, removes the quantities it used, and keeps
                // looking for further promotions on what is left. Each success removes the chosen
                // promotion from curPros, so one promotion is granted at most once per activity.
                if (actById.FRuleBuy == (int)Enum_RuleBuy.BuyByPro)
                {
                    //begin MORE

                    if (TryGetNextMaxPro_GiftByBuy(fid, ref entries, ref packages, curPros, out curPro, out times, actById.FRuleBuy, ref Qtys))
                    {
                        lstGifts.AddRange(GetGift(times, curPro, fid, Qtys));
                        //begin 计算剩余购买量好满足的有效方案，赠送赠品
                        //先将有效的存起来lstGifts，再删除这些有效的。 最开始传入的的订单明细用的lstentries ，是这个活动的副本 。可以同时计赠品，而影响赠品数量还可以同步
                        //备注：第一次，通过lstpros 销售量剩余值计算最优方案选出，再删除其余方案，计算，而不是返回之后分销售量的尾数，再计算方案
                        this.RemoveInvalid_Buy(curPro, ref entries, ref packages, times);
                        Qtys = 0;//置为0 否则不能进入最优方案的计算.
                        // The loop ends when no remaining promotion qualifies on the reduced
                        // quantities. Because TryGetNextMaxPro_GiftByBuy also removes chosen and
                        // failing promotions from curPros, the candidate list shrinks on every
                        // pass.
                        while (TryGetNextMaxPro_GiftByBuy(fid, ref entries, ref packages, curPros, out curPro, out times, actById.FRuleBuy, ref Qtys))
                        {
                            lstGifts.AddRange(GetGift(times, curPro, fid, Qtys));
                            this.RemoveInvalid_Buy(curPro, ref entries, ref packages, times);
                        }

                        //end
                    }

                    //end 
                }
                else if (actById.FRuleBuy == (int)Enum_RuleBuy.BuyBySingle)
                {
                    //单品满足
                    if (TryGetNextMaxPro_GiftByBuy(fid, ref entries, ref packages, curPros, out curPro, out times, actById.FRuleBuy, ref Qtys))
                    {
                        lstGifts.AddRange(GetGift(times, curPro, fid, Qtys));
                    }
                }
                else if (actById.FRuleBuy == (int)Enum_RuleBuy.BuySoloEvery)
                {
                    //begin foreach

                    // 逐条执行判断单个方案，再非常满足的情况下，计算赠品。
                    foreach (Promotion candidatePro in curPros)
                    {
                        // Every promotion is tested alone in a one-item list against the same
                        // undeducted quantities, so several promotions of a BuySoloEvery activity
                        // can each grant gifts from the same purchase.
                        if (TryGetNextMaxPro_GiftByBuy(fid, ref entries, ref packages, new List<Promotion> { candidatePro }, out curPro, out times, actById.FRuleBuy, ref Qtys))
                        {
                            lstGifts.AddRange(GetGift(times, curPro, fid, Qtys));
                        }
                    }
                    //end。
                }
            }


            return lstGifts;
        }

        /// <summary>
        /// 输出满足的方案，根据最多金额和最多种类返回有效方案 选出最优的订单，删除其余的；
        /// </summary>
        private bool TryGetNextMaxPro_GiftByBuy(int fid, ref List<OrderEntry> entries, ref List<PackageGoods> packages, List<Promotion> lstPros, out Promotion maxPro, out int oTimes, int rulebuy, ref decimal BuyQty)
        {
            bool bResult = false;
            oTimes = 1;
            maxPro = null;
            Dictionary<int, decimal> tmpres = new Dictionary<int, decimal>();
            // Per qualifying promotion: index 0 holds the smallest per-item multiple (leastsum),
            // and index 1 holds the bought quantity (buyQty).
            Dictionary<int, List<decimal>> ptyAmounts = new Dictionary<int, List<decimal>>();//保存方案的实际可购量和满额量键值对

            // The ids are copied before the loop because lstPros loses members inside it through
            // RemoveAll; the loop walks the copy and looks each promotion up again.
            List<int> lstpid = lstPros.Select(a => a.FPromotionID).ToList();
            List<BuyItem> lstBuyitems = new List<BuyItem>();
            Promotion pro;

            for (int i = 0; i < lstpid.Count; i++)
            {
                pro = lstPros.FindAll(a => a.FPromotionID == lstpid[i]).FirstOrDefault();
                int satisfyTypes = 0; //满足类数
                decimal buyQty = 0; //可购量
                decimal buyItemAmount = 0.00M; //满足实际数量的金额
                // Starting ceiling for the smallest multiple. Each satisfied buy item whose
                // multiple is lower replaces it, so for a GiftAll promotion it ends as the
                // multiple of the scarcest item.
                decimal leastsum = 1000;
                lstBuyitems = this._cacheEntities.GetBuyEntryByPromotionID(pro.FPromotionID);


                foreach (BuyItem item in lstBuyitems)
                {
                    decimal qty = 0;
                    decimal amount = 0;
                    // When FGiftPackage is GiftPackage_Y, only direct order entries count and
                    // component rows are ignored. qty is the quantity summed over all entries of
                    // the item divided by the required FQty. For example, 5 units with FQty 2 give
                    // 2.5, which counts the item as satisfied.
                    if (pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_Y)
                    {
                        //计算此方案,购买变体料总数Quantity，判断是否满足此方案
                        var orderentry = entries.FirstOrDefault(r => r.FItemID == item.FItemID);
                        if (orderentry != null)
                        {
                            List<OrderEntry> byVariants = entries.FindAll(r => r.FItemID == item.FItemID);
                            decimal orderentryqty = byVariants.Sum(r => r.FQuantity);
                            amount = byVariants.FirstOrDefault().FPrice;
                            qty = orderentryqty / Convert.ToInt32(item.FQty);
                            if (qty >= 1)//满足，计赠品
                            {
                                satisfyTypes++;
                                // buyQty adds the quantity of the first matching entry only,
                                // whereas qty above uses the sum over all entries with that item
                                // id.
                                buyQty += orderentry.FQuantity;
                                // The matched amount is the required quantity times the price of
                                // the first entry for the item. This amount is what GetMaxPro_Buy
                                // ranks promotions by.
                                buyItemAmount += (int)item.FQty * amount;

                                if (qty < leastsum)//sum是最少已购量数
                                {
                                    leastsum = qty;
                                }
                            }
                        }
                    }
                    // When FGiftPackage is GiftPackage_N, component quantities from packages count
                    // towards the item as well. For example, 1 loose unit plus component rows
                    // totalling 3, with FQty 2, gives (1 + 3) / 2 = 2.
                    if (pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N)
                    {
                        //计算此方案,购买变体料总数Quantity，判断是否满足此方案
                        decimal orderentryqty = 0;
                        var orderentry = entries.FirstOrDefault(r => r.FItemID == item.FItemID);
                        if (orderentry != null)
                        {
                            List<OrderEntry> byVariants = entries.FindAll(r => r.FItemID == item.FItemID);
                            orderentryqty += byVariants.Sum(r => r.FQuantity);
                            amount = byVariants.FirstOrDefault().FPrice;
                        }
                        //BOM子件情况:防止和单品项上共享
                        var pGoods = packages.FirstOrDefault(p => p.FItemID == item.FItemID);

                        if (pGoods != null)
                        {
                            List<PackageGoods> itemPackages = packages.FindAll(p => p.FItemID == item.FItemID);
                            itemPackages.ForEach(a => orderentryqty += a.FQtyScrap);
                        }

                        // When the item appears neither as an entry nor as a component,
                        // orderentryqty stays 0, qty is 0 and the item does not count as
                        // satisfied.
                        qty = orderentryqty / Convert.ToInt32(item.FQty);
                        if (qty >= 1)//满足，计赠品
                        {
                            satisfyTypes++;
                            //计数加上此商品
                            if (orderentry != null)
                            {
                                // The amount uses the entry price whenever a direct entry exists.
                                // Only when the item is present solely as a component does it add
                                // FQty times each component row's price.
                                buyItemAmount += (int)item.FQty * amount;
                            }
                            else if (pGoods != null)
                            {
                                List<PackageGoods> itemPackages = packages.FindAll(p => p.FItemID == item.FItemID);
                                itemPackages.ForEach(a => buyItemAmount += item.FQty * a.FPrice);
                            }


                            // Unlike the amount above, the bought quantity adds both the first
                            // entry's quantity and every component row's FQtyScrap when both
                            // exist.
                            if (orderentry != null)
                            {
                                buyQty += orderentry.FQuantity;
                            }
                            if (pGoods != null)
                            {
                                List<PackageGoods> itemPackages = packages.FindAll(p => p.FItemID == item.FItemID);
                                itemPackages.ForEach(a => buyQty += a.FQtyScrap);
                            }

                            if (qty < leastsum)
                            {
                                leastsum = qty;
                            }
                        }
                    }
                }


                // Threshold by gift mode: GiftByTypes needs at least FBuyTypeCount satisfied
                // items, GiftByQty needs a bought quantity of at least FBuyTypeCount, and GiftAll
                // needs every buy item satisfied. A promotion that fails is removed from lstPros,
                // so recursive calls and later BuyByPro passes never score it again.
                Enum_GiftModel giftMode = this.GetGiftModel(pro.FGiftModeID);
                if (giftMode == Enum_GiftModel.GiftModel_GiftByTypes && satisfyTypes < pro.FBuyTypeCount)
                {
                    //begin 条件不足  
                    this.WriteLog(string.Format("方案{2}不符合购买{0}种赠送：实际购买{1}种", pro.FBuyTypeCount, satisfyTypes, pro.FPromotionID));
                    lstPros.RemoveAll(a => a.FPromotionID == lstpid[i]);
                    continue;
                }
                else if (giftMode == Enum_GiftModel.GiftModel_GiftByQty && buyQty < pro.FBuyTypeCount)
                {
                    //不满足数量，表示此方案进入判断次数的方案
                    this.WriteLog(string.Format("方案{2}不符合购买{0}个赠送：实际购买{1}个", pro.FBuyTypeCount, buyQty, pro.FPromotionID));
                    lstPros.RemoveAll(a => a.FPromotionID == lstpid[i]);
                    continue;
                }
                else if (giftMode == Enum_GiftModel.GiftModel_GiftAll && satisfyTypes < lstBuyitems.FindAll(a => a.FPromotionID == pro.FPromotionID).Count())
                {
                    this.WriteLog(string.Format("方案{0}不符合购买所有赠送", pro.FPromotionID));
                    //购买类不满足,表示此方案进入判断次数的方案
                    lstPros.RemoveAll(a => a.FPromotionID == lstpid[i]);
                    continue;
                }
                else if (satisfyTypes <= 0 && buyQty <= 0)
                {
                    continue;
                }
                //END 

                //符合条件的处理
                tmpres.Add(pro.FPromotionID, buyItemAmount);
                ptyAmounts.Add(pro.FPromotionID, new List<decimal> { leastsum, buyQty });
                this.WriteLog(string.Format("满足方案{0}", pro.FPromotionID));
            }

            if (tmpres.Count > 0)
            {
                // Picks the promotion with the largest matched amount, using the tie-breaks of
                // GetMaxPro_Buy.
                int pid = GetMaxPro_Buy(lstPros, tmpres); //取最优方案

                //计算倍数
                maxPro = lstPros.Find(a => a.FPromotionID == pid);
                lstBuyitems = this._cacheEntities.GetBuyEntryByPromotionID(pid);
                // The chosen promotion leaves lstPros before the quota check, so a retry after a
                // quota shortfall can only choose among the others.
                lstPros.Remove(maxPro);
                Activity act = this._cacheEntities.GetActivityByActivityID(maxPro.FActivityID);

                // A multiple is computed only for promotions with GiftDouble_Y or under the
                // BuyByPro rule. GiftAll truncates the least multiple, so multiples 2.5 and 3 give
                // 2. GiftByQty divides the bought quantity by FBuyTypeCount, so 7 / 3 gives 2.
                // GiftByTypes uses CalcuteGiftTimes, which counts component rows only when
                // FGiftPackage is GiftPackage_N.
                if (maxPro.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_Y || rulebuy == (int)Enum_RuleBuy.BuyByPro)//倍数取满足量
                {
                    Enum_GiftModel mode = this.GetGiftModel(maxPro.FGiftModeID);
                    if (mode == Enum_GiftModel.GiftModel_GiftAll)
                    {
                        oTimes = (int)ptyAmounts[pid][0];
                    }
                    else if (mode == Enum_GiftModel.GiftModel_GiftByTypes)
                    {
                        bool flag = maxPro.FGiftPackage != (int)Enum_GiftPackage.GiftPackage_N ? false : true;
                        oTimes = CalcuteGiftTimes(entries, packages, lstBuyitems, maxPro.FBuyTypeCount, maxPro.FCompoundMode, flag);
                    }
                    else if (mode == Enum_GiftModel.GiftModel_GiftByQty)
                    {
                        oTimes = (int)(ptyAmounts[pid][1] / maxPro.FBuyTypeCount);
                    }
                }
                // GiftDouble_N is checked after the block above, so it forces a single grant even
                // under BuyByPro.
                if (maxPro.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_N)//单次
                {
                    oTimes = 1;
                }
                decimal maxBuyQty = ptyAmounts[pid][1];
                // JugeSumGift returns true when some gift quota is too small for this multiple.
                // The method then recurses on the remaining promotions. BuyQty and the true result
                // are set only when a promotion passes the quota check.
                if (JugeSumGift(fid, maxPro, oTimes, maxBuyQty))
                {
                    this.WriteLog(string.Format("方案{0} 赠品数量不足,倍数{1}！", pid, oTimes));
                    return TryGetNextMaxPro_GiftByBuy(fid, ref entries, ref packages, lstPros, out maxPro, out oTimes, rulebuy, ref BuyQty);
                }

                BuyQty = maxBuyQty;
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 返回购买方案：最优有效（按照实际金额、种类最大而逐步判断出来的）方案
        /// </summary>
        private int GetMaxPro_Buy(List<Promotion> lstPros, Dictionary<int, decimal> lstAmount)
        {
            var result = lstAmount.OrderBy(a => a.Value).LastOrDefault();
            int pid = result.Key;
            Promotion pro = lstPros.Find(a => a.FPromotionID == pid);
            decimal amount = lstAmount[pid];

            List<GiftItem> lstGifts = this._cacheEntities.GetGiftEntryByPromotionID(pro.FPromotionID);
            // Total value of the current pick's gifts, sale price times quantity. Ties within a
            // gift mode are decided by this value, and a lower promotion id wins when the values
            // are also equal.
            decimal gprice = lstGifts.Sum(g => g.FSalePrice * g.FQuantity);
            Enum_GiftModel giftmode = this.GetGiftModel(pro.FGiftModeID);
            foreach (var key in lstAmount.Keys)
            {
                if (key != pid && lstAmount[key] == amount)
                {
                    Promotion tmp = lstPros.Find(a => a.FPromotionID == key);
                    Enum_GiftModel tmpmode = this.GetGiftModel(tmp.FGiftModeID);
                    // Across gift modes a tie prefers GiftByQty over GiftByTypes, GiftByTypes over
                    // GiftAll, and GiftByQty over GiftAll. Each switch moves to the next key at
                    // once.
                    if (tmpmode == Enum_GiftModel.GiftModel_GiftByQty && giftmode == Enum_GiftModel.GiftModel_GiftByTypes)
                    {
                        pro = lstPros.Find(a => a.FPromotionID == key);
                        giftmode = tmpmode;
                        continue;
                    }
                    if (tmpmode == Enum_GiftModel.GiftModel_GiftByTypes && giftmode == Enum_GiftModel.GiftModel_GiftAll)
                    {
                        pro = lstPros.Find(a => a.FPromotionID == key);
                        giftmode = tmpmode;
                        continue;
                    }
                    if (tmpmode == Enum_GiftModel.GiftModel_GiftByQty && giftmode == Enum_GiftModel.GiftModel_GiftAll)
                    {
                        pro = lstPros.Find(a => a.FPromotionID == key);
                        giftmode = tmpmode;
                        continue;
                    }

                    //赠品类取次数1多次
                    if (tmpmode == Enum_GiftModel.GiftModel_GiftAll)
                    {
                        if (tmp.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_Y && pro.FGiftDouble != (int)Enum_GiftDouble.GiftDouble_Y)
                        {
                            pro = lstPros.Find(a => a.FPromotionID == key);
                        }
                        else if (tmp.FGiftDouble == pro.FGiftDouble)
                        {
                            List<GiftItem> lstGifts1 = this._cacheEntities.GetGiftEntryByPromotionID(tmp.FPromotionID);
                            decimal tmpprice = lstGifts1.Sum(g => g.FSalePrice * g.FQuantity);
                            if (tmpprice > gprice)
                            {
                                pro = lstPros.Find(a => a.FPromotionID == key);
                                gprice = tmpprice;
                            }
                            else if (tmpprice == gprice && tmp.FPromotionID < pro.FPromotionID)
                            {
                                pro = lstPros.Find(a => a.FPromotionID == key);
                            }
                        }
                    }
                    else if (tmpmode == Enum_GiftModel.GiftModel_GiftByTypes)
                    {
                        // Between GiftByTypes ties the order of preference is: more required item
                        // types, then GiftDouble_Y, then Compound_N over Compound_Y, then higher
                        // gift value, then lower promotion id.
                        if (tmp.FBuyTypeCount > pro.FBuyTypeCount)//取件数多的满足的方案
                        {
                            pro = lstPros.Find(a => a.FPromotionID == key);
                        }
                        else if (tmp.FBuyTypeCount == pro.FBuyTypeCount)
                        {
                            if (tmp.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_Y && pro.FGiftDouble != (int)Enum_GiftDouble.GiftDouble_Y)
                            {
                                pro = lstPros.Find(a => a.FPromotionID == key);
                            }
                            else if (tmp.FGiftDouble == pro.FGiftDouble)
                            {
                                if (tmp.FCompoundMode == (int)Enum_CompoundModel.Compound_N && pro.FCompoundMode == (int)Enum_CompoundModel.Compound_Y)
                                {
                                    pro = lstPros.Find(a => a.FPromotionID == key);
                                }
                                else if (tmp.FCompoundMode == pro.FCompoundMode)
                                {
                                    List<GiftItem> lstGifts1 = this._cacheEntities.GetGiftEntryByPromotionID(tmp.FPromotionID);
                                    decimal tmpprice = lstGifts1.Sum(g => g.FSalePrice * g.FQuantity);
                                    if (tmpprice > gprice)
                                    {
                                        pro = lstPros.Find(a => a.FPromotionID == key);
                                        gprice = tmpprice;
                                    }
                                    else if (tmpprice == gprice && tmp.FPromotionID < pro.FPromotionID)
                                    {
                                        pro = lstPros.Find(a => a.FPromotionID == key);
                                    }
                                }
                            }
                        }
                    }
                    else if (tmpmode == Enum_GiftModel.GiftModel_GiftByQty)
                    {
                        // Between GiftByQty ties, a larger FBuyTypeCount wins first. With equal
                        // counts, the candidate replaces the pick when the pick's FGiftDouble is
                        // 0, or when the candidate is GiftDouble_Y and the pick is GiftDouble_N.
                        // Otherwise gift value decides, then the lower promotion id.
                        if (tmp.FBuyTypeCount > pro.FBuyTypeCount)//取数量多的满足的方案
                        {
                            pro = lstPros.Find(a => a.FPromotionID == key);
                        }
                        else if (tmp.FBuyTypeCount == pro.FBuyTypeCount)
                        {
                            if (tmp.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_Y && pro.FGiftDouble == 0)//多次的优先满足方案
                            {
                                pro = lstPros.Find(a => a.FPromotionID == key);
                            }
                            else if (tmp.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_N && pro.FGiftDouble == 0)
                            {
                                pro = lstPros.Find(a => a.FPromotionID == key);
                            }
                            else if (tmp.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_Y && pro.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_N)
                            {
                                pro = lstPros.Find(a => a.FPromotionID == key);
                            }
                            else
                            {
                                List<GiftItem> lstGifts1 = this._cacheEntities.GetGiftEntryByPromotionID(tmp.FPromotionID);
                                decimal tmpprice = lstGifts1.Sum(g => g.FSalePrice * g.FQuantity);
                                if (tmpprice > gprice)//多次取实际金额优先满足方案
                                {
                                    pro = lstPros.Find(a => a.FPromotionID == key);
                                    gprice = tmpprice;
                                }
                                else if (tmpprice == gprice && tmp.FPromotionID < pro.FPromotionID)
                                {
                                    pro = lstPros.Find(a => a.FPromotionID == key);
                                }
                            }
                        }
                    }
                }
            }
            this.WriteLog(string.Format("实际最优方案{0}", pro.FPromotionID));

            return pro.FPromotionID;
        }

        /// <summary>
        /// 从订单明细、虚拟组装表移除的符合最优方案的商品
        /// </summary>
        private void RemoveInvalid_Buy(Promotion pro, ref List<OrderEntry> entries, ref List<PackageGoods> packages, int times)
        {
            Enum_GiftModel mode = this.GetGiftModel(pro.FGiftModeID);
            if (mode == Enum_GiftModel.GiftModel_GiftAll)
            {
                this.RemoveInvalid_BuyAll(pro, ref entries, ref packages, times);
            }
            else if (mode == Enum_GiftModel.GiftModel_GiftByTypes)
            {
                this.RemoveInvalid_BuyType(pro, ref entries, ref packages, times);//数量有一个整除关系
            }
            else if (mode == Enum_GiftModel.GiftModel_GiftByQty)
            {
                this.RemoveInvalid_BuyQty(pro, ref entries, ref packages, times);
            }
        }

        /// <summary>
        /// 从订单明细、虚拟组装表移除的符合最优方案的（购买所有赠送）商品
        /// </summary>
        private void RemoveInvalid_BuyAll(Promotion pro, ref List<OrderEntry> entries, ref List<PackageGoods> packages, int times)
        {
            List<BuyItem> lst = this._cacheEntities.GetBuyEntryByPromotionID(pro.FPromotionID);
            foreach (BuyItem item in lst)
            {

                OrderEntry orderentry = entries.FirstOrDefault(r => r.FItemID == item.FItemID);
                var pGoods = packages.FirstOrDefault(p => p.FItemID == item.FItemID);
                var actqty = item.FQty * times;
                if (orderentry != null)
                {
                    //存在订单头
                    if ((orderentry.FQuantity - actqty) >= 0)
                    {
                        //存在订单头，而且数量>=购买量，从头扣除数量
                        orderentry.FQuantity -= actqty;

                        // A packaged entry also owns scaled component rows, so each component row
                        // drops by the per-package component quantity times the removed packages.
                        // This keeps packages in step with the entries.
                        if (orderentry.FPackagedGoods > 0)
                        {
                            List<PackageGoods> components = this._cacheEntities.GetPackageGoods(orderentry.FPackagedGoods);
                            foreach (var component in components)
                            {
                                packages.FindAll(a => a.FItemID == component.FItemID && a.FGoodsCode == component.FGoodsCode).FirstOrDefault().FQtyScrap -= (int)(component.FQtyScrap * actqty);
                            }
                        }
                        actqty = 0;
                    }
                    else if (pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N && pGoods != null && orderentry.FQuantity + pGoods.FQtyScrap >= actqty)
                    {
                        //存在订单头，而且数量+虚拟组装数量>购买量
                        actqty -= orderentry.FQuantity;
                        orderentry.FQuantity = 0;
                        pGoods.FQtyScrap -= (int)actqty;

                        //订单明细里找到虚拟组装的套装，并且减去套装分销总数
                        OrderEntry tmporderentry = entries.FirstOrDefault(a => a.FItemID == pGoods.FGoodsCode);
                        List<PackageGoods> components = this._cacheEntities.GetPackageGoods(pGoods.FGoodsCode);
                        PackageGoods pg = components.Find(a => a.FItemID == item.FItemID);
                        tmporderentry.FQuantity -= actqty / pg.FQtyScrap;
                        actqty = 0;
                    }
                }
                else if (pro.FGiftPackage == 0 && pGoods != null && pGoods.FQtyScrap >= actqty)//虚拟组装足够         
                {
                    pGoods.FQtyScrap -= (int)actqty;
                    //订单明细里找到虚拟组装的套装，并且减去套装分销总数
                    OrderEntry tmporderentry = entries.FirstOrDefault(a => a.FItemID == pGoods.FGoodsCode);
                    List<PackageGoods> components = this._cacheEntities.GetPackageGoods(pGoods.FGoodsCode);
                    PackageGoods pg = components.Find(a => a.FItemID == item.FItemID);
                    tmporderentry.FQuantity -= actqty / pg.FQtyScrap;
                    actqty = 0;
                }
            }

        }

        /// <summary>
        /// 从订单明细、虚拟组装表移除的符合最优方案的（购买数量赠送）商品
        /// </summary>
        private void RemoveInvalid_BuyQty(Promotion pro, ref List<OrderEntry> entries, ref List<PackageGoods> packages, int times)
        {
            List<BuyItem> items = this._cacheEntities.GetBuyEntryByPromotionID(pro.FPromotionID);

            //begin 买就送去除有效量
            if (pro.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_N)//单次
            {
                decimal buyTotalQty = 0;
                foreach (var item in items)
                {
                    OrderEntry orderentry = entries.FirstOrDefault(r => r.FItemID == item.FItemID);
                    //BOM子件情况:防止和单品项上共享
                    var pGoods = packages.FirstOrDefault(p => p.FItemID == item.FItemID);

                    if (orderentry != null)
                    {
                        buyTotalQty += orderentry.FQuantity;
                    }
                    if (pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N && pGoods != null)
                    {
                        buyTotalQty += pGoods.FQtyScrap;
                    }
                }
                //还剩余的数量，将多余的体现在头表或者BOM表
                decimal remain = buyTotalQty - (pro.FGiftAdditionCount > 0 ? (decimal)((int)(buyTotalQty - (decimal)pro.FBuyTypeCount) / pro.FGiftAdditionCount * pro.FGiftAdditionCount) : 0) - (decimal)pro.FBuyTypeCount;
                for (int i = 0; i < items.Count; i++)
                {

                    // The amount still to take is recomputed from the shrinking total on each
                    // item. Items are drained in buy-list order until the total falls to remain.
                    decimal buyqty = buyTotalQty - remain;
                    //满足优先分配度
                    if (buyqty > 0)
                    {
                        OrderEntry orderentry = entries.FirstOrDefault(r => r.FItemID == items[i].FItemID);
                        PackageGoods pGoods = packages.FirstOrDefault(p => p.FItemID == items[i].FItemID);
                        if (orderentry != null)
                        {
                            if (orderentry.FQuantity >= buyqty)
                            {
                                orderentry.FQuantity -= buyqty;
                                buyTotalQty -= buyqty;

                            }
                            else
                            {
                                buyTotalQty -= orderentry.FQuantity;
                                orderentry.FQuantity = 0;
                            }
                            buyqty = buyTotalQty - remain;
                        }
                        // Whatever the entry could not cover comes from the item's component row.
                        // The owning package entry is reduced by buyqty divided by the per-package
                        // quantity, or zeroed when the row is emptied.
                        if (buyqty > 0 && pGoods != null && pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N)//此时要按照BOM计算数量，BOM信息的数量决定是否满足方案，计数操作就跟着变化
                        {
                            int goodcode = pGoods.FGoodsCode;

                            if (pGoods.FQtyScrap >= buyqty)
                            {
                                pGoods.FQtyScrap -= (int)buyqty;
                                //此时头表对应的是BOM组装品，同事肩上BOM表中2者相等时的比列
                                List<PackageGoods> Pgoods = this._cacheEntities.GetPackageGoods(goodcode);
                                PackageGoods pg = Pgoods.Find(a => a.FItemID == items[i].FItemID);
                                entries.FindAll(a => a.FItemID == goodcode).FirstOrDefault().FQuantity -= buyqty / pg.FQtyScrap;

                                buyTotalQty -= buyqty;
                            }
                            else
                            {
                                buyTotalQty -= pGoods.FQtyScrap;
                                pGoods.FQtyScrap = 0;
                                entries.FindAll(a => a.FItemID == goodcode).FirstOrDefault().FQuantity = 0;
                            }
                        }

                    }
                }
            }

            else//可以多次满足方案的情况
            {
                // Multi-grant case: the amount to remove is threshold times multiple, for example
                // 3 × 2 = 6. It is taken from the buy items in list order, entries first and then
                // component rows.
                decimal remainingQty = pro.FBuyTypeCount * times;
                foreach (var item in items)
                {

                    OrderEntry orderentry = entries.FirstOrDefault(r => r.FItemID == item.FItemID);
                    //BOM子件情况:防止和单品项上共享
                    var pGoods = packages.FirstOrDefault(p => p.FItemID == item.FItemID);

                    if (remainingQty > 0)
                    {

                        if (orderentry != null)
                        {
                            if (orderentry.FQuantity >= remainingQty)
                            {
                                orderentry.FQuantity -= remainingQty;

                                // Removing packages also shrinks their component rows by the
                                // per-package quantity times the removed count, both when the
                                // entry covers everything and when it is emptied.
                                if (orderentry.FPackagedGoods > 0)
                                {
                                    List<PackageGoods> components = this._cacheEntities.GetPackageGoods(orderentry.FPackagedGoods);
                                    foreach (var component in components)
                                    {
                                        packages.FindAll(a => a.FItemID == component.FItemID && a.FGoodsCode == component.FGoodsCode).FirstOrDefault().FQtyScrap -= (int)(component.FQtyScrap * remainingQty);
                                    }
                                }
                                remainingQty = 0;
                            }
                            else
                            {
                                remainingQty -= orderentry.FQuantity;
                                if (orderentry.FPackagedGoods > 0)
                                {
                                    List<PackageGoods> components = this._cacheEntities.GetPackageGoods(orderentry.FPackagedGoods);
                                    foreach (var component in components)
                                    {
                                        packages.FindAll(a => a.FItemID == component.FItemID && a.FGoodsCode == component.FGoodsCode).FirstOrDefault().FQtyScrap -= (int)(component.FQtyScrap * orderentry.FQuantity);
                                    }
                                }
                                orderentry.FQuantity = 0;
                            }
                        }

                        //此时要按照BOM计算数量，BOM信息的数量决定是否满足方案，计数操作就跟着变化
                        if (remainingQty > 0 && pGoods != null && pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N)
                        {
                            if (pGoods.FQtyScrap >= remainingQty)
                            {
                                pGoods.FQtyScrap -= (int)remainingQty;
                                int goodcode = pGoods.FGoodsCode;
                                OrderEntry entry = entries.FirstOrDefault(a => a.FItemID == goodcode);
                                List<PackageGoods> components = this._cacheEntities.GetPackageGoods(goodcode);
                                PackageGoods itemComponent = components.Find(a => a.FItemID == item.FItemID);
                                entry.FQuantity -= remainingQty / itemComponent.FQtyScrap;

                                remainingQty = 0;
                            }
                            else
                            {
                                remainingQty -= pGoods.FQtyScrap;
                                pGoods.FQtyScrap = 0;

                                int goodcode = pGoods.FGoodsCode;
                                OrderEntry entry = entries.FirstOrDefault(a => a.FItemID == goodcode);
                                entry.FQuantity = 0;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 从订单明细、虚拟组装表移除的符合最优方案的（购买种类赠送）商品
        /// </summary>
        private void RemoveInvalid_BuyType(Promotion pro, ref List<OrderEntry> entries, ref List<PackageGoods> packages, int times)
        {
            List<BuyItem> items = this._cacheEntities.GetBuyEntryByPromotionID(pro.FPromotionID);
            int curTimes = 0;
            List<TimesInfo> lstTInfo = new List<TimesInfo>();

            //统计每个购买商品的可满足倍数和余数（单品+虚拟组装子件）
            foreach (BuyItem buy in items)
            {
                OrderEntry orderentry = entries.FirstOrDefault(a => a.FItemID == buy.FItemID);
                if (orderentry != null)
                {
                    lstTInfo.Add(new TimesInfo(buy.FItemID, (int)(orderentry.FQuantity / buy.FQty), (int)(orderentry.FQuantity % buy.FQty)));
                }
                // With GiftPackage_N, component quantities add to an item's coverage and
                // remainders are combined with a carry. For example, with FQty 3, an entry of 7
                // gives 2 r1 and a component row of 5 gives 1 r2; the sum is 3 r3, which carries
                // to 4 r0.
                if (pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N)
                {
                    PackageGoods pGoods = packages.FirstOrDefault(a => a.FItemID == buy.FItemID);
                    if (pGoods != null)
                    {
                        TimesInfo info = lstTInfo.FirstOrDefault(a => a.fItemid == buy.FItemID);
                        if (info != null)
                        {
                            info.fTimes += (int)(pGoods.FQtyScrap / buy.FQty);
                            info.fYu += (int)(pGoods.FQtyScrap % buy.FQty);
                            if (info.fYu >= buy.FQty)
                            {
                                info.fTimes += 1;
                                info.fYu = (int)(info.fYu - buy.FQty);
                            }
                        }
                        else
                        {
                            lstTInfo.Add(new TimesInfo(buy.FItemID, (int)(pGoods.FQtyScrap / buy.FQty), (int)(pGoods.FQtyScrap % buy.FQty)));
                        }
                    }
                }
            }

            while (times > 0)
            {
                // Sorting by coverage puts the best-covered items first. The last item counted
                // among the first FBuyTypeCount buy items then holds the smallest multiple of that
                // group.
                lstTInfo = lstTInfo.OrderByDescending(a => a.fTimes).ToList();
                int count = pro.FBuyTypeCount;
                int index = -1;
                for (int i = 0; i < lstTInfo.Count; i++)
                {
                    if (count <= 0)
                    {
                        break;
                    }
                    if (items.Exists(a => a.FItemID == lstTInfo[i].fItemid))
                    {
                        count--;
                        index = i;
                    }
                }

                //取满足种类数的最小倍数，并从各商品中扣除
                if (index >= 0 && count == 0)
                {
                    count = pro.FBuyTypeCount;
                    curTimes = lstTInfo[index].fTimes;
                    foreach (TimesInfo ti in lstTInfo)
                    {
                        if (count <= 0)
                        {
                            break;
                        }
                        if (items.Exists(a => a.FItemID == ti.fItemid))
                        {
                            ti.fTimes -= curTimes;
                            count--;
                        }
                    }
                }
                // curTimes keeps its last value when no full group is found in a pass, and times
                // shrinks by that value.
                times -= curTimes;

                //从订单明细、虚拟组装表扣除数量
                int removed = 0;
                // Walks the items in the sorted order and deducts FQty times curTimes, counting
                // only the items actually deducted, until FBuyTypeCount items are done. An item
                // that cannot be covered is passed over without counting.
                foreach (TimesInfo ti in lstTInfo)
                {
                    if (removed >= pro.FBuyTypeCount)
                    {
                        break;
                    }
                    OrderEntry orderentry = entries.FirstOrDefault(a => a.FItemID == ti.fItemid);
                    BuyItem buy = items.FirstOrDefault(a => a.FItemID == ti.fItemid);
                    PackageGoods pGoods = packages.FirstOrDefault(a => a.FItemID == ti.fItemid);
                    if (orderentry != null && buy != null)
                    {
                        decimal remainqty = orderentry.FQuantity - buy.FQty * curTimes;
                        if (remainqty >= 0)
                        {
                            orderentry.FQuantity = remainqty;
                            removed++;
                            if (orderentry.FPackagedGoods > 0)
                            {
                                List<PackageGoods> components = this._cacheEntities.GetPackageGoods(orderentry.FPackagedGoods);
                                foreach (PackageGoods pg in components)
                                {
                                    // For a packaged entry, the component rows are recalculated
                                    // from the remaining entry quantity, per-package quantity
                                    // times remainder, rather than reduced by a difference.
                                    packages.FindAll(a => a.FItemID == pg.FItemID && a.FGoodsCode == pg.FGoodsCode).FirstOrDefault().FQtyScrap = (int)(pg.FQtyScrap * remainqty);
                                }
                            }
                        }
                        else if (pro.FGiftPackage == (int)Enum_GiftPackage.GiftPackage_N && pGoods != null && remainqty + pGoods.FQtyScrap >= 0)
                        {
                            decimal lackqty = buy.FQty * curTimes - orderentry.FQuantity;
                            pGoods.FQtyScrap -= (int)lackqty;
                            orderentry.FQuantity = 0;
                            //订单明细里找到虚拟组装的套装，并且减去套装分销总数
                            OrderEntry tmporderentry = entries.FirstOrDefault(a => a.FItemID == pGoods.FGoodsCode);
                            List<PackageGoods> components = this._cacheEntities.GetPackageGoods(pGoods.FGoodsCode);
                            PackageGoods pg = components.Find(a => a.FItemID == ti.fItemid);
                            tmporderentry.FQuantity -= lackqty / pg.FQtyScrap;
                            removed++;
                        }
                    }
                    else if (buy != null && pGoods != null && pGoods.FQtyScrap >= buy.FQty * curTimes)//虚拟组装足够
                    {
                        pGoods.FQtyScrap -= (int)(buy.FQty * curTimes);
                        OrderEntry tmporderentry = entries.FirstOrDefault(a => a.FItemID == pGoods.FGoodsCode);
                        List<PackageGoods> components = this._cacheEntities.GetPackageGoods(pGoods.FGoodsCode);
                        PackageGoods pg = components.Find(a => a.FItemID == ti.fItemid);
                        tmporderentry.FQuantity -= buy.FQty * curTimes / pg.FQtyScrap;
                        removed++;
                    }
                }
            }
        }

        /// <summary>
        /// 获取符合买满送金额条件的方案
        /// 1.根据超过最大有效方案ID的方案按照满足的金额从大到小排序，从前往后取1单位金额的订单合计，取满足的方案，能倍数计算尽可能满足的方案。
        /// 2.认为满足的多个方案中，适用件数大的整除小的方案
        /// </summary>
        private bool TryGetNextMaxPro_GiftByReach(int fid, decimal orderAmount, List<Promotion> lstPros, out Promotion maxPro, out int oTimes, ref Dictionary<int, decimal> lstentryamount)
        {
            oTimes = 1;//若只计满足方案的可赠送倍数
            maxPro = null;
            decimal realpro = 0;
            decimal realAmount = 0;
            List<BuyItem> lstBuyEntry = new List<BuyItem>();

            //begin mode 
            List<int> lstpid = lstPros.OrderBy(p => p.FAmount).Reverse().Select(a => a.FPromotionID).ToList();
            for (int i = 0; i < lstpid.Count; i++)
            {
                var pro = lstPros.FindAll(a => a.FPromotionID == lstpid[i]).FirstOrDefault();
                Enum_GiftModel giftModel = this.GetGiftModel(pro.FGiftModeID);

                if (orderAmount < pro.FAmount)//没有达到金额
                {
                    this.WriteLog(string.Format("方案{0}购买金额不足，满足金额{1}，实际金额{2}", pro.FPromotionID, pro.FAmount, orderAmount));
                    lstPros.Remove(pro);
                    continue;
                }

                //begin 达到满足金额条件
                lstBuyEntry = this._cacheEntities.GetBuyEntryByPromotionID(pro.FPromotionID);

                //begin 根据适用类型计算有效金额
                if (giftModel == Enum_GiftModel.GiftModel_AdaptAll)
                {
                    // isCross becomes true as soon as the order holds an item id that is not in
                    // the promotion's buy list.
                    bool isCross = false;

                    if (lstBuyEntry != null && lstBuyEntry.Count() > 0)
                    {
                        var lstid = lstBuyEntry.Select(a => a.FItemID);
                        foreach (int id in lstentryamount.Keys)
                        {
                            if (!lstid.Contains(id))
                            {
                                isCross = true;
                                break;
                            }
                        }
                    }

                    // An AdaptAll promotion qualifies on the full orderAmount when it lists no buy
                    // items or when isCross is set. Its multiple is the truncated quotient: 250 /
                    // 100 gives 2. realpro starts at 0, so only a positive FAmount can be chosen.
                    if (lstBuyEntry == null || lstBuyEntry.Count() <= 0 || isCross)
                    {
                        if (pro.FAmount > realpro && orderAmount >= pro.FAmount)
                        {
                            realpro = pro.FAmount;
                            maxPro = pro;
                            this.WriteLog(string.Format("方案{0}金额满足", pro.FPromotionID));
                            realAmount = orderAmount;
                            oTimes = (int)(orderAmount / pro.FAmount);
                            break;
                        }
                        else
                        {
                            this.WriteLog(string.Format("方案{0}金额不满足", pro.FPromotionID));
                        }
                    }
                    else if (!isCross)
                    {
                        this.WriteLog(string.Format("方案{0}金额不满足", pro.FPromotionID));
                        lstPros.Remove(pro);
                    }
                }
                else if (giftModel == Enum_GiftModel.GiftModel_AdaptList && lstBuyEntry!=null && lstBuyEntry.Count>0)
                {
                    realAmount = 0;
                    foreach (BuyItem item in lstBuyEntry)
                    {

                        if (!lstentryamount.ContainsKey(item.FItemID))
                        {
                            continue;
                        }
                        realAmount += lstentryamount[item.FItemID];
                    }

                    if (pro.FAmount > realpro && realAmount >= pro.FAmount)
                    {
                        realpro = pro.FAmount;
                        maxPro = pro;
                        this.WriteLog(string.Format("方案{0}金额满足", pro.FPromotionID));
                        oTimes = (int)(realAmount / pro.FAmount);
                        break;
                    }
                    else
                    {
                        this.WriteLog(string.Format("方案{0}金额不满足", pro.FPromotionID));
                    }
                }
                //end
            }
            //end

            if (maxPro != null)
            {
                this.WriteLog(string.Format("最优方案{0}", maxPro.ToString()));
                lstPros.Remove(maxPro);
                int curactivityid = this._cacheEntities.GetActivityByActivityID(maxPro.FActivityID).FRuleReach;
                // Only a ReachByPro activity or a GiftDouble_Y promotion keeps the computed
                // multiple; every other chosen promotion is granted once.
                if (curactivityid != (int)Enum_RuleReach.ReachByPro && maxPro.FGiftDouble != (int)Enum_GiftDouble.GiftDouble_Y)
                {
                    oTimes = 1;
                }
                // The bought count passed is 0, so the quota check adds no addition bonus whenever
                // FBuyTypeCount is 0 or more, and GetGift is likewise called with 0 by the caller.
                if (JugeSumGift(fid, maxPro, oTimes, 0))
                {
                    this.WriteLog(string.Format("方案{0}，赠品数量不足", maxPro.FPromotionID));


                    return TryGetNextMaxPro_GiftByReach(fid, orderAmount, lstPros, out maxPro, out oTimes, ref lstentryamount);
                }
                else
                {
                    // ReachByPro consumes FAmount times the multiple from the per-item amounts, so
                    // later passes see only the rest. For example, 200 against {A: 150, B: 120}
                    // leaves A 0 and B 70. AdaptAll drains items in key order; other modes drain
                    // only the items of the buy list.
                    if(curactivityid == (int)Enum_RuleReach.ReachByPro)
                    {
                        decimal proAmount = maxPro.FAmount * oTimes;
                        if(maxPro.FGiftModeID == (int)Enum_GiftModel.GiftModel_AdaptAll)
                        {
                            List<int> itemids = lstentryamount.Keys.ToList();
                            foreach (int itemid in itemids)
                            {
                                if (proAmount <= 0)
                                {
                                    break;
                                }

                                if (proAmount >= lstentryamount[itemid])
                                {
                                    proAmount -= lstentryamount[itemid];
                                    lstentryamount[itemid] = 0;
                                }
                                else
                                {
                                    lstentryamount[itemid] = lstentryamount[itemid] - proAmount;
                                    proAmount = 0;
                                }

                            }
                        }
                        else
                        {
                            foreach (var item in lstBuyEntry)
                            {
                                if (proAmount <= 0)
                                {
                                    continue;
                                }
                                if (lstentryamount.ContainsKey(item.FItemID))
                                {
                                    if (proAmount >= lstentryamount[item.FItemID])
                                    {
                                        proAmount -= lstentryamount[item.FItemID];
                                        lstentryamount[item.FItemID] = 0;
                                    }
                                    else
                                    {
                                        lstentryamount[item.FItemID] = lstentryamount[item.FItemID] - proAmount;
                                        proAmount = 0;
                                    }
                                }
                                   
                            }
                        }
                        // proAmount here is the part of the consumed amount that the per-item
                        // amounts could not absorb; it is 0 when they covered it.
                        this.WriteLog(string.Format("已经移除有效金额{0}", proAmount));
                    }
                    this.WriteLog(string.Format("满足方案ID{0},方案金额{1},实际金额{2},倍数{3}", maxPro.FPromotionID, maxPro.FAmount, realAmount, oTimes));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// begin 满就送 方案 并加上赠品。 处理活动
        /// </summary>
        private List<GiftItem> DoPromotionByFID_GiftByReach(int fid, List<Promotion> lstPros)
        {
            ///根据订单实际体，判断该订单能够符合的方案，判断规则  先判断套内，再判断套外 ，判断金额方案还是 总量方案
            ///未配置活动，没有符合条件的方案，如果方案有多个，选择金额大的方案
            ///均不满足的情况下，移除方案；继续1查询新的满足满省套外之外的方案    判断套外时，取满减金额过滤

            List<GiftItem> lstResult = new List<GiftItem>();

            List<Order> lstOrders = this._cacheEntities.GetOrderByFid(fid);
            if (lstOrders == null)
            {
                return lstResult;

            }
            Order drOrder = lstOrders.FirstOrDefault();
            // The order's paid amount is the base that every promotion threshold is compared
            // against; the bill-level discount is spread over the items separately below.
            decimal orderAmount = drOrder.FActPayAmount;
            decimal billDiscountFee = drOrder.FBillDiscountFee;
            int otimes = 1;
            List<OrderEntry> lstentries = this._cacheEntities.GetOrderEntryByFid(fid);
            Dictionary<int, decimal> lstentryamount = new Dictionary<int, decimal>();
            List<int> lstPid = lstPros.Select(a => a.FPromotionID).ToList();
            this.WriteLogFormat("开始满就送：订单号={0} 购买金额{1} 判断的方案ID有：{2}", fid, orderAmount, string.Join(",", lstPid));

            List<int> lstActivity = this.GetActivityIDByPromotions(lstPros);
            lstActivity.ForEach(a =>
           {
               orderAmount = drOrder.FActPayAmount;
               lstentryamount.Clear();
               // Net amount per item: price times quantity minus the line discount.
               lstentries.ForEach(e => { lstentryamount.Add(e.FItemID, e.FPrice * e.FQuantity - e.FDiscountFee); });//同一商品的数量计算为一行,实际上
               // The bill discount is spread over the items in proportion to their net amounts and
               // rounded to 2 places away from zero. For example, A 60, B 40 and a discount of 10
               // give A 54 and B 36.
               if (billDiscountFee > 0)
               {
                   decimal sumamount = 0;
                   foreach (int key in lstentryamount.Keys)
                   {
                       sumamount += lstentryamount[key];
                   }
                   List<int> keys = lstentryamount.Keys.ToList();
                   foreach (int key in keys)
                   {
                       decimal tmpbillDis = billDiscountFee * lstentryamount[key] / sumamount;
                       lstentryamount[key] -= System.Math.Round(tmpbillDis, 2, MidpointRounding.AwayFromZero);
                   }
               }

               List<Promotion> lsttmpPros = lstPros.FindAll(p => p.FActivityID == a);
               Promotion maxPro = null;
               if (this.TryGetNextMaxPro_GiftByReach(fid, orderAmount, lsttmpPros, out maxPro, out otimes, ref lstentryamount))
               {
                   lstResult.AddRange(this.GetGift(otimes, maxPro, fid, 0));
                   int curactivityid = this._cacheEntities.GetActivityByActivityID(maxPro.FActivityID).FRuleReach;
                   if (curactivityid == (int)Enum_RuleReach.ReachByPro)
                   {
                       //处理最优方案 ，移除最优方案涉及的金额
                       Func<bool> func = () =>
                       {
                           orderAmount -= maxPro.FAmount * otimes;
                           return this.TryGetNextMaxPro_GiftByReach(fid, orderAmount, lsttmpPros, out maxPro, out otimes, ref lstentryamount);
                       };
                       while (func())
                       {
                           lstResult.AddRange(this.GetGift(otimes, maxPro, fid, 0));
                       }
                   }
               }

           });
            return lstResult;
        }

        /// <summary>
        /// 基于满足总量的活动
        /// </summary>
        private List<GiftItem> DoPromotionByFID_GiftByFull(int fid, List<Promotion> lstPros)
        {
            List<GiftItem> lstGifts = new List<GiftItem>();
            List<int> lstPid = lstPros.Select(a => a.FPromotionID).ToList();
            this.WriteLog(string.Format("开始全场送：订单ID={0} 判断的方案ID有：{1}", fid, string.Join(",", lstPid)));

            List<OrderEntry> lstentries = this._cacheEntities.GetOrderEntryByFid(fid);
            // Total quantity of the order; it is passed to the quota check and to GetGift as the
            // bought count behind the addition bonus.
            decimal realQty = lstentries.Sum(a => a.FQuantity);

            List<int> lstTimes = new List<int>(lstPros.Count);
            if (this.TryGetNextMaxPro_GiftByFull(lstentries, lstPros, out lstTimes))
            {
                // Indexes of lstPros and lstTimes line up, because TryGetNextMaxPro_GiftByFull
                // removes failing promotions from lstPros and adds a multiple only for the
                // promotions it keeps.
                for (int i = 0; i < lstPros.Count(); i++)
                {
                    if (!this.JugeSumGift(fid, lstPros[i], lstTimes[i], realQty))
                    {
                        lstGifts.AddRange(this.GetGift(lstTimes[i], lstPros[i], fid, realQty));
                    }
                    else
                    {
                        this.WriteLogFormat("方案{0} 赠品数量不足", lstPros[i].FPromotionID);
                    }
                }
            }
            return lstGifts;
        }

        /// <summary>
        /// 全场活动 获取符合整个订单条件的方案。返回倍数集合
        /// </summary>
        private bool TryGetNextMaxPro_GiftByFull(List<OrderEntry> lstentries, List<Promotion> lstPros, out List<int> olstTimes)
        {
            List<int> lstTimes = new List<int>(lstPros.Count);
            List<int> pros = new List<int>();
            lstPros.ForEach(p => { pros.Add(p.FPromotionID); });
            foreach (int pid in pros)
            {
                Promotion pro = lstPros.Find(pro1 => pro1.FPromotionID == pid);
                Enum_GiftModel giftmode = this.GetGiftModel(pro.FGiftModeID);

                if (giftmode == Enum_GiftModel.GiftModel_GiftByQty)//条件不足
                {
                    if (lstentries.Sum(e => e.FQuantity) < pro.FBuyTypeCount)
                    {
                        lstPros.Remove(pro);
                        continue;
                    }
                }
                else if (giftmode == Enum_GiftModel.GiftModel_GiftByTypes && lstentries.Count < pro.FBuyTypeCount)
                {
                    lstPros.Remove(pro);
                    continue;
                }

                // A multiple other than 1 arises only with GiftDouble_Y. GiftAll takes the floor
                // of the total quantity, GiftByQty takes the floor of total / FBuyTypeCount (7 / 3
                // gives 2), and GiftByTypes uses CalcuteGiftTimes on the entries.
                int times = 1;
                if (pro.FGiftDouble == (int)Enum_GiftDouble.GiftDouble_Y)
                {
                    if (giftmode == Enum_GiftModel.GiftModel_GiftAll)
                    {
                        times = (int)Math.Floor(lstentries.Sum(e => e.FQuantity));
                    }
                    else if (giftmode == Enum_GiftModel.GiftModel_GiftByTypes)
                    {
                        times = this.CalcuteGiftTimes(lstentries, null, null, pro.FBuyTypeCount, pro.FCompoundMode);
                    }
                    else if (giftmode == Enum_GiftModel.GiftModel_GiftByQty)
                    {
                        times = (int)Math.Floor(lstentries.Sum(e => e.FQuantity) / pro.FBuyTypeCount);
                    }
                }
                lstTimes.Add(times);
            }
            olstTimes = lstTimes;
            return true;
        }

        /// <summary>
        /// 订单添加赠品
        /// </summary>
        private List<GiftItem> GetGift(int intimes, Promotion maxPro, int fid, decimal buyCount)
        {
            List<KeyValuePair<string, decimal>> lstTaken = new List<KeyValuePair<string, decimal>>();//本组已扣减的赠品限量
            // This local delegate, not the private method of the same name, is what
            // TryControlPackageGoods receives. Its quota key is "promotion id|item id". An item
            // with no quota entry always passes. Otherwise the requested amount must not exceed
            // the remaining quota; when it fits, it is recorded through UpdateGiftSum and
            // remembered in lstTaken.
            System.Func<int, decimal, bool> TryControlGiftSum = (iItemID, iQty) =>
            {
                bool bResult = true;
                decimal? qty = 0;
                string key = string.Format("{0}|{1}", maxPro.FPromotionID, iItemID);
                //分批并行添加时，检查与扣减限量须一并完成
                lock (this._objLock)
                {
                    var isexist = this._cacheEntities.TryGetGiftSum(key, out qty);
                    if (isexist)
                    {
                        if (iQty <= qty && qty != null)
                        {
                            this._cacheEntities.UpdateGiftSum(key, iQty);
                            lstTaken.Add(new KeyValuePair<string, decimal>(key, iQty));
                            bResult = true;
                        }
                        else
                        {
                            bResult = false;
                        }
                    }
                    else
                    {
                        bResult = true;
                    }
                }
                return bResult;
            };
            List<GiftItem> lstgifts = _cacheEntities.GetGiftEntryByPromotionID(maxPro.FPromotionID);
            List<Order> lstorder = this._cacheEntities.GetOrderByFid(fid);

            int otimes = intimes;
            // min and max come from every gift row of the promotion, and every index between them
            // is tried in turn.
            if (lstgifts.FindAll(a => a.FIndex != -1).Count > 0)
            {
                var order = lstgifts.OrderBy(a => a.FIndex);
                int min = Convert.ToInt32(order.FirstOrDefault().FIndex);
                int max = Convert.ToInt32(order.LastOrDefault().FIndex);
                List<GiftItem> gifts = null;
                List<GiftItem> tmpgifts = null;
                for (int i = min; i <= max; i++)
                {
                    tmpgifts = lstgifts.FindAll(a => a.FIndex == i);
                    // lstTaken holds only the current group's reservations, so a failed group can
                    // hand back exactly what it took.
                    lstTaken.Clear();
                    if (this.TryControlPackageGoods(fid, tmpgifts, lstorder, TryControlGiftSum, otimes, maxPro, true, out gifts, buyCount))
                    {
                        break;
                    }
                    //此组赠品不全满足、改用下一组时，退回此组已扣减的限量
                    if (i < max)
                    {
                        lock (this._objLock)
                        {
                            lstTaken.ForEach(t => this._cacheEntities.UpdateGiftSum(t.Key, -t.Value));
                        }
                    }
                }
                lstgifts = gifts;
            }
            else
            {
                this.TryControlPackageGoods(fid, lstgifts, lstorder, TryControlGiftSum, otimes, maxPro, false, out lstgifts, buyCount);
            }
            return lstgifts;
        }

        /// <summary>
        /// 用子件的库存获取组装商品 lstGiftItems代表数量满足，而子件库存满足的情况下的赠品添加
        /// </summary>
        private bool TryControlPackageGoods(int fid, List<GiftItem> lstIn, List<Order> lstOrder, Func<int, decimal, bool> TryControlGiftSum, int iTimes, Promotion maxPro, bool bCtrl, out List<GiftItem> lstOut, decimal buyQty)
        {
            bool bResult = true;
            int buyTypeCount = maxPro.FBuyTypeCount;
            int addnum = maxPro.FGiftAdditionCount;//此处考虑下金额满就送的情况
            List<int> lstNotAdaptGift = new List<int>();
            List<GiftItem> lstResult = new List<GiftItem>();
            var order = this._cacheEntities.GetOrderByFid(fid).FirstOrDefault();
            string siteOrderID = order.FSiteOrderID;

            lstIn.ForEach(a =>
            {
                GiftItem item = a.Copy();
                item.FID = fid;
                item.FOrderID = lstOrder.Find(b => b.FID == fid).FOrderID;
                item.FSiteOrderID = siteOrderID;
                //套装品满足说明赠品可以为组装品，所以这里加个过滤
                if (item.FErpClsID != 5)
                {
                    // The gift quantity is the template quantity times the multiple, plus the
                    // addition bonus computed from the bought count; see CalcuteGiftQty.
                    decimal qty = CalcuteGiftQty(buyQty, item.FQuantity, iTimes, addnum, buyTypeCount, item.FAdditionBase);
                    if (TryControlGiftSum(item.FItemID, qty))
                    {
                        item.FQuantity = qty;
                    }
                    else
                    {
                        lstNotAdaptGift.Add(item.FItemID);
                    }
                }
                lstResult.Add(item);
            });


            //变体 暂时处理为：变体时，单独处理，把作为子件的添加到赠品内
            lstResult.FindAll(a => a.FErpClsID == 5).ForEach(a =>
            {
                // For FErpClsID 5 rows, the template FQuantity was left unchanged in the first
                // pass, so quota is reserved here for the package itself. Each component row then
                // gets the package quantity times the per-package component quantity.
                decimal iQty = CalcuteGiftQty(buyQty, a.FQuantity, iTimes, addnum, buyTypeCount, a.FAdditionBase);
                if (TryControlGiftSum(a.FItemID, iQty))
                {
                    List<PackageGoods> Pgoods = _cacheEntities.GetPackageGoods(a.FItemID);
                    if (Pgoods != null)
                    {
                        Pgoods.ForEach(pg => //这里是组装品当做赠品时，将组装品的子件对应的销售数量加上。 本次不做数量的限制判断。
                        {
                            GiftItem model = a.Copy();
                            model.FPackagedGoods = a.FItemID;
                            model.FItemID = pg.FItemID;
                            model.FUnitID = pg.FUnitID;
                            model.FQuantity = iQty * pg.FQtyScrap;
                            model.FBarCode = pg.FBarCode;
                            model.FErpClsID = 0;
                            model.FSiteOrderID = siteOrderID;
                            lstResult.Add(model);
                        });
                    }

                }
                else
                {
                    lstNotAdaptGift.Add(a.FItemID);
                }
            });

            if (bCtrl && (lstNotAdaptGift.Count > 0))
            {
                bResult = false;
            }
            // Removal goes by item id, so every row for a failed item is dropped, including
            // component rows that share that id.
            lstNotAdaptGift.ForEach(a => { lstResult.RemoveAll(b => b.FItemID.Equals(a)); });//虚拟商品不会加BOM信息

            lstResult.RemoveAll(a => a.FErpClsID == 5);     //移除虚拟组装商品
            lstOut = lstResult;

            //end
            var lstitemids = lstResult.Select(r => r.FItemID).ToList();
            this.WriteLogFormat("为订单{0}添加{1}倍的方案{2},赠品有{3}, ", fid, iTimes, maxPro.FPromotionID, string.Join(",", lstitemids));
            return bResult;
        }
        /// <summary>
        /// 计算组合数
        /// </summary>
        /// <param name="compound">1：多种组合 0：单品组合</param>
        private int CalcuteGiftTimes(List<OrderEntry> lstentries, List<PackageGoods> lstpackage, List<BuyItem> buyitems, int con, int compound, bool flag = false)
        {
            // Greedy pairing: each round takes the con-th largest value as the number of rounds
            // the top con items can all supply, subtracts it from them and drops the items that
            // reach zero. For example, con 2 and [5, 3, 1] gives 3, then [2, 1] gives 1, then one
            // item is left, for a total of 4.
            Func<List<int>, int, int> tmpfunc = delegate (List<int> lst, int contiditon)
            {
                int tmpres = 0;
                while (lst.Count() >= con)//注意防止足够次还是跳不出来的问题
                {
                    lst = lst.OrderByDescending(a => a).ToList();
                    tmpres += lst[con - 1];
                    for (int i = 0; i < con; i++)
                    {
                        lst[i] -= lst[con - 1];
                    }
                    lst.RemoveAll(a => a <= 0);
                }
                return tmpres;
            };

            int result = 1;
            if (buyitems == null)//根据单据判断
            {
                if (compound == (int)Enum_CompoundModel.Compound_Y)//多商品可以组合满足N件满方案
                {
                    lstentries = lstentries.OrderByDescending(a => a.FQuantity).ToList();
                    // Compound_Y on raw entries: the con-th largest entry quantity, floored. With
                    // quantities 5, 3 and 1 and con 2, the result is 3.
                    result = (int)Math.Floor(lstentries[con - 1].FQuantity);
                }
                else if (compound == (int)Enum_CompoundModel.Compound_N)//多商品不可以组合满足N件满方案
                {
                    List<int> lsttmp = new List<int>();
                    lstentries.ForEach(a =>
                    {
                        lsttmp.Add((int)Math.Floor(a.FQuantity));
                    });
                    result = tmpfunc(lsttmp, con);
                }
            }
            else//根据方案指定商品判断
            {
                List<int> lsttmp = new List<int>();
                buyitems.ForEach(a =>
                {
                    decimal qty = 0;
                    //受订单主、子件都要计算

                    if (lstentries.Exists(b => b.FItemID == a.FItemID))
                    {
                        IEnumerable<OrderEntry> entries = lstentries.FindAll(b => b.FItemID == a.FItemID);
                        qty += entries.Sum(b => b.FQuantity);
                    }
                    // flag adds the first component row of the item to its quantity, so components
                    // count towards coverage as they do in the GiftPackage_N scoring.
                    if (flag)//组装品
                    {
                        var package = lstpackage.FirstOrDefault(b => b.FItemID == a.FItemID);
                        if (package != null)
                        {
                            qty += package.FQtyScrap;
                        }
                    }
                    if (qty >= a.FQty)
                    {
                        lsttmp.Add((int)(qty / a.FQty));

                    }

                });
                lsttmp = lsttmp.FindAll(a => a >= 1);

                if (compound == (int)Enum_CompoundModel.Compound_Y)
                {
                    lsttmp = lsttmp.OrderByDescending(a => a).ToList();
                    result = lsttmp[con - 1];
                }
                else if (compound == (int)Enum_CompoundModel.Compound_N)
                {
                    result = tmpfunc(lsttmp, con);
                }
            }
            return result;
        }

        /// <summary>
        ///计算赠品限量的增值逻辑
        /// </summary>
        private decimal CalcuteGiftQty(decimal buyCount, decimal baseQty, int times, int addnum, int buyQty, int? additionBase)
        {

            decimal value = baseQty * times;
            if (buyCount > buyQty && addnum > 0 && additionBase != null)
            {
                if (additionBase > 0 && additionBase != null)
                    value = value + Math.Floor((buyCount - buyQty) / addnum) * (int)additionBase;
            }
            return value;
        }

        /// <summary>
        /// Read-only shortage test: true only when a quota entry exists and the requested amount is
        /// larger than it; no entry means false. It reserves nothing and takes no lock, and its
        /// polarity is the opposite of the reserving delegate in GetGift.
        /// </summary>
        private bool TryControlGiftSum(string key, decimal qty)
        {
            bool bResult = false;
            decimal? cur = 0;
            var isexist = this._cacheEntities.TryGetGiftSum(key, out cur);
            if (isexist)
            {
                bResult = qty > cur && cur != null;
            }
            return bResult;
        }

        /// <summary>
        /// 判断赠品的数量是否满足赠送
        /// </summary>
        private bool JugeSumGift(int fid, Promotion maxPro, int iTimes, decimal buyCount)
        {
            List<GiftItem> lstgifts = _cacheEntities.GetGiftEntryByPromotionID(maxPro.FPromotionID);
            bool bResult = false;
            #region Check:取订单中购买的数量 ，与 限量中的差值()
            var lstindex = lstgifts.FindAll(a => a.FIndex != -1);
            if (lstindex.Count > 0)
            {
                var orderIndex = lstindex.OrderBy(a => a.FIndex);
                int min = Convert.ToInt32(orderIndex.FirstOrDefault().FIndex);
                int max = Convert.ToInt32(orderIndex.LastOrDefault().FIndex);
                List<GiftItem> tmpgifts = null;
                for (int i = min; i <= max; i++)
                {
                    tmpgifts = lstgifts.FindAll(a => a.FIndex == i);
                    bResult = false;
                    // bResult is recomputed for each group; breaking on false leaves the method's
                    // answer as false, meaning at least one group fits.
                    tmpgifts.ForEach(item =>
                    {
                        decimal baseQty = this.CalcuteGiftQty(buyCount, item.FQuantity, iTimes, (int)maxPro.FGiftAdditionCount, (int)maxPro.FBuyTypeCount, item.FAdditionBase);
                        bResult = bResult || this.TryControlGiftSum(maxPro.FPromotionID + "|" + item.FItemID, baseQty);
                    });
                    if (!bResult)
                    {
                        break;
                    }
                }

            }
            else
            {
                bResult = false;
                lstgifts.ForEach(item =>
                {
                    decimal baseQty = this.CalcuteGiftQty(buyCount, item.FQuantity, iTimes, (int)maxPro.FGiftAdditionCount, (int)maxPro.FBuyTypeCount, item.FAdditionBase);
                    bResult = bResult || this.TryControlGiftSum(maxPro.FPromotionID + "|" + item.FItemID, baseQty);
                });
            }
            #endregion

            return bResult;
        }

        /// <summary>
        /// 获取活动类型列表
        /// </summary>
        private List<int> GetActivityIDByPromotions(List<Promotion> lstPros)
        {
            List<int> lstActivityID = lstPros.Select(a => a.FActivityID).ToList();
            lstActivityID.Sort();
            int i = 1;
            while (i < lstActivityID.Count())
            {
                if (lstActivityID[i] == lstActivityID[i - 1])
                {
                    lstActivityID.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return lstActivityID;
        }

        /// <summary>
        /// 获取赠送方式，整形转枚举。存在时间判断活动需要取出的枚举需要关联ERP
        /// </summary>
        private Enum_GiftModel GetGiftModel(int modeid)
        {
            Enum_GiftModel result = Enum_GiftModel.GiftModel_None;
            if (modeid == (int)Enum_GiftModel.GiftModel_GiftAll)
            {
                result = Enum_GiftModel.GiftModel_GiftAll;
            }
            else if (modeid == (int)Enum_GiftModel.GiftModel_GiftByTypes)
            {
                result = Enum_GiftModel.GiftModel_GiftByTypes;
            }
            else if (modeid == (int)Enum_GiftModel.GiftModel_GiftByQty)
            {
                result = Enum_GiftModel.GiftModel_GiftByQty;
            }
            else if (modeid == (int)Enum_GiftModel.GiftModel_AdaptAll)
            {
                result = Enum_GiftModel.GiftModel_AdaptAll;
            }
            else if (modeid == (int)Enum_GiftModel.GiftModel_AdaptList)
            {
                result = Enum_GiftModel.GiftModel_AdaptList;
            }
            return result;
        }

        /// <summary>
        /// 智能管理系统页面，根据订单ID处理订单赠品
        /// </summary>
        /// <param name="iActivityID">活动ID</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="actSetNetControl">设置网闸状态</param>
        /// <param name="actReleaseNetControl">释放网闸</param>
        public string AddGift(int iActivityID, DateTime startTime, DateTime endTime, Action<List<int>> actSetNetControl, Action<int> actReleaseNetControl)
        {
            string sql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
                SELECT T.FID,T.FSitePayDate FROM IC_Web2ERPOrders T with(nolock)
                left join IC_Web2ERPOrdersEx ex with(nolock) on t.FID=ex.FID 
                left join IC_PrintOrderInfo t1 with(nolock) on t1.FID=t.FID
                WHERE T.FSitePayDate <='{0}' AND T.FSitePayDate >='{1}' And T.FCheckStatus=1 
                and isnull(t1.FIsPrintPick,0)=0 and isnull(t1.FIsPrintSend,0)=0 and isnull(t1.FIsPrintExpress,0)=0
                AND (T.FOrderStatus=2 AND NOT EXISTS(SELECT 1 FROM IC_StockBillOrdersStatus WHERE FID = T.FID))
                and not Exists (select 1 from IC_Web2ERPOrdersEntry where FID=t.FID and FIsShShip=1)
                and isnull(ex.FTplStatus,'')=''
                 ORDER BY T.FSitePayDate,T.FID",
                endTime,
                startTime);

            string fids = string.Empty;
            DataTable tb = this._cacheEntities.GetDBHelper().Query(sql);
            if (tb != null && tb.Rows.Count > 0)
            {
                List<int> lstFids = tb.AsEnumerable().Select(dtr => { return dtr.Field<Int32>("FID"); }).ToList();
                actSetNetControl(lstFids);
                fids = this.AddGift(string.Join(",", lstFids.ToArray()), iActivityID);
                actReleaseNetControl(0);
            }
            return fids;
        }

        /// <summary>
        /// 根据订单ID批量处理订单赠品
        /// </summary>
        /// <param name="sFids">订单ID,分割</param>
        /// <param name="iActivityID">活动ID</param>
        /// <returns>以逗号分割订单ID</returns>
        public string AddGift(string sFids, int iActivityID = 0)
        {
            this.WriteLog("******开始添加赠品：订单号包含" + sFids + "******");
            // Reading and deleting the AddGiftError rows happen in one SQL batch, so each stored
            // failure is handed to exactly this call.
            string sql = @"IF OBJECT_ID('tempdb..#temp', 'U') IS NOT NULL DROP TABLE #temp
create table #temp(FIDs nvarchar(max))
insert #temp select FIDs from AddGiftError
delete from AddGiftError where exists(select 1 from #temp where #temp.FIDs = AddGiftError.FIDs)
select * from #temp
drop table #temp";
            DataTable dt = this._cacheEntities.GetDBHelper().Query(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sFids += ",";
                    sFids += dr[0].ToString();
                    this.WriteLog(string.Format("失败订单，再次添加的有{0}", dr[0].ToString()));
                }
            }

            this.total.Reset();
            this.total.Start();

            string sResult = string.Empty;
            try
            {
                List<int> lstFids = new List<int>();
                lock (_objLock)
                {
                    try
                    {
                        string[] fids = sFids.Split(',');
                        // Distinct merges ids that appear both in the input and in the retried
                        // error rows.
                        lstFids = new List<int>(Array.ConvertAll(fids, s => int.Parse(s))).Distinct().ToList();
                    }
                    catch (Exception ex)
                    {
                        this.WriteLog("AddGift格式转换出错 :" + sFids + "\r\n" + ex.ToString());
                    }
                }

                //插入之前删除记录
                this.CancelGift(string.Join(",", lstFids), iActivityID);

                // Called with the full id list before any batch checks quotas, so every batch sees
                // the same quota state from the cache.
                this._cacheEntities.UpdateGiftQtyRemain(lstFids);

                this.WriteLog(string.Format(
                    "时间：{0}  开始添加赠品：第一个FID为[{1}]的总共{2}个订单\r\n-----------------------------------------------------------------------------------------------------",
                    DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"), lstFids[0], lstFids.Count));

                // More than 100 orders are split into chunks of 100, and each chunk runs
                // DoBatchAddGift on its own task. The results are joined in chunk order after all
                // tasks finish.
                if (lstFids.Count > 100)
                {
                    List<List<int>> lstlstFids = this.DoBatch(lstFids, 100);
                    List<Task<string>> lstTask = new List<Task<string>>();
                    this.WriteLog(string.Format("将分为{0}批进行添加", lstlstFids.Count) + "\r\n");
                    lstlstFids.ForEach(lst =>
                    {
                        var t = Task<string>.Factory.StartNew(() => this.DoBatchAddGift(lst, iActivityID));
                        lstTask.Add(t);
                    });

                    Task.WaitAll(lstTask.ToArray());
                    lstTask.ForEach(tk =>
                    {
                        string tmp = tk.Result;
                        if (tmp.Length > 0)
                        {
                            if (sResult.Length > 0)
                            {
                                sResult += "," + tmp;
                            }
                            else
                            {
                                sResult = tmp;
                            }
                        }
                        tk.Dispose();
                    });

                    lstTask = null;
                    lstlstFids = null;
                }
                else
                {
                    sResult = this.DoBatchAddGift(lstFids, iActivityID);
                }

                this.WriteLog(string.Format("以下单据添加赠品成功：{0}", sResult) + "\r\n");

                this.total.Stop();
                this.WriteLog("总耗时：" + total.ElapsedMilliseconds.ToString());
                return sResult;

            }
            catch (Exception ex)
            {
                this.WriteLog("添加赠品出错！" + ex.ToString());
                return sResult;
            }
            finally
            {
                // The log cache is cleared whether the call succeeds or fails.
                this._cacheLog.Clear();
            }
        }

        /// <summary>
        /// Processes one chunk of orders. For each order, the promotions of its MoneyAndGift
        /// activities are split by FGiftTypeID into buy, reach and whole-order sets, and each set
        /// runs its own path, so one order can receive gifts from all three. The plugin hook may
        /// then add rows. Finally everything is saved, and the distinct order numbers of the gift
        /// rows are returned.
        /// </summary>
        private string DoBatchAddGift(List<int> lstFids, int iActivityID = 0)
        {
            string result = string.Empty;
            {
                this.WriteLog(string.Format("=======开始添加赠品：sFids={0}==============", string.Join(",", lstFids)));
                this.WriteDBLog("订单ID有：" + string.Join(",", this._cacheEntities.GetOrderByFid(lstFids, false).Select(dr => dr.FOrderID).ToArray<string>()));

                this.watch.Reset();
                watch.Start();

                // Activities matching the chunk, one per order and activity as given by FID;
                // iActivityID narrows the match when it is non-zero.
                List<Activity> lstOriginal = this._cacheEntities.GetActivityByFID(lstFids, iActivityID);//过滤出满足条件的活动+方案                    

                this.watch.Stop();
                this.WriteLog("第一个FID为" + lstFids[0] + "过滤完活动耗时（毫秒）：" + watch.ElapsedMilliseconds);
                List<GiftItem> lstEntrysAddGift = new List<GiftItem>();
                if (lstOriginal.Count > 0) //存在活动、计数
                {
                    lstFids.ForEach(a =>
                    {
                        List<int> lstActivityid = lstOriginal.FindAll(b => b.FID == a && b.FActivityType == (int)Enum_Activity.MoneyAndGift).Select(c => c.FActivityID).ToList();
                        if (lstActivityid.Count > 0)
                        {
                            List<Promotion> lstPro = this._cacheEntities.GetPromotionByActivityID(lstActivityid);
                            if (lstPro.Count > 0)
                            {
                                //begin 处理活动
                                List<Promotion> filterPros = lstPro.FindAll(b => b.FGiftTypeID == (int)Enum_GiftBase.GiftByBuy);
                                if (filterPros.Count > 0) //买就送
                                {
                                    lstEntrysAddGift.AddRange(this.DoPromotionByFID_GiftByBuy(a, filterPros));
                                }
                                else
                                {
                                    this.WriteLogFormat("没有符合订单的买就送方案：fid={0}", a);
                                }

                                filterPros = lstPro.FindAll(b => b.FGiftTypeID == (int)Enum_GiftBase.GiftByReach);
                                if (filterPros.Count > 0) //满就送
                                {
                                    lstEntrysAddGift.AddRange(this.DoPromotionByFID_GiftByReach(a, filterPros));
                                }
                                else
                                {
                                    this.WriteLogFormat("没有符合订单的满就送方案：fid={0}", a);
                                }
                                filterPros = lstPro.FindAll(b => b.FGiftTypeID == (int)Enum_GiftBase.GiftByFull);
                                if (filterPros.Count > 0)
                                { //全场送
                                    lstEntrysAddGift.AddRange(this.DoPromotionByFID_GiftByFull(a, filterPros));
                                }
                                else
                                {
                                    this.WriteLogFormat("没有符合订单的全场送方案：fid={0}", a);
                                }
                                //end
                            }
                        }
                    });
                }
                else
                {
                    this.WriteLog("第一个FID为" + lstFids[0] + "没有过滤出方案：");
                }

                //插件赠品                 
                if (this.AfterAddGiftBeforeSaveEvent != null)
                {
                    Func<List<int>, List<Order>> GetOrderByFids = (List<int> fids) => { return this._cacheEntities.GetOrderByFid(fids, false); };
                    Func<List<int>, List<OrderEntry>> GetOrderEntryByFids = (List<int> fids) => { return this._cacheEntities.GetOrderEntryByFid(fids, false); };
                    Func<int, DataRow> GetItemInfo = (int itemid) => { return this._cacheEntities.GetItemInfo(itemid); };
                    try
                    {
                        List<int> lstactivityIDs = new List<int>();
                        // The starting list handed to the plugin is the gift rows that
                        // GetGiftEntryByPromotionID returns for the id 99999.
                        lstactivityIDs.Add(99999);
                        List<GiftItem> lstGiftT = this._cacheEntities.GetGiftEntryByPromotionID(lstactivityIDs);

                        this.AfterAddGiftBeforeSaveEvent(lstFids, GetOrderByFids, GetOrderEntryByFids, GetItemInfo, ref lstGiftT);
                        if (lstGiftT != null && lstGiftT.Count > 0)
                        {
                            lstEntrysAddGift.AddRange(lstGiftT);
                        }

                    }
                    catch (Exception ex)
                    {
                        this.WriteLog("调用插件出现异常：" + ex.ToString());
                    }
                    finally
                    {
                        GetOrderByFids = null;
                        GetOrderEntryByFids = null;

                    }
                }

                if (lstEntrysAddGift.Count > 0)
                {
                    this.InsertGiftEntry(lstEntrysAddGift, lstFids);
                    // The result lists order numbers taken from the gift rows, not order ids.
                    var arr = lstEntrysAddGift.Select(a => a.FOrderID).Distinct();
                    result = string.Join(",", arr.ToArray());
                }
            }
            this._cacheEntities.GetOrderByFid(lstFids, true);
            this._cacheEntities.GetOrderEntryByFid(lstFids, true);
            this.WriteDBLog("成功添加以下单据的赠品" + result);
            return result;
        }

        /// <summary>
        /// Splits ids into chunks of lenght. The input list is consumed from the front as chunks
        /// are taken, and the final chunk is the input list itself. For example, 250 ids give
        /// chunks of 100, 100 and 50.
        /// </summary>
        private List<List<int>> DoBatch(List<int> lstFids, int lenght = 100)
        {
            List<List<int>> lsttmp = new List<List<int>>(); //分批入库
            while (lstFids.Count > 0)
            {
                if (lstFids.Count > lenght)
                {
                    lsttmp.Add(lstFids.Take(lenght).ToList());
                    lstFids.RemoveRange(0, lenght);
                }
                else
                {
                    lsttmp.Add(lstFids);
                    break;
                }
            }
            return lsttmp;
        }

        /// <summary>
        /// Saves the gift rows of a chunk and then runs the stock procedure for the shops of those
        /// orders. If saving fails, the chunk's ids are written to AddGiftError for the next
        /// AddGift call and an empty string is returned. Otherwise it returns the comma-joined ids.
        /// </summary>
        private string InsertGiftEntry(List<GiftItem> lstgift, List<int> lstFids)
        {
            var updatesql = string.Empty;
            if (lstgift.Count == 0)
                return updatesql;
            List<Order> lstOrders = this._cacheEntities.GetOrderByFid(lstFids, false);
            if (lstOrders.Count == 0)
                return updatesql;
            this.watch.Reset();
            this.watch.Start();
            #region 将赠品写入数据库
            // Rows that agree on order, promotion, item, unit, barcode, package and site order are
            // merged with their quantities summed, so the same gift produced twice becomes one
            // row.
            var groupby = lstgift.AsEnumerable()
                        .GroupBy(q => new
                        {
                            FID = q.FID,
                            FOrderID = q.FOrderID,
                            FPromotionID = q.FPromotionID,
                            FItemID = q.FItemID,
                            FUnitID = q.FUnitID,
                            FBarCode = q.FBarCode,
                            FPackagedGoods = q.FPackagedGoods,
                            FSiteOrderID = q.FSiteOrderID
                        })
                        .Select(g => new
                        {
                            key = g.Key,
                            qty = g.Sum(q => q.FQuantity)
                        });
            DataTable dt = new DataTable();
            try
            {
                dt.Columns.Add("FID", typeof(Int32));
                dt.Columns.Add("FOrderID", typeof(string));
                dt.Columns.Add("FItemID", typeof(Int32));
                dt.Columns.Add("FQuantity", typeof(decimal));
                dt.Columns.Add("FUnitID", typeof(Int32));
                dt.Columns.Add("FStockID", typeof(Int32));
                dt.Columns.Add("FPromotionID", typeof(Int32));
                dt.Columns.Add("FCreatedate", typeof(DateTime));
                dt.Columns.Add("FIsFree", typeof(string));
                dt.Columns.Add("FSPID", typeof(Int32));
                dt.Columns.Add("FBarCode", typeof(string));
                dt.Columns.Add("FPackagedGoods", typeof(Int32));
                dt.Columns.Add("FSiteOrderID", typeof(string));

                DataRow row = null;

                foreach (var dr in groupby)
                {
                    row = dt.NewRow();
                    row["FID"] = dr.key.FID;
                    row["FOrderID"] = dr.key.FOrderID;
                    row["FPromotionID"] = dr.key.FPromotionID;
                    row["FItemID"] = dr.key.FItemID;
                    row["FUnitID"] = dr.key.FUnitID;
                    // Stock and FSPID are written as 0 and FIsFree as 1 on every gift row.
                    row["FStockID"] = 0;
                    row["FSPID"] = 0;
                    row["FCreatedate"] = DateTime.Now;
                    row["FIsFree"] = 1;
                    row["FBarCode"] = dr.key.FBarCode;
                    row["FPackagedGoods"] = dr.key.FPackagedGoods;
                    row["FQuantity"] = dr.qty;
                    row["FSiteOrderID"] = dr.key.FSiteOrderID;
                    dt.Rows.Add(row);
                }
                // The third argument is the match condition on FID, FPromotionID and FItemID that
                // InsertTable receives together with the table.
                this._cacheEntities.GetDBHelper().InsertTable(dt, "IC_Web2ErpOrdersEntry", "t1.FID=FID and t1.FPromotionID=FPromotionID and t1.FItemID=FItemID ");

                this.watch.Stop();
                this.WriteLog("第一个FID为" + lstFids[0] + "写入数据库耗时（毫秒）：" + watch.ElapsedMilliseconds);
            }
            catch
            {
                string errorSql = string.Format("insert into AddGiftError values ('{0}')", string.Join(",", lstFids));
                this._cacheEntities.GetDBHelper().ExecuteSql(errorSql);
                return "";
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }
            }

            this.watch.Reset();
            this.watch.Start();
            updatesql = string.Empty;
            // One entry per distinct pair of shop id and shop type, compared by value through the
            // custom comparer.
            var ctx = lstOrders.Select(a => new object[] { a.FWebShopID, a.FWebShopType }).ToList().Distinct(new Compare<object[]>(new EqualsComparer<object[]>((x, y) => x != null && y != null && x[0].Equals(y[0]) && x[1].Equals(y[1]))));
            ctx.ToList().ForEach(a =>
            {
                var lstfids = lstOrders.FindAll(b => (b.FWebShopID.Equals(a[0].ToString()) && b.FWebShopType.Equals(Convert.ToInt32(a[1])))).Select(c => c.FID).ToList();
                if (lstfids != null && lstfids.Count() > 0)
                {
                    // One procedure call per shop, carrying the shop id with single quotes
                    // doubled, the shop type and that shop's order ids. All calls are concatenated
                    // into one SQL batch.
                    updatesql += string.Format("exec P_UpdateWebOrderStock '{0}',{1},'{2}'", a[0].ToString().Replace("'", "''"), a[1], string.Join(",", lstfids));
                }

            });
            int counter = 1;
            if (updatesql.Length > 0)
            {
                // Up to 4 attempts: counter goes from 1 to 4, and after the fourth failure the
                // loop breaks with only the log entry left behind. The return value lists the ids
                // whether or not this step succeeded.
                while (true)
                {
                    try
                    {
                        this._cacheEntities.GetDBHelper().ExecuteSql(updatesql);
                    }
                    catch (Exception ex)
                    {
                        this.WriteLog("第" + counter + "次" + "调用智能分仓出错： " + ex.ToString() + "\r\n" + "执行的脚本(SQL)：" + updatesql);
                        if (counter < 4)
                        {
                            counter++;
                            continue;
                        }
                    }
                    break;
                }
            }
            this.watch.Stop();
            this.WriteLog("第一个FID为" + lstFids[0] + "智能分仓耗时（毫秒）：" + this.watch.ElapsedMilliseconds);
            return string.Join(",", lstFids.ToArray());
            #endregion
        }

        /// <summary>
        /// 智能管理系统页面，根据订单ID批量删除订单赠品
        /// </summary>
        /// <param name="fids">订单ID，分割</param>
        /// <param name="iActivityID">活动ID</param>
        public void CancelGift(string fids, int iActivityID = 0)
        {
            Action<List<int>> act = (List<int> lst) =>
            {
                this.WriteDBLog("删除以下单据赠品：" + string.Join(",", this._cacheEntities.GetOrderByFid(lst, false).Select(dr => dr.FOrderID).ToArray<string>()));
                string ids = "(" + string.Join(",", lst) + ")";
                string sql = "SELECT FID FROM IC_Web2ERPOrders  WHERE FID IN " + ids + " AND FSitePayDate IS NOT NULL";
                DataTable dt = this._cacheEntities.GetDBHelper().Query(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    var tmpfids = dt.AsEnumerable().Select(dtr => { return dtr.Field<Int32>("FID"); });
                    ids = "(" + string.Join(",", tmpfids) + ")";
                    var deleteSql = "DELETE IC_Web2ERPOrdersEntry WHERE FID IN " + ids;
                    if (iActivityID > 0)
                    {
                        deleteSql += @" And Exists (select 1 from IC_CDPSPromotion where IC_Web2ERPOrdersEntry.FPromotionID=FPromotionID and FActivityID =" + iActivityID + ")";
                    }
                    else
                    {
                        deleteSql += "AND FPromotionID > 0";
                    }

                    // Each delete gets up to 4 attempts, with every failure logged alongside the
                    // SQL text.
                    int counter = 1;
                    while (true)
                    {
                        try
                        {
                            this._cacheEntities.GetDBHelper().ExecuteSql(deleteSql.ToString());
                        }
                        catch (Exception ex)
                        {
                            this.WriteLog("第" + counter + "次" + "删除赠品出错： " + ex.ToString() + "\r\n" + "执行的脚本(SQL)：" + deleteSql.ToString());
                            if (counter < 4)
                            {
                                counter++;
                                continue;
                            }

                        }
                        break;
                    }


                }

            };
            {
                List<int> lstFids = new List<int>();
                // If the id string does not parse, lstFids stays empty after the error is logged,
                // and act then runs with an empty list.
                lock (_objLock)
                {
                    try
                    {
                        string[] ids = fids.Split(',');
                        lstFids = new List<int>(Array.ConvertAll(ids, s => int.Parse(s))).Distinct().ToList();
                    }
                    catch (Exception ex)
                    {
                        this.WriteLog("CancelGift格式转换出错 :" + fids + "\r\n" + ex.ToString());
                    }
                }

                if (lstFids.Count > 100)
                {
                    var lsttmpfid = this.DoBatch(lstFids, 100);
                    lsttmpfid.ForEach(lst =>
                    {
                        act(lst);
                    });
                    lsttmpfid = null;
                }
                else
                {
                    act(lstFids);
                }
            }
        }

        /// <summary>
        /// 写日志
        /// </summary>
        public void WriteLog(string strLog)
        {
            // The log cache is recreated lazily, so logging after a clear or after a null still
            // has a target; the same applies to the two methods below.
            if (this._cacheLog == null)
            {
                this._cacheLog = new CacheLog(this._cacheEntities);
            }

            this._cacheLog.Add(strLog);
        }

        /// <summary>
        /// 写日志
        /// </summary>
        public void WriteLogFormat(string strLog, params object[] args)
        {
            if (this._cacheLog == null)
            {
                this._cacheLog = new CacheLog(this._cacheEntities);
            }

            this._cacheLog.Add(string.Format(strLog, args));
        }

        /// <summary>
        /// 写数据库日志
        /// </summary>
        public void WriteDBLog(string strLog)
        {
            if (this._cacheLog == null)
            {
                this._cacheLog = new CacheLog(this._cacheEntities);
            }

            this._cacheLog.WriteDBLog(strLog);
        }
    }
}
