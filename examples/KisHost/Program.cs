/*
 * Command-line driver that creates a named type by reflection and calls its methods by name,
 * late-bound as a host would. Main reads the connection string and props string from host
 * settings, replaces "@props" and "@cnn" arguments, and picks a case by the first argument. Create
 * searches the loaded and referenced assemblies for the type, and Call picks a method by argument
 * count and converts the text arguments. Results go to the console through Print and Text. The
 * exit code is 2 when usage is shown, 1 when a type is not found, and 0 otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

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
        /// <summary>
        /// Shown for no arguments or an unknown command; the promotion-store lines show the
        /// Method:arg,arg form that its case parses.
        /// </summary>
        private const string Usage = @"KisHost interop <method> [args]            Kingdee.ECP.InterOpFromVB.InterOp (InitConn is called first)
KisHost cainiao-print <fid,fid...> [preview]
KisHost report                              Kingdee.EC.Report.Frm_MainApp
KisHost stocktactics                        Kingdee.StockTactics.frmMain
KisHost stocksync-settings <method> [args]  Kingdee.SyncStockSetting.SettingBLL
KisHost stocksync-settings SaveData <enableSync> <interval> <shop>...
    shop: ""shopID;shopType;shopFID;goodsSync;stockID,...;numIID:skuID:reservedQty,...;numIID:skuID,..."" (synced, unsynced goods)
KisHost promotion <method> [args]           Kingdee.Store.InterfaceCom.PromotionSale
KisHost promotion-store <Method[:arg,arg...]>...  Kingdee.Store.InterfaceComForStore.PromotionSaleStore
    the calls in order on one object (one basket), e.g. SetAddGiftForStoreObj:@props
    AddItem:1001,6900000000011,99,2,,501,""2026-06-15 10:00:00"" AddVipIDAndShopID:0,501, GetGift";

        /// <summary>
        /// Windows Forms and the COM-style objects created here need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            string cnn = Kingdee.K3.Com.HostSettings.Get("ConnectionString");
            string props = Kingdee.K3.Com.HostSettings.PropsString;
            // Only whole arguments are matched: "@props" is replaced, but "x@props" passes through
            // unchanged.
            Func<string, string> host = a => a == "@props" ? props : a == "@cnn" ? cnn : a;
            // rest drops the command name, so rest[0] is the method name or the first value.
            string[] rest = args.Skip(1).Select(host).ToArray();
            Application.EnableVisualStyles();
            switch (args[0])
            {
                case "interop":
                    object interop = Create("Kingdee.ECP.InterOpFromVB.InterOp");
                    Print("InitConn", Call(interop, "InitConn", props));
                    // InitConn is always called first with the props string. It is not called
                    // again when no method is named or when the named method is InitConn.
                    return rest.Length == 0 || rest[0] == "InitConn" ? 0 : Print(rest[0], Call(interop, rest[0], rest.Skip(1).ToArray()));
                case "cainiao-print":
                    // the bill print menu passes the bill's DataSrv and one row (FID first, then the order and carrier) per selected order
                    const int webOrderClassType = 1014301;
                    dynamic dataSrv = Create("Kingdee.K3.Com.DataSrv");
                    dataSrv.ClassTypeID = webOrderClassType;
                    dynamic vector = Create("KFO.Vector");
                    Kingdee.SyncStock.Common.MidData.strConnection = cnn;
                    // rest[0] is a comma list of IDs, each parsed as int before it goes into the
                    // IN list; for example, "12,15" becomes IN (12,15), and a non-number stops
                    // with a FormatException.
                    foreach (System.Data.DataRow order in Kingdee.SyncStock.Common.MidData.ExecuteDt("SELECT t1.FID,t1.FOrderID,t2.FNumber FROM IC_Web2ERPOrders t1 LEFT JOIN IC_Logistics t2 ON t2.FItemID=t1.FLogisticsID WHERE t1.FID IN (" + string.Join(",", rest[0].Split(',').Select(int.Parse)) + ")").Rows)
                    {
                        dynamic row = Create("KFO.Dictionary");
                        // Each row is keyed by the order's FID with the class type as value,
                        // followed by the order number and the carrier number, with an empty note
                        // print name.
                        row[System.Convert.ToInt32(order["FID"])] = webOrderClassType;
                        row["FOrderID"] = order["FOrderID"].ToString();
                        row["FLogisticsNumber"] = order["FNumber"].ToString();
                        row["FNotePrintName"] = "";
                        vector.Add(row);
                    }
                    // Preview is on only when the second argument is exactly "preview".
                    return Print("PrintBill", Call(Create("Kingdee.CaiNiaoAdapter.CaiNiao"), "PrintBill", props, (object)dataSrv, (object)vector, rest.Length > 1 && rest[1] == "preview"));
                case "report":
                    Application.Run((Form)Create("Kingdee.EC.Report.Frm_MainApp", props));
                    return 0;
                case "stocktactics":
                    Form tactics = (Form)Create("Kingdee.StockTactics.frmMain");
                    // The connection string is set on the form before Application.Run shows it.
                    Call(tactics, "ParseConnectionString", props);
                    Application.Run(tactics);
                    return 0;
                case "stocksync-settings":
                    Kingdee.SyncStock.Common.MidData.strConnection = cnn;
                    // SaveData: the settings screen's list, one SaveContext per shop
                    object[] settingArgs = rest[0] == "SaveData" ? new object[] { rest[1], rest[2], rest.Skip(3).Select(SaveContext).ToList() } : rest.Skip(1).ToArray();
                    return Print(rest[0], Call(Create("Kingdee.SyncStockSetting.SettingBLL"), rest[0], settingArgs));
                case "promotion":
                    return Print(rest[0], Call(Create("Kingdee.Store.InterfaceCom.PromotionSale"), rest[0], rest.Skip(1).ToArray()));
                case "promotion-store":
                    // the store application keeps one object per basket: each argument is one call "Method:arg1,arg2" on it
                    object store = Create("Kingdee.Store.InterfaceComForStore.PromotionSaleStore");
                    // Splits at the first ':' only, and each argument after it also gets "@props"
                    // and "@cnn" replaced; for example, "SetAddGiftForStoreObj:@props" calls that
                    // method with the props string.
                    foreach (string[] call in rest.Select(a => a.Split(new[] { ':' }, 2)))
                        Print(call[0], Call(store, call[0], call.Length < 2 ? new object[0] : call[1].Split(',').Select(host).ToArray()));
                    // Each call's result is printed in order, and the exit code is 0 whatever they
                    // return.
                    return 0;
            }
            Console.WriteLine(Usage);
            return 2;
        }

        /// <summary>
        /// One shop of the stock-sync settings: "shopID;shopType;shopFID;goodsSync;stockID,…;numIID:skuID:reservedQty,…;numIID:skuID,…"
        /// </summary>
        private static Kingdee.SyncStockSetting.SaveContext SaveContext(string shop)
        {
            // Fields 0 to 3 must be present, and 1 to 3 numeric; fields 4 to 6 may be missing,
            // which gives no entries. Example: "7;1;3;1;2,5;100:200:4;300" gives stocks 2 and 5,
            // synced goods 100/200 reserving 4, and unsynced goods 300 with SKU "0".
            string[] f = shop.Split(';');
            Func<int, IEnumerable<string[]>> list = i => f.Length <= i ? new string[0][] : f[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(g => g.Split(':'));
            // A goods entry without a SKU gets "0", and one without a reserved quantity gets 0.
            Func<string[], Kingdee.SyncStock.Common.WebGoods> goods = g => new Kingdee.SyncStock.Common.WebGoods { FNumID = g[0], FSkuID = g.Length > 1 ? g[1] : "0", FReservedQty = g.Length > 2 ? int.Parse(g[2]) : 0 };
            var context = new Kingdee.SyncStockSetting.SaveContext { WebShopID = f[0], WebShopType = int.Parse(f[1]), WebShopFID = int.Parse(f[2]), GoodsSync = int.Parse(f[3]) };
            foreach (string[] stock in list(4))
                context.SyncStocks.Add(int.Parse(stock[0]));
            context.SyncGoods.AddRange(list(5).Select(goods));
            context.NoSyncGoods.AddRange(list(6).Select(goods));
            return context;
        }

        private static object Create(string typeName, params object[] args)
        {
            // Loaded assemblies are searched before the referenced and listed DLLs, and the first
            // assembly that has the type wins.
            Type type = AppDomain.CurrentDomain.GetAssemblies().Concat(LoadReferences()).Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                Console.WriteLine(typeName + " is not in the build yet");
                // A missing type ends the process with exit code 1 instead of throwing.
                Environment.Exit(1);
            }
            // args choose the constructor; for example, the report form gets the props string.
            return Activator.CreateInstance(type, args);
        }

        private static Assembly[] LoadReferences()
        {
            // The listed DLLs are loaded only when the file exists beside the executable; an
            // absent one is skipped.
            return typeof(Program).Assembly.GetReferencedAssemblies().Select(Assembly.Load)
                .Concat(new[] { "Kingdee.ECP", "Kingdee.EC.Report", "Kingdee.StockTactics", "Kingdee.Store", "Kingdee.K3.Stubs" }
                    .Where(n => File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, n + ".dll"))).Select(Assembly.Load)).ToArray();
        }

        /// <summary>
        /// Late-bound call: the method of that name whose parameter count fits; text arguments are converted to the parameter types.
        /// </summary>
        private static object Call(object target, string name, params object[] args)
        {
            // Uses the first method in GetMethods order with that name whose required parameter
            // count is at most the argument count and whose total parameter count is at least it;
            // for example, M(a, b, c = 1) takes two or three arguments.
            MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == name &&
                m.GetParameters().Count(p => !p.IsOptional) <= args.Length && args.Length <= m.GetParameters().Length);
            if (method == null)
                throw new MissingMethodException(target.GetType().FullName, name);
            ParameterInfo[] pars = method.GetParameters();
            // Trailing parameters with no argument take their declared default value.
            object[] values = pars.Select((p, i) => i >= args.Length ? p.DefaultValue : Convert(args[i], p.ParameterType)).ToArray();
            object result = method.Invoke(target, values);
            // ref and out parameters are printed after the call, so values a method hands back
            // through them are visible.
            for (int i = 0; i < pars.Length; i++)
            {
                if (pars[i].ParameterType.IsByRef)
                    Console.WriteLine(pars[i].Name + " = " + values[i]);
            }
            return result;
        }

        private static object Convert(object value, Type type)
        {
            // For a ref parameter the element type is the target. null, or a value already of the
            // type, passes unchanged; other values go through ChangeType, for example "2" to int
            // 2.
            Type t = type.IsByRef ? type.GetElementType() : type;
            return value == null || t.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, t);
        }

        /// <summary>
        /// What the method returned, as the host shows it (an empty text means success for most calls)
        /// </summary>
        private static int Print(string method, object result)
        {
            Console.WriteLine(method + ": \"" + Text(result) + "\"");
            // Always returns 0, so the exit code never reflects the method's result.
            return 0;
        }

        /// <summary>
        /// A result's values: a table's rows, a dictionary's entries, a list's items, an object's properties
        /// </summary>
        private static string Text(object value)
        {
            // A table shows each row as column=value pairs, with rows separated by "; ".
            if (value is DataTable)
                return string.Join("; ", ((DataTable)value).Rows.Cast<DataRow>().Select(r => string.Join(",", r.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + "=" + r[c]))));
            if (value is IDictionary)
                return string.Join("; ", ((IDictionary)value).Keys.Cast<object>().Select(k => k + ": " + Text(((IDictionary)value)[k])));
            // Strings are excluded so they print as text rather than as a list of characters;
            // items are formatted recursively.
            if (value is IEnumerable && !(value is string))
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Text)) + "]";
            // An object whose ToString gives only its type name is shown through its public
            // properties, such as {Name=x,Qty=2}, and each property value is formatted with
            // ToString.
            if (value != null && value.ToString() == value.GetType().ToString())
                return "{" + string.Join(",", value.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(value, null))) + "}";
            return System.Convert.ToString(value);
        }
    }
}
