/*
 * Web shop picker. It builds a DataTable of shops whose FWebshopID is not yet in the caller's
 * WebShopToStock list, adds each shop's type name looked up from the shop type table, and shows it
 * in the shared grid. On OK it writes each selected shop into a row with no FWebShopID or into a
 * newly appended one. The caller's list is changed in place. FWebShopName is stored as "type|name"
 * when a type name exists and as the bare name otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Kingdee.SyncStock.Common;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 选择网店（按网店设置：双击网店列打开，选中的网店写入空行或追加新行）
    /// </summary>
    public class frmWebShop : Form
    {
        private readonly List<WebShopToStock> _webShopSetting;
        /// <summary>
        /// A DataTable is used so the looked-up type name can sit beside the shop fields as its own
        /// bindable column.
        /// </summary>
        private readonly DataTable _webShops;
        private readonly GridView viewShop;

        public frmWebShop(List<WebShopToStock> webShopSetting)
        {
            _webShopSetting = webShopSetting;

            //网店类型名称
            Dictionary<int, string> typeNames = new Dictionary<int, string>();
            foreach (DataRow dr in Utility.GetWebShopType().Rows)
            {
                // A later type row with the same FID overwrites an earlier name.
                typeNames[Convert.ToInt32(dr["FID"])] = Convert.ToString(dr["FName"]);
            }

            //未设置的网店
            _webShops = new DataTable();
            _webShops.Columns.Add("FWebshopID", typeof(string));
            _webShops.Columns.Add("FWebshopName", typeof(string));
            _webShops.Columns.Add("FWebShopType", typeof(int));
            _webShops.Columns.Add("FTypeName", typeof(string));
            foreach (WebShopInfo shop in Utility.GetWebShopInfo())
            {
                // Shops already present by FWebShopID are left out of the grid, so they cannot be
                // picked twice.
                if (_webShopSetting.Exists(p => p.FWebShopID == shop.FWebshopID))
                    continue;
                string typeName;
                // An unknown type leaves typeName null. It is stored as "" so the OK handler can
                // test its Length safely.
                typeNames.TryGetValue(shop.FWebShopType, out typeName);
                _webShops.Rows.Add(shop.FWebshopID, shop.FWebshopName, shop.FWebShopType, typeName ?? "");
            }

            GridControl gridShop;
            viewShop = PickerLayout.Grid(_webShops, out gridShop,
                new GridColumn { FieldName = "FTypeName", Caption = "网店类型", VisibleIndex = 0 },
                new GridColumn { FieldName = "FWebshopID", Caption = "网店代码", VisibleIndex = 1 },
                new GridColumn { FieldName = "FWebshopName", Caption = "网店名称", VisibleIndex = 2 });
            PickerLayout.Layout(this, "选择网店", new Size(580, 380), gridShop, btnOK_Click);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int[] rows = viewShop.GetSelectedRows();
            // Without a selection the dialog stays open, since DialogResult is not set.
            if (rows.Length == 0)
            {
                MessageBox.Show("请选择网店！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            foreach (int row in rows)
            {
                // The row handle maps to the underlying DataRow of _webShops.
                DataRow shop = viewShop.GetDataRow(row);
                //先填空行，没有空行则新增
                WebShopToStock stock = _webShopSetting.Find(p => string.IsNullOrEmpty(p.FWebShopID));
                // Selected shops fill rows with an empty FWebShopID first; each extra shop appends
                // a new row with FID −1.
                if (stock == null)
                {
                    stock = new WebShopToStock { FID = -1 };
                    _webShopSetting.Add(stock);
                }
                string typeName = Convert.ToString(shop["FTypeName"]);
                stock.FWebShopID = Convert.ToString(shop["FWebshopID"]);
                stock.FWebShopType = Convert.ToInt32(shop["FWebShopType"]);
                // With type name T and shop name N this stores "T|N"; an empty type name stores
                // just N.
                stock.FWebShopName = typeName.Length > 0 ? typeName + "|" + shop["FWebshopName"] : Convert.ToString(shop["FWebshopName"]);
            }

            // Closes the dialog as OK; the caller reads the changes from its own list.
            DialogResult = DialogResult.OK;
        }
    }
}
