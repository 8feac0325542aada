/*
 * Converts between DataTables and JSON arrays of objects using JavaScriptSerializer, and formats
 * single values as strings. JsonToDataTable is a plain call to the ToDataTable extension. ToJson
 * writes every row as an object keyed by column name and turns each value into its string, so
 * column types are not kept. Reading JSON back therefore gives string columns, because ToDataTable
 * takes each column's type from the values in the first object. ToStr formats a value and returns
 * an empty string when any exception occurs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;


namespace Kingdee.Store.PromotionBussiness
{
    public static class JSONConvert
    {
        public static DataTable JsonToDataTable(string json)
        {
            DataTable dt = ToDataTable(json);
            return dt;
        }
        /// <summary>
        /// 将C#的DataTable转换为JSON
        /// </summary>
        /// <param name="dt">要转换的表格</param>
        /// <returns>一个JSON格式的字符串</returns>
        public static string ToJson(this DataTable dt)
        {
            var serializer = new JavaScriptSerializer();
            // The limit is raised to int.MaxValue so that serializing a large table does not fail
            // on the serializer's much smaller default length limit.
            serializer.MaxJsonLength = int.MaxValue;
            var rows = new ArrayList();

            foreach (DataRow row in dt.Rows)
            {
                var dic = new Dictionary<string, object>();

                foreach (DataColumn col in dt.Columns)
                {
                    // Each value is stored as its ToString text, so DBNull becomes "" and a 5
                    // becomes "5".
                    dic.Add(col.ColumnName, row[col.ColumnName].ToString());
                }

                rows.Add(dic);
            }

            return serializer.Serialize(rows);

        }
        /// <summary>
        /// 将JSON格式的字符串转换为C#的DataTable对象
        /// </summary>
        /// <param name="json">JSON字符串</param>
        /// <returns>一个DataTable</returns>
        public static DataTable ToDataTable(this string json)
        {
            //将字符串“json”转换为DataTable。
            var dt = new DataTable();
            //将来自服务器端的JSON字符串反序列化为数据对象。
            var jss = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            // The top level of the JSON must be an array. Each JSON object in it arrives as a
            // Dictionary<string, object>.
            var list = jss.Deserialize<ArrayList>(json);
            if (list.Count > 0)
            {
                // Casting each element to a dictionary means any array element that is not an
                // object, such as a bare number, throws InvalidCastException.
                foreach (Dictionary<string, object> item in list)
                {
                    //获取字典键的计数。
                    if (item.Keys.Count() == 0)
                    {
                        // An empty object ends the read but keeps the rows already added. For
                        // example, [{"a":1},{},{"a":2}] gives a table with one row.
                        return dt;
                    }
                    if (dt.Columns.Count == 0)
                    {
                        foreach (var key in item.Keys)
                        {
                            // The columns come only from the first object's keys and value types,
                            // and a null value gives an object column. For example, {"n":1} makes
                            // n an Int32 column. A later object that has a key not seen in the
                            // first one throws when its value is assigned to the row.
                            dt.Columns.Add(key, item[key] == null ? typeof(object) : item[key].GetType());
                        }
                    }
                    //从json中插入数据
                    var row = dt.NewRow();
                    foreach (var key in item.Keys)
                    {
                        // A JSON null is stored as DBNull, because a DataRow does not take a CLR
                        // null.
                        row[key] = item[key] ?? DBNull.Value;
                    }
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        /// <summary>
        /// 将对象按指定格式转换为字符串
        /// </summary>
        /// <param name="s">要转换的对象</param>
        /// <param name="format">格式字符串</param>
        /// <returns>转换后的字符串，失败时为空字符串</returns>
        public static string ToStr(this object s, string format = "")
        {
            string strstr = "";
            try
            {
                // With no format, ToString is used; a null s throws, the exception is caught, and
                // "" is returned. With a format, "0.00" builds "{0:0.00}", which turns 3.14159
                // into "3.14".
                if (format == "")
                    strstr = s.ToString();
                else
                    strstr = string.Format("{0:" + format + "}", s);
            }
            catch
            {

            }
            return strstr;

        }

    }
}
