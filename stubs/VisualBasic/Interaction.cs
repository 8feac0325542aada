// Stand-in for Microsoft.VisualBasic.Interaction: CreateObject makes the stubs/K3 class that carries the ProgID (there is no
// COM under Mono), IIf, MsgBox (a WinForms message box).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
    [Flags]
    public enum MsgBoxStyle
    {
        OkOnly = 0, OkCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5,
        Critical = 16, Question = 32, Exclamation = 48, Information = 64
    }

    public enum MsgBoxResult { Ok = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

    public sealed class Interaction
    {
        static Dictionary<string, Type> progIds;

        public static object CreateObject(string ProgId, string ServerName = "")
        {
            if (progIds == null)
            {
                var map = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var t in typeof(Kingdee.K3.Com.HostSettings).Assembly.GetTypes())
                    foreach (ProgIdAttribute a in t.GetCustomAttributes(typeof(ProgIdAttribute), false))
                        map[a.Value] = t;
                progIds = map;
            }
            Type type;
            if (!string.IsNullOrEmpty(ServerName) || string.IsNullOrEmpty(ProgId) || !progIds.TryGetValue(ProgId, out type))
                throw new COMException("ActiveX 部件不能创建对象: " + ProgId, unchecked((int)0x800A01AD));
            return Activator.CreateInstance(type);
        }

        public static object IIf(bool Expression, object TruePart, object FalsePart) { return Expression ? TruePart : FalsePart; }

        public static MsgBoxResult MsgBox(object Prompt, MsgBoxStyle Buttons = MsgBoxStyle.OkOnly, object Title = null)
        {
            var icon = (MessageBoxIcon)((int)Buttons & 0x70);
            var r = MessageBox.Show(Convert.ToString(Prompt), Title == null ? Application.ProductName : Convert.ToString(Title),
                (MessageBoxButtons)((int)Buttons & 7), icon);
            return (MsgBoxResult)(int)r;
        }
    }
}

namespace Microsoft.VisualBasic.ApplicationServices
{
    /// <summary>Base of the generated My.Application class; the converted code only derives from it.</summary>
    public class ApplicationBase
    {
    }

    /// <summary>My.User; the converted code only creates it.</summary>
    public class User
    {
    }
}

namespace Microsoft.VisualBasic.Devices
{
    /// <summary>Base of the generated My.Computer class; the converted code only derives from it.</summary>
    public class Computer
    {
    }
}

namespace Microsoft.VisualBasic.MyServices.Internal
{
    /// <summary>A value kept per thread (My.* object providers).</summary>
    public class ContextValue<T>
    {
        readonly System.Threading.ThreadLocal<T> value = new System.Threading.ThreadLocal<T>();
        public T Value { get { return value.Value; } set { this.value.Value = value; } }
    }
}
