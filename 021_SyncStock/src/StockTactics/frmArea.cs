/*
 * Area picker. It loads every area from TacticsBLL into a checkbox tree built from FID/FParentID
 * and indexes the same list by FID. On OK it turns each checked area, or the focused one when none
 * is checked, into a "province|city|district" path and writes it into the caller's AreaToStock
 * list. That list is the caller's own object, so added or filled rows are visible to it without
 * copying.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 选择地区（按地区设置：双击地区列打开，选中的省|市|区写入空行或追加新行）
    /// </summary>
    public class frmArea : Form
    {
        private readonly List<AreaToStock> _areaSetting;
        private readonly Dictionary<int, Area> _dctAreas;
        private readonly TreeList treeArea;

        public frmArea(TacticsBLL tacticsBll, List<AreaToStock> areaSetting)
        {
            _areaSetting = areaSetting;
            List<Area> areas = tacticsBll.GetAreas();
            _dctAreas = new Dictionary<int, Area>();
            foreach (Area area in areas)
            {
                // A later area with the same FID replaces an earlier one in the lookup.
                _dctAreas[area.FID] = area;
            }

            treeArea = new TreeList { Dock = DockStyle.Fill, KeyFieldName = "FID", ParentFieldName = "FParentID" };
            treeArea.Columns.Add(new TreeListColumn { FieldName = "FName", Caption = "地区", VisibleIndex = 0 });
            treeArea.OptionsView.ShowCheckBoxes = true;
            treeArea.DataSource = areas;

            PickerLayout.Layout(this, "选择地区", new Size(380, 480), treeArea, btnOK_Click);
        }

        /// <summary>
        /// 地区全称：省|市|区
        /// </summary>
        private string GetFullName(Area area)
        {
            string fullName = area.FFullName;
            Area parent;
            // Prefixes each parent's FFullName while the parent exists and has FType 2 or more. If
            // a district's city and that city's province both pass, and the province's parent
            // doesn't, the result is "province|city|district".
            while (_dctAreas.TryGetValue(area.FParentID, out parent) && parent.FType >= 2)
            {
                fullName = parent.FFullName + "|" + fullName;
                area = parent;
            }
            return fullName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<TreeListNode> nodes = treeArea.GetAllCheckedNodes();
            // With nothing checked, the focused node alone is used, so a plain click-then-OK still
            // picks one area.
            if (nodes.Count == 0 && treeArea.FocusedNode != null)
            {
                nodes.Add(treeArea.FocusedNode);
            }
            if (nodes.Count == 0)
            {
                MessageBox.Show("请选择地区！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            foreach (TreeListNode node in nodes)
            {
                // The lookup key comes from nodes built from the same list as the dictionary, so
                // each checked node's FID is found.
                Area area = _dctAreas[Convert.ToInt32(node.GetValue("FID"))];
                string address = GetFullName(area);
                // Addresses already in the settings are skipped, so re-picking an area adds no
                // duplicate row.
                if (_areaSetting.Exists(p => p.FAddress == address))
                    continue;
                //先填空行，没有空行则新增
                AreaToStock stock = _areaSetting.Find(p => string.IsNullOrEmpty(p.FAddress));
                if (stock == null)
                {
                    // A new row starts with FID −1; only FAddress and AreaID are set below.
                    stock = new AreaToStock { FID = -1 };
                    _areaSetting.Add(stock);
                }
                stock.FAddress = address;
                stock.AreaID = area.FID;
            }

            // Setting DialogResult closes the dialog as OK even when every chosen area was skipped
            // as a duplicate.
            DialogResult = DialogResult.OK;
        }
    }
}
