// Stand-in for Unity's UnityEngine.JsonUtility: the fields of the engine's serializer rule (nested classes need [Serializable]), arrays and List<T>; System.Text.Json reads the text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        /// <summary>
        /// Only the compact form exists here. Unity also offers ToJson(obj, prettyPrint) for
        /// indented output.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            var obj = Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                Fill(objectToOverwrite, doc.RootElement, 0);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                chain.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            return chain.SelectMany(t => t.GetFields(flags)).Where(SerializerRule.Serialized);
        }

        static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface) throw new ArgumentException("Cannot create an instance of " + type.Name);
            return SerializerRule.New(type);
        }

        static void Fill(object obj, JsonElement element, int depth)
        {
            foreach (var field in Fields(obj.GetType()))
                if (element.TryGetProperty(field.Name, out var value))
                    field.SetValue(obj, Read(value, field.FieldType, field.GetValue(obj), depth + 1));
        }

        static object Read(JsonElement e, Type type, object existing, int depth)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Null:
                    return type.IsValueType ? existing : null;
                case JsonValueKind.String when type == typeof(string):
                    return e.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return type == typeof(bool) ? e.GetBoolean() : existing;
                case JsonValueKind.Number when type.IsEnum:
                    return Enum.ToObject(type, e.TryGetInt64(out var n) ? n : (long)e.GetDouble());
                case JsonValueKind.String when type.IsEnum:
                    return Enum.TryParse(type, e.GetString(), out var parsed) ? parsed : existing;
                case JsonValueKind.Number when type.IsPrimitive && type != typeof(bool):
                    if (type == typeof(float) || type == typeof(double)) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
                    if (type == typeof(ulong) && e.TryGetUInt64(out var u)) return u;
                    return Convert.ChangeType(e.TryGetInt64(out var l) ? l : (long)e.GetDouble(), type, CultureInfo.InvariantCulture);
                case JsonValueKind.Array when type.IsArray:
                {
                    var items = e.EnumerateArray().Select(x => Read(x, type.GetElementType(), null, depth + 1)).ToList();
                    var array = Array.CreateInstance(type.GetElementType(), items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                case JsonValueKind.Array when SerializerRule.IsList(type):
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var x in e.EnumerateArray()) list.Add(Read(x, type.GetGenericArguments()[0], null, depth + 1));
                    return list;
                }
                case JsonValueKind.Object when depth <= MaxDepth && (SerializerRule.SerializableClass(type) || type.IsValueType && !type.IsPrimitive && !type.IsEnum):
                {
                    var obj = existing ?? Create(type);
                    Fill(obj, e, depth);
                    return obj;
                }
                default:
                    return type == typeof(string) ? e.GetRawText() : existing ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
        }

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var field in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, field.Name);
                sb.Append(':');
                WriteValue(sb, field.GetValue(obj), field.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type, int depth)
        {
            if (type == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(float)) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(char)) sb.Append((int)(char)value);
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (type.IsArray || SerializerRule.IsList(type))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                foreach (var item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteValue(sb, item, element, depth + 1);
                }
                sb.Append(']');
            }
            else if (depth > MaxDepth) sb.Append("{}");
            else WriteObject(sb, value ?? Create(type), depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
