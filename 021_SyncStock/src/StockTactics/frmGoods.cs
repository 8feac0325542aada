/*
 * Goods picker. It lists platform goods that have an FNumID and whose "FNumID-FSkuID" key is not
 * already among the caller's GoodsToStock entries, shown in the shared read-only grid. On OK it
 * copies each selected good's platform and material fields into an empty setting row, or into a
 * new one appended to the caller's list, which is changed in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Kingdee.SyncStock.Common;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 选择商品（按商品设置：双击商品列打开，选中的平台商品写入空行或追加新行）
    /// </summary>
    public class frmGoods : Form
    {
        private readonly List<GoodsToStock> _goodsSetting;
        /// <summary>
        /// Filtered once in the constructor, so the grid shows a fixed snapshot for the life of
        /// this dialog.
        /// </summary>
        private readonly List<WebGoods> _webGoods;
        private readonly GridView viewGoods;

        public frmGoods(List<GoodsToStock> goodsSetting)
        {
            _goodsSetting = goodsSetting;
            //已对应物料且未设置的平台商品
            _webGoods = TacticsDAL.GetAllWebGoods(null).FindAll(g => !string.IsNullOrEmpty(g.FNumID)
                && !_goodsSetting.Exists(p => p.FGoods == string.Format("{0}-{1}", g.FNumID, g.FSkuID)));

            GridControl gridGoods;
            // Column FieldNames must match WebGoods property names, since the grid binds straight
            // to the WebGoods list.
            viewGoods = PickerLayout.Grid(_webGoods, out gridGoods,
                new GridColumn { FieldName = "FNumID", Caption = "商品ID", VisibleIndex = 0 },
                new GridColumn { FieldName = "FSkuID", Caption = "SKU ID", VisibleIndex = 1 },
                new GridColumn { FieldName = "FGoodsName", Caption = "商品标题", VisibleIndex = 2 },
                new GridColumn { FieldName = "FSkuName", Caption = "SKU名称", VisibleIndex = 3 },
                new GridColumn { FieldName = "FOuterID", Caption = "商家编码", VisibleIndex = 4 },
                new GridColumn { FieldName = "FItemNumber", Caption = "物料代码", VisibleIndex = 5 },
                new GridColumn { FieldName = "FItemName", Caption = "物料名称", VisibleIndex = 6 });
            PickerLayout.Layout(this, "选择商品", new Size(800, 480), gridGoods, btnOK_Click);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int[] rows = viewGoods.GetSelectedRows();
            // With no selection a prompt is shown and DialogResult stays unset, so the dialog
            // remains open.
            if (rows.Length == 0)
            {
                MessageBox.Show("请选择商品！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            foreach (int row in rows)
            {
                // The row handle maps back to the WebGoods object in _webGoods that the grid is
                // bound to.
                WebGoods goods = (WebGoods)viewGoods.GetRow(row);
                //先填空行，没有空行则新增
                GoodsToStock stock = _goodsSetting.Find(p => p.FItemID < 1 && string.IsNullOrEmpty(p.FNumID));
                // An empty row means FItemID below 1 and no FNumID. Selected goods fill such rows
                // first and then append. Three selected goods with one empty row fill it and add
                // two new rows with FID −1.
                if (stock == null)
                {
                    stock = new GoodsToStock { FID = -1 };
                    _goodsSetting.Add(stock);
                }
                // Filling FNumID makes this row non-empty, so the next selected good cannot reuse
                // it.
                stock.FNumID = goods.FNumID;
                stock.FSkuID = goods.FSkuID;
                stock.FTitle = goods.FGoodsName;
                stock.FSkuName = goods.FSkuName;
                stock.FOuterID = goods.FOuterID;
                stock.FItemID = goods.FItemID;
                stock.FItemNumber = goods.FItemNumber;
                stock.FItemName = goods.FItemName;
            }

            // Closes the dialog as OK; the caller reads the changes from its own list.
            DialogResult = DialogResult.OK;
        }
    }
}
