// Replacement of the maker's WelmeLio framework (not served): written from the project's callers, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Serialization;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace WelmeLio.Core.Text.Serialisation.JSON
{
    /// <summary>
    /// Object graphs to and from JSON, the way XmlSerializer sees them: public properties with a setter (of any
    /// access) are written and read; public get-only properties holding a collection or an object are written and,
    /// when read, filled in place (collections by Add); [XmlIgnore], [JsonIgnore] and indexers are left out.
    /// Collections are arrays, dictionaries objects, enums their names. A "$type" member names an object's concrete
    /// type (see OutputOptions.UseExtensions) and is honoured when read. Names match case-insensitively, unknown
    /// members are ignored, numbers and booleans may come as strings.
    /// </summary>
    internal static class JSONObjectCodec
    {
        internal const string TYPE_MEMBER = "$type";
        private const int MAX_DEPTH = 128;

        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> s_properties = new ConcurrentDictionary<Type, PropertyInfo[]>();
        private static readonly ConcurrentDictionary<string, Type> s_types = new ConcurrentDictionary<string, Type>();

        private static readonly JsonDocumentOptions s_documentOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = MAX_DEPTH * 2
        };

        #region Encode

        internal static void Encode(object value, TextWriter writer, OutputOptions options)
        {
            using (MemoryStream msOut = new MemoryStream())
            {
                using (Utf8JsonWriter jsonWriter = new Utf8JsonWriter(msOut, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteValue(jsonWriter, value, typeof(object), options ?? new OutputOptions(), true, new HashSet<object>(ReferenceEqualityComparer.Instance));
                }

                writer.Write(Encoding.UTF8.GetString(msOut.GetBuffer(), 0, (int)msOut.Length));
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type declaredType, OutputOptions options, bool bRoot, HashSet<object> setVisiting)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            if (WriteSimple(writer, value))
            {
                return;
            }

            if (setVisiting.Count >= MAX_DEPTH || !setVisiting.Add(value))
            {
                throw new JsonException($"Cannot write {value.GetType().FullName} to JSON: the object graph is cyclic or too deep.");
            }

            try
            {
                Type type = value.GetType();

                if (value is IDictionary dictionary)
                {
                    Type valueType = GetDictionaryTypes(type)?.Value ?? typeof(object);
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        WriteValue(writer, entry.Value, valueType, options, false, setVisiting);
                    }

                    writer.WriteEndObject();
                    return;
                }

                if (value is IEnumerable enumerable)
                {
                    Type elementType = GetElementType(type) ?? typeof(object);
                    writer.WriteStartArray();
                    foreach (object item in enumerable)
                    {
                        WriteValue(writer, item, elementType, options, false, setVisiting);
                    }

                    writer.WriteEndArray();
                    return;
                }

                writer.WriteStartObject();
                if (options.UseExtensions && (bRoot || type != declaredType))
                {
                    writer.WriteString(TYPE_MEMBER, TypeName(type));
                }

                foreach (PropertyInfo property in GetProperties(type))
                {
                    object propertyValue = property.GetValue(value);
                    if (propertyValue == null && !property.CanWrite)
                    {
                        continue;
                    }

                    writer.WritePropertyName(property.Name);
                    WriteValue(writer, propertyValue, property.PropertyType, options, false, setVisiting);
                }

                writer.WriteEndObject();
            }
            finally
            {
                setVisiting.Remove(value);
            }
        }

        private static bool WriteSimple(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case string strValue:
                    writer.WriteStringValue(strValue);
                    return true;
                case char charValue:
                    writer.WriteStringValue(charValue.ToString());
                    return true;
                case bool bValue:
                    writer.WriteBooleanValue(bValue);
                    return true;
                case Enum enumValue:
                    writer.WriteStringValue(enumValue.ToString());
                    return true;
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                    writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return true;
                case ulong ulValue:
                    writer.WriteNumberValue(ulValue);
                    return true;
                case float fValue:
                    writer.WriteNumberValue(fValue);
                    return true;
                case double dValue:
                    writer.WriteNumberValue(dValue);
                    return true;
                case decimal mValue:
                    writer.WriteNumberValue(mValue);
                    return true;
                case DateTime dtValue:
                    writer.WriteStringValue(dtValue.ToString("O", CultureInfo.InvariantCulture));
                    return true;
                case DateTimeOffset dtoValue:
                    writer.WriteStringValue(dtoValue.ToString("O", CultureInfo.InvariantCulture));
                    return true;
                case TimeSpan tsValue:
                    writer.WriteStringValue(tsValue.ToString("c", CultureInfo.InvariantCulture));
                    return true;
                case Guid guidValue:
                    writer.WriteStringValue(guidValue.ToString("D"));
                    return true;
                case Uri uriValue:
                    writer.WriteStringValue(uriValue.OriginalString);
                    return true;
                case byte[] abValue:
                    writer.WriteBase64StringValue(abValue);
                    return true;
            }

            return false;
        }

        #endregion

        #region Decode

        internal static object Decode(TextReader reader, Type declaredType)
        {
            string strJson = reader.ReadToEnd();
            if (string.IsNullOrWhiteSpace(strJson))
            {
                return null;
            }

            using (JsonDocument document = JsonDocument.Parse(strJson, s_documentOptions))
            {
                return ReadValue(document.RootElement, declaredType ?? typeof(object), null, "$");
            }
        }

        private static object ReadValue(JsonElement element, Type declaredType, object existing, string strPath)
        {
            Type underlying = Nullable.GetUnderlyingType(declaredType);
            if (element.ValueKind == JsonValueKind.Null || element.ValueKind == JsonValueKind.Undefined)
            {
                return declaredType.IsValueType && underlying == null ? Activator.CreateInstance(declaredType) : null;
            }

            Type type = underlying ?? declaredType;

            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(TYPE_MEMBER, out JsonElement typeElement) && typeElement.ValueKind == JsonValueKind.String)
            {
                Type typeNamed = ResolveType(typeElement.GetString());
                if (typeNamed != null && type.IsAssignableFrom(typeNamed))
                {
                    type = typeNamed;
                }
            }

            try
            {
                if (TryReadSimple(element, type, out object simple))
                {
                    return simple;
                }

                if (type == typeof(object))
                {
                    return ReadUntyped(element);
                }

                KeyValuePair<Type, Type>? dictionaryTypes = GetDictionaryTypes(type);
                if (dictionaryTypes != null && element.ValueKind == JsonValueKind.Object)
                {
                    return ReadDictionary(element, type, dictionaryTypes.Value, existing, strPath);
                }

                Type elementType = GetElementType(type);
                if (elementType != null && element.ValueKind == JsonValueKind.Array)
                {
                    return ReadCollection(element, type, elementType, existing, strPath);
                }

                if (element.ValueKind == JsonValueKind.Object)
                {
                    return ReadObject(element, type, existing != null && type.IsInstanceOfType(existing) ? existing : null, strPath);
                }
            }
            catch (Exception exError) when (exError is FormatException || exError is OverflowException || exError is InvalidCastException || exError is ArgumentException)
            {
                throw new JsonException($"JSON value at {strPath} cannot be read as {type.FullName}: {exError.Message}", exError);
            }

            throw new JsonException($"JSON value at {strPath} ({element.ValueKind}) cannot be read as {type.FullName}.");
        }

        private static bool TryReadSimple(JsonElement element, Type type, out object value)
        {
            value = null;
            string strText = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();

            if (type == typeof(string))
            {
                value = element.ValueKind == JsonValueKind.String ? strText : element.ValueKind == JsonValueKind.Object || element.ValueKind == JsonValueKind.Array ? null : strText;
                return element.ValueKind != JsonValueKind.Object && element.ValueKind != JsonValueKind.Array;
            }

            if (element.ValueKind == JsonValueKind.Object || element.ValueKind == JsonValueKind.Array)
            {
                return false;
            }

            if (type.IsEnum)
            {
                value = element.ValueKind == JsonValueKind.Number
                    ? Enum.ToObject(type, element.GetInt64())
                    : Enum.Parse(type, strText, true);
                return true;
            }

            if (type == typeof(bool))
            {
                value = element.ValueKind == JsonValueKind.True || (element.ValueKind != JsonValueKind.False && bool.Parse(strText));
                return true;
            }

            if (type == typeof(char))
            {
                value = string.IsNullOrEmpty(strText) ? '\0' : strText[0];
                return true;
            }

            if (type.IsPrimitive || type == typeof(decimal))
            {
                value = Convert.ChangeType(strText, type, CultureInfo.InvariantCulture);
                return true;
            }

            if (type == typeof(DateTime))
            {
                value = DateTime.Parse(strText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return true;
            }

            if (type == typeof(DateTimeOffset))
            {
                value = DateTimeOffset.Parse(strText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return true;
            }

            if (type == typeof(TimeSpan))
            {
                value = TimeSpan.Parse(strText, CultureInfo.InvariantCulture);
                return true;
            }

            if (type == typeof(Guid))
            {
                value = Guid.Parse(strText);
                return true;
            }

            if (type == typeof(Uri))
            {
                value = new Uri(strText, UriKind.RelativeOrAbsolute);
                return true;
            }

            if (type == typeof(byte[]) && element.ValueKind == JsonValueKind.String)
            {
                value = element.GetBytesFromBase64();
                return true;
            }

            return false;
        }

        private static object ReadUntyped(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dictValues = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictValues[property.Name] = ReadUntyped(property.Value);
                    }

                    return dictValues;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(ReadUntyped).ToList();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long lValue) ? lValue : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.String:
                    return element.GetString();
                default:
                    return null;
            }
        }

        private static object ReadObject(JsonElement element, Type type, object existing, string strPath)
        {
            object target = existing ?? CreateInstance(type, strPath);
            PropertyInfo[] properties = GetProperties(type);

            foreach (JsonProperty member in element.EnumerateObject())
            {
                if (member.Name == TYPE_MEMBER)
                {
                    continue;
                }

                PropertyInfo property = properties.FirstOrDefault(test => string.Equals(test.Name, member.Name, StringComparison.Ordinal))
                    ?? properties.FirstOrDefault(test => string.Equals(test.Name, member.Name, StringComparison.OrdinalIgnoreCase));
                if (property == null)
                {
                    continue;
                }

                string strMemberPath = strPath + "." + member.Name;
                MethodInfo setter = SetterOf(property);

                if (setter != null)
                {
                    object value = ReadValue(member.Value, property.PropertyType, null, strMemberPath);
                    setter.Invoke(target, new[] { value });
                    continue;
                }

                object current = property.GetValue(target);
                if (current != null && member.Value.ValueKind != JsonValueKind.Null)
                {
                    ReadValue(member.Value, current.GetType(), current, strMemberPath);
                }
            }

            return target;
        }

        private static object ReadCollection(JsonElement element, Type type, Type elementType, object existing, string strPath)
        {
            List<object> listItems = new List<object>();
            int iIndex = 0;
            foreach (JsonElement item in element.EnumerateArray())
            {
                listItems.Add(ReadValue(item, elementType, null, $"{strPath}[{iIndex++}]"));
            }

            if (type.IsArray)
            {
                Array array = Array.CreateInstance(elementType, listItems.Count);
                for (int i = 0; i < listItems.Count; i++)
                {
                    array.SetValue(listItems[i], i);
                }

                return array;
            }

            object target = existing;
            if (target == null)
            {
                Type typeCreate = type.IsInterface || type.IsAbstract ? ConcreteCollectionType(type, elementType) : type;
                target = CreateInstance(typeCreate, strPath);
            }

            Action<object> actAdd = AdderFor(target, elementType, strPath);
            foreach (object item in listItems)
            {
                actAdd(item);
            }

            return target;
        }

        private static object ReadDictionary(JsonElement element, Type type, KeyValuePair<Type, Type> types, object existing, string strPath)
        {
            object target = existing;
            if (target == null)
            {
                Type typeCreate = type.IsInterface || type.IsAbstract ? typeof(Dictionary<,>).MakeGenericType(types.Key, types.Value) : type;
                target = CreateInstance(typeCreate, strPath);
            }

            IDictionary dictionary = target as IDictionary;
            MethodInfo methodSet = dictionary == null ? target.GetType().GetMethod("set_Item", new[] { types.Key, types.Value }) : null;

            foreach (JsonProperty member in element.EnumerateObject())
            {
                if (member.Name == TYPE_MEMBER)
                {
                    continue;
                }

                object key = ReadKey(member.Name, types.Key);
                object value = ReadValue(member.Value, types.Value, null, strPath + "." + member.Name);

                if (dictionary != null)
                {
                    dictionary[key] = value;
                }
                else if (methodSet != null)
                {
                    methodSet.Invoke(target, new[] { key, value });
                }
                else
                {
                    throw new JsonException($"JSON object at {strPath}: {target.GetType().FullName} has no way to set entries.");
                }
            }

            return target;
        }

        private static object ReadKey(string strKey, Type keyType)
        {
            Type type = Nullable.GetUnderlyingType(keyType) ?? keyType;
            if (type == typeof(string) || type == typeof(object))
            {
                return strKey;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, strKey, true);
            }

            if (type == typeof(Guid))
            {
                return Guid.Parse(strKey);
            }

            return Convert.ChangeType(strKey, type, CultureInfo.InvariantCulture);
        }

        private static Action<object> AdderFor(object target, Type elementType, string strPath)
        {
            Type typeCollection = typeof(ICollection<>).MakeGenericType(elementType);
            if (typeCollection.IsInstanceOfType(target))
            {
                MethodInfo methodAdd = typeCollection.GetMethod("Add");
                return item => methodAdd.Invoke(target, new[] { item });
            }

            if (target is IList list && !list.IsFixedSize)
            {
                return item => list.Add(item);
            }

            MethodInfo methodPublicAdd = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(method => method.Name == "Add" && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType.IsAssignableFrom(elementType));
            if (methodPublicAdd != null)
            {
                return item => methodPublicAdd.Invoke(target, new[] { item });
            }

            throw new JsonException($"JSON array at {strPath}: {target.GetType().FullName} has no Add method.");
        }

        private static Type ConcreteCollectionType(Type type, Type elementType)
        {
            Type typeSet = typeof(HashSet<>).MakeGenericType(elementType);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ISet<>))
            {
                return typeSet;
            }

            Type typeList = typeof(List<>).MakeGenericType(elementType);
            if (type.IsAssignableFrom(typeList))
            {
                return typeList;
            }

            throw new JsonException($"Cannot create a collection for {type.FullName}.");
        }

        private static object CreateInstance(Type type, string strPath)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new JsonException($"JSON object at {strPath}: {type.FullName} is abstract and the object names no concrete \"{TYPE_MEMBER}\".");
            }

            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException exError)
            {
                throw new JsonException($"JSON object at {strPath}: {type.FullName} has no parameterless constructor.", exError);
            }
        }

        #endregion

        #region Types

        internal static string TypeName(Type type)
        {
            return $"{type.FullName}, {type.Assembly.GetName().Name}";
        }

        /// <summary>The type that a "$type" text names: an assembly-qualified name, or a full name in any loaded assembly.</summary>
        internal static Type ResolveType(string strTypeName)
        {
            if (string.IsNullOrWhiteSpace(strTypeName))
            {
                return null;
            }

            return s_types.GetOrAdd(strTypeName.Trim(), strName =>
            {
                Type type = null;
                try
                {
                    type = Type.GetType(strName, false);
                }
                catch (Exception)
                {
                }

                if (type != null)
                {
                    return type;
                }

                string strFullName = strName;
                int iAssembly = FindAssemblySeparator(strName);
                if (iAssembly >= 0)
                {
                    strFullName = strName.Substring(0, iAssembly).Trim();
                }

                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(strFullName, false);
                    if (type != null)
                    {
                        return type;
                    }
                }

                return null;
            });
        }

        private static int FindAssemblySeparator(string strName)
        {
            int iDepth = 0;
            for (int i = 0; i < strName.Length; i++)
            {
                switch (strName[i])
                {
                    case '[':
                        iDepth++;
                        break;
                    case ']':
                        iDepth--;
                        break;
                    case ',':
                        if (iDepth == 0)
                        {
                            return i;
                        }

                        break;
                }
            }

            return -1;
        }

        private static PropertyInfo[] GetProperties(Type type)
        {
            return s_properties.GetOrAdd(type, typeKey => typeKey
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.GetGetMethod() != null && property.GetIndexParameters().Length == 0)
                .Where(property => !property.IsDefined(typeof(XmlIgnoreAttribute), true) && !property.IsDefined(typeof(System.Text.Json.Serialization.JsonIgnoreAttribute), true))
                .Where(property => SetterOf(property) != null || IsFillable(property.PropertyType))
                .GroupBy(property => property.Name)
                .Select(group => group.First())
                .ToArray());
        }

        /// <summary>The property's setter of any access (a private setter of a base class included).</summary>
        private static MethodInfo SetterOf(PropertyInfo property)
        {
            MethodInfo setter = property.GetSetMethod(true);
            if (setter == null && property.DeclaringType != property.ReflectedType)
            {
                setter = property.DeclaringType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.GetSetMethod(true);
            }

            return setter;
        }

        /// <summary>A get-only property of this type can be filled in place: a class other than string.</summary>
        private static bool IsFillable(Type type)
        {
            return !type.IsValueType && type != typeof(string) && !type.IsArray;
        }

        private static Type GetElementType(Type type)
        {
            if (type == typeof(string))
            {
                return null;
            }

            if (type.IsArray)
            {
                return type.GetElementType();
            }

            Type typeEnumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(test => test.IsGenericType && test.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (typeEnumerable != null)
            {
                return typeEnumerable.GetGenericArguments()[0];
            }

            return typeof(IEnumerable).IsAssignableFrom(type) ? typeof(object) : null;
        }

        private static KeyValuePair<Type, Type>? GetDictionaryTypes(Type type)
        {
            Type typeDictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>)
                ? type
                : type.GetInterfaces().FirstOrDefault(test => test.IsGenericType && test.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (typeDictionary != null)
            {
                Type[] types = typeDictionary.GetGenericArguments();
                return new KeyValuePair<Type, Type>(types[0], types[1]);
            }

            return typeof(IDictionary).IsAssignableFrom(type) ? new KeyValuePair<Type, Type>(typeof(object), typeof(object)) : (KeyValuePair<Type, Type>?)null;
        }

        #endregion
    }
}
