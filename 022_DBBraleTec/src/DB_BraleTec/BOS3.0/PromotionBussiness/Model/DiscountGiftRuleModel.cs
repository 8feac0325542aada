/*
 * Holds one gift value for one VIP level under a promotion rule, with the gift kind in
 * FGiftDiscountType. Clone copies it, and CompareTo orders by FVIPLevel.
 * PromotionModel.DiscountEqual relies on this order when it sorts two lists before comparing
 * level, gift kind and value pairwise.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 本品折扣礼与优惠券礼实体
    /// </summary>
    [Serializable]
    public class DiscountGiftRuleModel : IComparable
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
        /// 礼品类型（本品折扣礼 or 优惠券礼）
        /// </summary>
        public int FGiftDiscountType
        {
            get { return _fgiftdiscounttype; }
            set { _fgiftdiscounttype = value; }
        }
        /// <summary>
        /// 会员等级
        /// </summary>
        public int FVIPLevel
        {
            get { return _fviplevel; }
            set { _fviplevel = value; }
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
        private int _fgiftdiscounttype;
        private int _fviplevel;
        private decimal _fgiftvalue;
        private int? _fdeleted = 0;

        /// <summary>
        /// 本品折扣礼与优惠券礼深度克隆
        /// </summary>
        /// <returns>克隆对象</returns>
        public DiscountGiftRuleModel Clone()
        {
            // Copies all five fields, giving an object independent of the source.
            return new DiscountGiftRuleModel() { 
                FDeleted = this._fdeleted,
                FGiftDiscountType = this._fgiftdiscounttype,
                FGiftValue = this._fgiftvalue,
                FPromotionID = this._fpromotionid,
                FVIPLevel = this._fviplevel};
        }

        /// <summary>
        /// Orders by FVIPLevel ascending, so levels 2, 1, 3 sort to 1, 2, 3, and equal levels
        /// compare as 0. An argument that is not a DiscountGiftRuleModel leaves d null, and the
        /// thrown exception is rethrown as a plain Exception with the same message.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                DiscountGiftRuleModel d = obj as DiscountGiftRuleModel;
                return this.FVIPLevel.CompareTo(d.FVIPLevel);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

    }
}
