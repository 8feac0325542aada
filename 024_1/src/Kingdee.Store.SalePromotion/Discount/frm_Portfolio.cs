/*
 * Adds a gift grid to the discount scheme form. When the form builds its controls, the gift table
 * is filled from the promotion's existing gift items. Validation first runs the base checks and
 * then requires at least one gift row. Saving rebuilds the promotion's gift list from the table
 * and appends a gift summary to the description returned by the base form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.Model;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 组合促销方案设置（全场折赠、买就折赠、满就折赠）：折扣之外再送赠品
    /// </summary>
    public class frm_Portfolio : frm_Discount
    {
        /// <summary>
        /// Backs the gift grid; its column order must match the captions passed to AddGrid and the
        /// value order in Rows.Add below.
        /// </summary>
        private DataTable _dtGift;
        private GridControl gridControlGift;
        private GridView gridViewGift;

        public frm_Portfolio(Enum_GiftType giftType, Enum_Operation operationType, frm_Activity owner, Dictionary<string, int> selectedLevels)
            : base(giftType, operationType, owner, selectedLevels)
        {
        }

        protected override void AddOtherControls()
        {
            _dtGift = new DataTable();
            _dtGift.Columns.Add("FItemID", typeof(int));
            _dtGift.Columns.Add("FItemNumber", typeof(string));
            _dtGift.Columns.Add("FItemName", typeof(string));
            _dtGift.Columns.Add("FModel", typeof(string));
            _dtGift.Columns.Add("FQty", typeof(int));
            _dtGift.Columns.Add("FUnit", typeof(string));
            // A promotion with no gift list (null) starts with an empty grid.
            if (_promotion.GiftItems != null)
            {
                foreach (GiftItemModel item in _promotion.GiftItems)
                {
                    _dtGift.Rows.Add(item.FItemID, item.FItemNumber, item.FItemName, item.FModel, item.FQty, item.FUnit);
                }
            }
            // Captions are matched to columns by position, so the sixth caption labels FUnit.
            AddGrid(out gridControlGift, out gridViewGift, _dtGift, "赠送商品", new[] { "物料ID", "商品代码", "赠送商品", "规格型号", "数量", "单位" });
            AddButton("添加赠品", 12, (s, a) => PickItems(_dtGift));
            AddButton("删除赠品", 110, (s, a) => DeleteRow(gridViewGift));
            // Moves the layout cursor one 32-pixel row below the two buttons, so controls placed
            // after this start below them.
            _top += 32;
        }

        protected override bool CheckValid(out string message)
        {
            // Commits a value still open in a cell editor into _dtGift; otherwise a just-typed
            // quantity would be missed by both the check and the save.
            gridViewGift.PostEditor();
            if (!base.CheckValid(out message))
                return false;
            // Select() with no filter leaves out rows deleted through the grid, so a grid emptied
            // by deleting fails here even when the discount part is valid.
            if (_dtGift.Select().Length == 0)
                message = "请添加赠送商品！";
            // The form is valid only when neither the base check nor the gift check left a
            // message.
            return message.Length == 0;
        }

        protected override string SetPromotion()
        {
            string desc = base.SetPromotion();
            // The gift list is replaced rather than merged, so gifts deleted in the grid drop out
            // of the promotion.
            _promotion.GiftItems = new List<GiftItemModel>();
            string gifts = "";
            foreach (DataRow dr in _dtGift.Select())
            {
                _promotion.GiftItems.Add(new GiftItemModel { FPromotionID = _promotion.FPromotionID, FItemID = (int)dr["FItemID"], FItemName = dr["FItemName"].ToString(),
                    FItemNumber = dr["FItemNumber"].ToString(), FModel = dr["FModel"].ToString(), FQty = Convert.ToInt32(dr["FQty"]), FUnit = dr["FUnit"].ToString() });
                // Example: Pen qty 2 unit pcs, then Cup qty 1 unit pcs, gives " 赠送:
                // Pen,数量x2pcs+Cup,数量x1pcs".
                gifts += (gifts == "" ? " 赠送: " : "+") + dr["FItemName"] + ",数量x" + dr["FQty"] + dr["FUnit"];
            }
            return desc + gifts;
        }
    }
}
