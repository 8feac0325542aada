/*
 * Attribute that tags a class or interface with a table name; Name reads and writes a private
 * field, so an attribute built with no argument reports an empty string rather than null.
 */
using System;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 数据库表标识
    /// 用以标识业务实体与数据库中的表的对应关系
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class KTableAttribute : Attribute
    {
        /// <summary>
        /// 获取或设置关联的表名
        /// </summary>
        public string Name
        {
            get
            {
                return strName;
            }
            set
            {
                strName = value;
            }
        }

        /// <summary>
        /// Starts empty, so Name is null only if null is assigned.
        /// </summary>
        private string strName = string.Empty;

        #region 构造函数
        /// <summary>
        /// 初始化KTableAttribute实例
        /// </summary>
        public KTableAttribute()
        {
        }

        /// <summary>
        /// 用给定的表名初始化KTableAttribute实例
        /// </summary>
        /// <param name="name"></param>
        public KTableAttribute(string name)
        {
            Name = name;
        }
        #endregion  
    }
}
