/*
 * Turns a UTF-8 JSON string into a T with DataContractJsonSerializer, so T must be a type that
 * serializer can read, such as a data contract.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Kingdee.Utilities
{
    /// <summary>
    /// JSON与数据契约（DataContract）对象的转换
    /// </summary>
    public static class JsonOperation<T>
    {
        public static T JsonDeserializeOperation(string json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
        }
    }
}
