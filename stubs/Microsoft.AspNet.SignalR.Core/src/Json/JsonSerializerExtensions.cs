// Stand-in for SignalR 2's JSON helpers (Stringify, JsonMimeType): written from this product's
// callers; not the library's code. Hands on to Newtonsoft.Json.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR.Json
{
    public static class JsonSerializerExtensions
    {
        /// <summary>
        /// The value's JSON text.
        /// </summary>
        public static string Stringify(this JsonSerializer serializer, object value)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }
    }

    public static class JsonUtility
    {
        public const string JsonMimeType = "application/json; charset=UTF-8";
    }
}
