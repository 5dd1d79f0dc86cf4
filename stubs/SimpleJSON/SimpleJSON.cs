// Replacement for the SimpleJSON plug-in, written from its callers in src/: JSON.Parse and the node
// types JSONNode, JSONClass (an object), JSONArray and JSONData (a value). Every value is kept and
// written as a quoted string; a JSON null reads as the text null. Reading a missing key of an object
// gives a node that adds the key once it is assigned.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }

        public virtual JSONNode this[int index] { get { return null; } set { } }

        public virtual string Value { get { return string.Empty; } set { } }

        public virtual int Count { get { return 0; } }

        public int AsInt
        {
            get
            {
                int value;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        internal static string Quote(string text)
        {
            var builder = new StringBuilder("\"");
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else builder.Append(c);
                        break;
                }
            }
            return builder.Append('"').ToString();
        }
    }

    public class JSONData : JSONNode
    {
        private string _value;

        public JSONData(string value)
        {
            _value = value;
        }

        public override string Value { get { return _value; } set { _value = value; } }

        public override string ToString()
        {
            return Quote(_value ?? string.Empty);
        }
    }

    public class JSONClass : JSONNode, IEnumerable
    {
        private readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        public void Add(string key, JSONNode item)
        {
            _items.RemoveAll(pair => pair.Key == key);
            _items.Add(new KeyValuePair<string, JSONNode>(key, item));
        }

        public override JSONNode this[string key]
        {
            get
            {
                var found = _items.FirstOrDefault(pair => pair.Key == key);
                return found.Key != null ? found.Value : new JSONLazyCreator(this, key);
            }
            set { Add(key, value); }
        }

        public override int Count { get { return _items.Count; } }

        public IEnumerator GetEnumerator()
        {
            // Enumerating an object gives only its values here, whereas SimpleJSON's JSONClass
            // enumerates key and value pairs.
            return _items.Select(pair => pair.Value).GetEnumerator();
        }

        public override string ToString()
        {
            return "{" + string.Join(",", _items.Select(pair => Quote(pair.Key) + ":" + pair.Value.ToString())) + "}";
        }
    }

    public class JSONArray : JSONNode, IEnumerable
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public void Add(JSONNode item)
        {
            _items.Add(item);
        }

        /// <summary>Null past the end.</summary>
        public override JSONNode this[int index]
        {
            // This stub gives null for an index out of range. SimpleJSON instead returns a
            // lazy-creator node, which compares equal to null.
            get { return index >= 0 && index < _items.Count ? _items[index] : null; }
            // An index at or past the end throws here, whereas SimpleJSON's setter appends the
            // item.
            set { _items[index] = value; }
        }

        public override int Count { get { return _items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override string ToString()
        {
            return "[" + string.Join(",", _items) + "]";
        }
    }

    /// <summary>A missing key of an object: it reads as nothing, and adds itself when assigned.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// This stub gives JSONNode no == operator, so a missing key tested with node == null gives
        /// false. SimpleJSON makes a lazy-creator node compare equal to null.
        /// </summary>
        private readonly JSONClass _owner;
        private readonly string _key;

        public JSONLazyCreator(JSONClass owner, string key)
        {
            _owner = owner;
            _key = key;
        }

        public override string Value
        {
            get { return null; }
            set { _owner.Add(_key, new JSONData(value)); }
        }

        public override string ToString()
        {
            return "null";
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int position = 0;
            return ParseValue(text, ref position);
        }

        private static JSONNode ParseValue(string text, ref int i)
        {
            SkipSpace(text, ref i);
            if (i >= text.Length) return null;
            switch (text[i])
            {
                case '{':
                    var obj = new JSONClass();
                    i++;
                    while (Next(text, ref i) != '}')
                    {
                        if (text[i] == ',') { i++; continue; }
                        var key = ParseString(text, ref i);
                        Next(text, ref i);
                        i++; // ':'
                        obj.Add(key, ParseValue(text, ref i));
                    }
                    i++;
                    return obj;
                case '[':
                    var array = new JSONArray();
                    i++;
                    while (Next(text, ref i) != ']')
                    {
                        if (text[i] == ',') { i++; continue; }
                        array.Add(ParseValue(text, ref i));
                    }
                    i++;
                    return array;
                case '"':
                    return new JSONData(ParseString(text, ref i));
                default:
                    // A number, true, false or null, kept as its text.
                    int start = i;
                    while (i < text.Length && ",}] \t\r\n".IndexOf(text[i]) < 0) i++;
                    return new JSONData(text.Substring(start, i - start));
            }
        }

        private static char Next(string text, ref int i)
        {
            SkipSpace(text, ref i);
            if (i >= text.Length) throw new System.FormatException("Unexpected end of JSON");
            return text[i];
        }

        private static void SkipSpace(string text, ref int i)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
        }

        private static string ParseString(string text, ref int i)
        {
            var builder = new StringBuilder();
            i++; // opening quote
            while (text[i] != '"')
            {
                var c = text[i++];
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                c = text[i++];
                switch (c)
                {
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'u':
                        builder.Append((char)int.Parse(text.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    default: builder.Append(c); break;
                }
            }
            i++;
            return builder.ToString();
        }
    }
}
