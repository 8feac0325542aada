/*
 * Maps DataTable rows onto model objects by reflection, with typed wrappers for shop, setting,
 * address and product lists and pass-throughs for connection setup and the API address. For every
 * row a new object is created and each writable property is matched to a column. Missing columns
 * and DB nulls leave the property at its default. Values are converted to the property's type:
 * enums are read from integers, and bools are also accepted as "1" or "0" text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 查询结果转换为实体；列名取KField（FFieldDSPName优先）、属性名、F+属性名（均可去掉下划线，不分大小写）
    /// </summary>
    public class TaoBaoConverter
    {
        /// <summary>
        /// 由K3账套连接串设置数据库连接
        /// </summary>
        public static void SetGlobalConnectString(string strConnection)
        {
            MidData.ParseConnectionString(strConnection);
        }

        /// <summary>
        /// 订单100接口地址
        /// </summary>
        public static string GetOrder100APIURL()
        {
            return CommDAL.GetAPIUrl();
        }

        public static List<WebShopInfo> ConvertStorageToList(DataTable dt)
        {
            return ConvertToList<WebShopInfo>(dt);
        }

        public static List<SynchSetting> ConvertSettingToList(DataTable dt)
        {
            return ConvertToList<SynchSetting>(dt);
        }

        public static List<AddressResult> ConvertDtToAddress(DataTable dt)
        {
            return ConvertToList<AddressResult>(dt);
        }

        public static List<WebshopProduct> ConvertGoodsToList(WebShopInfo shopInfo, DataTable dt)
        {
            List<WebshopProduct> list = ConvertToList<WebshopProduct>(dt);
            // Overwrites any Webshop_id read from the rows with the given shop's ID.
            list.ForEach(p => p.Webshop_id = shopInfo.WebshopID);
            return list;
        }

        private static List<T> ConvertToList<T>(DataTable dt) where T : new()
        {
            List<T> list = new List<T>();
            // A null table gives an empty list rather than null.
            if (dt == null)
                return list;
            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    if (!property.CanWrite)
                        continue;
                    string column = FindColumn(dt, property);
                    if (column == null || row.IsNull(column))
                        continue;
                    // Nullable properties convert to their underlying type, so an int? property
                    // receives an int; DB nulls were already skipped above.
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    object value = row[column];
                    // Text "1" is true and "0" is false, and any other text goes to bool.Parse, so
                    // "True" works but "yes" throws. Other values go through Convert.ChangeType,
                    // and a value it cannot convert throws and ends the whole conversion.
                    if (type.IsEnum)
                        value = Enum.ToObject(type, Convert.ToInt32(value));
                    else if (type == typeof(bool) && value is string)
                        value = (string)value == "1" || ((string)value != "0" && bool.Parse((string)value));
                    else
                        value = Convert.ChangeType(value, type);
                    property.SetValue(item, value, null);
                }
                list.Add(item);
            }
            return list;
        }

        private static string FindColumn(DataTable dt, PropertyInfo property)
        {
            // The candidate order is the KField display name, the KField field name, then the
            // property name, F plus the name, and both of those again without underscores. For
            // example, Webshop_id tries Webshop_id, FWebshop_id, Webshopid and FWebshopid.
            List<string> names = new List<string>();
            KFieldAttribute field = (KFieldAttribute)Attribute.GetCustomAttribute(property, typeof(KFieldAttribute));
            if (field != null)
            {
                names.Add(field.FFieldDSPName);
                names.Add(field.FFieldName);
            }
            string name = property.Name.Replace("_", "");
            names.AddRange(new[] { property.Name, "F" + property.Name, name, "F" + name });
            foreach (string n in names)
            {
                // DataColumnCollection.Contains ignores case, so the first candidate present in
                // any casing wins; empty KField names are skipped.
                if (!string.IsNullOrEmpty(n) && dt.Columns.Contains(n))
                    return n;
            }
            return null;
        }
    }
}
