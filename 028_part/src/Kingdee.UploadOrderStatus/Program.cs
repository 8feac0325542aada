/*
 * Starts the upload window. It quits if another process with the same name is running, then splits
 * the first command-line argument on '|' into a property string, user name, IP and optional hide
 * flag. It stores these in UploadUtility and MidData and derives MidData.strConnection before
 * running MainForm. Startup exceptions are shown in a message box, and other unhandled ones are
 * written to upload.txt.
 */
using Kingdee.ECP.SQLServerDAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;

namespace Kingdee.UploadOrderStatus
{
    static class Program
    {
        [System.Runtime.InteropServices.DllImport("kdappsvr.dll", EntryPoint = "ReadTcp")]
        private static extern long ReadTcp(String cComputer, String cVal);
        /// <summary>
        /// 应用程序的主入口点
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            String prop="";
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Registered before anything else so that any exception not caught below is written to
            // upload.txt.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);//创建异常处理

            //防止多开
            System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
            // The match is by process name, and the current process is skipped by comparing Ids,
            // so only a second copy quits.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("Kingdee.UploadOrderStatus");
            foreach (System.Diagnostics.Process process in processes)
            {
                if (process.Id != proc.Id)
                {
                    Application.Exit();
                    return;
                }
            }

            try
            {
                if (args == null || args.Length == 0)
                {
                    MessageBox.Show("参数为空");
                    Application.Exit();
                    return;
                }
                String[] arg = args[0].ToString().Split('|');
                // At least three parts are required; with fewer, Main ends without a message or a
                // form. For example, "p|admin|host|1" sets hide to 1, while "p|admin|host" leaves
                // it 0.
                if ((arg.Count())>2)
                {
                    prop = arg[0];
                    UploadUtility.userName = arg[1];
                    UploadUtility.IP = arg[2];
                    if(arg.Count()==4)
                        UploadUtility.hide = Convert.ToInt16(arg[3]);
                    else
                        UploadUtility.hide = 0;
                    MidData.PropString = prop;
                    SetGlobalConnectString(prop);
                    Application.Run(new MainForm());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            
            
        }
        /// <summary>
        /// Appends ';' if missing, cuts from "sname=" to the next ';', and strips the key. For
        /// example, ("A=1;B=2", "B") gives "A=1;B=2;", then "B=2", then "2"; a key at the very
        /// start returns "0".
        /// </summary>
        private static string GetPropertybycnn(string cnn, string sname)
        {
            int l1, l2;
            string rreturn = string.Empty;
            string sc = ";";
            string csource = cnn;
            rreturn = csource.Substring(csource.Length - 1).Equals(sc) == true ? csource : csource + sc;
            sname = sname + "=";
            l1 = rreturn.IndexOf(sname);
            if (l1 != 0)
            {
                rreturn = rreturn.Remove(0, l1);
                l2 = rreturn.IndexOf(sc);
                if (l2 != 0)
                {
                    rreturn = rreturn.Substring(0, l2);
                    return rreturn.Remove(0, sname.Length);
                }
            }
            return "0";
        }
        private static void SetGlobalConnectString(string strConn)
        {

            // Takes the text after the first '{' up to the next '}', or an empty string if there
            // is none.
            string strProps = Regex.Match(strConn, @"(?<={)[^}]+", RegexOptions.IgnoreCase).Value;
            int idx = strProps.IndexOf("Provider");

            // If a Provider entry exists, everything from it up to "User" (or "Integrated
            // Security") is removed, so "Provider=P;User ID=u" becomes "User ID=u".
            if (idx >= 0)
            {
                int idx2 = strProps.IndexOf("User");
                if (idx2 < 0)
                    idx2 = strProps.IndexOf("Integrated Security");
                MidData.strConnection = strProps.Remove(idx, idx2 - idx);
            }
            else
            {
                MidData.strConnection = strProps;
            }
        }

        private static string GetIPAddress()
        {
            string pRetString = string.Empty;

            IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress ip in ips)
            {
                if (!ip.IsIPv6LinkLocal)
                {
                    pRetString = ip.ToString();
                    break;
                }
            }

            return string.IsNullOrEmpty(pRetString) ? "127.0.0.1" : pRetString;
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The file is relative to the current directory and is overwritten each time, so it
            // holds only the latest exception.
            using (StreamWriter wr = new StreamWriter("upload.txt"))
            {
                Exception ex = e.ExceptionObject as Exception;
                wr.WriteLine(ex);
            }
        }
    }
}
