/*
 * Holds one gift granted under a points promotion rule: the rule it belongs to, a gift kind code,
 * a decimal value and a deleted marker, with plain get/set and no clone or ordering.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 积分促销活动-积分礼规则
    /// </summary>
    [Serializable]
    public class IntegralGiftRuleModel
    {
        /// <summary>
        /// 促销细则ID
        /// </summary>
        public int FPromotionID
        {
            get { return _fpromotionid; }
            set { _fpromotionid = value; }
        }
        /// <summary>
        /// 礼品类型（赠积分礼 or 会员赠品礼 or 会员赠券）
        /// </summary>
        public int FGiftType
        {
            get { return _fgifttype; }
            set { _fgifttype = value; }
        }
        /// <summary>
        /// 礼品值
        /// </summary>
        public decimal FGiftValue
        {
            get { return _fgiftvalue; }
            set { _fgiftvalue = value; }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public int? FDeleted
        {
            get { return _fdeleted; }
            set { _fdeleted = value; }
        }

        private int _fpromotionid;
        private int _fgifttype;
        private decimal _fgiftvalue;
        /// <summary>
        /// Has no initializer, so FDeleted reads null on a new instance, unlike the item and
        /// discount models, which start at 0.
        /// </summary>
        private int? _fdeleted;
    }
}
