// Stand-in for the SimpleJSON library, on Newtonsoft.Json: parses JSON text into nodes that give
// their count, an object's key/node pairs and their text.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return new JSONNode(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly JToken _token;

        internal JSONNode(JToken token)
        {
            _token = token;
        }

        // Members of an object, items of an array, 0 for a value.
        public int Count
        {
            get { return _token is JContainer container ? container.Count : 0; }
        }

        public JSONNode AsObject
        {
            get { return _token is JObject ? this : null; }
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (KeyValuePair<string, JToken> member in (JObject)_token)
            {
                yield return new KeyValuePair<string, JSONNode>(member.Key, new JSONNode(member.Value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator string(JSONNode node)
        {
            if (node == null) return null;
            return node._token.Type == JTokenType.String ? (string)node._token : node._token.ToString(Formatting.None);
        }
    }
}
