// Stands in for the SimpleJSON library: parses JSON text (on Newtonsoft.Json) into nodes that
// give their count, their members by key, their text, and an object's key/node pairs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        // The root node of the text; null for null or blank text. Malformed JSON throws.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
            {
                // Keep date-like and numeric strings exactly as written.
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                return JSONNode.Wrap(JToken.ReadFrom(reader));
            }
        }
    }

    public class JSONNode
    {
        protected readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        internal static JSONNode Wrap(JToken token)
        {
            if (token == null)
            {
                return null;
            }
            if (token is JObject)
            {
                return new JSONClass((JObject)token);
            }
            return new JSONNode(token);
        }

        // Members of an object, items of an array, 0 for a value.
        public int Count
        {
            get
            {
                if (token is JContainer)
                {
                    return ((JContainer)token).Count;
                }
                return 0;
            }
        }

        // The member with that key; null when this is not an object or has no such member.
        public JSONNode this[string key]
        {
            get
            {
                JObject obj = token as JObject;
                if (obj == null || key == null)
                {
                    return null;
                }
                JToken member;
                if (!obj.TryGetValue(key, out member))
                {
                    return null;
                }
                return Wrap(member);
            }
        }

        // This node as an object; null when it is not one.
        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        // The text of a value (a string as is, a number or bool in invariant form); null for a JSON
        // null; the JSON text for an object or array.
        public string Value
        {
            get
            {
                JValue value = token as JValue;
                if (value == null)
                {
                    return token.ToString(Formatting.None);
                }
                if (value.Type == JTokenType.Null || value.Type == JTokenType.Undefined)
                {
                    return null;
                }
                if (value.Type == JTokenType.Boolean)
                {
                    return (bool)value.Value ? "true" : "false";
                }
                return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            if (ReferenceEquals(node, null))
            {
                return null;
            }
            return node.Value;
        }

        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JSONClass(JObject obj)
            : base(obj)
        {
        }

        // The members in document order.
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JProperty property in ((JObject)token).Properties())
            {
                yield return new KeyValuePair<string, JSONNode>(property.Name, Wrap(property.Value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
