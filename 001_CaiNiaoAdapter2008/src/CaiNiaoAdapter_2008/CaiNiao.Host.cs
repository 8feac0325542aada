/*
 * Reads one named value from the host's semicolon-separated property string so callers can fetch
 * settings by key.
 */
using System.Text.RegularExpressions;

namespace Kingdee.CaiNiaoAdapter
{
    public partial class CaiNiao
    {
        /// <summary>
        /// 从宿主传入的PropsString（ConnectString={...};UserID=...;UserName=...;LANGUAGE=...）中读取属性
        /// </summary>
        /// <param name="key">属性名</param>
        /// <param name="bIgnoreCase">属性名是否不区分大小写</param>
        /// <returns>属性值，没有时返回空字符串</returns>
        private string GetPropertyExt(string key, bool bIgnoreCase)
        {
            if (string.IsNullOrEmpty(m_PropsString))
            {
                return string.Empty;
            }
            // The key must open the string or follow a ';', and braces keep inner semicolons; e.g.
            // for "ConnectString={a;b};UserID=3", ConnectString yields "{a;b}" with its braces and
            // UserID yields "3".
            Match m = Regex.Match(m_PropsString, @"(?:^|;)\s*" + Regex.Escape(key) + @"\s*=\s*(\{[^}]*\}|[^;]*)",
                bIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
            // Only the first match counts; an absent key gives an empty string, the same as an
            // empty value.
            return m.Success ? m.Groups[1].Value.Trim() : string.Empty;
        }
    }
}
