/*
 * Loads each logistics company's waybill print settings from IC_LogisticsSetElectronic into
 * CustomSetting objects keyed by company code. It returns null instead of a partial result when
 * any requested code has no row or when anything throws. It also has helpers that strip the Item_
 * prefix from custom-area keys and open a URL in the shell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace Kingdee.CaiNiaoCommon
{
    /// <summary>
    /// 菜鸟打印公用方法
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// 自定义区商品（分录）字段的前缀：设置中保存为 Item_字段名
        /// </summary>
        private const string ItemPrefix = "Item_";

        /// <summary>
        /// 读取物流公司的电子面单打印设置
        /// </summary>
        /// <param name="vctLogistics">物流公司代码集合</param>
        /// <returns>物流公司代码对应的打印设置；读取失败或有物流公司未设置时返回null</returns>
        public static Dictionary<string, CustomSetting> GetCustomSetting(List<string> vctLogistics)
        {
            try
            {
                // Each code is wrapped in single quotes with any embedded quote doubled, so O'B
                // becomes 'O''B'; a null code becomes ''. A null list makes Select throw, which
                // the catch below turns into null.
                string sIn = string.Join(",", vctLogistics.Select(s => "'" + (s ?? string.Empty).Replace("'", "''") + "'"));
                DataTable dt = MidData.ExecuteDt("SELECT FNumber,FProductName,FPrintLogo,FBarCodeType,FWebOrderBarCodeType,FCustomKeys,FCustomImages,FProgramData,"
                    + "FPrinterName,FTop,FTopUnit,FLeft,FLeftUnit,FWidth,FWidthUnit,FHeight,FHeightUnit FROM IC_LogisticsSetElectronic WHERE FNumber IN (" + sIn + ")");
                // The dictionary ignores case, so both storing rows and the later All(ContainsKey)
                // check treat "SF" and "sf" as the same code. If two rows share an FNumber, the
                // later row overwrites the earlier one.
                var dctSetting = new Dictionary<string, CustomSetting>(StringComparer.OrdinalIgnoreCase);
                foreach (DataRow dr in dt.Rows)
                {
                    // A null FPrintLogo means false. Null text columns become "" through
                    // Convert.ToString, and null key lists become empty lists.
                    dctSetting[Convert.ToString(dr["FNumber"])] = new CustomSetting
                    {
                        ProductName = Convert.ToString(dr["FProductName"]),
                        PrintLogo = dr["FPrintLogo"] != DBNull.Value && Convert.ToBoolean(dr["FPrintLogo"]),
                        BarCodeType = Convert.ToString(dr["FBarCodeType"]),
                        WebOrderBarCodeType = Convert.ToString(dr["FWebOrderBarCodeType"]),
                        CustomKeys = SplitKeys(dr["FCustomKeys"]),
                        CustomImages = SplitKeys(dr["FCustomImages"]),
                        ProgramData = Convert.ToString(dr["FProgramData"]),
                        Printer = new PrinterSetting
                        {
                            PrinterName = Convert.ToString(dr["FPrinterName"]),
                            Top = ToDecimal(dr["FTop"]), TopUnit = Convert.ToString(dr["FTopUnit"]),
                            Left = ToDecimal(dr["FLeft"]), LeftUnit = Convert.ToString(dr["FLeftUnit"]),
                            Width = ToDecimal(dr["FWidth"]), WidthUnit = Convert.ToString(dr["FWidthUnit"]),
                            Height = ToDecimal(dr["FHeight"]), HeightUnit = Convert.ToString(dr["FHeightUnit"])
                        }
                    };
                }
                //有物流公司未设置时不能打印
                return vctLogistics.All(dctSetting.ContainsKey) ? dctSetting : null;
            }
            catch (Exception ex)
            {
                // Any failure, such as a query error or a bad conversion, gives the same null as a
                // missing setting, so callers cannot tell the two apart.
                return null;
            }
        }

        /// <summary>
        /// 用默认浏览器打开网址
        /// </summary>
        public static void OpenURL(string strURL)
        {
            try
            {
                // The URL is handed to the shell; any launch error is swallowed, so the caller
                // gets no signal that it failed.
                Process.Start(strURL);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 自定义区商品字段还原为单据字段Key：Item_FQuantityInt → FQuantityInt；其它字段原样返回
        /// </summary>
        public static string RevertItemString(string sKey)
        {
            // The prefix test ignores case, so "item_FQty" also gives "FQty". Null is returned as
            // null.
            if (sKey != null && sKey.StartsWith(ItemPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return sKey.Substring(ItemPrefix.Length);
            }
            return sKey;
        }

        private static List<string> SplitKeys(object value)
        {
            // DBNull or null converts to "", which gives an empty list. Empty entries are dropped
            // before trimming, so "a, b,,c" gives [a, b, c], but " ,a" keeps an empty string from
            // the blank-only entry.
            return Convert.ToString(value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        private static decimal ToDecimal(object value)
        {
            // A database null counts as 0; any other value must be convertible to decimal or the
            // caller's catch returns null.
            return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }
    }
}
