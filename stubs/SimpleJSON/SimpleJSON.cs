// Stand-in for the SimpleJSON library: only the members the game's files call. The parsing itself
// is done by System.Text.Json. As in SimpleJSON, a number or a boolean reads as its text ("1",
// "true"), a missing key or index gives no node, which converts to a null string.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions s_options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        public static JSONNode Parse(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text, s_options))
            {
                return JSONNode.Wrap(doc.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        readonly JsonElement m_element;

        internal JSONNode(JsonElement element)
        {
            m_element = element;
        }

        internal static JSONNode Wrap(JsonElement element)
        {
            return element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement value;
                if (m_element.ValueKind == JsonValueKind.Object && m_element.TryGetProperty(key, out value))
                {
                    return Wrap(value);
                }
                return null;
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (m_element.ValueKind == JsonValueKind.Array && index >= 0 && index < m_element.GetArrayLength())
                {
                    return Wrap(m_element[index]);
                }
                return null;
            }
        }

        public int Count
        {
            get { return m_element.ValueKind == JsonValueKind.Array ? m_element.GetArrayLength() : 0; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        //-- A string's own text; a number, true, false or null as written; an object or array gives "".
        string Value
        {
            get
            {
                switch (m_element.ValueKind)
                {
                    case JsonValueKind.String:
                        return m_element.GetString();
                    case JsonValueKind.Object:
                    case JsonValueKind.Array:
                        return "";
                    default:
                        return m_element.GetRawText();
                }
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node is null ? null : node.Value;
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element)
        {
        }
    }
}
