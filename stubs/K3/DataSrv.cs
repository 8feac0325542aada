// Stand-in for the host's bill data object "K3ClassTpl.DataSrv" (the BOS bill template service): the bill templates come from
// K3Host.xml (<Bill classTypeId>, one SELECT per page with @FID; each column is a field whose key is its name), the data
// from the account database. TableInfo: "Map" (key → field) and one field description per field (FPage, CtlIndex,
// FCtlType 2 = number with decimals, FSourceType 1 = yes/no, FKeyWord, FLookUpClassID); ClassTypeEntry: per page FEntryType
// (1 = entry rows); LoadBill(id): "Page<n>" → {field → {FFLD, FDSP}}, or for entry pages a KFO.Vector of such rows.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Kingdee.K3.Com
{
    [ProgId("K3ClassTpl.DataSrv")]
    public class DataSrv
    {
        Dictionary tableInfo, classTypeEntry;

        public long ClassTypeID { get; set; }

        /// <summary>The host's PropsString; the account the host is logged into unless set.</summary>
        public string PropString { get; set; } = HostSettings.PropsString;

        public Dictionary ClassType
        {
            get { var d = new Dictionary(); d["FID"] = ClassTypeID; d["FName"] = (string)Template.Attribute("name"); return d; }
        }

        public Dictionary ClassTypeEntry { get { Load(); return classTypeEntry; } }
        public Dictionary TableInfo { get { Load(); return tableInfo; } }

        public Dictionary LoadBill(object id)
        {
            var bill = new Dictionary();
            foreach (var page in Template.Elements("Page"))
            {
                DataTable dt = Select(page.Value, id);
                if ((string)page.Attribute("entry") == "1")
                {
                    var rows = new KFO.Vector();
                    foreach (DataRow dr in dt.Rows) rows.Add(Row(dr));
                    bill["Page" + (int)page.Attribute("no")] = rows;
                }
                else if (dt.Rows.Count > 0)
                    bill["Page" + (int)page.Attribute("no")] = Row(dt.Rows[0]);
            }
            return bill;
        }

        XElement Template
        {
            get
            {
                return XDocument.Load(System.IO.Path.Combine(HostSettings.Folder, "K3Host.xml")).Root.Elements("Bill")
                    .First(b => (long)b.Attribute("classTypeId") == ClassTypeID);
            }
        }

        void Load()
        {
            if (tableInfo != null) return;
            tableInfo = new Dictionary();
            classTypeEntry = new Dictionary();
            var map = new Dictionary();
            tableInfo["Map"] = map;
            foreach (var page in Template.Elements("Page"))
            {
                int no = (int)page.Attribute("no");
                var entry = new Dictionary();
                entry["FPage"] = no;
                entry["FEntryType"] = (string)page.Attribute("entry") == "1" ? 1 : 0;
                classTypeEntry[no] = entry;
                foreach (DataColumn col in Select(page.Value, -1).Columns)
                {
                    if (map.Lookup(col.ColumnName)) continue;   // a key belongs to its first page
                    map[col.ColumnName] = col.ColumnName;
                    var fld = new Dictionary();
                    fld["Fkey"] = col.ColumnName;
                    fld["FPage"] = no;
                    fld["CtlIndex"] = col.Ordinal + 1;
                    fld["FCtlType"] = col.DataType == typeof(decimal) || col.DataType == typeof(double) ? 2 : 1;
                    fld["FSourceType"] = col.DataType == typeof(bool) ? 1 : 0;
                    fld["FKeyWord"] = "";
                    fld["FLookUpClassID"] = 0;
                    tableInfo[col.ColumnName] = fld;
                }
            }
        }

        static Dictionary Row(DataRow dr)
        {
            var row = new Dictionary();
            foreach (DataColumn col in dr.Table.Columns)
            {
                object v = dr[col];
                if (v == DBNull.Value) v = "";
                else if (v is bool) v = (bool)v ? 1 : 0;
                var fld = new Dictionary();
                fld["FFLD"] = v;
                fld["FDSP"] = v;
                row[col.ColumnName] = fld;
            }
            return row;
        }

        DataTable Select(string sql, object id)
        {
            string props = PropString ?? "";
            Match m = Regex.Match(props, @"\{([^}]*)\}");
            string cnn = string.Join(";", (m.Success ? m.Groups[1].Value : props).Split(';')
                .Where(p => !p.Trim().StartsWith("Provider", StringComparison.OrdinalIgnoreCase)));
            using (var da = new SqlDataAdapter(sql, cnn))
            {
                da.SelectCommand.Parameters.AddWithValue("@FID", Convert.ToInt32(id));
                var dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }
    }
}
