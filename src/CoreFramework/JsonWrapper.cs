/*
 * Converts JSON text to trees of plain values and back, and adds extension methods for reading
 * values out of those trees. Parse walks a JsonDocument through ToObject, which rebuilds objects
 * and arrays recursively. The As helpers then convert leaf values with the invariant culture. The
 * GetValue helpers look up keys, each treating a missing key differently.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

using UnityEngine;

namespace CoreFramework.Json {
    /// <summary>
    /// Reads and writes JSON as plain objects: JsonDictionary for objects, List&lt;object&gt; for
    /// arrays, long or double for numbers, string, bool and null.
    /// </summary>
    public static class JsonWrapper {
        public static object Parse(string json) {
            // Comments in the text are skipped and trailing commas accepted; the document is
            // disposed once ToObject has copied everything out, so no JsonElement is kept.
            using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })) {
                return ToObject(document.RootElement);
            }
        }

        public static string Serialize(object data) {
            // Serializing through object uses the runtime type, so a JsonDictionary and nested
            // lists are written back as JSON objects and arrays.
            return JsonSerializer.Serialize(data);
        }

        /// <summary>
        /// Parses a file under the persistent data path, decrypting it first when it was saved
        /// encrypted.
        /// </summary>
        public static Dictionary<string, object> ParseJsonFile(string relativePath, bool encrypted) {
            // When the root is not an object, for example a top-level array, AsDictionary turns it
            // into null rather than throwing.
            string text = FileSystem.ReadText(relativePath, FileSystem.Location.Persistent, encrypted);
            return Parse(text).AsDictionary();
        }

        public static object ParseJsonFromTextAsset(TextAsset textAsset) {
            return Parse(textAsset.text);
        }

        public static Dictionary<string, object> AsDictionary(this object data) {
            // A JsonDictionary passes this test because it derives from Dictionary<string,
            // object>; any other value, null included, gives null.
            return data as Dictionary<string, object>;
        }

        public static List<object> AsList(this object data) {
            return data as List<object>;
        }

        public static int AsInt(this object data) {
            // The value can be the long or double that Parse produces; a double is rounded to
            // even, so 2.5 gives 2, values beyond int range throw, and null gives 0.
            return Convert.ToInt32(data, CultureInfo.InvariantCulture);
        }

        public static float AsFloat(this object data) {
            return Convert.ToSingle(data, CultureInfo.InvariantCulture);
        }

        public static bool AsBool(this object data) {
            return Convert.ToBoolean(data, CultureInfo.InvariantCulture);
        }

        public static string AsString(this object data) {
            // Null stays null; other values are formatted, so a long 5 gives "5" and true gives
            // "True".
            return data == null ? null : Convert.ToString(data, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes the enum itself, its number, or its name.
        /// </summary>
        public static T AsEnum<T>(this object data) where T : struct, Enum {
            if (data is T) {
                return (T)data;
            }
            if (data is string) {
                // Names are matched case-sensitively, and an unknown name throws.
                return (T)Enum.Parse(typeof(T), (string)data);
            }
            // A parsed long 3 becomes the enum value 3, even when no member has that value.
            return (T)Enum.ToObject(typeof(T), data.AsInt());
        }

        public static object GetValue(this Dictionary<string, object> dictionary, string key) {
            // A missing key throws KeyNotFoundException without logging, unlike GetValueOrAssert.
            return dictionary[key];
        }

        public static object GetValueOrAssert(this Dictionary<string, object> dictionary, string key) {
            object value;
            if (!dictionary.TryGetValue(key, out value)) {
                // The error is logged before the throw, so the missing key reaches the console as
                // well as the caller.
                Debug.LogErrorFormat("Missing required key '{0}'", key);
                throw new KeyNotFoundException(key);
            }
            return value;
        }

        public static object GetValueOrDefault(this Dictionary<string, object> dictionary, string key, object defaultValue) {
            object value;
            // A key that is present with a JSON null value returns null, not defaultValue.
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        static object ToObject(JsonElement element) {
            switch (element.ValueKind) {
                case JsonValueKind.Object:
                    JsonDictionary dictionary = new JsonDictionary();
                    foreach (JsonProperty property in element.EnumerateObject()) {
                        dictionary[property.Name] = ToObject(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray()) {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.Number:
                    long integer;
                    // Integers that fit in 64 bits come back as long; 1.5 or 2.0 fail this test
                    // and become double.
                    if (element.TryGetInt64(out integer)) {
                        return integer;
                    }
                    return element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    // JSON null lands here and becomes null.
                    return null;
            }
        }
    }
}
