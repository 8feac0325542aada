/*
 * Refreshes gifts on web shop orders for one promotion activity. CancelGift removes the gift
 * entries that the activity's promotions put on orders. AddGiftForWebShop adds gifts for orders
 * paid within the activity's time window. Both hold a NetControlPro lock on the order ids while
 * they work and release it afterwards, turning a failed lock into NetControlException. Each
 * returns a message naming the orders it touched, or an empty string when there were none.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.PromotionService;
using Kingdee.Store.VBService;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 活动修改后刷新网店订单的赠品：撤销该活动已送的赠品，再按活动重新添加
    /// </summary>
    public static class PromotionServerHelper
    {
        /// <summary>
        /// 撤销活动各方案已添加到（未打印、未发货的已付款）订单的赠品；返回撤销说明，无订单时为空
        /// </summary>
        public static string CancelGift(ActivityModel activity, Form owner)
        {
            List<int> promotionIDs = MainAppDal.GetPromotionIDByActivityID(activity);
            List<string> orders;
            // orders receives the order numbers that go with fids and is used only in the returned
            // message.
            List<int> fids = MainAppDal.GetFIDByPromotionID(promotionIDs, out orders);
            if (fids.Count == 0)
            {
                return string.Empty;
            }
            NetControlPro netControl = new NetControlPro(SQLConnection.ConnectionStr);
            try
            {
                // The lock covers all the orders at once. If it cannot be taken, nothing is
                // deleted, and the exception propagates after the finally block runs.
                if (!netControl.SetNetControl(ref fids))
                {
                    throw new NetControlException("订单正在被其他用户操作，请稍后再刷新赠品！");
                }
                MainAppDal.DeleteGiftEntry(fids, promotionIDs);
            }
            finally
            {
                // Runs whether or not the delete succeeded, so the orders are not left locked.
                netControl.RelaseNetControl();
            }
            return "撤销了订单[" + string.Join(",", orders) + "]的赠品";
        }

        /// <summary>
        /// 按活动为其时间段内付款的已审核订单添加赠品；返回添加说明，无订单添加时为空
        /// </summary>
        public static string AddGiftForWebShop(ActivityModel activity, Form owner)
        {
            // An activity with no end uses DateTime.MaxValue. The advance stop date replaces the
            // end only when FAdvanceStop is 1 and a date is set.
            DateTime endTime = activity.FEndTime ?? DateTime.MaxValue;
            if (activity.FAdvanceStop == 1 && activity.FAdvaceStopDate.HasValue)
            {
                endTime = activity.FAdvaceStopDate.Value;
            }
            NetControlPro netControl = new NetControlPro(SQLConnection.ConnectionStr);
            AddGiftForWebShop service = new AddGiftForWebShop(SQLConnection.PropsString);
            // A missing start becomes DateTime.MinValue. The first lambda locks the list of order
            // ids it receives and throws NetControlException if that fails; the second releases
            // the lock. When each one runs is up to AddGift.
            string fids = service.AddGift(activity.FActivityID, activity.FStartTime ?? DateTime.MinValue, endTime,
                lst =>
                {
                    if (!netControl.SetNetControl(ref lst))
                    {
                        // The release happens before the throw so the lock is not left held when
                        // this callback fails.
                        netControl.RelaseNetControl();
                        throw new NetControlException("订单正在被其他用户操作，请稍后再刷新赠品！");
                    }
                },
                i => netControl.RelaseNetControl());
            // A null or empty result means no order received gifts.
            return string.IsNullOrEmpty(fids) ? string.Empty : "为订单[" + fids + "]添加了赠品";
        }
    }
}
