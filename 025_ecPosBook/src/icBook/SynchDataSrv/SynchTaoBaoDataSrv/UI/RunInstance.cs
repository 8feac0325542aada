/*
 * Lets only one instance open a given account set by holding a named mutex whose name is the
 * window title built from the account name. On success the form and tray icon show that title. The
 * held mutex and its name stay in fields, so a repeat check for the same title succeeds and a new
 * title releases the old mutex.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Kingdee.K3;

namespace Kingdee.SynchDataSrv.UI
{
    class RunInstance
    {
        Form frm;
        NotifyIcon synNotifyIcon;
        Mutex kisApp;
        bool isLoadDoing = true;
        string mutexTile = "";
        public RunInstance(Form mFrm, NotifyIcon notifyIcon)
        {
            this.frm = mFrm;
            this.synNotifyIcon = notifyIcon;
        }

        /// <summary>
        /// 检查连接字符串对应的账套是否已被打开
        /// </summary>
        /// <param name="strConn">连接字符串</param>
        /// <returns>账套未被其他实例打开时返回true</returns>
        public bool CheckAccName(string strConn)
        {
            var acctName = "";
            var re = new System.Text.RegularExpressions.Regex(@"=([^=]+)$");

            // The pattern takes the text after the last '=' up to the end, e.g.
            // "Server=x;Database=AIS001" gives "AIS001"; with no match the name stays empty.
            var grc = re.Match(strConn).Groups;
            if (grc.Count > 0)
            {
                acctName = grc[1].Value;
            }
            return CheckOpenAccName(acctName);
        }

        private bool CheckOpenAccName(string AcctName)
        {
            //这里是检查账套的
            var title = string.Format("订单100服务[{0}]", AcctName);
            if (!RunningInstance(title))
            {
                // The first failure after construction is silent; later failures show the message.
                if (!isLoadDoing)
                {
                    MessageBox.Show(ResManager.LoadKDString("当前账套只能登录一次！", "005042070087", SubSystemType.ICSCM));
                }
                else isLoadDoing = false;
                isLoadDoing = false;
                return false;
            }

            frm.Text = title;
            synNotifyIcon.Text = title;
           
            return true;
        }
        public bool RunningInstance(string fTitle)
        {
            //这里是用标题检查是否重复打开
            if (!string.IsNullOrEmpty(mutexTile) && fTitle.Equals(mutexTile))
            {
                return true;
            }
            // After a failed attempt mutexTile is empty but kisApp still holds the handle, so the
            // next call closes it here.
            if (kisApp != null && !fTitle.Equals(mutexTile))
            {
                kisApp.Close();
                mutexTile = "";
            }
            //如果已有相同的标题则返回错
            bool isMutexApp;
            kisApp = new Mutex(true, fTitle, out isMutexApp);
            if (isMutexApp)
            {
                mutexTile = fTitle;
            }
            return isMutexApp;
        }
    }
}
