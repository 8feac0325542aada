// Stands in for Microsoft.Office.Interop.Excel (the COM interop of Microsoft Excel, a host program this machine lacks):
// only the members that ExcelData (009) calls. Cell values go into an NPOI workbook in Excel 97-2003 form (.xls), which
// SaveAs writes; formatting (colours, borders, fonts, number formats, alignment, sizes, merging, page setup) is accepted
// and not written.
using System;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate { xlWBATWorksheet = -4167 }
    public enum XlLineStyle { xlContinuous = 1 }
    public enum XlHAlign { xlHAlignCenter = -4108 }
    public enum XlVAlign { xlVAlignCenter = -4108 }
    public enum XlFileFormat { xlWorkbookNormal = -4143 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    public enum XlOrientation { xlDownward = -4170 }
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeRight = 10 }
    public enum XlBorderWeight { xlThick = 4 }
    public enum XlPaperSize { xlPaperA5 = 11 }
    public enum XlPageOrientation { xlPortrait = 1 }

    public class Application
    {
        internal Workbook Active;

        public Application() { Workbooks = new Workbooks(this); }
        public Workbooks Workbooks { get; }
        public int SheetsInNewWorkbook { get; set; } = 1;
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        /// <summary>
        /// This is always the first sheet of the active workbook; in Excel it is whichever sheet is
        /// active.
        /// </summary>
        public object ActiveSheet { get { return Active == null ? null : Active.Worksheets[1]; } }
        public Range Cells { get { return ((Worksheet)ActiveSheet).Cells; } }
        public double InchesToPoints(double inches) { return inches * 72; }
        /// <summary>Closes the workbooks unsaved; there is no Excel process to end.</summary>
        public void Quit() { Workbooks.Close(); }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        readonly Application app;
        internal Workbooks(Application app) { this.app = app; }

        /// <summary>A new workbook, which becomes the active one.</summary>
        public Workbook Add(object template) { return app.Active = new Workbook(app.SheetsInNewWorkbook); }
        public void Close() { app.Active = null; }
    }

    public class Workbook
    {
        internal readonly IWorkbook Book = new HSSFWorkbook();

        internal Workbook(int sheets)
        {
            for (int i = 1; i <= Math.Max(1, sheets); i++) Book.CreateSheet("Sheet" + i);
            Worksheets = new Sheets(this);
        }

        public Sheets Worksheets { get; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            // FileFormat and the other arguments are ignored and the file is always .xls; an
            // existing file is overwritten with no prompt, whatever DisplayAlerts says.
            using (var f = File.Create((string)Filename)) Book.Write(f);
        }
    }

    public class Sheets
    {
        readonly Workbook book;
        internal Sheets(Workbook book) { this.book = book; }

        /// <summary>1-based.</summary>
        public object this[object index] { get { return new Worksheet(book, book.Book.GetSheetAt(Convert.ToInt32(index) - 1)); } }
    }

    public class Worksheet
    {
        readonly Workbook book;
        readonly ISheet sheet;

        internal Worksheet(Workbook book, ISheet sheet) { this.book = book; this.sheet = sheet; }

        public Range Cells { get { return new Range(sheet, 1, 1, 65536, 256); } }
        public PageSetup PageSetup { get; } = new PageSetup();

        /// <summary>Cell1/Cell2: an address such as "B2" or a cell range; Cell2 may be Missing.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            Range a = At(Cell1), b = Cell2 is string || Cell2 is Range ? At(Cell2) : a;
            return new Range(sheet, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
        }

        Range At(object cell)
        {
            if (cell is Range r) return r;
            // Only a single address such as "B2" parses here, and a string like "A1:C3" makes
            // int.Parse throw; Excel accepts range strings.
            Match m = Regex.Match(((string)cell).ToUpperInvariant(), @"^([A-Z]+)(\d+)$");
            int col = 0;
            foreach (char ch in m.Groups[1].Value) col = col * 26 + ch - 'A' + 1;
            int row = int.Parse(m.Groups[2].Value);
            return new Range(sheet, row, col, row, col);
        }

        public void SaveAs(string Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            using (var f = File.Create(Filename)) book.Book.Write(f);
        }
    }

    /// <summary>Rows R1..R2, columns C1..C2, 1-based.</summary>
    public class Range
    {
        readonly ISheet sheet;
        internal readonly int R1, C1, R2, C2;

        internal Range(ISheet sheet, int r1, int c1, int r2, int c2) { this.sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2; }

        public Range Cells { get { return this; } }
        public Range Columns { get { return this; } }
        public Range EntireColumn { get { return this; } }
        public Interior Interior { get; } = new Interior();
        public Borders Borders { get; } = new Borders();
        public Font Font { get; } = new Font();
        public object NumberFormatLocal { get; set; }
        public object HorizontalAlignment { get; set; }
        public object VerticalAlignment { get; set; }
        public object Orientation { get; set; }
        public object RowHeight { get; set; }
        public object ColumnWidth { get; set; }
        /// <summary>
        /// Does nothing here; in Excel it resizes the columns or rows to fit their contents.
        /// </summary>
        public object AutoFit() { return true; }
        /// <summary>
        /// Does nothing here; in Excel it merges the cells.
        /// </summary>
        public object Merge(object Across) { return null; }

        /// <summary>The cell at (row, column) counted from this range's top left; setting it writes the value.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { int r = R1 + Convert.ToInt32(RowIndex) - 1, c = C1 + Convert.ToInt32(ColumnIndex) - 1; return new Range(sheet, r, c, r, c); }
            set { Write(R1 + Convert.ToInt32(RowIndex) - 1, C1 + Convert.ToInt32(ColumnIndex) - 1, value); }
        }

        /// <summary>Get: the top-left value. Set: an object[] fills the first row, an object[,] the rows, any other value every cell.</summary>
        public object Value2
        {
            // Excel returns an object[,] for a range of several cells; this stub returns only the
            // top-left value.
            get { return Read(R1, C1); }
            set
            {
                if (value is object[,] grid)
                {
                    for (int i = 0; i < grid.GetLength(0); i++)
                        for (int j = 0; j < grid.GetLength(1); j++) Write(R1 + i, C1 + j, grid[i, j]);
                }
                else if (value is object[] row)
                {
                    for (int j = 0; j < row.Length; j++) Write(R1, C1 + j, row[j]);
                }
                else
                {
                    for (int r = R1; r <= R2; r++)
                        for (int c = C1; c <= C2; c++) Write(r, c, value);
                }
            }
        }

        public object get_Value(object RangeValueDataType) { return Value2; }

        object Read(int r, int c)
        {
            ICell cell = sheet.GetRow(r - 1)?.GetCell(c - 1);
            if (cell == null) return null;
            switch (cell.CellType)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Blank: return null;
                default: return cell.StringCellValue;
            }
        }

        void Write(int r, int c, object value)
        {
            IRow row = sheet.GetRow(r - 1) ?? sheet.CreateRow(r - 1);
            ICell cell = row.GetCell(c - 1) ?? row.CreateCell(c - 1);
            if (value == null || value is DBNull) cell.SetBlank();
            else if (value is bool b) cell.SetCellValue(b);
            else if (value is DateTime d) cell.SetCellValue(d);
            else if (value is string s) cell.SetCellValue(s);
            else if (value is IConvertible) cell.SetCellValue(Convert.ToDouble(value));
            else cell.SetCellValue(value.ToString());
        }
    }

    public class Interior { public object ColorIndex { get; set; } }

    public class Font
    {
        public object Name { get; set; }
        public object Size { get; set; }
        public object ColorIndex { get; set; }
        public object Bold { get; set; }
    }

    public class Border { public object Weight { get; set; } }

    public class Borders
    {
        public object LineStyle { get; set; }
        public Border this[XlBordersIndex Index] { get { return new Border(); } }
    }

    public class PageSetup
    {
        public XlPaperSize PaperSize { get; set; }
        public XlPageOrientation Orientation { get; set; }
        public double HeaderMargin { get; set; }
        public double FooterMargin { get; set; }
        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public double TopMargin { get; set; }
        public double BottomMargin { get; set; }
        public bool CenterHorizontally { get; set; }
    }
}
