/*
 * Adds the store-basket path to the web-shop gift engine. SetStoreBasket stores a basket's order,
 * lines and activities in the cache under its FID, and it has to run before GetStoreGift for that
 * FID. GetStoreGift then keeps only MoneyAndGift activities, resets the remaining gift quantities
 * of their promotions to null, and runs the buy, reach and full passes in that order. It clears
 * _cacheLog afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.Store.PromotionService
{
    public partial class AddGiftForWebShop
    {
        /// <summary>
        /// 门店购物篮：按网店订单同样的规则（买就送、满就送、全场送）计算篮号 fid 的赠品。
        /// 篮的订单、明细和适用的活动已由 CacheEntities.SetStoreBasket 放入缓存；赠送总量对门店不起作用。
        /// </summary>
        internal List<GiftItem> GetStoreGift(int fid)
        {
            try
            {
                return this.DoStoreGift(fid);
            }
            finally
            {
                // The log is cleared even when the calculation throws.
                this._cacheLog.Clear();
            }
        }

        private List<GiftItem> DoStoreGift(int fid)
        {
            List<GiftItem> lstGifts = new List<GiftItem>();
            // Activities of any other type are ignored; with no MoneyAndGift activity the result
            // is an empty list.
            List<int> lstActivityid = this._cacheEntities.GetActivityByFID(new List<int> { fid })
                .FindAll(b => b.FActivityType == (int)Enum_Activity.MoneyAndGift).Select(c => c.FActivityID).ToList();
            if (lstActivityid.Count == 0)
            {
                return lstGifts;
            }
            List<Promotion> lstPro = this._cacheEntities.GetPromotionByActivityID(lstActivityid);
            // Must run before the passes below so that they read the null remaining quantities set
            // for these promotions, not leftovers from earlier orders.
            this._cacheEntities.SetNoGiftSum(lstPro.Select(p => p.FPromotionID).ToList());

            // Gifts are appended in pass order: buy, then reach, then full. Promotions with any
            // other gift type produce nothing.
            List<Promotion> filterPros = lstPro.FindAll(b => b.FGiftTypeID == (int)Enum_GiftBase.GiftByBuy);
            if (filterPros.Count > 0) //买就送
            {
                lstGifts.AddRange(this.DoPromotionByFID_GiftByBuy(fid, filterPros));
            }
            filterPros = lstPro.FindAll(b => b.FGiftTypeID == (int)Enum_GiftBase.GiftByReach);
            if (filterPros.Count > 0) //满就送
            {
                lstGifts.AddRange(this.DoPromotionByFID_GiftByReach(fid, filterPros));
            }
            filterPros = lstPro.FindAll(b => b.FGiftTypeID == (int)Enum_GiftBase.GiftByFull);
            if (filterPros.Count > 0) //全场送
            {
                lstGifts.AddRange(this.DoPromotionByFID_GiftByFull(fid, filterPros));
            }
            return lstGifts;
        }

        internal CacheEntities Cache
        {
            // Gives AddGiftForStore the same cache instance that the rule passes read.
            get { return this._cacheEntities; }
        }
    }

    public partial class CacheEntities
    {
        /// <summary>
        /// 门店：把购物篮（篮号为订单的 FID）的订单、明细及适用的活动放入缓存，不从网店订单表读取
        /// </summary>
        internal void SetStoreBasket(Order order, List<OrderEntry> entries, List<Activity> activities)
        {
            // Dictionaries are created on first use. A later basket with the same FID replaces the
            // earlier one, and the entries list is stored as passed, not copied.
            lock (_objlock)
            {
                (_orders = _orders ?? new Dictionary<int, List<Order>>())[order.FID] = new List<Order> { order };
                (_orderentrys = _orderentrys ?? new Dictionary<int, List<OrderEntry>>())[order.FID] = entries;
                (_fidactivitys = _fidactivitys ?? new Dictionary<int, List<Activity>>())[order.FID] = activities;
            }
        }

        /// <summary>
        /// 门店：赠送总量不限（各方案的赠品剩余数量记为空）
        /// </summary>
        internal void SetNoGiftSum(List<int> lstpids)
        {
            // The gift lines are fetched before taking the lock.
            List<GiftItem> gifts = GetGiftEntryByPromotionID(lstpids);
            lock (_objlock)
            {
                // A new map replaces the whole old one, so counts for promotions not in lstpids
                // are dropped.
                _giftQtyRemain = new Dictionary<int, Dictionary<int, decimal?>>();
                foreach (GiftItem g in gifts)
                {
                    if (!_giftQtyRemain.ContainsKey(g.FPromotionID))
                        _giftQtyRemain.Add(g.FPromotionID, new Dictionary<int, decimal?>());
                    // The indexer is used, so an item repeated within a promotion simply sets null
                    // again instead of throwing.
                    _giftQtyRemain[g.FPromotionID][g.FItemID] = null;
                }
            }
        }
    }
}
