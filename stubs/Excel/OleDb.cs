// Stands in for the OLE DB providers Microsoft.Jet.OLEDB.4.0 / Microsoft.ACE.OLEDB.12.0 reading an Excel sheet, which Mono's
// System.Data.OleDb lacks: the System.Data.OleDb members that ExcelData (009) calls. Compiled into the project that reads
// sheets (Kingdee.EC.Report), where these types take the place of System.Data's (warning CS0436). NPOI reads .xls and .xlsx.
// Queries: "SELECT * FROM [Sheet$]". HDR=Yes: the first row names the columns; IMEX=1: a column whose cells are all numbers
// is Double, any other String; empty cells are DBNull. The schema table lists the sheets as "Name$", sorted, like Jet.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal IWorkbook Book;

        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }
        public string ConnectionString { get; }

        public void Open()
        {
            string file = Regex.Match(ConnectionString, @"data source=([^;]+)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            using (var f = File.OpenRead(file)) Book = WorkbookFactory.Create(f);
        }

        public void Close() { Book = null; }
        public void Dispose() { Close(); }

        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            var dt = new DataTable("Tables");
            foreach (string c in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }) dt.Columns.Add(c);
            foreach (string name in Enumerable.Range(0, Book.NumberOfSheets).Select(i => Book.GetSheetName(i) + "$").OrderBy(n => n, StringComparer.Ordinal))
                dt.Rows.Add(null, null, name, "TABLE");
            return dt;
        }
    }

    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbDataAdapter
    {
        readonly string sql;
        readonly OleDbConnection conn;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) { sql = selectCommandText; conn = selectConnection; }

        public int Fill(DataSet dataSet)
        {
            string name = Regex.Match(sql, @"FROM\s+\[([^\]]+)\]", RegexOptions.IgnoreCase).Groups[1].Value;
            ISheet sheet = conn.Book.GetSheet(name.TrimEnd('$'));
            IRow head = sheet.GetRow(sheet.FirstRowNum);
            int cols = head == null ? 0 : head.LastCellNum;
            var rows = Enumerable.Range(sheet.FirstRowNum + 1, Math.Max(0, sheet.LastRowNum - sheet.FirstRowNum))
                .Select(r => Enumerable.Range(0, cols).Select(c => Value(sheet.GetRow(r)?.GetCell(c))).ToArray()).ToList();
            var dt = new DataTable("Table");
            for (int c = 0; c < cols; c++)
            {
                bool numbers = rows.All(r => r[c] == null || r[c] is double);
                dt.Columns.Add(Value(head.GetCell(c))?.ToString() ?? "F" + (c + 1), numbers ? typeof(double) : typeof(string));
            }
            foreach (object[] r in rows)
                dt.Rows.Add(r.Select((v, c) => v == null ? DBNull.Value : dt.Columns[c].DataType == typeof(double) ? v : Convert.ToString(v)).ToArray());
            dataSet.Tables.Add(dt);
            return dt.Rows.Count;
        }

        static object Value(ICell cell)
        {
            if (cell == null) return null;
            CellType t = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (t)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.String: return cell.StringCellValue.Length == 0 ? null : cell.StringCellValue;
                default: return null;
            }
        }
    }
}
