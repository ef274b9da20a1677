// Stand-in for BestHTTP.JSON.LitJson.JsonData: one JSON value (object, array, string, number or boolean; a JSON null is a null JsonData).
using System;
using System.Collections;
using System.Collections.Generic;

namespace BestHTTP.JSON.LitJson
{
    public class JsonData : IEnumerable
    {
        // string, int, long, double, bool, List<JsonData> or OrderedDictionary<string, JsonData>.
        internal readonly object Value;

        internal JsonData(object value) { Value = value; }

        List<JsonData> List => Value as List<JsonData> ?? throw new InvalidOperationException("JsonData is not an array");
        OrderedDictionary<string, JsonData> Object => Value as OrderedDictionary<string, JsonData> ?? throw new InvalidOperationException("JsonData is not an object");

        public bool IsArray => Value is List<JsonData>;

        /// <summary>Elements of an array, members of an object.</summary>
        public int Count => IsArray ? List.Count : Object.Count;

        public JsonData this[int index] => IsArray ? List[index] : Object.GetAt(index).Value;

        /// <summary>An array gives its elements, an object its values.</summary>
        public IEnumerator GetEnumerator() => IsArray ? List.GetEnumerator() : ((IEnumerable)Object.Values).GetEnumerator();

        public string ToJson() => JsonMapper.ToJson(this);
        public override string ToString() => Value is string s ? s : ToJson();

        // Casts give the value the JSON text holds (an integer is held as int, or as long when it is larger); a cast
        // that does not fit what is held fails as a cast does.
        public static explicit operator int(JsonData d) => d?.Value is int i ? i : throw Mismatch(d, "int");

        public static explicit operator bool(JsonData d) => d?.Value is bool b ? b : throw Mismatch(d, "bool");

        public static explicit operator string(JsonData d) => d == null ? null : d.Value as string ?? throw Mismatch(d, "string");

        static InvalidCastException Mismatch(JsonData d, string type) =>
            new InvalidCastException($"JsonData {(d == null ? "null" : d.ToJson())} doesn't hold {type}");
    }
}
