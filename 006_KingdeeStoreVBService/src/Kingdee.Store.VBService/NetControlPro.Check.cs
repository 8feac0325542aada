/*
 * Checks whether any order FID in the given IC_WebEC* work table also appears in another IC_WebEC*
 * table. It returns false on the first overlap found and true when none overlap.
 */
using System;
using System.Data;

namespace Kingdee.Store.VBService
{
    public partial class NetControlPro
    {
        /// <summary>
        /// 按中间表批量检查网络互斥：中间表（IC_WebEC*）存在期间即占用其中的订单；
        /// 表中订单已在其他站点的中间表中时返回 false
        /// </summary>
        public bool BatchCheckByTable(int funcID, string funcName, string tableName)
        {
            // Lists the user tables (xtype 'u') whose names start with IC_WebEC, leaving out the
            // caller's own table.
            DataTable others = DbHelperSQL.Query("select name from sysobjects where xtype='u' and name like 'IC_WebEC%' and name<>'" + tableName + "'");
            foreach (DataRow dr in others.Rows)
            {
                DataTable dt = DbHelperSQL.Query("select count(1) from " + dr[0].ToString() + " a inner join " + tableName + " b on a.FID=b.FID");
                // One joined row is enough to report a conflict; the remaining tables are not
                // checked.
                if (Convert.ToInt32(dt.Rows[0][0]) > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
