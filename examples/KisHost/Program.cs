using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace KisHost
{
    /// <summary>
    /// Does the host's part for the host-called code: builds the account connection the KIS/K3 client or the
    /// VB6 store application passes (from K3Host.xml, pointing at the SQL Server stand-in), creates the class
    /// and calls it late-bound, as the host does through COM. "@props" in the arguments stands for the K3
    /// PropsString, "@cnn" for the ADO.NET connection string.
    /// </summary>
    internal static class Program
    {
        private const string Usage = @"KisHost interop <method> [args]            Kingdee.ECP.InterOpFromVB.InterOp (InitConn is called first)
KisHost cainiao-print <fid,fid...> [preview]
KisHost report                              Kingdee.EC.Report.Frm_MainApp
KisHost stocktactics                        Kingdee.StockTactics.frmMain
KisHost stocksync-settings <method> [args]  Kingdee.SyncStockSetting.SettingBLL
KisHost promotion <method> [args]           Kingdee.Store.InterfaceCom.PromotionSale
KisHost promotion-store <method> [args]     Kingdee.Store.InterfaceComForStore.PromotionSaleStore";

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            string cnn = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "K3Host.xml")).Root.Element("ConnectionString").Value;
            string props = "{Provider=SQLOLEDB.1;" + cnn + "}";
            string[] rest = args.Skip(1).Select(a => a == "@props" ? props : a == "@cnn" ? cnn : a).ToArray();
            Application.EnableVisualStyles();
            switch (args[0])
            {
                case "interop":
                    object interop = Create("Kingdee.ECP.InterOpFromVB.InterOp");
                    Console.WriteLine(Call(interop, "InitConn", props));
                    return Print(Call(interop, rest[0], rest.Skip(1).ToArray()));
                case "cainiao-print":
                    object vector = Create("KFO.Vector");
                    foreach (string fid in rest[0].Split(','))
                        Call(vector, "Add", fid);
                    return Print(Call(Create("Kingdee.CaiNiaoAdapter.CaiNiao"), "PrintBill", props, null, vector, rest.Length > 1 && rest[1] == "preview"));
                case "report":
                    Application.Run((Form)Create("Kingdee.EC.Report.Frm_MainApp", cnn));
                    return 0;
                case "stocktactics":
                    Kingdee.SyncStock.Common.MidData.PropString = props;
                    Kingdee.SyncStock.Common.MidData.strConnection = cnn;
                    Application.Run((Form)Create("Kingdee.StockTactics.frmMain"));
                    return 0;
                case "stocksync-settings":
                    Kingdee.SyncStock.Common.MidData.strConnection = cnn;
                    return Print(Call(Create("Kingdee.SyncStockSetting.SettingBLL"), rest[0], rest.Skip(1).ToArray()));
                case "promotion":
                    return Print(Call(Create("Kingdee.Store.InterfaceCom.PromotionSale"), rest[0], rest.Skip(1).ToArray()));
                case "promotion-store":
                    return Print(Call(Create("Kingdee.Store.InterfaceComForStore.PromotionSaleStore"), rest[0], rest.Skip(1).ToArray()));
            }
            Console.WriteLine(Usage);
            return 2;
        }

        private static object Create(string typeName, params object[] args)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Concat(LoadReferences()).Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                Console.WriteLine(typeName + " is not in the build yet");
                Environment.Exit(1);
            }
            return Activator.CreateInstance(type, args);
        }

        private static Assembly[] LoadReferences()
        {
            return typeof(Program).Assembly.GetReferencedAssemblies().Select(Assembly.Load)
                .Concat(new[] { "Kingdee.ECP", "Kingdee.EC.Report", "Kingdee.StockTactics", "Kingdee.Store", "Kingdee.K3.Stubs" }
                    .Where(n => File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, n + ".dll"))).Select(Assembly.Load)).ToArray();
        }

        /// <summary>
        /// Late-bound call: the method of that name whose parameter count fits; text arguments are converted to the parameter types.
        /// </summary>
        private static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == name &&
                m.GetParameters().Count(p => !p.IsOptional) <= args.Length && args.Length <= m.GetParameters().Length);
            if (method == null)
                throw new MissingMethodException(target.GetType().FullName, name);
            ParameterInfo[] pars = method.GetParameters();
            object[] values = pars.Select((p, i) => i >= args.Length ? p.DefaultValue : Convert(args[i], p.ParameterType)).ToArray();
            object result = method.Invoke(target, values);
            for (int i = 0; i < pars.Length; i++)
            {
                if (pars[i].ParameterType.IsByRef)
                    Console.WriteLine(pars[i].Name + " = " + values[i]);
            }
            return result;
        }

        private static object Convert(object value, Type type)
        {
            Type t = type.IsByRef ? type.GetElementType() : type;
            return value == null || t.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, t);
        }

        private static int Print(object result)
        {
            Console.WriteLine(result);
            return 0;
        }
    }
}
