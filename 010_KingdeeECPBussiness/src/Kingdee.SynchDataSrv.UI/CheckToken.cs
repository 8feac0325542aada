/*
 * Checks whether the stored account token is still valid by sending it, together with the
 * machine's software code, to the order service through KOUser.CheckMech. An empty reply means
 * valid, and any other reply becomes the message read through GetMsg.
 */
using System;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.SQLServerDAL;
using LogFactory = Kingdee.ECP.LogFactory;
namespace Kingdee.SynchDataSrv.UI
{
    public class CheckToken
    {
        private string msg;
        public string GetMsg
        {
            get { return msg; }
        }

        /// <summary>
        /// 检查Token
        /// </summary>
        /// <returns></returns>
        public bool CheckTokenToWeb()
        {
            bool result = false;

            string strToken = CommDAL.GetToken();
            // With no stored token, the remote check is skipped and the token counts as valid,
            // leaving msg unchanged.
            if (string.IsNullOrEmpty(strToken))
                return true;
            LogFactory.LogManager.GetLogger().Write("开始检查账套有效性");
            string token = strToken.ToString();
            var svr = new KdSvrmgr();
            // This call is outside the try, so an exception here reaches the caller instead of
            // becoming msg.
            string strToken1 = svr.GetSorftWareCode();
            try
            {
                KOUser user = new KOUser();
                string res = user.CheckMech(strToken1, token);
                msg = res;
                if (string.IsNullOrEmpty(res))
                {
                    result = true;
                }
                else
                    result = false;
            }
            catch (Exception exp)
            {
                // A service failure is logged and returns false. The closing log line is written
                // only when the call completes.
                msg = "连接订单100服务出错，可能是网络不可以访问Internet服务：" + exp.Message;
                LogFactory.LogManager.GetLogger().Write(msg);
                return false;
            }
            LogFactory.LogManager.GetLogger().Write("结束检查账套有效性");
            return result;
        }
    }
}
