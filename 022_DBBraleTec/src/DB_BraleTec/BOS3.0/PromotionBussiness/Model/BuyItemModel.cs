/*
 * Holds one item a shopper must buy under a promotion rule, linked to that rule by FPromotionID.
 * Clone gives an independent copy. CompareTo orders rows by FItemID, so PromotionModel can sort
 * two lists and compare them position by position.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 购买商品实体
    /// </summary>
    [Serializable]
    public class BuyItemModel : IComparable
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
        public decimal FQty
        {
            get { return _fqty; }
            set { _fqty = value; }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public int? FDeleted
        {
            get { return _fdeleted; }
            set { _fdeleted = value; }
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

        private int _fpromotionid;
        private int _fitemid;
        private decimal _fqty;
        private int? _fdeleted =0;
        private string _fitemName = "";
        private string _fitemNumber = "";
        private string _fmodel = "";

        /// <summary>
        /// 购买商品深度克隆
        /// </summary>
        /// <returns>克隆对象</returns>
        public BuyItemModel Clone()
        {
            // Copies all seven fields; the strings are shared, which still leaves the copy
            // independent because strings cannot change.
            return new BuyItemModel() { 
                FPromotionID = this._fpromotionid,
                FDeleted= this._fdeleted,
                FItemID= this._fitemid,
                FItemName = this._fitemName,
                FItemNumber = this._fitemNumber,
                FModel = this._fmodel,
                FQty = this._fqty};
        }

        /// <summary>
        /// Orders by FItemID ascending, so rows 7 and 3 sort as 3 then 7; rows with equal FItemID
        /// compare as 0, and List.Sort may leave them in either order. A null or non-BuyItemModel
        /// argument makes b null, and the resulting exception is rethrown as a plain Exception
        /// carrying only its message.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                BuyItemModel b = obj as BuyItemModel;
                return this.FItemID.CompareTo(b.FItemID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
