// Stand-in for the KIS/K3 host's item picker (COM EBCGLView.GLView, not the product): ItemLookUp shows the account's items
// (t_ICItem, read through the PropsString's connection) in a checked list; OK returns the checked ones as a KFO.Vector of items
// (multi-select) or one item, each answering Properties("FItemID" | "FName" | "FModel" | "FNumber" | "FBarCode").Value
// (Properties is a collection with a default member, as the COM item's: callers index it either way).
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Kingdee.K3.Com
{
    [ProgId("EBCGLView.GLView")]
    public class GLView
    {
        /// <summary>Shows the picker; null when cancelled.</summary>
        public LookUpResult ItemLookUp(int classId, [Optional] object reserved, string filter = "", object multiData = null)
        {
            var data = (Kingdee.K3.Dictionary)multiData;
            string props = Convert.ToString(data["PropsString"]);
            string conn = Regex.Match(props, "(?<={)[^}]+").Value;
            conn = Regex.Replace(conn, @"Provider=[^;]*;", "", RegexOptions.IgnoreCase);
            var items = new DataTable();
            using (var c = new SqlConnection(conn))
                new SqlDataAdapter("SELECT FItemID, FNumber, FName, FModel, FBarcode FROM t_ICItem ORDER BY FNumber", c).Fill(items);
            items.Columns.Add("选择", typeof(bool)).SetOrdinal(0);
            foreach (DataRow r in items.Rows) r[0] = false;

            var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = items, AllowUserToAddRows = false, RowHeadersVisible = false, Name = "grid" };
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Name = "ok" };
            using (var form = new Form { Text = "物料", Size = new Size(520, 400), StartPosition = FormStartPosition.CenterScreen, AcceptButton = ok })
            {
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                if (form.ShowDialog() != DialogResult.OK) return null;
            }
            grid.EndEdit();
            var picked = new KFO.Vector();
            foreach (DataRow r in items.Rows)
                if (r[0] is bool b && b) picked.Add(new Item(r));
            bool multi = Convert.ToInt32(data["MultiSlt"] ?? 0) == 1;
            return new LookUpResult { ReturnObject = multi ? (object)picked : (picked.Size > 0 ? picked[1] : null) };
        }
    }

    public class LookUpResult
    {
        public object ReturnObject { get; set; }
    }

    public class Item
    {
        public Item(DataRow row) { Properties = new ItemProperties(row); }
        /// <summary>Read as Properties("FName").Value or, through the default member, Properties.Item("FName").Value.</summary>
        public ItemProperties Properties { get; }
    }

    public class ItemProperties
    {
        readonly DataRow row;
        internal ItemProperties(DataRow row) { this.row = row; }
        public ItemProperty this[string name] { get { return new ItemProperty { Value = row[name] is DBNull ? "" : row[name] }; } }
    }

    public class ItemProperty
    {
        public object Value { get; set; }
    }
}
