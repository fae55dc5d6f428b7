// Stand-in for the Chilkat .NET component (commercial, not served by any package registry).
// It has only the members POPcon calls and hands the real work to MailKit/MimeKit and System.Net.
//
// JsonObject: a JSON object read with Newtonsoft.Json. Names may be dotted paths ("a.b").
using Newtonsoft.Json.Linq;

namespace Chilkat
{
    public class JsonObject
    {
        JObject root = new JObject();

        public bool Load(string json)
        {
            try
            {
                root = JObject.Parse(json ?? "");
                return true;
            }
            catch
            {
                root = new JObject();
                return false;
            }
        }

        /// <summary>The member as a string, null when it is missing.</summary>
        public string StringOf(string name)
        {
            JToken token = root.SelectToken(name ?? "");
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        /// <summary>The member as an integer, 0 when it is missing or not a number.</summary>
        public int IntOf(string name)
        {
            JToken token = root.SelectToken(name ?? "");
            int value;
            if (token != null && int.TryParse(token.ToString(), out value))
                return value;
            return 0;
        }
    }
}
