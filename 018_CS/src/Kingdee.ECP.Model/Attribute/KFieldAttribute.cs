using System;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 字段标识
    /// 用于标识业务实体关联的数据库中的字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class KFieldAttribute : Attribute
    {
        /// <summary>
        /// 关联的字段名称
        /// </summary>
        public string FFieldName { get; set; }

        /// <summary>
        /// 获取字段对应的展示名称
        /// </summary>
        public string FFieldDSPName { get; set; }

        /// <summary>
        /// 获取原始的字段名称
        /// </summary>
        public string FSRCFieldName { get; set; }

        /// <summary>
        /// 获取原始字段的表名
        /// </summary>
        public string FSRCTableName { get; set; }

        /// <summary>
        /// 获取关联的原始字段的表名的RenameAs
        /// </summary>
        public string FSRCTableNameAs { get; set; }

        /// <summary>
        /// 获取原始字段的显示属性名
        /// </summary>
        public string FDSPFieldName { get; set; }

        #region 构造函数
        /// <summary>
        /// 私有构造函数
        /// 防止无参构造函数的产生
        /// </summary>
        private KFieldAttribute()
        {
        }

        /// <summary>
        /// 初始化具有字段名称的新实例
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        public KFieldAttribute(string fieldName)
        {
            // The parameterless constructor is private, so every use must pass a field name. The
            // source and display properties stay null unless they are given as named arguments.
            FFieldName = fieldName;
        }

        /// <summary>
        ///初始化字段名 & 关联的原始字段信息 & 对应的显示属性
        /// 如果不存在关联的原始字段传empty
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="srcFieldName">原始的字段名</param>
        /// <param name="srcTableName">表名</param>
        /// <param name="dspFieldName">显示属性</param>
        public KFieldAttribute(
            string fieldName,
            string fieldDSPName,
            string srcFieldName,
            string srcTableName,
            string srcTableNameAs,
            string dspFieldName)
        {
            // Every argument is stored as given, with no checks. Callers pass empty strings where
            // no source field exists, so readers should treat both empty and null as "none".
            FFieldName = fieldName;
            FFieldDSPName = fieldDSPName;
            FSRCFieldName = srcFieldName;
            FSRCTableName = srcTableName;
            FSRCTableNameAs = srcTableNameAs;
            FDSPFieldName = dspFieldName;
        }
        #endregion
    }
}
