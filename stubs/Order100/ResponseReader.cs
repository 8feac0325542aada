// Stand-in for the Kingdee Order100 client SDK: reads a gateway answer (JSON or XML) into the response type.
// Member names on the wire are the snake_case form of the property names (TotalResults -> total_results);
// an answer whose only member ends in "_response" is unwrapped; "error_response" {code, msg, sub_code, sub_msg} is an error.
// A list may come Taobao-TOP style, wrapped in an object naming its items ({"trades":{"trade":[...]}}), or bare.
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Kingdee.Order100.SDK
{
    internal static class ResponseReader
    {
        internal static readonly DefaultContractResolver Resolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() };
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = Resolver, DateFormatString = "yyyy-MM-dd HH:mm:ss", NullValueHandling = NullValueHandling.Ignore,
            Converters = { new WrappedListConverter() }
        });

        private class WrappedListConverter : JsonConverter
        {
            public override bool CanConvert(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s) { throw new NotSupportedException(); }

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (token is JObject) token = ((JObject)token).Properties().Select(p => p.Value).OfType<JArray>().FirstOrDefault() ?? new JArray();
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in token) list.Add(item.ToObject(t.GetGenericArguments()[0], s));
                return list;
            }
        }

        internal static T Read<T>(string body) where T : KisResponse
        {
            T rsp;
            string trimmed = (body ?? "").Trim();
            if (trimmed.StartsWith("{"))
            {
                JToken token = JObject.Parse(trimmed);
                var props = ((JObject)token).Properties().ToList();
                if (props.Count == 1 && props[0].Name.EndsWith("_response") && props[0].Value is JObject) token = props[0].Value;
                rsp = token.ToObject<T>(Serializer);
                if (props.Count == 1 && props[0].Name == "error_response") SetError(rsp, (string)token["code"], (string)token["msg"], (string)token["sub_code"], (string)token["sub_msg"]);
            }
            else
            {
                XElement root = XElement.Parse(trimmed);
                rsp = (T)FromXml(root, typeof(T));
                if (root.Name.LocalName == "error_response")
                    SetError(rsp, (string)root.Element("code"), (string)root.Element("msg"), (string)root.Element("sub_code"), (string)root.Element("sub_msg"));
            }
            rsp.Body = body;
            return rsp;
        }

        private static void SetError(KisResponse rsp, string code, string msg, string subCode, string subMsg)
        {
            rsp.ErrCode = code; rsp.ErrMsg = msg; rsp.SubErrCode = subCode; rsp.SubErrMsg = subMsg;
        }

        // Elements map to properties by the same names as JSON; a list's items are the child elements of its element.
        private static object FromXml(XElement e, Type type)
        {
            Type inner = Nullable.GetUnderlyingType(type) ?? type;
            if (inner == typeof(string)) return e.Value;
            if (inner.IsPrimitive || inner.IsEnum || inner == typeof(decimal) || inner == typeof(DateTime))
                return string.IsNullOrEmpty(e.Value) ? null : new JValue(e.Value).ToObject(type, Serializer);
            if (typeof(IList).IsAssignableFrom(inner))
            {
                var list = (IList)Activator.CreateInstance(inner);
                Type item = inner.GetGenericArguments()[0];
                foreach (var c in e.Elements()) list.Add(FromXml(c, item));
                return list;
            }
            object o = Activator.CreateInstance(inner);
            var contract = (JsonObjectContract)Resolver.ResolveContract(inner);
            foreach (var p in contract.Properties.Where(p => p.Writable && !p.Ignored))
            {
                var c = e.Element(p.PropertyName) ?? e.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, p.UnderlyingName, StringComparison.OrdinalIgnoreCase));
                if (c != null) p.ValueProvider.SetValue(o, FromXml(c, p.PropertyType));
            }
            return o;
        }
    }
}
