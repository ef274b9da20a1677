// Stand-in for UnityEngine.JsonUtility with Unity's serializer rules: public or [SerializeField] instance fields whose type is
// a primitive, string, enum, [Serializable] class or struct, or an array/List of those; no properties, dictionaries, nested collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// ToJson and FromJson share Fields, which lists kept fields from the topmost base class down,
    /// and Serializable, which allows an array or List only one level deep, so a field holding
    /// nested collections is skipped. FromJson parses with Newtonsoft into a JObject, makes the
    /// target through StubHost.Views.New and sets only the fields whose names appear. When it fills
    /// a nested object it reuses the field's existing object, and array elements start from their
    /// type's default. On writing, an object nested more than ten fields deep comes out as {}, and
    /// a null array or List comes out as [].
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;   // Unity's limit for nested classes

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || ElementType(t) != null) return "{}";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw)) WriteObject(w, obj, 0);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            JToken token;
            try { token = JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(token is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            object obj = StubHost.Views.New(type);
            Populate(obj, o);
            return obj;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && b != typeof(object); b = b.BaseType) chain.Insert(0, b);
            return chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true));
        }

        static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum) return true;
            var e = ElementType(t);
            if (e != null) return allowCollection && Serializable(e, false);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;   // DateTime, Dictionary, Nullable... are not Unity-serializable
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static void WriteObject(JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(o), depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(JsonWriter w, Type t, object v, int depth)
        {
            var e = ElementType(t);
            if (t == typeof(string)) w.WriteValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteValue((bool)v);
            else if (t == typeof(float)) w.WriteValue((float)v);
            else if (t == typeof(double)) w.WriteValue((double)v);
            else if (t == typeof(ulong)) w.WriteValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IEnumerable)v) WriteValue(w, e, x, depth);
                w.WriteEndArray();
            }
            else if (depth > MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, v ?? StubHost.Views.New(t), depth);   // a null class is written with its defaults, as Unity does
        }

        static void Populate(object obj, JObject j)
        {
            foreach (var f in Fields(obj.GetType()))
                if (j.TryGetValue(f.Name, out var v)) f.SetValue(obj, Read(f.FieldType, v, f.GetValue(obj)));
        }

        /// <summary>The value of a JSON token for a field of type t; null or a token of the wrong kind leaves the field as it was.</summary>
        static object Read(Type t, JToken v, object current)
        {
            var e = ElementType(t);
            try
            {
                switch (v.Type)
                {
                    case JTokenType.Null: return current;
                    case JTokenType.Object:
                        if (e != null || t.IsPrimitive || t.IsEnum || t == typeof(string)) return current;
                        object inst = current ?? StubHost.Views.New(t);
                        Populate(inst, (JObject)v);
                        return inst;
                    case JTokenType.Array:
                        if (e == null) return current;
                        var items = ((JArray)v).Select(x => Read(e, x, e.IsValueType ? Activator.CreateInstance(e) : null)).ToList();
                        if (t.IsArray)
                        {
                            var a = Array.CreateInstance(e, items.Count);
                            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                            return a;
                        }
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var x in items) list.Add(x);
                        return list;
                    default:
                        object raw = ((JValue)v).Value;
                        if (t == typeof(string)) return v.Type == JTokenType.String ? (string)raw : v.ToString(Formatting.None);
                        if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
                        if (t.IsPrimitive) return Convert.ChangeType(raw, t, CultureInfo.InvariantCulture);
                        return current;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return current; }
        }
    }
}
