/*
 * Moves tabular data between Excel files, SQL Server and WinForms file dialogs. Reading goes
 * through OLE DB: each reader tries the Jet provider first and falls back to the ACE provider on
 * any exception. SqlCopySave bulk-loads a DataTable into SQL Server and runs the SQL before and
 * after it in one transaction. Exports either write tab-separated text or drive Excel through COM
 * interop, which creates, formats, saves and quits an Excel process and reports the outcome in a
 * message box. Two helpers turn 1-based column numbers into the column letters that COM range
 * addresses need.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using DevExpress.XtraEditors;
using System.IO;
using System.Reflection;
using Kingdee.ECP.SQLServerDAL;

namespace Kingdee.EC.Report
{
    /// <summary>
    /// 处理Excel文件,将它转换成C#中的DataTable
    /// </summary>
    /// 
    class ExcelData
    {
        /// <summary>
        /// Maps 1 to "A" by adding 64 to get the character code, so 26 gives "Z".
        /// </summary>
        private string NumTochr(int Num)
        {
            int i;
            i = 64 + Num;
            return ((char)i).ToString();
        }
        /// <summary>
        /// Builds a one- or two-letter column name, for example 28 gives NumE = 27 / 26 = 1 and
        /// NumY = 28 - 26 = 2, so "AB".
        /// </summary>
        private string NumToExeclRowStr(int Num)
        {
            if (Num < 27)
            {
                return NumTochr(Num);
            }
            else
            {
                // Subtracting 1 before dividing keeps multiples of 26 in the lower group: 52 gives
                // NumE = 1 and NumY = 26, so "AZ" rather than "B" plus an out-of-range letter.
                int NumE = (Num - 1) / 26;
                int NumY = Num - NumE * 26;
                return NumTochr(NumE) + NumTochr(NumY);
            }
        }

        /// <summary>
        /// When type is true this shows a save dialog, otherwise an open dialog. FileName is passed
        /// in as the suggested name, and the method returns the chosen full path, or string.Empty
        /// when the user cancels.
        /// </summary>
        public string getFileName(string FileName, bool type)
        {
            if (type)
            {
                using (SaveFileDialog save = new SaveFileDialog())
                {
                    save.Filter = "Execl files (*.xls)|*.xls";

                    save.FilterIndex = 0;
                    save.RestoreDirectory = true;
                    save.Title = "保存文件";
                    save.FileName = FileName;

                    if (save.ShowDialog() == DialogResult.OK)
                        return save.FileName;

                    else
                        return string.Empty;
                }
            }
            else
            {
                using(OpenFileDialog open = new OpenFileDialog())
                {
                open.Filter = "Execl files (*.xls )|*.xls";

                open.FilterIndex = 0;
                open.RestoreDirectory = true;
                open.Title = "打开文件";
                open.FileName = FileName;

                if (open.ShowDialog() == DialogResult.OK)
                    return open.FileName;

                else
                    return string.Empty;
                }
            }

        }

        /// <summary>
        /// 将Excel文件中的数据读出，转换成DataSet
        /// </summary>
        /// <param name="filename">excel文件全路径名</param>
        /// <param name="TSql">Excel中要转换的Sheet的名字，如果不确定一般默认Sheet1$</param>
        /// <returns>DataSet</returns>
        public DataSet ExcelToDataSet(string filename, string TSql)
        {
            // The first attempt uses the Jet 4.0 provider for Excel 8.0 files. Any exception,
            // including a failed query, sends control to the ACE 12.0 retry, and an exception from
            // that retry reaches the caller. HDR=Yes makes the first sheet row supply the column
            // names, and IMEX=1 asks the driver to read mixed columns as text.
            DataSet ds;
            string strConn = string.Empty;
            try
            {
                strConn = "Provider=Microsoft.Jet.OleDb.4.0;" + "data source=" + filename + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
                OleDbConnection OleConn = new OleDbConnection(strConn);
                String sql = TSql;
                OleConn.Open();
                // TSql is used as the complete command text, so callers pass a full SELECT over a
                // sheet such as [Sheet1$], not just the sheet name.
                OleDbDataAdapter OleDaExcel = new OleDbDataAdapter(sql, OleConn);
                ds = new DataSet();
                OleDaExcel.Fill(ds);
                OleConn.Close();
                return ds;

            }
            catch (Exception)
            {
                //Office 07及以上版本 不能出现多余的空格 而且分号注意
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;data source=" + filename + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'";
                OleDbConnection OleConn = new OleDbConnection(strConn);
                String sql = TSql;
                OleConn.Open();
                OleDbDataAdapter OleDaExcel = new OleDbDataAdapter(sql, OleConn);
                ds = new DataSet();
                OleDaExcel.Fill(ds);
                OleConn.Close();
                return ds;
            }
        }

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it returns the name of the first
        /// table in the OLE DB Tables schema, which the caller can put in the query text for
        /// ExcelToDataSet.
        /// </summary>
        public String GetExcelFirstTableName(String fullPath)
        {
            String tableName = null;
            if (File.Exists(fullPath))
            {
                try
                {
                    using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OleDb.4.0;data source=" + fullPath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'"))
                    {
                        conn.Open();
                        DataTable table = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);
                        // Column 2 of the Tables schema rowset is TABLE_NAME. Row 0 is whichever
                        // table the provider lists first, and an empty schema would throw here.
                        tableName = table.Rows[0][2].ToString().Trim();
                    }
                }
                catch (Exception)
                {
                    using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;data source=" + fullPath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'"))
                    {
                        conn.Open();
                        DataTable table = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);
                        tableName = table.Rows[0][2].ToString().Trim();
                    }
                }
            }
            return tableName;

        }
        /// <summary>
        /// Everything runs on one connection inside one transaction: the sql command (which the
        /// comment below describes as clearing the temporary table), the bulk copy of dt into
        /// stable, and then insertSql. An exception rolls back all three steps.
        /// </summary>
        public void SqlCopySave(System.Data.DataTable dt, string sql,string insertSql, string stable,Action<long> act)
        {
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(MidData.GetSqlConnection()))
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                using (SqlTransaction sqlTran = conn.BeginTransaction())
                {
                    bool success = true;
                    try
                    {
                        using (SqlCommand cmd = conn.CreateCommand())
                        {
                            //删除临时表数据
                            cmd.Transaction = sqlTran;
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            // Passing sqlTran makes the bulk copy part of the same transaction, so
                            // its rows are discarded if insertSql fails. CheckConstraints makes
                            // the server enforce the destination table's check constraints during
                            // the copy.
                            using (SqlBulkCopy copy = new SqlBulkCopy(conn, SqlBulkCopyOptions.CheckConstraints, sqlTran))
                            {
                                copy.DestinationTableName = stable;
                                // The timeout is in seconds.
                                copy.BulkCopyTimeout = 30000;
                                // With NotifyAfter at 1000, a 2500-row table raises SqlRowsCopied
                                // twice, so act receives 1000 and then 2000. The final 500 rows
                                // are not reported.
                                copy.NotifyAfter = 1000;
                                copy.SqlRowsCopied += (senderE, e3) => { act(e3.RowsCopied); };
                                copy.WriteToServer(dt);
                            }                            
                            //执行导入数据方法
                            cmd.CommandText = insertSql;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Clearing the flag makes the finally block roll back instead of commit,
                        // and the exception is then rethrown to the caller.
                        success = false;
                        throw ex;
                    }
                    finally
                    {
                        if(success) sqlTran.Commit();
                        else sqlTran.Rollback();
                        // The caller's DataTable is emptied whether the load succeeded or failed,
                        // so it cannot be reused afterwards.
                        dt.Clear();
                    }                    
                }
            }
        }
        /// <summary>
        /// Writes the table as tab-separated text in GB2312 encoding, overwriting path. The first
        /// line holds the column names and each following line holds one row. Every value,
        /// including the last in a line, is followed by a tab.
        /// </summary>
        public void WriteExcel(DataTable ds,string path)
        {
            int rowNumber = ds.Rows.Count;//获取行数  增加一行列头  
            // Delays the caller's thread by one second before writing.
            System.Threading.Thread.Sleep(1000);   //等待进度条效果更明显
            StreamWriter stream = new StreamWriter(path, false, Encoding.GetEncoding("gb2312"));
            StringBuilder strB = new StringBuilder();
            for (int i = 0; i < ds.Columns.Count; i++)   //写列头
            {
                strB.Append(ds.Columns[i].ColumnName.ToString() + "\t");
            }
            strB.Append(Environment.NewLine);//换行  
            for (int i = 0; i < ds.Rows.Count; i++)       //写内容
            {
                for (int j = 0; j < ds.Columns.Count; j++)
                {
                    strB.Append(ds.Rows[i][j].ToString() + "\t");
                }
                strB.Append(Environment.NewLine);//换行  
            }
            stream.Write(strB.ToString());
            stream.Flush();
            stream.Close();
        }
        /// <summary>
        /// Fills the sheet one cell at a time through COM: row 1 gets the column names and row 2
        /// onward gets the data rows. Every used cell gets text format "@", borders and centring.
        /// Any exception quits Excel and shows the missing-Excel message, even when Excel is
        /// installed and the failure came from somewhere else.
        /// </summary>
        public void DoExcelExport(DataTable dt,string strExcelFileName)
        {
            string OpRange = string.Empty;
            Excel.Application excel = null;
            try
            {
                excel = new Excel.ApplicationClass();
                excel.Workbooks.Add(true);

                // xBk is a separate single-sheet workbook, and it is the only workbook that gets
                // filled and saved.
                Excel.Workbook xBk = excel.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet); //创建工作簿(WorkBook：即Excel文档本身)
                Excel.Worksheet xSt = (Excel.Worksheet)xBk.Worksheets[1];
                Excel.Range oRng = null;//设置Excel头行区域
                int l_rowNumber = 1;
                int l_columnNumber = 0;
                foreach (System.Data.DataColumn myRow in dt.Columns)
                {
                    l_columnNumber++;
                    // getColChar turns the column number into letters, so column 3 gives "C1" in
                    // the header row and "C5" for the fourth data row.
                    OpRange = getColChar(l_columnNumber) + "1";
                    oRng = xSt.get_Range(OpRange,System.Reflection.Missing.Value); //格式设置
                    oRng.Interior.ColorIndex = 37;
                    oRng.NumberFormatLocal = "@";
                    oRng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                    oRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    oRng.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    excel.Cells[1, l_columnNumber] = myRow.ColumnName;

                }
                //填充数据
                foreach (System.Data.DataRow myRow in dt.Rows)
                {
                    l_rowNumber++;
                    l_columnNumber = 0;

                    foreach (System.Data.DataColumn myCol in dt.Columns)
                    {
                        l_columnNumber++;
                        OpRange = getColChar(l_columnNumber) + Convert.ToString(l_rowNumber);
                        oRng = xSt.get_Range(OpRange, System.Reflection.Missing.Value);
                        oRng.Interior.ColorIndex = 44;
                        oRng.NumberFormatLocal = "@";
                        oRng.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;//向Excel单元格中写入格式
                        oRng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        oRng.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        excel.Cells[l_rowNumber, l_columnNumber] = myRow[myCol.ColumnName];
                    }
                }
                xSt.Cells.Font.Name = "宋体";
                xSt.Cells.Font.Size = 9;
                xSt.Cells.Font.ColorIndex = 1;
                xSt.Cells.Font.Bold = false;

                // Saves in the classic binary .xls format to strExcelFileName.
                xBk.SaveAs(strExcelFileName, Excel.XlFileFormat.xlWorkbookNormal, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                excel.Workbooks.Close();
                excel.Visible = false;
                excel.Quit();
                excel = null;
                // Dropping the reference and forcing a collection lets the runtime release the COM
                // wrappers that hold the Excel process.
                GC.Collect();
                DevExpress.XtraEditors.XtraMessageBox.Show("导出模板成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);

            }
            catch (Exception ex)
            {
                if (excel != null)
                {
                    try { excel.DisplayAlerts = false; excel.Quit(); } catch { }
                }
                XtraMessageBox.Show("缺少Excel组件,请先安装 Microsoft Office Excel后再试！ ", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// Does the same export as DoExcelExport, but writes the header and body as arrays with one
        /// Value2 assignment each, then sets a number format for each column based on its header
        /// text. A null table returns without any output or message.
        /// </summary>
        public void DataTabletoExcel(DataTable dt, string strFileName)
        {
            if (dt == null)
                return;
            int rowNum = dt.Rows.Count;
            int columnNum = dt.Columns.Count;
            int colIndex = 0;
            Excel.Application excel = null;
            try
            {
                excel = new Excel.ApplicationClass();

                //用来设置工作表的数量
                excel.SheetsInNewWorkbook = 1;

                Excel.Workbook workBookTrade = excel.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet); //创建工作簿(WorkBook：即Excel文档本身)

                //指定要操作的工作表, 
                //这里用第一个工作表，即Sheet1  
                Excel.Worksheet sheet1 = (Excel.Worksheet)workBookTrade.Worksheets[1];

                // The header range runs from A1 to the last column's letter in row 1. For 3
                // columns that is "A1" to "C1", which matches the length of the header array.
                Excel.Range range = (Excel.Range)sheet1.get_Range("A1", NumToExeclRowStr(columnNum) + "1");

                //创建一个 columnNum 大小的一维数组
                object[] header = new object[columnNum];

                //创建一个 rowNum * columnNum 大小的二维数组    
                object[,] cellValue = new object[rowNum, columnNum];

                foreach (System.Data.DataColumn column in dt.Columns)
                {
                    header[colIndex] = column.ColumnName;
                    colIndex++;
                }

                range.Value2 = header;

                //设置标题格式
                range.Interior.ColorIndex = 37;
                range.NumberFormatLocal = "@";//文本格式
                range.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;//向Excel单元格中写入格式
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                // Each value is stored as its ToString() text, so the body cells receive strings
                // rather than typed numbers or dates.
                for (int i = 0; i < rowNum; i++)
                {
                    for (int j = 0; j < columnNum; j++)
                    {
                        //把 DataTable 数据装载到 二维数组
                        cellValue[i, j] = dt.Rows[i][j].ToString();
                    }
                }
                // The body starts at row 2 because row 1 holds the header. For 10 rows and 3
                // columns the range is "A2" to "C11".
                range = (Excel.Range)sheet1.get_Range("A2", NumToExeclRowStr(columnNum) + Convert.ToString(rowNum + 1));//设置Excel内容区域格式
                range.Interior.ColorIndex = 44;
                range.NumberFormatLocal = "@";//文本格式
                range.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;//向Excel单元格中写入格式
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                range.EntireColumn.AutoFit();//自动调整列宽
                colIndex = 0;
                range.Value2 = cellValue;
                string _queryTemplateType = string.Empty;
                foreach (DataColumn myRow in dt.Columns)
                {
                    colIndex++;
                    // For each column, range covers rows 2 to rowNum+1 of that column, and rangeT
                    // is its header cell. The header text read back from rangeT picks the format.
                    range = (Excel.Range)sheet1.get_Range(NumToExeclRowStr(colIndex) + 2, NumToExeclRowStr(colIndex) + Convert.ToString(rowNum + 1));//设置Excel内容区域格式

                    Excel.Range rangeT = (Excel.Range)sheet1.get_Range(NumToExeclRowStr(colIndex) + 1, Type.Missing);
                    //特殊格式处理
                    switch (rangeT.get_Value(Type.Missing).ToString())
                    {
                        // The order-date header gets a date-time format, the weight, amount and
                        // difference headers get two decimals, and any other header gets the
                        // integer format "0". These replace the "@" text format set on the whole
                        // body above.
                        case "订单日期":
                            {
                                _queryTemplateType = "yyyy-MM-dd HH:mm:ss";
                                break;
                            }
                        case "系统重量":
                            {
                                _queryTemplateType = "0.00";
                                break;
                            }
                        case "系统金额":
                            {
                                _queryTemplateType = "0.00";
                                break;
                            }
                        case "物流公司重量":
                            {
                                _queryTemplateType = "0.00";
                                break;
                            }
                        case "物流公司金额":
                            {
                                _queryTemplateType = "0.00";
                                break;
                            }
                        case "差异":
                            {
                                _queryTemplateType = "0.00";
                                break;
                            }
                        default:
                            {
                                _queryTemplateType = "0";
                            }
                            break;
                    }
                    //格式处理
                    range.NumberFormatLocal = _queryTemplateType;                    
                }
                sheet1.Cells.Font.Name = "宋体";
                sheet1.Cells.Font.Size = 9;
                sheet1.Cells.Font.ColorIndex = 1;
                sheet1.Cells.Font.Bold = false;
                //保存工作簿
                workBookTrade.SaveAs(strFileName, Excel.XlFileFormat.xlWorkbookNormal, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                //关闭工作簿
                excel.Workbooks.Close();
                //关闭Excel
                excel.Visible = false;
                // Excel is quit only on this success path or in the catch block. The success
                // message is shown after the process is released.
                excel.Quit();
                excel = null;
                GC.Collect();
                XtraMessageBox.Show("导出成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            catch (Exception ex)
            {
                // Alerts are turned off so that Quit cannot stop on a save prompt. Errors from
                // Quit itself are ignored so that the message box still appears.
                if (excel != null)
                {
                    try { excel.DisplayAlerts = false; excel.Quit(); } catch { }
                }
                XtraMessageBox.Show("缺少Excel组件,请先安装 Microsoft Office Excel后再试！ ", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// Builds a fixed sample sheet with no input data. It sets size, font, colours and a title
        /// in A1, merges B2:D4 with a number format and thick side borders, draws borders on
        /// A1:C15, sets A5 page setup and margins, and saves to a hard-coded path.
        /// </summary>
        public void ExportExcel()
        {
            Excel.Application xlApp = new Excel.Application();            
            try
            {
                Excel.Worksheet xlWorkSheet;
                Excel.Range range = null;

                xlApp.Visible = false;     //后台执行，不显示EXCEL界面
                xlApp.Workbooks.Add(System.Reflection.Missing.Value);
                xlWorkSheet = (Excel.Worksheet)xlApp.ActiveSheet;
                // Turns the text in row 29, column 2 (B29) to run downward. The cell stays empty.
                xlWorkSheet.get_Range(xlWorkSheet.Cells[29, 2], xlWorkSheet.Cells[29, 2]).Orientation = Excel.XlOrientation.xlDownward;
                //行高  列宽   
                range = xlWorkSheet.get_Range("A1", System.Reflection.Missing.Value);
                range.RowHeight = 20;
                range.ColumnWidth = 20;
                range.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                range.Font.Bold = true;
                range.Font.Size = 20;
                range.Font.ColorIndex = 5;
                range.Interior.ColorIndex = 6;
                range.Interior.ColorIndex = 6;
                //设置单元格水平垂直方向上的对齐方式   
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                range.Value2 = "设置行高和列宽";



                //列宽自动调整*********合并单元格
                range = xlWorkSheet.get_Range("B2", "D4");
                // After Merge, the value written to range lands in the merged block's top-left
                // cell, B2.
                range.Merge(System.Reflection.Missing.Value);
                range.Columns.AutoFit();
                range.NumberFormatLocal = "#,##0.00";

                //设置框线   边框加粗 
                range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = Excel.XlBorderWeight.xlThick;
                range.Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = Excel.XlBorderWeight.xlThick;
                range.Value2 = "合并单元格";

                //为A1至C15单元格画线，设置所有单元格的边框
                range = xlWorkSheet.get_Range("A1", "C15");
                range.Cells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;

                xlWorkSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA5;
                xlWorkSheet.PageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;

                xlWorkSheet.PageSetup.HeaderMargin = 0;
                xlWorkSheet.PageSetup.FooterMargin = 0;
                xlWorkSheet.PageSetup.LeftMargin = xlApp.InchesToPoints(0.354330708661417);
                xlWorkSheet.PageSetup.RightMargin = xlApp.InchesToPoints(0.354330708661417);
                xlWorkSheet.PageSetup.TopMargin = xlApp.InchesToPoints(0.393700787401575);
                xlWorkSheet.PageSetup.BottomMargin = xlApp.InchesToPoints(0.393700787401575);
                xlWorkSheet.PageSetup.CenterHorizontally = true;
                //保存文件
                xlWorkSheet.SaveAs("D:\\hope.xls", System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                //如果保存文件，则文件不会访问出错，数据被保存到文件，然后关闭
                xlApp.Workbooks.Close();

                //message区域
                MessageBox.Show("生成成功！");
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }
            finally
            {
                // The finally block always quits Excel with alerts off, even when saving or
                // formatting failed, so no Excel process is left running.
                xlApp.DisplayAlerts = false;
                xlApp.Quit();
            }
        }

        /// <summary>
        /// Turns a 1-based column number into letters. Numbers 1 to 26 give a single letter, and
        /// anything else gives two letters.
        /// </summary>
        public string getColChar(int iCol)
        {
            if (iCol >= 1 && iCol <= 26)
            {
                return Convert.ToString(Convert.ToChar(64 + iCol));
            }
            else
            {
                int i = (iCol - 1) / 26;
                // Using the remainder j with 0 moved up to 26 gives the same result as
                // NumToExeclRowStr. For example, 52 gives i = 1 and j = 0, which becomes 26, so
                // "AZ"; and 27 gives i = 1 and j = 1, so "AA".
                int j = iCol % 26;
                if (j == 0)
                {
                    j = 26;
                }
                return Convert.ToString(Convert.ToChar(64 + i)) + Convert.ToString(Convert.ToChar(64 + j));
            }
        }
    }
}
