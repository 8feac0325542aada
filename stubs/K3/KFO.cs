// Stand-in for KFO (Kingdee Foundation Objects, COM "KFO.dll"): the 1-based Vector and the Dictionary property bag.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace KFO
{
    [ProgId("KFO.Vector")]
    public class Vector
    {
        readonly List<object> items = new List<object>();

        public int Size { get { return items.Count; } }
        public int UBound { get { return items.Count; } }

        /// <summary>1-based, as in VB.</summary>
        public object this[int index]
        {
            get { return items[index - 1]; }
            set { items[index - 1] = value; }
        }

        public void Add(object item) { items.Add(item); }
    }

    [ProgId("KFO.Dictionary")]
    public class Dictionary : Kingdee.K3.Dictionary
    {
    }
}
