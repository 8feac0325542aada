/*
 * Reads and writes the web account auto-download settings in the IC_ tables through MidData.
 * GetSettingInfo loads the global setting, and GetWebShopInfo lists active shops with the end time
 * of their last download. UpdateDownTime stores a new end time per shop, and InsertLog records a
 * log row. Shop IDs and log text are embedded in the SQL as quoted literals, so they pass through
 * Quote first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.ECP.Model;
using System.Data.SqlClient;

namespace Kingdee.ECP.SQLServerDAL
{
   public class WebAccountAutoDownDAL
    {
       public  static WebAccountAutoDownModel GetSettingInfo()
       {
           WebAccountAutoDownModel wadm = new WebAccountAutoDownModel();
           string sql = "select  FItemID,FAutoDown,FAutoTime,FDownType,FDownType,FDownDay,FAutoEndModifyTime,FCreateTime,FModifyTime from IC_WebAccountSetting ";
           using (SqlDataReader dr = MidData.ExecuteReader(sql))
           {
               // Each row overwrites the same model, so with several rows the last one read wins,
               // and with no rows the default model is returned.
               while (dr.Read())
               {
                   wadm.AutoDown = Convert.ToBoolean(dr["FAutoDown"]);
                   wadm.AutoTime = Convert.ToString(dr["FAutoTime"]);
                   wadm.DownType = Convert.ToInt32(dr["FDownType"]);
                   wadm.DownDay = Convert.ToInt32(dr["FDownDay"]);
               }
           }
           return wadm;
       }
       /// <summary>
       /// 取自动下载开始、结束时间
       /// </summary>
       /// <returns></returns>
       public static List<WebAccountShopModel> GetWebShopInfo()
       {
            List<WebAccountShopModel> ls = new List<WebAccountShopModel>();
            // Only shops of type 1 or 8 with FUnUsed = 0 are listed. The left join keeps shops
            // that have no time row, and isnull gives them 1990-1-1 as their end time.
            string sql = "select t1.FWebshopID ,t1.FWebshopName ,isnull(t2.FAutoEndModifyTime,'1990-1-1') as FAutoEndModifyTime  from IC_WebshopToStorage t1 left join IC_WebAccountSettingTime t2 on t1.FWebshopID =t2.FWebShopID where t1.FWebShopType IN (1,8) and t1.FUnUsed =0 ";

            using (SqlDataReader dr = MidData.ExecuteReader(sql))
           {
               while (dr.Read())
               {
                    WebAccountShopModel waim = new WebAccountShopModel();
                    waim.WebShopID = Convert.ToString(dr["FWebshopID"]);
                    waim.WebShopName = Convert.ToString(dr["FWebshopName"]);
                    if (dr["FAutoEndModifyTime"] == null)
                    {
                        waim.AutoEndModifyTime  = Convert.ToDateTime("1990-1-1");
                    }else
                    {
                        waim.AutoEndModifyTime = Convert.ToDateTime(dr["FAutoEndModifyTime"]);
                    }
                    ls.Add(waim);
               }
           }
           return ls;
       }

       /// <summary>
       /// 更改开始、结束时间
       /// </summary>
       /// <returns></returns>
       public static bool UpdateDownTime( string swebshopid,System.Nullable<DateTime> endTime)
       {
         
           StringBuilder sb = new StringBuilder();
           // Builds one T-SQL batch that inserts the shop's row if it is absent and otherwise
           // updates it. endTime goes in as its ToString text, so its format follows the current
           // culture.
           sb.AppendFormat("if not exists(select 1 from IC_WebAccountSettingTime where FWebShopID ='{0}')", Quote(swebshopid));
           sb.AppendFormat("    insert IC_WebAccountSettingTime(FWebShopID ,FAutoEndModifyTime )values('{0}','{1}')", Quote(swebshopid), endTime.ToString());
           sb.AppendFormat("else");
           sb.AppendFormat("    update IC_WebAccountSettingTime set FAutoEndModifyTime='{0}' where FWebShopID ='{1}'", endTime.ToString(), Quote(swebshopid));
           // Returns true once ExecuteSql returns, and any exception from it reaches the caller.
           MidData.ExecuteSql(sb.ToString());
           return true;
       }
       /// <summary>
       /// 插入到日志文件
       /// </summary>
       /// <returns></returns>
       public static bool InsertLog(string swebshopid, int ltype, string sdec)
       {
           string sql = string.Empty;
           sql = "insert IC_SynchWebAccountLog(FWebShopID,FLogTypeCode ,FLogDesc ) values('" + Quote(swebshopid) + "'," + ltype + ",'" + Quote(sdec) + "')";
            // Failures while logging are swallowed, so the caller is never interrupted and always
            // gets true.
            try{
                MidData.ExecuteSql(sql);
            }catch(Exception)
            {
            }
           return true;
       }

       private static string Quote(string value)
       {
           // Doubles each single quote so the value stays inside its quoted SQL literal, for
           // example a'b becomes a''b, and null is returned as null.
           return value == null ? null : value.Replace("'", "''");
       }
    }
}
