// Replacement of the maker's WelmeLio framework (not served): written from the project's callers, on System.Text.Json.
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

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

        /// <summary>
        /// Reads an object of type T (or of the type a "$type" member names, when it is a T). Properties are read the
        /// way XmlSerializer sees them: get-only collections and objects are filled in place; [XmlIgnore] is left out.
        /// </summary>
        public static T DecodeFrom<T>(this TextReader reader)
        {
            object value = JSONObjectCodec.Decode(reader, typeof(T));
            return value == null ? default(T) : (T)value;
        }

        /// <summary>
        /// Reads the object written by EncodeTo with extensions: the type its "$type" member names. Text without one
        /// gives dictionaries, lists, strings, numbers and booleans.
        /// </summary>
        public static object DecodeFrom(TextReader reader)
        {
            return JSONObjectCodec.Decode(reader, typeof(object));
        }

        /// <summary>Writes the object with extensions ("$type"), so that DecodeFrom gives it back.</summary>
        public static void EncodeTo(object value, TextWriter writer)
        {
            EncodeTo(value, writer, new OutputOptions());
        }

        /// <summary>Writes the value with extensions ("$type"), so that DecodeFrom gives it back.</summary>
        public static void EncodeTo<T>(this TextWriter writer, T value)
        {
            EncodeTo(value, writer);
        }

        /// <summary>Writes the object's public properties (see DecodeFrom&lt;T&gt;); options say whether "$type" extensions are written.</summary>
        public static void EncodeTo(object value, TextWriter writer, OutputOptions options)
        {
            JSONObjectCodec.Encode(value, writer, options);
        }
    }
}
