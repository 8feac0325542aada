/*
 * Maps DataRow columns onto entity properties by reflection. A property marked with
 * DataFieldAttribute names its column. ToEntity fills a new instance from one row, and the ToList
 * overloads apply ToEntity to each row of a table or list. ConvertToString prints the same marked
 * properties as column:value pairs, and Compare<T> adapts an EqualsComparer delegate to
 * IEqualityComparer<T>.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 数据行实体映射的自定义属性，属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DataFieldAttribute : Attribute
    {
        /// <summary>
        /// 与属性相应的数据库的列名称
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// The name is matched against the row's table columns in ToEntity and printed as the label
        /// in ConvertToString.
        /// </summary>
        public DataFieldAttribute(string columnName)
        {
            this.ColumnName = columnName;
        }
    }
    /// <summary>
    /// 数据实体基类
    /// </summary>
    public class DataEntityBase
    {


        /// <summary>
        /// DataConvert&lt;T&gt; requires this base type plus a public parameterless constructor, so
        /// that it can create instances with new T().
        /// </summary>
        public DataEntityBase()
        {

        }
    }
    /// <summary>
    /// 数据行转化成实体Entity的类，
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class DataConvert<T> where T : DataEntityBase, new()

    {
        /// <summary>
        /// 将数据行转换成实体类
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static T ToEntity(DataRow dr)
        {
            T o = new T();
            Type t = typeof(T);

            // Only public members are returned. A marked property whose column is absent from the
            // row keeps its default value, such as 0 or null.
            var dms = t.GetMembers();

            foreach (var m in dms)
            {
                if (m.MemberType == MemberTypes.Property)
                {
                    var cattrs = m.GetCustomAttributes(typeof(DataFieldAttribute), true);
                    foreach (var ca in cattrs)
                    {
                        var attr = ca as DataFieldAttribute;
                        if (attr != null)
                        {
                            var pi = t.GetProperty(m.Name);
                            if (dr.Table.Columns.Contains(attr.ColumnName))
                            {
                                //数据库的值如果允许为空值，取得的值将是系统值，需要转换成具体的值
                                if (dr[attr.ColumnName].Equals(System.DBNull.Value))
                                {
                                    // A DBNull column becomes -1 converted to the property type:
                                    // -1 for int and decimal, the text "-1" for string. A property
                                    // type that cannot take -1 makes ChangeType throw.
                                    pi.SetValue(o, Convert.ChangeType(-1,pi.PropertyType), null);
                                }
                                else
                                {
                                    // ChangeType converts the stored value to the property type,
                                    // for example an Int64 value 3 into an int property. An
                                    // out-of-range value throws OverflowException, and any
                                    // conversion failure aborts this row and any ToList call in
                                    // progress.
                                    pi.SetValue(o, Convert.ChangeType(dr[attr.ColumnName],pi.PropertyType), null);
                                }
                            }
                        }
                    }
                }
            }

            return o;
        }
        /// <summary>
        /// 将数据行集合转换成实体对象集合
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> ToList(DataTable dt)
        {
            // The capacity is preset to the row count, and rows are converted in table order into
            // a new list.
            List<T> list = new List<T>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(ToEntity(dr));
            }
            return list;
        }

        public static List<T> ToList(List<DataRow> lstdr)
        {
            List<T> list = new List<T>(lstdr.Count);
            foreach (DataRow dr in lstdr)
            {
                list.Add(ToEntity(dr));
            }
            return list;
        }
        /// <summary>
        /// 将实体类转换成字符串
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string ConvertToString(T t)
        {
            // Appends column, colon, value and a tab for each marked property, in the order
            // reflection returns the members. A BuyItem with item 12 and quantity 2 yields pairs
            // such as FItemID:12 and FQty:2. A null value leaves just the label and colon.
            System.Text.StringBuilder strResult = new StringBuilder();
            Type type = typeof(T);
            MemberInfo[] mas = type.GetMembers();
            foreach (var m in mas)
            {
                if (m.MemberType == MemberTypes.Property)
                {
                    var cattrs = m.GetCustomAttributes(typeof(DataFieldAttribute), true);
                    foreach (var ca in cattrs)
                    {
                        var attr = ca as DataFieldAttribute;
                        if (attr != null)
                        {
                            var pi = type.GetProperty(m.Name);
                            strResult.Append(attr.ColumnName);
                            strResult.Append(":");
                            strResult.Append(pi.GetValue(t, null));
                            strResult.Append("\t");
                        }
                    }
                }
            }
            string strR = strResult.ToString();
            strResult = null;
            return strR;
        }
    }
    /// <summary>
    /// 比较器处理对象为值为类型的比较
    /// 判断序列是否相同，和集合中是否包含某元素
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Compare<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// =(Equal)比较方法
        /// </summary>
        private EqualsComparer<T> _equalsComparer; 

        /// <summary>
        /// A null delegate is accepted; Equals then reports every pair as unequal.
        /// </summary>
        public Compare(EqualsComparer<T> equalsComparer)
        {
            this._equalsComparer = equalsComparer; 
        }
       
        public bool Equals(T x, T y)
        {
            if (_equalsComparer != null)
            {
                return _equalsComparer(x,y);
            }
            return false;
        }

        /// <summary>
        /// Every object hashes to 0, so hash-based sets and LINQ operators such as Distinct fall
        /// through to Equals for each comparison, and the delegate alone decides equality.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
