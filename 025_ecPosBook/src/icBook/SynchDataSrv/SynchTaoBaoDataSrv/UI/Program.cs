/*
 * Starts the Windows Forms application with FrmMain only when this process creates the global
 * named mutex first, so a second launch just shows a localized message and exits. Before running,
 * it hooks both the UI thread exception event and the AppDomain unhandled exception event. Both
 * handlers join the exception's message, failing method name and stack trace into one text and
 * write it, with the current time, to the log through TaoBaoDAL. RunningInstance is a separate
 * helper that searches the process list for another process with the same name.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using System.Reflection;
using Kingdee.ECP.Utilities.KDException;
using Kingdee.K3;

namespace Kingdee.SynchDataSrv.UI
{
    internal class Program
    {
        [STAThread]
        private static void Main()
        {
            bool isOnly = false;
            // isOnly is true only when this call created the mutex. The using block keeps the
            // mutex held until Application.Run returns, and the Global prefix shares the name
            // across user sessions.
            using (Mutex mutex = new Mutex(true, "Global\\ORDER100", out isOnly))
            {
                if (isOnly)
                {
                    //声明程序未捕获异常及线程异常发生时事件  
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.ThreadException += Application_ThreadException;
                    // Exceptions on non-UI threads are logged here, but the runtime still ends the
                    // process once this handler returns.
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                    Application.Run(new FrmMain());
                }
                else
                {
                    MessageBox.Show(ResManager.LoadKDString("当前程序只能运行一次！", "005042070087", SubSystemType.ICSCM));
                }
            }
        }

        /// <summary>
        /// 检查是否已存在同名进程
        /// </summary>
        /// <returns>返回null不存在，否则返回已存在的进程</returns>
        public static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.Id != current.Id &&
                    Assembly.GetExecutingAssembly().Location.Replace("/", @"\") == current.MainModule.FileName &&
                    current.ProcessName == process.ProcessName)
                {
                    return process;
                }
            }
            // null means no other process matched.
            return null;
        }
        #region ============================ 异常信息  =============================  
        /// <summary>  
        /// 当主线程的异常未被捕获时发生  
        /// </summary>  
        /// <param name="sender">事件的来源</param>  
        /// <param name="e">包含事件数据的<see cref="UnhandledExceptionEventArgs"></see></param>  
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var info = e.ExceptionObject as Exception;
            var strException = string.Empty;
            // Single quotes are stripped from every part before the text is stored.
            strException += "原因 ：" + info.Message.Replace("'", "") + "\r\n";
            strException += "位置 ：" + info.TargetSite.Name.Replace("'", "") + "\r\n";
            strException += "堆栈 ：" + info.StackTrace.Replace("'", "");

            TaoBaoDAL.InsertSynchLogIntoERP(new KLogInfo { CreateTime = DateTime.Now, Desc = strException });

        }

        /// <summary>  
        /// 当应用程序主窗口线程发生未经处理的异常时执行  
        /// </summary>  
        /// <param name="sender">事件的来源</param>  
        /// <param name="e">包含事件数据的<see cref="ThreadExceptionEventArgs"></see></param>  
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            var strException = string.Empty;
            strException += "原因 ：" + e.Exception.Message.Replace("'", "") + "\r\n";
            strException += "位置 ：" + e.Exception.TargetSite.Name.Replace("'", "") + "\r\n";
            strException += "堆栈 ：" + e.Exception.StackTrace.Replace("'", "");

            TaoBaoDAL.InsertSynchLogIntoERP(new KLogInfo { CreateTime = DateTime.Now, Desc = strException });
        }
        #endregion
    }
}
