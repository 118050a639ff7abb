// Replacement of the maker's WelmeLio framework (not served): written from the project's callers, on System.Text.Json.
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WelmeLio.Core.Text.Serialisation.JSON
{
    /// <summary>JSON text to and from objects: names match case-insensitively, unknown fields are ignored, numbers may come as strings.</summary>
    public static class JSON
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            IncludeFields = false,
        };

        public static string Encode(object value)
        {
            return JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), _options);
        }

        public static T Decode<T>(string strJson)
        {
            return JsonSerializer.Deserialize<T>(strJson, _options);
        }

        public static T DecodeFrom<T>(TextReader reader)
        {
            return Decode<T>(reader.ReadToEnd());
        }
    }
}
