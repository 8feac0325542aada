/*
 * Supports DevExpress tree and grid screens and the data shown in them. TreeNodeSearch is a
 * per-node operation the tree runs over its nodes, collecting those whose value in any chosen
 * column contains a search text. Utility passes check states down to descendants and up to
 * ancestors, and custom-draws grid row indicators and selected tree cells. It also loads shop
 * types, shops, stocks and mapped goods by building SQL for MidData, turning the rows into
 * WebShopInfo, StockInfo and WebGoods objects. Finally, it reads a named value from a
 * semicolon-separated property string and maps shop type codes to image indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using System.Data;
using System.Data.SqlClient;

namespace Kingdee.SyncStock.Common
{
    /// <summary>
    /// 节点搜索类
    /// </summary>
    public class TreeNodeSearch<T> : TreeListOperation
    {
        /// <summary>
        /// 被搜索的字符串
        /// </summary>
        private string _fieldValue;
        /// <summary>
        /// 被搜索到的数量
        /// </summary>
        private int _selectedCount;
        private List<T> _fields;
        private List<TreeListNode> _selectedNodes;

        /// <param name="fields">所有被搜索的字段</param>
        public TreeNodeSearch(string fieldValue, List<T> fields)
        {
            _selectedCount = 0;
            _fieldValue = fieldValue;
            _fields = fields;
            _selectedNodes = new List<TreeListNode>();
        }
        /// <summary>
        /// Called by the tree for each visited node. The fields are checked in order and the loop
        /// stops at the first value that contains the text, so a node is counted and listed only
        /// once. string.Contains is case-sensitive, so "Shop" does not match "shop".
        /// </summary>
        public override void Execute(TreeListNode node)
        {
            // With no fields or an empty search text, no node is matched and SelectedCount stays
            // 0.
            if (_fields == null || string.IsNullOrEmpty(_fieldValue))
                return;
            string nodeFieldValue = "";
            object obj = null;
            foreach (T d in _fields)
            {
                // Each item of the fields list is passed to node.GetValue as the column key, and
                // null cell values are skipped.
                obj = node.GetValue(d);
                if (obj != null)
                {
                    nodeFieldValue = obj.ToString();
                    if (nodeFieldValue.Contains(_fieldValue))
                    {
                        _selectedCount++;
                        _selectedNodes.Add(node);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 查询到的节点数量
        /// </summary>
        public int SelectedCount
        {
            get { return _selectedCount; }
        }
        /// <summary>
        /// 需要查找的节点集
        /// </summary>
        public List<TreeListNode> SelectedNodes
        {
            get { return _selectedNodes; }
        }
    }


    public class Utility
    {
        /// <summary>
        /// 设置子节点的选中状态
        /// </summary>
        public static void SetChildNodesCheckState(TreeListNode node, CheckState checkState)
        {
            // Recurses depth-first, so every descendant gets the state, not only the direct
            // children.
            foreach (TreeListNode childNode in node.Nodes)
            {
                childNode.CheckState = checkState;
                SetChildNodesCheckState(childNode, checkState);
            }
        }
        /// <summary>
        /// 设置父节点的选中状态
        /// </summary>
        public static void SetParentNodesCheckState(TreeListNode node, CheckState checkState)
        {
            // Reaching the root ends the recursion.
            TreeListNode parent = node.ParentNode;
            if (parent == null)
                return;
            bool isChecked = false;
            foreach (TreeListNode childNode in parent.Nodes)
            {
                // The node itself is one of its parent's children, so the parent becomes
                // Indeterminate as soon as any child differs. For example, unchecking one of three
                // checked children makes the parent Indeterminate. The grandparent is then
                // compared against Unchecked, finds that Indeterminate parent, and also turns
                // Indeterminate.
                if (childNode.CheckState != checkState)
                {
                    isChecked = true;
                    break;
                }
            }
            parent.CheckState = isChecked ? CheckState.Indeterminate : checkState;
            // The same target state is passed upward, so each ancestor is set from its own
            // children in turn.
            SetParentNodesCheckState(parent, checkState);
        }
       

        /// <summary>
        /// 绘制控件行标
        /// </summary>
        public static void DrawRowIndicator(DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e)
        {
            e.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;  //让错误标识居中显示
            if (e.Info.IsRowIndicator)
            {
                // Data rows get 1-based numbers, so handle 0 shows "1". Negative handles above
                // -1000 get an antique-white background and a "G" prefix, so -2 shows "G-2".
                // Handles at or below -1000 keep their default text.
                if (e.RowHandle >= 0)
                {
                    e.Info.DisplayText = (e.RowHandle + 1).ToString();
                }

                else if (e.RowHandle < 0 && e.RowHandle > -1000)
                {
                    e.Info.Appearance.BackColor = Color.AntiqueWhite;
                    e.Info.DisplayText = "G" + e.RowHandle.ToString();
                }
            }
        }

        /// <summary>
        /// 设置节点在选中是也能显示颜色
        /// </summary>
        public static void SetTreeNodeBackground(TreeList tree, CustomDrawNodeCellEventArgs e)
        {
            //华丽丽的跳过树节点绘制
            e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);

            // The whole cell is first cleared to the window color. Then only a rectangle the size
            // of the text, measured in the tree font plus one pixel of width, is filled with the
            // highlight color, and the text is drawn over it.
            Rectangle r;
            Rectangle rec = e.EditViewInfo.ContentRect;
            r = new Rectangle(rec.Left, e.EditViewInfo.ContentRect.Top,
                System.Convert.ToInt32(e.Graphics.MeasureString(e.CellText, tree.Font).Width + 1f),
                System.Convert.ToInt32(e.Graphics.MeasureString(e.CellText, tree.Font).Height)
            );
            //利用系统绘制方式绘制选中项
            e.Graphics.FillRectangle(SystemBrushes.Highlight, r);
            //选中节点后，使节点选中后字的颜色为系统色
            e.Graphics.DrawString(e.CellText, tree.Font, SystemBrushes.HighlightText, r);
            // Handled stops the tree's own drawing, which would otherwise paint over this.
            e.Handled = true;
        }

        public static DataTable GetWebShopType(int FParentID = 836, params int[] excludeType)
        {
           
            string sqlStr=string.Empty;
            // Excluded ids are joined into the NOT IN list, so excludeType {3, 5} gives "FID NOT
            // IN(3,5)". A null or empty array drops that clause, since "NOT IN()" is not valid
            // SQL. Only non-deleted rows under FParentID are returned, as FID and FName.
            if (excludeType != null && excludeType.Length > 0)
            {
                sqlStr = string.Format("SELECT FID,FName FROM t_SubMessage WHERE FParentID = {0} AND FDeleted = 0 AND FID NOT IN({1})"
                    , FParentID, string.Join(",", excludeType));
            }
            else
            {
                sqlStr = string.Format("SELECT FID,FName FROM t_SubMessage WHERE FParentID = {0} AND FDeleted = 0", FParentID);
            }

            return MidData.ExecuteDt(sqlStr);
        }


        public static List<WebShopInfo> GetWebShopInfo(bool bDispLocalERP = false)
        {
            List<WebShopInfo> lstRst = new List<WebShopInfo>();
            string sqlStr = "SELECT FID, FWebshopID, FWebshopName, FWebShopType FROM IC_WebshopToStorage WHERE FUnUsed = 0";
            // By default the shop with id 'localERP_Order' is left out; passing true keeps it.
            if (!(bDispLocalERP))
            {
                sqlStr = string.Format("{0} {1}", sqlStr, "AND FWebshopID <> 'localERP_Order'");
            }
            // Disposing the reader also closes its connection, because ExecuteReader opened it
            // with CloseConnection.
            using (SqlDataReader dr = MidData.ExecuteReader(sqlStr))
            {
                while (dr.Read())
                {
                    WebShopInfo info = new WebShopInfo();
                    info.FID = Convert.ToInt32(dr["FID"]);
                    info.FWebshopID = Convert.ToString(dr["FWebshopID"]);
                    info.FWebshopName = Convert.ToString(dr["FWebshopName"]);
                    info.FWebShopType = Convert.ToInt32(dr["FWebShopType"]);
                    lstRst.Add(info);
                }
            }
            return lstRst;
        }

        public static List<StockInfo> GetStockInfo()
        {
            List<StockInfo> lstRst = new List<StockInfo>();
            // Returns non-deleted stock rows of the listed type ids, sorted by FNumber.
            string sqlStr = "SELECT FItemID,FName,FNumber FROM t_Stock WHERE FDeleted = 0 AND FTypeID IN (500,20291,20293) ORDER BY FNumber";
            using (SqlDataReader dr = MidData.ExecuteReader(sqlStr))
            {
                while (dr.Read())
                {
                    StockInfo info = new StockInfo();
                    info.FItemID = Convert.ToInt32(dr["FItemID"]);
                    info.FName = Convert.ToString(dr["FName"]);
                    info.FNumber = Convert.ToString(dr["FNumber"]);
                    lstRst.Add(info);
                }
            }
            return lstRst;
        }


        public static List<WebGoods> GetAllWebGoods(string webShopID = "")
        {
            StringBuilder strSqlBuilder = new StringBuilder();
            List<WebGoods> lstRst = new List<WebGoods>();
            // DISTINCT collapses duplicate mapping rows. On-sale goods are joined to items by
            // material number, and the SKU join is LEFT so goods without a SKU row still appear.
            strSqlBuilder.AppendLine("SELECT DISTINCT t1.FNumIID,t1.FSkuID,t2.FTitle AS FGoodsName,t3.FName AS FItemName,t3.FNumber AS FItemNumber,");
            // Goods with SKUs take the outer id of the SKU row; other goods take their own outer
            // id.
            strSqlBuilder.AppendLine("CASE t2.FIsHasSku WHEN 1 THEN t5.FOuterID ELSE t2.FOuterID END AS FOuterID,");
            // ISNULL turns missing SKU names into empty strings, so rows without a SKU give ""
            // instead of DBNull.
            strSqlBuilder.AppendLine("ISNULL(t5.FSkuName,'') AS FSkuName,ISNULL(t5.FSkuAliaName,'') AS FSkuAliaName,t3.FItemID");
            strSqlBuilder.AppendLine("FROM IC_GoodsToMateriel t1");
            strSqlBuilder.AppendLine("INNER JOIN IC_WebshopGoods t2 ON t1.FNumIID = t2.FNumIID AND t2.FApproveStatus = 'onsale'");
            // The trailing "--" comments out the rest of this line only. AppendLine puts each
            // fragment on its own line, so the next join still runs.
            strSqlBuilder.AppendLine("INNER JOIN t_ICItemCore t3 ON t1.FMaterielCode = t3.FNumber --AND t3.FDeleted = 0");
            strSqlBuilder.AppendLine("LEFT JOIN IC_SKU t5 ON t5.FNumIID = t1.FNumIID AND t5.FSkuID = t1.FSkuID");
            if (!string.IsNullOrEmpty(webShopID))
            {
                // The shop id filters both the goods table and the mapping table, and single
                // quotes are doubled, so "a'b" becomes 'a''b'. An empty id applies no filter.
                strSqlBuilder.AppendFormat("WHERE t2.FWebshopID = '{0}' AND t1.FWebshopID = '{0}'", webShopID.Replace("'", "''"));
            }
            using (SqlDataReader dr = MidData.ExecuteReader(strSqlBuilder.ToString()))
            {
                while (dr.Read())
                {
                    WebGoods info = new WebGoods();
                    info.FNumID = Convert.ToString(dr["FNumIID"]);
                    info.FSkuID = Convert.ToString(dr["FSkuID"]);
                    info.FGoodsName = Convert.ToString(dr["FGoodsName"]);
                    info.FItemName = Convert.ToString(dr["FItemName"]);
                    info.FSkuAliaName = Convert.ToString(dr["FSkuAliaName"]);
                    info.FSkuName = Convert.ToString(dr["FSkuName"]);
                    info.FOuterID = dr.IsDBNull(4) ? "" : dr["FOuterID"].ToString();
                    // The reserved quantity starts at 0 for every row.
                    info.FReservedQty = 0;
                    info.FItemID = Convert.ToInt32(dr["FItemID"]);
                    info.FItemNumber = Convert.ToString(dr["FItemNumber"]);
                    lstRst.Add(info);
                }
            }
            return lstRst;
        }

        public static string GetConnProperty(string propsString, string name)
        {
            String Split = ";";

            // A trailing ";" is added when missing, so the last property also ends at a separator.
            // For example, "Server=x;Database=y" with name "Database" becomes "Database=y;", is
            // cut to "Database=y", and returns "y". Matching is case-sensitive. A name that is not
            // found returns "None", and an empty propsString throws from Substring.
            String strProp = propsString;
            if (!strProp.Substring(strProp.Length - 1).Equals(Split))
                strProp = strProp + Split;
            name = name + "=";
            int firPos = strProp.IndexOf(name);
            if (firPos >= 0)
            {
                strProp = strProp.Remove(0, firPos);
                int num = strProp.IndexOf(Split);
                if (num != 0)
                {
                    strProp = strProp.Substring(0, num);
                    return strProp.Remove(0, name.Length);
                }
            }

            return "None";
        }


        public static int GetWebshopImageIndex(int shopType)
        {
            // Maps shop type codes to image list positions, and some codes share an image. Codes 1
            // and 8 both give 0, while 999, 1000 and any unlisted code, including 17, give 18.
            switch (shopType)
            {
                case 1:
                    return 0;
                case 2:
                    return 1;
                case 3:
                    return 2;
                case 4:
                    return 3;
                case 5:
                    return 4;
                case 6:
                    return 5;
                case 7:
                    return 6;
                case 8:
                    return 0;
                case 9:
                    return 9;
                case 10:
                    return 7;
                case 11:
                    return 13;
                case 12:
                    return 8;
                case 13:
                    return 10;
                case 14:
                    return 11;
                case 15:
                    return 12;
                case 16:
                    return 14;
                case 18:
                    return 15;
                case 19:
                    return 16;
                case 20:
                    return 17;
                case 21:
                    return 19;
                case 22:
                    return 20;
                case 999:
                    return 18;
                case 1000:
                    return 18;
                default:
                    return 18;
            }

        }
    }


    /// <summary>
    /// Holds one row of IC_WebshopToStorage as read by Utility.GetWebShopInfo.
    /// </summary>
    public class WebShopInfo
    {
        public int FID { get; set; }
        public string FWebshopID { get; set; }
        public string FWebshopName { get; set; }
        public int FWebShopType { get; set; }
    }
}
