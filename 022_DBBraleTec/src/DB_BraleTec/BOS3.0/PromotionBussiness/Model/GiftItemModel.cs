/*
 * Holds one item given away under a promotion rule: a whole-number quantity, unit, addition
 * multiple, sum and portion index, alongside the display strings. Clone copies every field, and
 * CompareTo orders by FItemID. PromotionModel.GiftItemEqual sorts two lists this way and then
 * compares item, quantity, index, sum, unit and addition base, so the display strings,
 * FPromotionID and FDeleted do not affect change detection.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 商品礼实体
    /// </summary>
    [Serializable]
    public class GiftItemModel : IComparable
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
        /// 商品ID
        /// </summary>
        public int FItemID
        {
            get { return _fitemid; }
            set { _fitemid = value; }
        }
        /// <summary>
        /// 数量
        /// </summary>
        public int FQty
        {
            get { return _fqty; }
            set { _fqty = value; }
        }
        /// <summary>
        /// 单位值
        /// </summary>
        public string FUnit
        {
            get { return _funit; }
            set { _funit = value; }
        }
        /// <summary>
        /// 加赠倍数
        /// </summary>
        public int? FAdditionBase
        {
            get { return _fadditionbase; }
            set { _fadditionbase = value; }
        }
        /// <summary>
        /// 满送金额
        /// </summary>
        public int? FSum
        {
            get { return _fsum; }
            set { _fsum = value; }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public int? FDeleted
        {
            get { return _fdeleted; }
            set { _fdeleted = value; }
        }
        /// <summary>
        /// 第几份
        /// </summary>
        public int? FIndex
        {
            get { return _findex; }
            set { _findex = value; }
        }

        public string FItemName
        {
            get { return _fitemName; }
            set { _fitemName = value; }
        }

        public string FItemNumber
        {
            get { return _fitemNumber; }
            set { _fitemNumber = value; }
        }

        public string FModel
        {
            get { return _fmodel; }
            set { _fmodel = value; }
        }


        /// <summary>
        /// The three nullable numbers start as null; GiftItemEqual compares them with lifted !=, so
        /// null against null matches while null against 0 counts as a change.
        /// </summary>
        private int _fpromotionid;
        private int _fitemid;
        private int _fqty;
        private int? _fsum;
        private int? _findex;
        private int? _fadditionbase;
        private string _funit = "";
        private int? _fdeleted = 0;
        private string _fitemName = "";
        private string _fitemNumber = "";
        private string _fmodel = "";

        /// <summary>
        /// 商品礼深度克隆
        /// </summary>
        /// <returns>克隆对象</returns>
        public GiftItemModel Clone()
        {
            // Copies all eleven fields into a new object, so later edits to either side leave the
            // other unchanged.
            return new GiftItemModel() { 
                FPromotionID = this._fpromotionid,
                FDeleted = this._fdeleted,
                FItemID = this._fitemid,
                FItemName = this._fitemName,
                FItemNumber = this._fitemNumber,
                FModel = this._fmodel,
                FQty = this._fqty,
                FUnit = this._funit,
            FSum = this._fsum,
            FIndex = this._findex,
            FAdditionBase = this._fadditionbase};
        }


        /// <summary>
        /// Orders by FItemID ascending, and equal ids compare as 0, so rows sharing an FItemID have
        /// no fixed order after List.Sort, while GiftItemEqual pairs rows by position. A
        /// non-GiftItemModel argument leaves g null, and the exception is rethrown as a plain
        /// Exception.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                GiftItemModel g = obj as GiftItemModel;
                return this.FItemID.CompareTo(g.FItemID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

    }
}
