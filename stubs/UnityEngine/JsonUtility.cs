// Stand-in for the Unity engine: JsonUtility, JSON with Unity's serialization rules (public or [SerializeField] fields only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // What gets written, as in Unity: instance fields that are public or [SerializeField] (not [NonSerialized],
    // not readonly) of primitive, string, enum (as its number), [Serializable] class/struct, UnityEngine.Object
    // (as {"instanceID":...}), or an array / List<> of those. Properties, dictionaries, interfaces, object,
    // and nested arrays are skipped. A null class field is written as an object holding its fields' defaults,
    // a null string as "", a null array or list as [].
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type type = obj.GetType();
            if (IsPrimitive(type) || type.IsEnum || IsList(type)) return "{}";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, type, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (IsPrimitive(type) || type.IsEnum || IsList(type))
                throw new ArgumentException("JSON must represent an object type.");
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON parse error: the root must be an object.");
                // Unlike Unity, which will not create MonoBehaviour or ScriptableObject types
                // through FromJson and throws an ArgumentException, this stub builds one through
                // New like any other class.
                return ReadObject(doc.RootElement, type, null, 0);
            }
        }

        // Sets the fields the JSON names on an existing object (also a MonoBehaviour or ScriptableObject); others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using (JsonDocument doc = JsonDocument.Parse(json))
                ReadObject(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite, 0);
        }

        // ---- which fields and types take part ----

        private static bool IsPrimitive(Type t) => t.IsPrimitive || t == typeof(string) || t == typeof(decimal);

        private static bool IsList(Type t) =>
            t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        private static bool IsUnityObject(Type t) => typeof(Object).IsAssignableFrom(t);

        private static bool IsSerializableValue(Type t)
        {
            if (IsPrimitive(t) || t.IsEnum || IsUnityObject(t)) return true;
            if (t.IsAbstract || t.IsInterface || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        private static bool IsSerializableField(Type t)
        {
            if (!IsList(t)) return IsSerializableValue(t);
            if (t.IsArray && t.GetArrayRank() != 1) return false;
            return !IsList(ElementType(t)) && IsSerializableValue(ElementType(t));
        }

        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // Base class fields first, stopping at the engine's own base classes (Object, MonoBehaviour, ...).
        private static List<FieldInfo> Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var list)) return list;
                list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType)
                     && !(IsUnityObject(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                    chain.Insert(0, t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (IsSerializableField(f.FieldType)) list.Add(f);
                    }
                s_Fields[type] = list;
                return list;
            }
        }

        // ---- writing ----

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, obj == null ? null : f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (IsList(type))
            {
                w.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) WriteValue(w, item, ElementType(type), depth);
                w.WriteEndArray();
            }
            else if (IsUnityObject(type))
            {
                w.WriteStartObject();
                // Always writes 0; Unity writes the referenced object's real instance ID here.
                w.WriteNumber("instanceID", 0);
                w.WriteEndObject();
            }
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value ?? 0));
            else if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type == typeof(char)) w.WriteNumberValue((char)value);
            else if (type == typeof(float)) WriteReal(w, (float)value, ((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) WriteReal(w, (double)value, ((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(decimal)) w.WriteNumberValue((decimal)value);
            else if (type == typeof(ulong)) w.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else WriteObject(w, value, type, depth);   // a null class: its fields' defaults
        }

        private static void WriteReal(Utf8JsonWriter w, double value, string text)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) w.WriteStringValue(text);
            else w.WriteRawValue(text);
        }

        // ---- reading ----

        private static object New(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static object ReadObject(JsonElement e, Type type, object target, int depth)
        {
            object obj = target ?? New(type);   // boxed for structs: fields are set on the box
            if (depth > MaxDepth) return obj;
            foreach (FieldInfo f in Fields(type))
                if (e.TryGetProperty(f.Name, out JsonElement v))
                    f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj), depth + 1));
            return obj;
        }

        private static object ReadValue(JsonElement e, Type type, object current, int depth)
        {
            if (IsList(type))
            {
                Type et = ElementType(type);
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, et, null, depth));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (IsUnityObject(type)) return null;   // instance IDs do not name live objects here
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, Number(e));
            if (type == typeof(char)) return (char)Number(e);
            if (IsPrimitive(type))
            {
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return type == typeof(long) || type == typeof(ulong) ? Convert.ChangeType(e.GetRawText(), type, CultureInfo.InvariantCulture)
                     : Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind != JsonValueKind.Object) return current;
            return ReadObject(e, type, type.IsValueType ? null : current, depth);
        }

        private static long Number(JsonElement e) => e.TryGetInt64(out long n) ? n : (long)e.GetDouble();
    }
}
