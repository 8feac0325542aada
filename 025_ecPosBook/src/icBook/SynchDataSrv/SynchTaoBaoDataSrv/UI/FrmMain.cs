/*
 * Runs a service window that lives in the tray. On load it gets the account connection, asking for
 * a login when none is stored, checks the account and a web token, and then sets up DownManager
 * with its shop list and timed handlers. It then starts TmcBll and MessageBLL, and finally a
 * 5-second timer. Each tick runs one pass of the task flow and the message check. Closing by the
 * user only hides the window; a real exit stops the timer, waits for the task flow to stop and
 * closes TmcBll.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.Bussiness.TPL;
using Kingdee.ECP.Bussiness.Tmc;
using Kingdee.ECP.Bussiness.TradeBLL;
using Kingdee.ECP.Bussiness.XiaoDai;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;

namespace Kingdee.SynchDataSrv.UI
{
    /// <summary>
    /// 订单100服务主窗体：连接账套、检查令牌，启动任务调度、定时任务、淘宝消息与金蝶消息，最小化到托盘
    /// </summary>
    public class FrmMain : Form
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();
        /// <summary>
        /// A Windows Forms timer, so ticks run on the UI thread and may write to txtLog directly.
        /// </summary>
        private readonly Timer timer = new Timer();
        private readonly TextBox txtLog = new TextBox();
        private DownManager downManager;
        private TmcBll tmc;
        private MessageBLL message;
        /// <summary>
        /// isRunning makes Timer_Tick skip while a pass is under way; isExit tells FormClosing that
        /// a real exit is wanted rather than hiding to the tray.
        /// </summary>
        private bool isRunning;
        private bool isExit;

        public FrmMain()
        {
            Text = "订单100服务";
            Width = 640;
            Height = 400;
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            txtLog.Dock = DockStyle.Fill;
            Controls.Add(txtLog);
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Text = Text;
            notifyIcon.Visible = true;
            notifyIcon.ContextMenu = new ContextMenu(new[]
            {
                new MenuItem("显示", (s, e) => ShowForm()),
                new MenuItem("退出", (s, e) => { isExit = true; Close(); })
            });
            notifyIcon.DoubleClick += (s, e) => ShowForm();
            timer.Interval = 5000;
            timer.Tick += Timer_Tick;
            Load += FrmMain_Load;
            FormClosing += FrmMain_FormClosing;
        }

        private void ShowForm()
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void WriteLog(string text)
        {
            txtLog.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            AccountBLL.InitConfigurationSetting();
            string strConnection = string.Empty;
            string strAcctConnection = string.Empty;
            // With no stored connection the user logs in. A result of 0 from Login ends the
            // program; otherwise the login's connection is saved and read back so both strings are
            // filled.
            if (!AccountBLL.GetConnectionStr(ref strConnection, ref strAcctConnection))
            {
                KDLogin login = new KDLogin();
                if (login.Login("", "", false) == 0)
                {
                    isExit = true;
                    Close();
                    return;
                }
                AccountBLL.SetConnectionStr(login.PropsString, login.AcctName);
                AccountBLL.GetConnectionStr(ref strConnection, ref strAcctConnection);
            }

            RunInstance runInstance = new RunInstance(this, notifyIcon);
            // A failed account check also ends the program through the isExit path.
            if (!runInstance.CheckAccName(strConnection))
            {
                isExit = true;
                Close();
                return;
            }
            WriteLog("连接账套：" + Text);

            CheckToken checkToken = new CheckToken();
            // A failed token check is logged and shown but leaves the window open with nothing
            // started: downManager stays null and the timer never starts, so Timer_Tick does not
            // run.
            if (!checkToken.CheckTokenToWeb())
            {
                WriteLog(checkToken.GetMsg);
                MessageBox.Show(checkToken.GetMsg, Text);
                return;
            }

            // downManager must be assigned before ReloadShops runs, because ReloadShops calls into
            // it; calling it here puts the shop list in place before the first tick.
            downManager = new DownManager(ReloadShops);
            OrderBLL.DownMng = downManager;
            ReloadShops();
            downManager.FixTimeDoEvent += new TradeCheckAddrRefund().Do;
            downManager.FixTimeDoEvent += new AlipayXiaodaiHost().Do;
            downManager.FixVIPTimeDoEvent += new ToBeVIPBLL().Do;
            downManager.FixAutoDownAccountTimeDoEvent += new WebAccountAutoDownBLL().Do;
            // Third-party logistics handlers and lists are set up only when the IsEnableTPL app
            // setting is exactly "1"; ReloadShops applies the same test.
            if (System.Configuration.ConfigurationManager.AppSettings["IsEnableTPL"] == "1")
                downManager.FixTPLTimeDoEvent += new TPLBLL().Do;

            tmc = new TmcBll();
            // StartTmc runs only when Init accepts the shop list; the result text is logged either
            // way.
            if (tmc.Init(new StockBLL().GetCrmWebShopToStorage()))
                tmc.StartTmc();
            WriteLog("淘宝消息：" + tmc.RunTmcResult);

            message = new MessageBLL();
            message.init();

            // The timer starts last, so a tick never sees downManager or message unset.
            timer.Start();
            WriteLog("服务已启动");
        }

        /// <summary>
        /// 重新读取网店与第三方仓库（DownManager下载令牌或网店后回调）
        /// </summary>
        private void ReloadShops()
        {
            Dictionary<string, WebShopInfo> shops = new StockBLL().GetWebShopToStorage();
            downManager.SetShopList(TaoBaoDAL.GetSynchTimeQueue(), shops);
            if (System.Configuration.ConfigurationManager.AppSettings["IsEnableTPL"] == "1")
                downManager.SetTplList(new TPLBLL().GetWebTPLToStorage());
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // A tick that arrives while a pass is still marked running returns at once. The
            // finally block clears the flag even after an exception, and the exception is logged
            // rather than stopping the timer.
            if (isRunning)
                return;
            isRunning = true;
            try
            {
                downManager.StartTaskFlow();
                message.CheckRevMsg();
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
            }
            finally
            {
                isRunning = false;
            }
        }

        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close without isExit becomes a hide; other reasons, such as a Windows
            // shutdown, or Close after isExit is set, go on to shut down.
            if (!isExit && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            timer.Stop();
            if (downManager != null)
            {
                downManager.StopTaskFlow();
                // Blocks the UI thread in 500 ms steps until the download manager reports that its
                // tasks can stop.
                while (!downManager.IsCanStopTaskFlow())
                    System.Threading.Thread.Sleep(500);
            }
            if (tmc != null)
                tmc.Close();
            // Hides the tray icon so it does not linger after the window closes.
            notifyIcon.Visible = false;
        }
    }
}
