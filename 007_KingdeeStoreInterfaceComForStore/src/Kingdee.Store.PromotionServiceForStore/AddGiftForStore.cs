/*
 * Collects a POS basket one item at a time and turns it into gift lines. AddItem merges quantities
 * per item and records the member level, store and purchase time; AddVipIDAndShopID supplies a
 * fallback store. GetGift filters the activities for that store, level, day and time of day, loads
 * the basket under the fixed basket ID into the promotion cache, and lets AddGiftForWebShop apply
 * the web-shop gift rules. The item list is emptied after every GetGift, but level, store and time
 * stay set until overwritten.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.Store.PromotionService;

namespace Kingdee.Store.PromotionServiceForStore
{
    /// <summary>
    /// 门店（POS）促销赠品计算：收银逐项加入商品（AddItem），结算时取赠品（GetGift）。
    /// 活动须包含该门店（FStoreInActivity），其余条件（时间段、会员等级、星期/日期、每天时段）及赠送规则同网店订单；
    /// 赠送总量和赠送序号对门店没有作用。
    /// </summary>
    public class AddGiftForStore
    {
        /// <summary>
        /// 购物篮的篮号（不与网店订单的FID重复）
        /// </summary>
        private const int BasketID = -1;

        /// <summary>
        /// Kept so that every GetGift call can build a fresh AddGiftForWebShop with the same
        /// connection properties.
        /// </summary>
        private readonly string _propsString;
        /// <summary>
        /// Holds one entry per item ID; same-item calls merge into it. GetGift's finally clears it.
        /// </summary>
        private readonly List<OrderEntry> _entries = new List<OrderEntry>();
        /// <summary>
        /// Replaced on every AddItem call, so the last call wins, even when it passes null or "".
        /// </summary>
        private string _level = "";
        /// <summary>
        /// Only a non-empty store ID replaces it. When set, it takes precedence over _shopID.
        /// </summary>
        private string _storeID = "";
        /// <summary>
        /// Defaults to the moment the object was created, and stays so unless AddItem passes a
        /// buyTime.
        /// </summary>
        private DateTime _buyTime = DateTime.Now;
        /// <summary>
        /// Stays 0 until AddVipIDAndShopID is called; GetGift uses it as text only when _storeID is
        /// empty.
        /// </summary>
        private int _shopID;

        /// <summary>
        /// 连接数据库，数据库不可用时抛出异常
        /// </summary>
        public AddGiftForStore(string sPropsString)
        {
            _propsString = sPropsString;
            // A trivial query whose result is discarded, so a database that cannot be reached
            // fails here rather than at checkout.
            new CacheEntities(sPropsString).GetDBHelper().Query("select 1");
        }

        /// <summary>
        /// 加入一项购买的商品（同一商品累加数量）
        /// </summary>
        public void AddItem(string itemID, string barCode, string price, string qty, string level, string storeID, string buyTime)
        {
            // Strings are parsed with Convert, which throws on malformed text; a null itemID
            // becomes 0.
            int id = Convert.ToInt32(itemID);
            decimal dPrice = Convert.ToDecimal(price);
            decimal dQty = Convert.ToDecimal(qty);
            OrderEntry entry = _entries.Find(e => e.FItemID == id);
            if (entry == null)
            {
                _entries.Add(new OrderEntry { FID = BasketID, FItemID = id, FQuantity = dQty, FPrice = dPrice });
            }
            else
            {
                // Merging keeps a quantity-weighted average price: 2 at 10 plus 3 at 15 gives (20
                // + 45) / 5 = 13. When the quantities cancel, for example 2 plus -2, the divisor
                // becomes 1 and the price becomes the net amount, here 0.
                entry.FPrice = (entry.FPrice * entry.FQuantity + dPrice * dQty) / (entry.FQuantity + dQty == 0 ? 1 : entry.FQuantity + dQty);
                entry.FQuantity += dQty;
            }
            _level = level ?? "";
            if (!string.IsNullOrEmpty(storeID))
            {
                _storeID = storeID;
            }
            if (!string.IsNullOrEmpty(buyTime))
            {
                _buyTime = Convert.ToDateTime(buyTime);
            }
        }

        /// <summary>
        /// 会员及门店：会员等级随 AddItem 给出，门店在 AddItem 未给出时用此门店
        /// </summary>
        public void AddVipIDAndShopID(int vipid, int shopid, string cardnumber)
        {
            // Only the shop ID is stored.
            _shopID = shopid;
        }

        /// <summary>
        /// 计算购物篮的赠品并清空购物篮。每项赠品为“方案ID|物料ID|单位ID|数量|条码|零售价”，各项以分号分隔；无赠品时为空
        /// </summary>
        public string GetGift()
        {
            try
            {
                // An empty basket returns "" without touching the database; the finally block
                // still runs.
                if (_entries.Count == 0)
                {
                    return string.Empty;
                }
                AddGiftForWebShop service = new AddGiftForWebShop(_propsString);
                CacheEntities cache = service.Cache;
                // With no store ID from AddItem and shop ID 12, activities are matched against
                // "12"; if AddVipIDAndShopID was never called, against "0".
                string storeID = _storeID.Length > 0 ? _storeID : _shopID.ToString();
                foreach (OrderEntry e in _entries)
                {
                    List<PackageGoods> pgs = cache.GetPackageGoods(e.FItemID);
                    // An item is marked as a package with its own item ID when the cache lists
                    // package goods for it, and 0 otherwise.
                    e.FPackagedGoods = pgs != null && pgs.Count > 0 ? e.FItemID : 0;
                }
                // The basket's paid amount is the sum of price times quantity, e.g. 2 × 13 + 1 × 5
                // = 31.
                Order order = new Order
                {
                    FID = BasketID,
                    FOrderID = "",
                    FSiteOrderID = "",
                    FWebShopID = storeID,
                    FActPayAmount = _entries.Sum(e => e.FPrice * e.FQuantity)
                };
                // ToList passes a copy of the list, so _entries.Clear in finally does not empty
                // the list the cache now holds.
                cache.SetStoreBasket(order, _entries.ToList(), GetActivities(cache, storeID));
                List<GiftItem> gifts = service.GetStoreGift(BasketID);
                // Formats one gift as ID|item|unit|qty|barcode|price, with up to four decimals and
                // no trailing zeros, e.g. 7|1001|3|2|690100|9.5. An empty gift list gives "".
                return string.Join(";", gifts.Select(g => string.Format("{0}|{1}|{2}|{3:0.####}|{4}|{5:0.####}",
                    g.FPromotionID, g.FItemID, g.FUnitID, g.FQuantity, g.FBarCode, g.FSalePrice)).ToArray());
            }
            finally
            {
                // Runs even when the calculation throws, so the next basket starts with no items.
                _entries.Clear();
            }
        }

        /// <summary>
        /// 购买时间适用于本门店、本会员等级的活动
        /// </summary>
        private List<Activity> GetActivities(CacheEntities cache, string storeID)
        {
            // The time is put into the SQL as a literal text; the same value bounds both the start
            // and the end of the activity.
            string t = _buyTime.ToString("yyyy-MM-dd HH:mm:ss");
            // Takes activities that are not deleted and are running at the purchase time. The end
            // is the early-stop date when FAdvanceStop is 1 and FEndTime otherwise. The reads are
            // uncommitted (nolock) and ordered by activity ID.
            DataTable dt = cache.GetDBHelper().Query(string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
                select FActivityID,FActivityType,FRuleBuy,FRuleReach,isnull(FStoreInActivity,'') FStoreInActivity,isnull(FVIPLevels,'') FVIPLevels,
                isnull(FEffictiveRangeByWeekDay,'') FEffictiveRangeByWeekDay,isnull(FEffictiveRangeByMonthDay,'') FEffictiveRangeByMonthDay,
                FLimitTimeStart,FLimitTimeEnd
                from IC_CDPSActivity with(nolock)
                where FDeleted=0 and FStartTime<='{0}' and (case FAdvanceStop when 1 then FAdvaceStopDate else FEndTime end)>='{0}'
                order by FActivityID asc", t));
            // Exact match of one '|'-separated element: "S01|S02" contains "S02" but not "S0".
            Func<object, string, bool> inList = (list, value) => Array.IndexOf(list.ToString().Split('|'), value) >= 0;
            List<Activity> result = new List<Activity>();
            foreach (DataRow dr in dt.Rows)
            {
                // An empty store list is not treated as all stores. Splitting "" gives one empty
                // element, which never equals the store ID because it is never empty here.
                if (!inList(dr["FStoreInActivity"], storeID))
                    continue;
                // An empty level list applies to every member level.
                if (dr["FVIPLevels"].ToString().Length > 0 && !inList(dr["FVIPLevels"], _level))
                    continue;
                // DayOfWeek numbers run from Sunday = 0 to Saturday = 6, so the list has to use
                // those digits.
                if (dr["FEffictiveRangeByWeekDay"].ToString().Length > 0 && !inList(dr["FEffictiveRangeByWeekDay"], ((int)_buyTime.DayOfWeek).ToString()))
                    continue;
                // The day of the month runs from 1 to 31.
                if (dr["FEffictiveRangeByMonthDay"].ToString().Length > 0 && !inList(dr["FEffictiveRangeByMonthDay"], _buyTime.Day.ToString()))
                    continue;
                // Only the time of day is compared and both bounds are inclusive: with
                // 09:00–18:00, 18:00:00 is kept and 18:00:01 is skipped.
                if (!dr.IsNull("FLimitTimeStart") && Convert.ToDateTime(dr["FLimitTimeStart"]).TimeOfDay > _buyTime.TimeOfDay)
                    continue;
                if (!dr.IsNull("FLimitTimeEnd") && Convert.ToDateTime(dr["FLimitTimeEnd"]).TimeOfDay < _buyTime.TimeOfDay)
                    continue;
                // Tagging the activity with the basket ID lets GetActivityByFID(-1) find it. A
                // null buy or reach rule becomes 0.
                result.Add(new Activity
                {
                    FID = BasketID,
                    FActivityID = Convert.ToInt32(dr["FActivityID"]),
                    FActivityType = Convert.ToInt32(dr["FActivityType"]),
                    FRuleBuy = dr.IsNull("FRuleBuy") ? 0 : Convert.ToInt32(dr["FRuleBuy"]),
                    FRuleReach = dr.IsNull("FRuleReach") ? 0 : Convert.ToInt32(dr["FRuleReach"])
                });
            }
            return result;
        }
    }
}
