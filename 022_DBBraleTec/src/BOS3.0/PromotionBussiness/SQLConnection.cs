/*
 * Builds a connection string from an input that wraps one in braces, and keeps it, the raw input
 * and a parsed user number in static fields shared by the whole process; SetConectionStr must run
 * before any of them is read.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;


namespace Kingdee.Store.PromotionBussiness
{
    public class SQLConnection
    {
        public static string ConnectionStr;
        public static string PropsString;

        public static int UserID;

        /// <summary>
        /// 设置数据库连接字符串(去除ADO.NET中形式的字符串中的程序提供者)
        /// </summary>
        /// <param name="propsString">ADO.NET连接字符串</param>
        public static void SetConectionStr(string propsString)
        {
            string newStr = AnalysisStr(propsString);
            ConnectionStr = newStr.Replace("Provider=SQLOLEDB.1;","");//去除程序提供者
            PropsString = propsString;
        }

        private static string AnalysisStr(string propsString)
        {
            // Cuts the text from the first "UserID" to the next ";" and converts what follows "=",
            // so "UserID=5;..." yields 5; with no "UserID" in the input the Substring call throws.
            string uidStr = propsString.Substring(propsString.IndexOf("UserID"));
            UserID = Convert.ToInt32(uidStr.Substring(0, uidStr.IndexOf(";")).Split('=')[1]);

            string connString = System.Text.RegularExpressions.Regex.Match(propsString, "(?<={)[^}]+", RegexOptions.IgnoreCase).Value;
            int provider = connString.IndexOf("Provider");
            if(provider >= 0)
            {
                int user = connString.IndexOf("User");
                if(user < 0)
                {
                    user = connString.IndexOf("Integrated Security");
                }
                return connString.Remove(provider, connString.IndexOf(";", provider) + 1 - provider);
            }

            return connString;
        }
    }
}
