// Stand-in for the Prime31 plugin: SimpleJson, the JSON decoder (text to plain objects, and text to typed objects through the current serializer strategy). Written for this project from how the game's scripts call it.
//
// Plain-object representation produced by decode(string):
//   JSON object -> Dictionary<string, object> (keys in document order; a repeated key keeps the last value)
//   JSON array  -> List<object>
//   string      -> string (ISO-looking dates stay strings)
//   integer     -> long (an integer outside the range of long becomes double)
//   other number-> double
//   true/false  -> bool
//   null        -> null
// Parsing is done by Newtonsoft.Json's JsonTextReader; comments are skipped.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Prime31
{
    public static class SimpleJson
    {
        private static PocoJsonSerializerStrategy _currentJsonSerializerStrategy;

        /// <summary>
        /// The strategy decode&lt;T&gt; hands every value to. Never null: setting null restores the default
        /// PocoJsonSerializerStrategy.
        /// </summary>
        public static PocoJsonSerializerStrategy currentJsonSerializerStrategy
        {
            get
            {
                if (_currentJsonSerializerStrategy == null)
                    _currentJsonSerializerStrategy = PocoJsonSerializerStrategy.Instance;
                return _currentJsonSerializerStrategy;
            }
            set { _currentJsonSerializerStrategy = value; }
        }

        /// <summary>
        /// Parses JSON text into plain objects (see the table at the top of this file).
        /// Throws JsonReaderException on malformed or empty text, ArgumentNullException on null.
        /// </summary>
        public static object decode(string json)
        {
            if (json == null)
                throw new ArgumentNullException("json");

            using (var stringReader = new StringReader(json))
            using (var reader = new JsonTextReader(stringReader))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                reader.SupportMultipleContent = false;

                if (!ReadSkippingComments(reader))
                    throw new JsonReaderException("JSON text is empty.");

                object result = ReadValue(reader);

                if (ReadSkippingComments(reader))
                    throw new JsonReaderException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected content after the JSON value at line {0}, position {1}.",
                        reader.LineNumber, reader.LinePosition));

                return result;
            }
        }

        /// <summary>
        /// Parses JSON text and turns it into a T through currentJsonSerializerStrategy.deserializeObject.
        /// With a rootElement, the text must be a JSON object and only the value under that key (matched
        /// exactly) is converted; when the text is not an object or has no such key, default(T) is returned.
        /// A JSON null gives default(T).
        /// </summary>
        public static T decode<T>(string json, string rootElement = null)
        {
            object value = decode(json);

            if (rootElement != null)
            {
                var obj = value as IDictionary<string, object>;
                if (obj == null)
                    return default(T);
                object inner;
                if (!obj.TryGetValue(rootElement, out inner))
                    return default(T);
                value = inner;
            }

            object converted = currentJsonSerializerStrategy.deserializeObject(value, typeof(T));
            if (converted == null)
                return default(T);
            return (T)converted;
        }

        private static bool ReadSkippingComments(JsonTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                    return true;
            }
            return false;
        }

        // Reads the value whose first token the reader is on; leaves the reader on the value's last token.
        private static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    return ReadObject(reader);
                case JsonToken.StartArray:
                    return ReadArray(reader);
                case JsonToken.String:
                    return (string)reader.Value;
                case JsonToken.Integer:
                    return ToInteger(reader.Value);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    throw new JsonReaderException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected JSON token {0} at line {1}, position {2}.",
                        reader.TokenType, reader.LineNumber, reader.LinePosition));
            }
        }

        private static object ToInteger(object readerValue)
        {
            if (readerValue is long)
                return readerValue;
            if (readerValue is int)
                return (long)(int)readerValue;
            // Newtonsoft hands integers too large for long over as BigInteger.
            if (readerValue is System.Numerics.BigInteger)
                return (double)(System.Numerics.BigInteger)readerValue;
            return Convert.ToInt64(readerValue, CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, object> ReadObject(JsonTextReader reader)
        {
            var result = new Dictionary<string, object>();
            while (true)
            {
                if (!ReadSkippingComments(reader))
                    throw new JsonReaderException("Unexpected end of JSON text inside an object.");
                if (reader.TokenType == JsonToken.EndObject)
                    return result;
                if (reader.TokenType != JsonToken.PropertyName)
                    throw new JsonReaderException(string.Format(CultureInfo.InvariantCulture,
                        "Expected a property name at line {0}, position {1}.", reader.LineNumber, reader.LinePosition));

                string name = (string)reader.Value;
                if (!ReadSkippingComments(reader))
                    throw new JsonReaderException("Unexpected end of JSON text after a property name.");
                result[name] = ReadValue(reader);
            }
        }

        private static List<object> ReadArray(JsonTextReader reader)
        {
            var result = new List<object>();
            while (true)
            {
                if (!ReadSkippingComments(reader))
                    throw new JsonReaderException("Unexpected end of JSON text inside an array.");
                if (reader.TokenType == JsonToken.EndArray)
                    return result;
                result.Add(ReadValue(reader));
            }
        }
    }
}
