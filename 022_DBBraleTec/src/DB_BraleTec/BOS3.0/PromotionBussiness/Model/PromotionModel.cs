/*
 * Holds one rule of a promotion activity: scalar settings plus lists of items to buy, items given
 * and per-level discounts. Every tracked setter stores a value only when it differs and then sets
 * _hasChanged, which ActivityModel reads to decide whether its rule list changed. The list setters
 * compare through BuyItemEqual, GiftItemEqual and DiscountEqual, which sort both lists in place by
 * the children's CompareTo and then compare chosen fields pairwise. Clone copies through the same
 * setters, clones each child and restores the flag last.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 促销活动细则
    /// </summary>
    [Serializable]
    public class PromotionModel
    {

        /// <summary>
        /// The same pattern holds for each tracked setter: equal values are ignored, so the flag
        /// marks only real edits.
        /// </summary>
        public int FPointType
        {
            get
            {
                return _fpointType;
            }
            set
            {
                if (value != _fpointType)
                {
                    _hasChanged = true;
                    _fpointType = value;
                }
            }
        }

        public int FPoints
        {
            get
            {
                return _fpoint;
            }
            set
            {
                if (value != _fpoint)
                {
                    _hasChanged = true;
                    _fpoint = value;
                }
            }
        }

        public int FCompoundMode
        {
            get { return _fCompoundMode; }
            set
            {
                if (value != _fCompoundMode)
                {
                    _hasChanged = true;
                    _fCompoundMode = value;
                }
            }
        }

        public int FGiftAdditionCount
        {
            get { return _fGiftAdditionCount; }
            set
            {
                if (value != _fGiftAdditionCount)
                {
                    _hasChanged = true;
                    _fGiftAdditionCount = value;
                }
            }
        }

        public int FPromotionID
        {
            get { return _fpromotionid; }
            set {
                if (value != _fpromotionid)
                {
                    _hasChanged = true;
                    _fpromotionid = value;
                }
             }
        }
        public int FActivityID
        {
            get { return _factivityid; }
            set {
                if (value != _factivityid)
                {
                    _hasChanged = true;
                    _factivityid = value;
                }
            }
        }
        /// <summary>
        /// The nullable decimal is compared with lifted !=, so null against 0 counts as a change;
        /// the field starts at 0, not null.
        /// </summary>
        public decimal? FAmount
        {
            get { return _famount; }
            set {
                if (value != _famount)
                {
                    _hasChanged = true;
                    _famount = value;
                }
            }
        }
        public string FDescription
        {
            get { return _fdescription; }
            set {
                if (value != _fdescription)
                {
                    _hasChanged = true;
                    // Text over 1000 characters is cut to its first 995 plus "...", so 1200
                    // characters are stored as 998, while exactly 1000 is kept whole. The
                    // comparison above uses the uncut value, so setting the same long text again
                    // still differs from the stored one and raises the flag.
                    _fdescription =
                        value != null && value.Length > 1000 ? value.Substring(0, 995) + "..." : value;
                }
            }
        }
        public int FGiftTypeID
        {
            get { return _fgifttypeid; }
            set { 
                if (value != _fgifttypeid)
                {
                    _hasChanged = true;
                    _fgifttypeid = value;
                }
            }
        }
        public int FGiftModeID
        {
            get { return _fgiftmodeid; }
            set {
                if (value != _fgiftmodeid)
                {
                    _hasChanged = true;
                    _fgiftmodeid = value;
                }
            }
        }
        public int FGiftDouble
        {
            get { return _fgiftdouble; }
            set
            {
                if (value != _fgiftdouble)
                {
                    _hasChanged = true;
                    _fgiftdouble = value;
                }
            }
        }
        public int FGiftPackage
        {
            get { return _fgiftpackage; }
            set {
                if (value != _fgiftpackage)
                {
                    _hasChanged = true;
                    _fgiftpackage = value;
                }
            }
        }
        /// <summary>
        /// Plain assignment: changing the deleted marker does not set HasChanged.
        /// </summary>
        public int FDeleted
        {
            get { return _fdeleted; }
            set { _fdeleted = value; }
        }

        /// <summary>
        /// 购买商品集
        /// </summary>
        public List<BuyItemModel> BuyItems
        {
            // Returns the field as is, so it is null until a list is assigned; the other two list
            // getters behave the same way.
            get { return _buyItems; }
            set { 
                // BuyItemEqual sorts both the incoming list and the stored one in place, so the
                // caller's list is reordered even when nothing changed. When the contents match,
                // the incoming list is dropped and the stored instance kept; null against an empty
                // list counts as a change here.
                if (!BuyItemEqual(value, this._buyItems))
                {
                    _hasChanged = true;
                    _buyItems = value;
                }
            }
        }
        /// <summary>
        /// 赠送商品集
        /// </summary>
        public List<GiftItemModel> GiftItems
        {
            get { return _giftItems; }
            set {
                if (!GiftItemEqual(value, this._giftItems))
                {
                    _hasChanged = true;
                    _giftItems = value;
                } 
            }
        }
        /// <summary>
        /// 本品折扣礼与优惠券礼集合
        /// </summary>
        public List<DiscountGiftRuleModel> Discounts
        {
            get { return _discounts; }
            set {
                if (!DiscountEqual(value, this._discounts))
                {
                    _hasChanged = true;
                    _discounts = value;
                }
            }
        }
        public bool IsLevel
        {
            get { return _islevel; }
            set {
                if (value != _islevel)
                {
                    _hasChanged = true;
                    _islevel = value;
                }
            }
        }
        public int FBuyTypeCount
        {
            get { return _fBuyTypeCount; }
            set {
                if (value != _fBuyTypeCount)
                {
                    _hasChanged = true;
                    _fBuyTypeCount = value;
                }
            }
        }
        public int FGiftTypeCount
        {
            get { return _fGiftTypeCount; }
            set {
                if (value != _fGiftTypeCount)
                {
                    _hasChanged = true;
                    _fGiftTypeCount = value;
                }
            }
        }

        /// <summary>
        /// Read by ActivityModel.PromotionEqual; the public setter lets callers clear it.
        /// </summary>
        public bool HasChanged { get { return this._hasChanged; } set { this._hasChanged = value; } }

        /// <summary>
        /// 深度克隆
        /// </summary>
        /// <returns></returns>
        public PromotionModel Clone()
        {
            // Every setter call on the new object compares against its defaults and may raise
            // _hasChanged; the final HasChanged assignment replaces that result with the source's
            // flag and must stay last. FDescription was already cut on the source, so it passes
            // through unchanged.
            PromotionModel mod = new PromotionModel();
            mod.FActivityID = _factivityid;
            mod.FAmount = _famount;
            mod.FPromotionID = _fpromotionid;
            mod.FDescription = _fdescription;
            mod.FGiftTypeID = _fgifttypeid;
            mod.FGiftModeID = _fgiftmodeid;
            mod.FGiftDouble = _fgiftdouble;
            mod.FGiftPackage = _fgiftpackage;
            mod.FDeleted = _fdeleted;
            mod.FCompoundMode = _fCompoundMode;
            mod.FGiftAdditionCount = _fGiftAdditionCount;
            mod.FPointType = this._fpointType;
            mod.FPoints = this._fpoint; 

            //购买规则
            if (_buyItems != null)
            {
                // Each child is cloned, so the copy's lists share no objects with the source.
                List<BuyItemModel> buyItems = new List<BuyItemModel>();
                foreach (BuyItemModel b in _buyItems)
                {
                    buyItems.Add(b.Clone());
                }
                // The copy's field is null, so BuyItemEqual returns false before sorting, and the
                // new list, even an empty one, is stored.
                mod.BuyItems = buyItems;
            }
            //赠送规则
            if (_giftItems != null)
            {
                List<GiftItemModel> giftItems = new List<GiftItemModel>();
                foreach (GiftItemModel g in _giftItems)
                {
                    giftItems.Add(g.Clone());
                }
                mod.GiftItems = giftItems;
            }
            if (_discounts != null)
            {
                //本品折扣
                List<DiscountGiftRuleModel> discounts = new List<DiscountGiftRuleModel>();
                foreach (DiscountGiftRuleModel d in _discounts)
                {
                    discounts.Add(d.Clone());
                }
                mod.Discounts = discounts;
            }
            mod.FBuyTypeCount = this._fBuyTypeCount;
            mod.FGiftTypeCount = this._fGiftTypeCount;
            mod.IsLevel = this._islevel;
            mod.HasChanged = this._hasChanged;

            return mod;
        }

        /// <summary>
        /// 判断两个集合的对象内容是否变更
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool BuyItemEqual(List<BuyItemModel> x, List<BuyItemModel> y)
        {
            // Both null counts as equal; exactly one null counts as different, even when the other
            // list is empty.
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;

            if (x.Count() != y.Count()) return false;
            // Sorting by FItemID lines rows up by item, so order does not matter: [{7, qty 2}, {3,
            // qty 1}] and [{3, qty 1}, {7, qty 2}] both become 3, 7 and compare equal.
            x.Sort();
            y.Sort();
            // Counts positions whose item or quantity differs from the row at the same index of y;
            // y[i] stays in range because the counts matched above, and names, FPromotionID and
            // FDeleted are not compared.
            int count = x.Where((a,i) =>a.FItemID != y[i].FItemID || a.FQty != y[i].FQty).Count();
            return count == 0;
        }

        private bool GiftItemEqual(List<GiftItemModel> x, List<GiftItemModel> y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;

            if (x.Count() != y.Count()) return false;
            x.Sort();
            y.Sort();
            // Compares six fields per position; name, number, model, FPromotionID and FDeleted are
            // not compared, so a change to only those keeps the old list and raises no flag.
            int count = x.Where((a,i) => a.FItemID != y[i].FItemID || a.FQty != y[i].FQty
            || a.FIndex != y[i].FIndex || a.FSum != y[i].FSum || a.FUnit != y[i].FUnit || a.FAdditionBase != y[i].FAdditionBase).Count();
            return count == 0;
        }

        private bool DiscountEqual(List<DiscountGiftRuleModel> x, List<DiscountGiftRuleModel> y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;

            if (x.Count() != y.Count()) return false;
            x.Sort();
            y.Sort();
            // After sorting by FVIPLevel, compares level, gift kind and value at each position;
            // FDeleted and FPromotionID are not compared.
            int count = x.Where((a,i) => a.FVIPLevel != y[i].FVIPLevel || a.FGiftDiscountType != y[i].FGiftDiscountType || a.FGiftValue != y[i].FGiftValue).Count();
            return count == 0;
        }

        /// <summary>
        /// 购买规则
        /// </summary>
        List<BuyItemModel> _buyItems;
        /// <summary>
        /// 赠送规则
        /// </summary>
        List<GiftItemModel> _giftItems;
        /// <summary>
        /// 本品折扣礼与优惠券礼
        /// </summary>
        List<DiscountGiftRuleModel> _discounts;

        private int _fpromotionid;
        private int _factivityid;
        /// <summary>
        /// Starts at 0, not null.
        /// </summary>
        private decimal? _famount = 0;
        private string _fdescription = "";
        private int _fgifttypeid;
        private int _fgiftmodeid;
        private int _fgiftdouble;
        private int _fgiftpackage;
        private int _fdeleted;
        private int _fBuyTypeCount;
        private int _fGiftTypeCount;
        private bool _islevel;
        private int _fCompoundMode;
        /// <summary>
        /// These three start at 1, so for a source holding 0, Clone's setters raise the new
        /// object's flag before HasChanged is copied over.
        /// </summary>
        private int _fGiftAdditionCount = 1;
        private int _fpointType = 1;
        private int _fpoint = 1;

        private bool _hasChanged;

    }
}
