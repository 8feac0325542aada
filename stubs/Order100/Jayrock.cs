// Stand-in for Jayrock.Json: JsonConvert.Import hands the text on to Newtonsoft.Json and returns
// IDictionary (objects), IList (arrays) or plain values.
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        public static object Import(string text)
        {
            return Convert(JToken.Parse(text));
        }

        private static object Convert(JToken t)
        {
            if (t is JObject)
            {
                var d = new Hashtable();
                foreach (var p in ((JObject)t).Properties()) d[p.Name] = Convert(p.Value);
                return d;
            }
            if (t is JArray) return new ArrayList(t.Select(Convert).ToList());
            return ((JValue)t).Value;
        }
    }
}
