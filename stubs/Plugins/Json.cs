// Stand-in for the Boomlagoon JSON plug-in (Boomlagoon.JSON), handing on to Newtonsoft.Json: an object
// parsed from text, read by key as a boolean, a string or an array of values.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        private readonly JObject json;

        private JSONObject(JObject json)
        {
            this.json = json;
        }

        /// <summary>The object the text holds, or null (with an error printed) when it holds no JSON object.</summary>
        public static JSONObject Parse(string text)
        {
            try
            {
                JObject parsed = JsonConvert.DeserializeObject<JObject>(text ?? "", new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                if (parsed != null) return new JSONObject(parsed);
            }
            catch (JsonException e)
            {
                Debug.LogError("JSONObject: " + e.Message);
                return null;
            }
            Debug.LogError("JSONObject: no JSON object in the text");
            return null;
        }

        /// <summary>The boolean under the key; false when it is missing or not a boolean.</summary>
        public bool GetBoolean(string key)
        {
            JToken token = json[key];
            return token != null && token.Type == JTokenType.Boolean && (bool)token;
        }

        /// <summary>The string under the key; null when it is missing or not a string.</summary>
        public string GetString(string key)
        {
            JToken token = json[key];
            return token != null && token.Type == JTokenType.String ? (string)token : null;
        }

        /// <summary>The array under the key; null when it is missing or not an array.</summary>
        public JSONArray GetArray(string key)
        {
            JArray array = json[key] as JArray;
            return array == null ? null : new JSONArray(array);
        }

        internal static JSONObject Wrap(JObject json)
        {
            return json == null ? null : new JSONObject(json);
        }
    }

    public class JSONArray
    {
        private readonly JArray array;

        internal JSONArray(JArray array)
        {
            this.array = array;
        }

        public JSONValue this[int index]
        {
            get { return new JSONValue(array[index]); }
        }
    }

    public class JSONValue
    {
        private readonly JToken token;

        internal JSONValue(JToken token)
        {
            this.token = token;
        }

        /// <summary>The value as an object; null when it is not one.</summary>
        public JSONObject Obj
        {
            get { return JSONObject.Wrap(token as JObject); }
        }
    }
}
