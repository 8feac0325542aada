/*
 * Null-tolerant conversion helpers for API JSON/XML values, DataTable cells and entity properties.
 * Every reader first reduces its input to text through Text, which turns null, DBNull, empty
 * strings and empty XML elements into null, and then parses that text. The DataTable overloads go
 * through Cell, which also turns a bad row or column into null, so those reads end as null or the
 * method's fallback instead of throwing. The writers map null back to DBNull, and ConvertToParams
 * builds SqlParameters from an entity's properties by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Xml.Linq;

namespace Kingdee.Utilities
{
    /// <summary>
    /// 空值安全的数据转换（接口返回的JSON/XML节点、DataTable单元格、实体属性）
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// 取值的文本；null、DBNull、空节点返回null
        /// </summary>
        private static string Text(object value)
        {
            if (value == null || value == DBNull.Value)
                return null;
            // For an XElement only its inner text is used (XElement.Value), so an element written
            // as an empty tag yields "" and then null, not the element's markup.
            XElement element = value as XElement;
            string text = element != null ? element.Value : Convert.ToString(value);
            return string.IsNullOrEmpty(text) ? null : text;
        }

        private static object Cell(DataTable dt, int row, string col)
        {
            // A null table, a negative or past-the-end row, or an unknown column all give null, so
            // callers fall back instead of hitting an index or argument exception.
            if (dt == null || row < 0 || row >= dt.Rows.Count || !dt.Columns.Contains(col))
                return null;
            return dt.Rows[row][col];
        }

        public string NullColumnString(object value)
        {
            return Text(value);
        }

        public string NullColumnString(DataTable dt, int row, string col)
        {
            return Text(Cell(dt, row, col));
        }

        public int? NullColumnInt(object value)
        {
            string text = Text(value);
            // The text is parsed as decimal first so "12.0" or "3.7" are accepted.
            // Convert.ToInt32(decimal) rounds to the nearest even number, so "2.5" gives 2 and
            // "3.5" gives 4. Non-numeric text throws FormatException.
            return text == null ? (int?)null : Convert.ToInt32(Convert.ToDecimal(text));
        }

        public long? NullColumnLong(object value)
        {
            string text = Text(value);
            // Same decimal route as NullColumnInt, with the same rounding, but widened to long.
            return text == null ? (long?)null : Convert.ToInt64(Convert.ToDecimal(text));
        }

        public double NullColumnDouble(object value)
        {
            string text = Text(value);
            // Unlike the other readers, a missing value gives 0 rather than null. The text is
            // parsed with the current culture.
            return text == null ? 0 : Convert.ToDouble(text);
        }

        public bool? NullColumnBool(object value)
        {
            string text = Text(value);
            if (text == null)
                return null;
            // Only "1" or "true" in any case is true. "0", "false", "yes" and any other text all
            // give false, not null.
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public DateTime? NullColumnDate(object value)
        {
            // A boxed DateTime, such as a datetime cell, is returned as is, skipping a text round
            // trip through the current culture's date format.
            if (value is DateTime)
                return (DateTime)value;
            string text = Text(value);
            return text == null ? (DateTime?)null : Convert.ToDateTime(text);
        }

        public DateTime? NullColumnDate(DataTable dt, int row, string col)
        {
            return NullColumnDate(Cell(dt, row, col));
        }

        public bool ColumnBool(DataTable dt, int row, string col)
        {
            // A missing table row, an unknown column or an empty cell all read as false.
            return NullColumnBool(Cell(dt, row, col)) ?? false;
        }

        /// <summary>
        /// 写库的值：null写DBNull
        /// </summary>
        public object NullValueDbVal(object value)
        {
            return value ?? DBNull.Value;
        }

        public object NullDateValueDbVal(DateTime? value)
        {
            // The explicit (object) cast is needed so both branches of the conditional share a
            // type. An empty DateTime? becomes DBNull.
            return value.HasValue ? (object)value.Value : DBNull.Value;
        }

        /// <summary>
        /// 实体的每个公共简单属性生成一个参数@属性名（去掉下划线，SQL参数名不分大小写），null写DBNull
        /// </summary>
        public SqlParameter[] ConvertToParams(object entity)
        {
            List<SqlParameter> paras = new List<SqlParameter>();
            foreach (PropertyInfo property in entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Nullable properties are judged by their underlying type, so int? and DateTime?
                // are included like int and DateTime.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // Write-only properties and indexers are skipped. So is every type outside
                // primitives, enums, string, decimal and DateTime, including Guid, classes and
                // collections.
                if (!property.CanRead || property.GetIndexParameters().Length > 0 ||
                    !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)))
                    continue;
                object value = property.GetValue(entity, null);
                // Enum values are sent as their Int32 number rather than as the enum object.
                if (value != null && type.IsEnum)
                    value = Convert.ToInt32(value);
                // "Bill_No" becomes "@BillNo". Two properties whose names differ only by
                // underscores produce the same parameter name. A null value is still sent, as
                // DBNull.
                paras.Add(new SqlParameter("@" + property.Name.Replace("_", ""), value ?? DBNull.Value));
            }
            return paras.ToArray();
        }
    }
}

namespace Kingdee.ECP.Utilities
{
    /// <summary>
    /// Kingdee.ECP内写Utilities.Parser时解析到此处
    /// </summary>
    public class Parser : Kingdee.Utilities.Parser
    {
    }
}

namespace Kingdee.ECP.Utilities.KDException { internal class NamespaceHolder { } }
namespace Kingdee.Utilities.Logs { internal class NamespaceHolder { } }
namespace Kingdee.Utilities.DataUtils { internal class NamespaceHolder { } }
namespace Kingdee.Utilities.COM { internal class NamespaceHolder { } }
namespace Kingdee.ECP.ServiceHelper { internal class NamespaceHolder { } }
namespace Kingdee.ECP.Utility { internal class NamespaceHolder { } }
namespace Kingdee.ECP.Exceptiones { internal class NamespaceHolder { } }
namespace Kingdee.ECP.SQLServerDAL.LogFactory { internal class NamespaceHolder { } }
namespace Kingdee.ECP.KException { public class ResourceMessage { } }
namespace Kingdee.ECP.SQLServerDBUtility { internal class NamespaceHolder { } }
