// Stand-in for KFO (Kingdee Foundation Objects, COM "KFO.dll"): the 1-based Vector and the Dictionary property bag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace KFO
{
    [ProgId("KFO.Vector")]
    public class Vector : IEnumerable
    {
        readonly List<object> items = new List<object>();

        public int Size { get { return items.Count; } }
        public int UBound { get { return items.Count; } }

        /// <summary>1-based, as in VB (late-bound callers also write Item(i)).</summary>
        [IndexerName("Value")]
        public object this[object index]
        {
            get { return items[Convert.ToInt32(index) - 1]; }
            set { items[Convert.ToInt32(index) - 1] = value; }
        }

        public object Item(object index) { return this[index]; }
        public void Add(object item) { items.Add(item); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    [ProgId("KFO.Dictionary")]
    public class Dictionary : Kingdee.K3.Dictionary
    {
    }
}
