/*
 * Escapes XML special characters in text placed between tags; null or empty input gives an empty
 * string.
 */
using System;

namespace Kingdee.ECP.KODataConverter
{
    public class TPLConverterTools
    {
        public static string XmlStrConvert(string oldStr)
        {
            if (string.IsNullOrEmpty(oldStr))
                return string.Empty;
            // The ampersand is replaced first so the entities added afterwards are not escaped a
            // second time.
            return oldStr.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;").Replace("\"", "&quot;");
        }
    }
}
