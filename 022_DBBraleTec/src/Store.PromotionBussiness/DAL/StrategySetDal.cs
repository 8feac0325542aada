/*
 * Reads and writes promotion priorities. GetStrategySet returns the type ID, a display name mapped
 * from it, the priority and the remark. SaveStrategySet writes the priority and remark back for
 * each row, keyed on FTypeID.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Kingdee.Store.PromotionBussiness.Model;
using System.Web.Script.Serialization;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    public static class StrategySetDal
    {
        /// <summary>
        /// 获取策略配置数据
        /// </summary>
        /// <returns>查询结果</returns>
        public static DataTable GetStrategySet()
        {
            // A type ID outside the CASE list gets a null FType.
            string strSql = @" select FactivityTypeID as FTypeID,case FactivityTypeID when 30 then '组合促销' 
                                when 11 then '赠品促销' when 12  then '折扣促销' 
                                when 1005350 then '商品调售价单-促销调售价' 
                                when 1005354 then '会员价调价单-促销调会员价'
                                end FType,FPriority,FRemark 

                                from IC_CDPSPromotionStrategy";
            return DbHelperSQL.Query(strSql).Tables[0];

        }

        /// <summary>
        /// 保存配置结果
        /// </summary>
        /// <param name="dt">保存的值</param>
        public static void SaveStrategySet(DataTable dt)
        {
            // One UPDATE per row is batched into a single ExecuteSql call.
            StringBuilder sbSql = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                // FPriority is inserted unquoted, so its text must be numeric. Quotes in FRemark
                // are doubled.
                sbSql.AppendFormat(@"update IC_CDPSPromotionStrategy set FPriority={1} ,FRemark='{2}' 
            where FactivityTYpeid={0} ", dr["FTypeID"].ToString(), dr["FPriority"].ToString(), dr["FRemark"].ToString().Replace("'", "''"));
            }

            DbHelperSQL.ExecuteSql(sbSql.ToString());
        }
    }
}
