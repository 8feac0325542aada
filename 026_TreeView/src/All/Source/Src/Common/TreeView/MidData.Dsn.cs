/*
 * Adds two static helpers to MidData. One runs a SQL statement on a fresh connection built from
 * the shared connection string. The other turns a host account string into the ADO.NET connection
 * string that later calls use.
 */
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Kingdee.SyncStock.Common
{
    /// <summary>
    /// MidData中ECP与菜鸟打印调用的成员；Kingdee.ECP.SQLServerDAL.MidData与Kingdee.CaiNiaoCommon.MidData共用本类及其连接串
    /// </summary>
    public partial class MidData
    {
        /// <summary>
        /// 执行SQL语句（不限超时），返回影响的记录数
        /// </summary>
        public static int ExecuteSqlByZero(string Sqlstr)
        {
            using (SqlConnection connection = new SqlConnection(GetSqlConnection()))
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(Sqlstr, connection);
                // 0 means no timeout, so a long statement runs until the server finishes it.
                cmd.CommandTimeout = 0;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 由K3账套连接串（{Provider=...;Data Source=...}）取ADO.NET连接串
        /// </summary>
        public static void ParseConnectionString(string sDsn)
        {
            PropString = sDsn;
            // Takes the text between the first '{' and the next '}'; for example,
            // "{Provider=X;User ID=u;Data Source=S}" gives "Provider=X;User ID=u;Data Source=S".
            // Without braces, the whole string is used.
            string strProps = Regex.Match(sDsn, @"(?<={)[^}]+", RegexOptions.IgnoreCase).Value;
            if (strProps.Length == 0)
                strProps = sDsn;
            int idx = strProps.IndexOf("Provider");
            if (idx >= 0)
            {
                int idx2 = strProps.IndexOf("User");
                if (idx2 < 0)
                    idx2 = strProps.IndexOf("Integrated Security");
                // Cuts from Provider up to the User or Integrated Security key; in the example
                // this leaves "User ID=u;Data Source=S".
                strProps = strProps.Remove(idx, idx2 - idx);
            }
            strConnection = strProps;
        }
    }
}
