// Stand-in for the KIS/K3 host's .NET library (Kingdee.K3): ResManager, SubSystemType, the VB-style Dictionary, and the
// namespaces that the code only imports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Kingdee.K3
{
    public enum SubSystemType { SCM, ICSCM }

    public static class ResManager
    {
        /// <summary>The host looks the text up by id for the user's language; the stand-in runs in Chinese, so the text is the answer.</summary>
        public static string LoadKDString(string text, string resourceId, SubSystemType subSystem) { return text; }
    }

    /// <summary>The host's property bag: keys are case-insensitive strings or whole numbers; a missing key reads as null.</summary>
    public class Dictionary
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>(new KeyComparer());

        public int Count { get { return items.Count; } }

        /// <summary>Name[i]: the i-th key (1-based, in the order added).</summary>
        public KeyList Name { get { return new KeyList(items.Keys.ToList()); } }

        [IndexerName("Value")]
        public object this[object key]
        {
            get { object v; return items.TryGetValue(Key(key), out v) ? v : null; }
            set { items[Key(key)] = value; }
        }

        public object Item(object key) { return this[key]; }
        public bool Lookup(object key) { return items.ContainsKey(Key(key)); }
        public void Add(object key, object value) { items.Add(Key(key), value); }
        public void Remove(object key) { items.Remove(Key(key)); }

        public object GetValue(object key, object defaultValue = null)
        {
            object v;
            return items.TryGetValue(Key(key), out v) ? v : defaultValue;
        }

        static object Key(object key)
        {
            if (key is int || key is long || key is short || key is byte || key is decimal) return Convert.ToInt64(key);
            return key == null ? "" : key.ToString();
        }

        public class KeyList
        {
            readonly List<object> keys;
            internal KeyList(List<object> keys) { this.keys = keys; }
            public object this[int index] { get { return keys[index - 1]; } }
        }

        class KeyComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return a is string && b is string ? string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase) : object.Equals(a, b);
            }

            public int GetHashCode(object o) { return o is string ? StringComparer.OrdinalIgnoreCase.GetHashCode(o) : o.GetHashCode(); }
        }
    }
}

// Namespaces of the host library that the code imports but takes nothing from.
namespace Kingdee.K3.PUBLIC.COMMON { public static class NamespaceMarker { } }
namespace Kingdee.K3.PUBLIC.COMMON.BLL { public static class NamespaceMarker { } }
namespace Kingdee.K3.EIS.Common { public static class NamespaceMarker { } }
namespace Kingdee.K3.DAL { public static class NamespaceMarker { } }
namespace Kingdee.K3.Core { public static class NamespaceMarker { } }
namespace Kingdee.K3.Core.HR { public static class NamespaceMarker { } }
namespace Kingdee.K3.Profile { public static class NamespaceMarker { } }
