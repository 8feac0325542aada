// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.Util (signing, MD5, names on the wire).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Kingdee.Order100.SDK.Util
{
    public static class KisUtils
    {
        // sign = upper-case hex MD5 (UTF-8) of: secret + key1 + value1 + key2 + value2 ... (+ secret when bothEnds),
        // keys in ordinal order, empty values and "sign" itself left out.
        public static string SignRequest(IDictionary<string, string> parameters, string secret, bool bothEnds)
        {
            var sb = new StringBuilder(secret);
            foreach (var kv in parameters.Where(kv => kv.Key != "sign" && !string.IsNullOrEmpty(kv.Value)).OrderBy(kv => kv.Key, StringComparer.Ordinal))
                sb.Append(kv.Key).Append(kv.Value);
            if (bothEnds) sb.Append(secret);
            return Md5Hex(sb.ToString()).ToUpperInvariant();
        }

        public static string MD5ToLower(string text)
        {
            return Md5Hex(text);
        }

        private static string Md5Hex(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
        }

        internal static string ToSnake(string name)
        {
            return ResponseReader.Resolver.GetResolvedPropertyName(name);
        }

        // TradesSoldGet -> trades.sold.get, TPLInventoryQuery -> tpl.inventory.query
        internal static string ToDotted(string name)
        {
            return string.Join(".", Regex.Matches(name, "[A-Z]+(?![a-z])|[A-Z]?[a-z0-9]+").Cast<Match>().Select(m => m.Value.ToLowerInvariant()));
        }

        internal static string FormatValue(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
            if (v is bool) return (bool)v ? "true" : "false";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
