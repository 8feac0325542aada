/*
 * Holds one purchased item's identifier, decimal quantity, deleted marker, and name, number and
 * model strings, with plain get/set and no change tracking; the strings start as "" and the
 * deleted marker as 0.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 购买商品其他信息
    /// </summary>
    [Serializable]
    public class BuyItemLimited
    {
        public int FItemID
        {
            get { return _fitemid; }
            set { _fitemid = value; }
        }
        public decimal FQty
        {
            get { return _fqty; }
            set { _fqty = value; }
        }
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

        private int _fitemid;
        private decimal _fqty;
        /// <summary>
        /// Starts at 0, so a new instance reads 0 until something assigns null.
        /// </summary>
        private int? _fdeleted = 0;
        private string _fitemName = "";
        private string _fitemNumber = "";
        private string _fmodel = "";
    }
}
