/*
 * Talks to the Order100 service on behalf of the account. It checks that a shop's session key
 * works, downloads the web shops and third-party warehouses tied to a token, and verifies the
 * registration behind a session key. Failures are logged rather than thrown: Identify returns
 * false, the download methods return null, and CheckMech returns a user-facing message.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.Model;
using Kingdee.ECP.KException;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.ECP.KOSDKFacade
{
    public class KOUser 
    {
        /// <summary>
        /// Returns true only when the session key is present and a seller query for the nick field
        /// comes back without IsError. An empty key, an API error or a caught exception all yield
        /// false.
        /// </summary>
        public bool Identify(IWebShop _webshop)
        {
            bool flag = false;
            WebShopInfo m_WebShopInfo = _webshop.WebShopInfo;

            // The cast sits outside the try block, so an IWebShop that is not a KOShop throws to
            // the caller instead of making Identify return false.
            KOShop webshop = (KOShop)_webshop;

            UserSellerGetRequest request = null;
            Kingdee.Order100.SDK.Response.UserSellerGetResponse rsp = null;

            try
            {
                request = new UserSellerGetRequest();
                LogProxy.Logger().Write(m_WebShopInfo,
                    string.Format("网店名称：{0} ; SessionKey {1}  ; " , m_WebShopInfo.WebshopName , string.IsNullOrEmpty(m_WebShopInfo.SessionKey) ? "" : "******"));
                if (string.IsNullOrEmpty(m_WebShopInfo.SessionKey))
                {
                    flag = false;
                    LogProxy.Logger().Write(m_WebShopInfo, m_WebShopInfo.WebshopID + "的SessionKey不能为空，无法调用API" + request.GetApiName());
                    return flag;
                }
                 var client = webshop.GetInstance();
                request.Fields = "nick";
                rsp = client.Execute(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey) ;
                // The raw body is logged only when ECPConfig.IsDEBUG is set; error bodies are
                // logged below regardless.
                if (ECPConfig.IsDEBUG)
                {
                    LogProxy.Logger().Write(m_WebShopInfo,rsp.Body) ;
                }
                if (rsp.IsError)
                {
                    LogProxy.Logger().Write(m_WebShopInfo, m_WebShopInfo.WebshopID + rsp.Body);
                }
                else
                {
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionProxy.BLLExcepiton(m_WebShopInfo, ex, "Identify");
            }
            return flag;
        }

        public string RreshToken(IWebShop _webshop)
        {
            string strRes = string.Empty;
            return strRes;
        }

        //获取网店信息
        //返回null表示出错
        public List<WebShopInfo> DownloadWebShops(string token)
        {
            // The token is sent as the session key with "1" as the third argument. An error
            // response, a missing NetShops list or an exception all produce null.
            NetShopRequest webShopsRequest = new NetShopRequest();
            try
            {
                KOShop kofacade = new KOShop();

                var client = KOShop.GetClient();
                NetShopResponse sysCon = client.Execute(webShopsRequest, token, "1");

                if (sysCon.IsError)
                {

                    LogProxy.Logger().Write(string.Format("DownloadWebShops 返回错误:{0}{1}", sysCon.ErrMsg, sysCon.SubErrMsg));
                    return null;
                }

                if (sysCon.NetShops != null)
                {
                    
                    List<WebShopInfo> lstWebShopInfos = new List<WebShopInfo>();

                    foreach (NetShop shop in sysCon.NetShops)
                    {
                        WebShopInfo winfo = new WebShopInfo();
                        // Mapping errors are caught per shop, so one bad record does not abort the
                        // list, and the partly filled WebShopInfo is still added. If fshopTypeName
                        // matches no ShopType name, Enum.Parse throws after ID, name, AppSecret
                        // and SellerAccount are set, so that entry has no ShopCategory or
                        // FAlipayID.
                        try
                        {
                            winfo.WebshopID = shop.fid.ToString();
                            winfo.WebshopName = shop.fshopName.Trim();
                            winfo.AppSecret = shop.fguid;
                            winfo.SellerAccount = shop.fnick;
                            winfo.WebShopType = (ShopType)Enum.Parse(typeof(ShopType), shop.fshopTypeName.ToString());

                            winfo.ShopCategory = shop.ftypenamezhcn;
                            winfo.FAlipayID = shop.OtherValue;
                        }
                        catch (Exception ex)
                        {
                            LogProxy.Logger().Write(string.Format("DownloadWebShops 客户端没有升级 返回错误:{0}", ex.Message));
                        }

                        lstWebShopInfos.Add(winfo);
                    }
                    return lstWebShopInfos;
                }

            }
            catch (Exception ex)
            {
                ExceptionProxy.BLLExcepiton(ex, "DownloadWebShops");
            }
            return null;
        }

        /// <summary>
        /// 下载第三方仓储数据
        /// </summary>
        public List<WebTPLInfo> DownloadWebTPLs(string token)
        {
            // Same call shape as DownloadWebShops: the token is the session key and "1" the third
            // argument. The result is null on error, on a missing list or on an exception.
            NetTPLRequest webTPLRequest = new NetTPLRequest();
            try
            {
                KOShop kofacade = new KOShop();

                var client = KOShop.GetClient();
                NetTPLResponse sysCon = client.Execute(webTPLRequest, token, "1");
                    
                if (sysCon.IsError)
                {

                    LogProxy.Logger().Write(string.Format("DownloadWebTPLs 返回错误:{0}{1}", sysCon.ErrMsg, sysCon.SubErrMsg));
                    return null;
                }

                if (sysCon.NetTPLs != null)
                {
                    List<WebTPLInfo> lstWebTPLInfos = new List<WebTPLInfo>();
                    foreach (NetTPL tpl in sysCon.NetTPLs)
                    {
                        WebTPLInfo winfo = new WebTPLInfo();
                        try
                        {
                            // fid becomes FLoginName, which the warehouse operators send as the
                            // third Execute argument; fguid is stored as FPwd.
                            winfo.FLoginName = tpl.fid.ToString();
                            winfo.FWebtplName = tpl.ftplName.Trim();
                            winfo.FWebtplID = tpl.fwareHouse;
                            winfo.FPwd = tpl.fguid;
                            winfo.FWebtplType = (TPLType)tpl.ftplType;
                            winfo.FtplCategory = tpl.ftplTypeName;
                            winfo.FtplStatus = tpl.ftplStatus;
                            
                        }
                        catch (Exception ex)
                        {
                            LogProxy.Logger().Write(string.Format("DownloadWebShops 客户端没有升级 返回错误:{0}", ex.Message));
                        }

                        lstWebTPLInfos.Add(winfo);
                    }
                    return lstWebTPLInfos;
                }

            }
            catch (Exception ex)
            {
                ExceptionProxy.BLLExcepiton(ex, "DownloadWebShops");
            }
            return null;
        }

        /// <summary>
        /// Asks the server whether mID and the session key match a registration. The result is an
        /// empty string for any reply other than "E" or "noexist"; those two replies produce a
        /// message that is also logged.
        /// </summary>
        public string CheckMech(string mID, string sessKey)
        {
            string msg = string.Empty;

            KisDictionary parameters = new KisDictionary();
            parameters.Add("mID", mID);
            parameters.Add("skey", sessKey);  

            // Replace removes every occurrence of "rest" from the configured API URL, not only a
            // path segment, before OAuth/CheckToken is appended.
            string url = SQLServerDAL.CommDAL.GetAPIUrl().Replace("rest","");
            string tok=SQLServerDAL.CommDAL.GetToken();
            string tkres = KOShop.GetClient().DoPost(url + "OAuth/CheckToken","",tok, parameters);

            if (tkres =="E")
            {
                msg = "检查账套信息与服务器信息不相符，不可以访问订单100服务,请重新点击【订单100服务授权申请】获取新的授权！";
                LogFactory.LogManager.GetLogger().Write(msg);
            }
            else if (tkres == "noexist")
            {
                msg = "找不到注册信息，请点击【订单100服务授权申请】获取新的授权";
                LogFactory.LogManager.GetLogger().Write(msg);
                // On "noexist" the stored authorization is also cleared: the GetToken setting's
                // FTaskId and every FSessionKey in IC_WebshopToStorage are blanked. Identify then
                // returns false for each shop until a new session key is stored.
                SQLServerDAL.MidData.ExecuteSql(@"update IC_SynchSetting set FTaskId='' where FSettingName='GetToken';  update IC_WebshopToStorage set FSessionKey='';");
            }
                        
            return msg;
        }
    }
}
