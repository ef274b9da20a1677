// Stand-in for BestHTTP.JSON.LitJson.JsonMapper: JSON text to and from values, handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace BestHTTP.JSON.LitJson
{
    public static class JsonMapper
    {
        static readonly JsonSerializerSettings WriteSettings = new JsonSerializerSettings { Converters = { new JsonDataConverter() } };

        /// <summary>Any value (anonymous object, array, list, dictionary, JsonData) as JSON text.</summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, WriteSettings);

        /// <summary>Reads JSON text into a JsonData tree; numbers stay as written (int, else long, else double), strings stay strings.</summary>
        public static JsonData ToObject(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
            if (!reader.Read()) throw new JsonException("empty JSON text");
            var data = Read(reader);
            if (reader.Read()) throw new JsonException("text after the JSON value");
            return data;
        }

        static JsonData Read(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartArray:
                    var list = new List<JsonData>();
                    while (Next(reader) != JsonToken.EndArray) list.Add(Read(reader));
                    return new JsonData(list);
                case JsonToken.StartObject:
                    var obj = new OrderedDictionary<string, JsonData>();
                    while (Next(reader) != JsonToken.EndObject)
                    {
                        string key = (string)reader.Value;
                        Next(reader);
                        obj[key] = Read(reader);
                    }
                    return new JsonData(obj);
                case JsonToken.Integer:
                    return reader.Value switch
                    {
                        long l when l >= int.MinValue && l <= int.MaxValue => new JsonData((int)l),
                        long l => new JsonData(l),
                        BigInteger b => new JsonData((double)b),
                        var v => new JsonData(Convert.ToInt64(v)),
                    };
                case JsonToken.Float: return new JsonData((double)reader.Value);
                case JsonToken.String: return new JsonData((string)reader.Value);
                case JsonToken.Boolean: return new JsonData((bool)reader.Value);
                case JsonToken.Null: return null;
                default: throw new JsonException($"unexpected {reader.TokenType} in JSON text");
            }
        }

        static JsonToken Next(JsonReader reader)
        {
            if (!reader.Read()) throw new JsonException("JSON text ends early");
            return reader.TokenType;
        }

        /// <summary>Writes a JsonData tree back as it was read.</summary>
        sealed class JsonDataConverter : JsonConverter<JsonData>
        {
            public override bool CanRead => false;

            public override JsonData ReadJson(JsonReader reader, Type objectType, JsonData existingValue, bool hasExistingValue, JsonSerializer serializer) =>
                throw new NotSupportedException();

            public override void WriteJson(JsonWriter writer, JsonData value, JsonSerializer serializer)
            {
                switch (value?.Value)
                {
                    case List<JsonData> list:
                        writer.WriteStartArray();
                        foreach (var item in list) WriteJson(writer, item, serializer);
                        writer.WriteEndArray();
                        break;
                    case OrderedDictionary<string, JsonData> obj:
                        writer.WriteStartObject();
                        foreach (var pair in obj) { writer.WritePropertyName(pair.Key); WriteJson(writer, pair.Value, serializer); }
                        writer.WriteEndObject();
                        break;
                    default:
                        writer.WriteValue(value?.Value);
                        break;
                }
            }
        }
    }
}
