/*
 * Turns the rows of a template storage DataTable into WebTPLInfo objects. ConvertTPLStorageToList
 * walks every row in order and hands each index to ConvertStorageToWenTplInfo, which reads the
 * columns of that one row. Both methods share one static Parser for the nullable string, date and
 * bool columns.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.Utilities;
using System;
using System.Collections.Generic;
using System.Data;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 模板转换
    /// </summary>
    public class TPLConverter
    {
        private static Parser parser = new Parser();
        /// <summary>
        /// Returns an empty list for a table with no rows, and an exception on any row stops the
        /// whole conversion.
        /// </summary>
        public static List<WebTPLInfo> ConvertTPLStorageToList(DataTable dt)
        {
            List<WebTPLInfo> m_WebTPLInfo = new List<WebTPLInfo>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                WebTPLInfo m_WebTPLInfoItem = ConvertStorageToWenTplInfo(dt, i);
                m_WebTPLInfo.Add(m_WebTPLInfoItem);
            }
            return m_WebTPLInfo;
        }
        public static WebTPLInfo ConvertStorageToWenTplInfo(DataTable dt, int i)
        {
            WebTPLInfo m_WebTPLInfoItem = new WebTPLInfo();
            // FID, FWebtplType, FStockID and FIsBad are parsed straight from text, so each must
            // hold an integer or Int32.Parse throws.
            m_WebTPLInfoItem.FID = Int32.Parse(dt.Rows[i]["FID"].ToString());
            m_WebTPLInfoItem.FLoginName = parser.NullColumnString(dt, i, "FLoginName");
            m_WebTPLInfoItem.FPwd = parser.NullColumnString(dt, i, "FPwd");
            m_WebTPLInfoItem.FtplCategory = parser.NullColumnString(dt, i, "FtplCategory");
            m_WebTPLInfoItem.FtplStatus = parser.NullColumnString(dt, i, "FtplStatus");
            m_WebTPLInfoItem.FWebtplID = parser.NullColumnString(dt, i, "FWebtplID");
            m_WebTPLInfoItem.FWebtplName = parser.NullColumnString(dt, i, "FWebtplName");
            // The integer is cast to TPLType without checking that it names a defined member.
            m_WebTPLInfoItem.FWebtplType = (TPLType)Int32.Parse(dt.Rows[i]["FWebtplType"].ToString());
            m_WebTPLInfoItem.FWebtplWebsite = parser.NullColumnString(dt, i, "FWebtplWebsite");
            m_WebTPLInfoItem.SessionKey = parser.NullColumnString(dt, i, "FSessionKey");
            DateTime? refreshTime = parser.NullColumnDate(dt, i, "FRefreshTime");
            // A missing refresh time becomes DateTime.MaxValue.
            if (refreshTime == null) { refreshTime = DateTime.MaxValue; }
            m_WebTPLInfoItem.RefreshTime = refreshTime == null ? DateTime.MinValue : (DateTime)refreshTime;
            m_WebTPLInfoItem.IsUnUsed = parser.ColumnBool(dt, i, "FUnUsed");
            m_WebTPLInfoItem.StockID = Int32.Parse(dt.Rows[i]["FStockID"].ToString());
            m_WebTPLInfoItem.FIsBad = Int32.Parse(dt.Rows[i]["FIsBad"].ToString());

            return m_WebTPLInfoItem;
        }
    }
}
