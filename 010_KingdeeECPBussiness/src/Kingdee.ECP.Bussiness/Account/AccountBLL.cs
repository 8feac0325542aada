/*
 * Static helpers that decide whether a web shop can log in, store and reload database connection
 * strings, download shop and logistics-point lists with a token, and load app settings into
 * ECPConfig. Connection strings go through KdSvrmgr profile entries in the "Base" section.
 * SetConnectionStr writes three keys, splitting the account string across two of them.
 * GetConnectionStr or InitConnectionStr later read those keys back and, when both values are
 * present, install the account-selecting string into TaoBaoConverter and MidData.
 * CheckConnectAccount installs a given string and tests it by opening MidData.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using System.Configuration;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KOSDKFacade;

namespace Kingdee.ECP.Bussiness
{
    public class AccountBLL
    {
        /// <summary>
        /// 判断店铺是否能登陆
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <returns></returns>
        public static bool IsLoginToWebshop(WebShopInfo shopInfo)
        {
            // The whole decision is delegated to AccountDispatcher; this layer adds no checks of
            // its own.
            AccountDispatcher dispatcher = new AccountDispatcher();
            return dispatcher.IsLoginToWebshop(shopInfo);
        }

        /// <summary>
        /// 判断店铺是否能登陆
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <returns></returns>
        public static bool IsLoginToWebshop(string strWebShopID)
        {
            // An unknown shop ID gives null here, and the method answers false without calling the
            // dispatcher.
            WebShopInfo shopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
            if (shopInfo == null)
            {
                return false;
            }

            return IsLoginToWebshop(shopInfo);

        }

        /// <summary>
        /// Behaves exactly like the string overload of IsLoginToWebshop: it does the same lookup,
        /// the same null check and the same delegation.
        /// </summary>
        public static bool IsLoginToWebshopByID(string strWebShopID)
        {
            WebShopInfo shopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
            if (shopInfo == null)
            {
                return false;
            }

            return IsLoginToWebshop(shopInfo);
        }

        public static bool CheckConnectAccount(string strConnecString)
        {
            // The global connection string is replaced before the open attempt, and it stays
            // replaced whether or not the open succeeds.
            TaoBaoConverter.SetGlobalConnectString(strConnecString);

            try
            {
                // Any exception thrown while opening is caught and reported as false, so the
                // caller never sees the error itself.
                MidData.Open();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool InitConnectionStr()
        {
            bool bresult = false;
            string strConnectionStr = string.Empty;
            string strAcctConnectionStr = string.Empty;
            // Both strings are read only for the side effect of installing the global connection;
            // their values are discarded and only the success flag is returned.
            bresult = GetConnectionStr(ref strConnectionStr, ref strAcctConnectionStr);
            return bresult;
        }

        public static bool GetConnectionStr(ref string strConnection, ref string strAcctConnection)
        {
            bool bResult = false;
            KdSvrmgr svrmgr = new KdSvrmgr();
            string strProfile = string.Empty;

            //连接账套
            strConnection = svrmgr.GetProfile("SyncConn", "Base", "");

            //获取所有账套
            string strAcctConnection1 = string.Empty;
            string strAcctConnection2 = string.Empty;
            //避免因为连接账套字符太长，导致ini文件保存连接字符串出现无法保存
            strAcctConnection1 = svrmgr.GetProfile("SyncConn4BatchCheck1", "Base", "");
            strAcctConnection2 = svrmgr.GetProfile("SyncConn4BatchCheck2", "Base", "");
            // Joining the two parts restores the full account string that SetConnectionStr split
            // at 200 characters.
            strAcctConnection = strAcctConnection1 + strAcctConnection2;


            // Both values must be non-empty. Otherwise the method returns false and leaves the
            // global connection state untouched.
            if (string.IsNullOrEmpty(strConnection) || string.IsNullOrEmpty(strAcctConnection))
            {
                bResult = false;
            }
            else
            {
                // The same string is installed in two places, TaoBaoConverter and
                // MidData.PropString, so both hold the account-selecting connection.
                TaoBaoConverter.SetGlobalConnectString(strConnection);
                MidData.PropString = strConnection;
                bResult = true;
            }

            return bResult;
        }


        public static string SetConnectionStr(string str, string strAcctName)
        {
            string strresult = string.Empty;

            // For empty or null input, the method returns an empty string and writes nothing to
            // the profile.
            if (string.IsNullOrEmpty(str))
            {
                return strresult;
            }

            KdSvrmgr svrmgr = new KdSvrmgr();

            int rev = str.IndexOf("};");
            // Keeps str up to and including the first "};" and appends the account name. For
            // example, "A={x};B=1" with "acct" gives rev = 4 and the result "A={x};AcctName=acct".
            strresult = str.Substring(0, rev + 2) + "AcctName=" + strAcctName;

            string strAcctConnection1 = string.Empty;
            string strAcctConnection2 = string.Empty;

            // Splits str at 200 characters. A 450-character string is stored as 200 plus 250
            // characters. A 150-character string is stored whole in the first key, with the second
            // key set to empty.
            int iseleng = 200;
            if (str.Length < iseleng)
            {
                iseleng = str.Length;
                strAcctConnection1 = str.Substring(0, iseleng);
                strAcctConnection2 = "";
            }
            else
            {
                strAcctConnection1 = str.Substring(0, iseleng);
                strAcctConnection2 = str.Substring(iseleng, str.Length - iseleng);
            }

            //保存使用哪个账套的连接字符串
            svrmgr.SetProfile("SyncConn", "Base", strresult);

            //保存该账套的连接字符串
            svrmgr.SetProfile("SyncConn4BatchCheck1", "Base", strAcctConnection1);
            svrmgr.SetProfile("SyncConn4BatchCheck2", "Base", strAcctConnection2);

            return strresult;
        }


        /// <summary>
        /// SDK关联淘宝或京东OAuth授权的卖家店铺
        /// </summary>
        /// <param name="token">访问TOP或WEBAPI的Session Key</param>
        /// <returns></returns>
        public static List<WebShopInfo> DownloadWebShops(string token)
        {
            KOUser user = new KOUser();
            // The token is passed straight to KOUser, and its list is returned as is.
            return user.DownloadWebShops(token);
        }


        /// <summary>
        /// 下载eclp物流点
        /// </summary>
        /// <returns></returns>
        public static List<WebTPLInfo> DownloadWebTPLs(string token)
        {
            KOUser user = new KOUser();
            return user.DownloadWebTPLs(token);
        }

        /// <summary>
        /// 初始化配置信息
        /// </summary>
        public static void InitConfigurationSetting()
        {
            // A missing or non-integer setting leaves its ECPConfig value unchanged. An exception
            // skips every later setting but keeps those already assigned.
            try
            {
                //LogLevel
                string strconfigValue = ConfigurationManager.AppSettings["LogLevel"];
                int iconfigValue = 0;
                if (int.TryParse(strconfigValue, out iconfigValue))
                {
                    // LogLevel is the only integer setting stored without any range limit.
                    ECPConfig.LogLevel = iconfigValue;
                }

                //timeout
                strconfigValue = ConfigurationManager.AppSettings["timeout"];
                iconfigValue = 0;
                if (int.TryParse(strconfigValue, out iconfigValue))
                {
                    // The timeout is clamped to 1..60. For example, 0 becomes 1 and 90 becomes 60.
                    if (iconfigValue < 1)
                    {
                        iconfigValue = 1;
                    }

                    if (iconfigValue > 60)
                    {
                        iconfigValue = 60;
                    }

                    ECPConfig.DownloadDataTimeOut = iconfigValue;
                }

                //ThreadNum
                strconfigValue = ConfigurationManager.AppSettings["ThreadNum"];
                iconfigValue = 0;
                if (int.TryParse(strconfigValue, out iconfigValue))
                {
                    // ThreadNum is clamped to 1..10, so 25 becomes 10.
                    if (iconfigValue < 1)
                    {
                        iconfigValue = 1;
                    }

                    if (iconfigValue > 10)
                    {
                        iconfigValue = 10;
                    }
                    ECPConfig.ThreadNum = iconfigValue;
                }

                //OrderMaxNum
                strconfigValue = ConfigurationManager.AppSettings["OrderMaxNum"];
                iconfigValue = 0;
                if (int.TryParse(strconfigValue, out iconfigValue))
                {
                    // OrderMaxNum and GoodsMaxNum have a floor of 1 but no upper bound.
                    if (iconfigValue < 1)
                    {
                        iconfigValue = 1;
                    }

                    ECPConfig.OrderMaxNum = iconfigValue;
                }

                //GoodsMaxNum
                strconfigValue = ConfigurationManager.AppSettings["GoodsMaxNum"];
                iconfigValue = 0;
                if (int.TryParse(strconfigValue, out iconfigValue))
                {
                    if (iconfigValue < 1)
                    {
                        iconfigValue = 1;
                    }

                    ECPConfig.GoodsMaxNum = iconfigValue;
                }


                strconfigValue = ConfigurationManager.AppSettings["IsDEBUG"];
                iconfigValue = 0;
                if (int.TryParse(strconfigValue, out iconfigValue))
                {
                    // Only the integer 1 turns debug on. Any other integer turns it off, and a
                    // non-integer leaves it unchanged.
                    if (1== iconfigValue)
                    {                        
                        ECPConfig.IsDEBUG = true;
                    }
                    else
                    {                       
                        ECPConfig.IsDEBUG = false;
                    }
                }

                //GetTokenUrl
                strconfigValue = ConfigurationManager.AppSettings["GetTokenUrl"];
                iconfigValue = 0;                
                // Assigned without validation, so a missing key sets GetTokenUrl to null.
                ECPConfig.GetTokenUrl = strconfigValue;


            }
            catch (Exception)
            {
                //异常则采用默认配置
            }
        }
    }
}
