// Stand-in for the Unity engine (not Unity): a small JSON reader/writer for prefab data, PlayerPrefs
// and JsonUtility. Objects are Dictionary<string, object>, arrays List<object>, numbers double.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    internal static class Json
    {
        internal static object Parse(string text)
        {
            int i = 0;
            var v = Value(text, ref i);
            Space(text, ref i);
            if (i != text.Length) throw new FormatException("JSON: unexpected text at " + i);
            return v;
        }

        static void Space(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object Value(string s, ref int i)
        {
            Space(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++; Space(s, ref i);
                if (s[i] == '}') { i++; return d; }
                while (true)
                {
                    Space(s, ref i);
                    string key = Str(s, ref i);
                    Space(s, ref i);
                    if (s[i++] != ':') throw new FormatException("JSON: ':' expected at " + (i - 1));
                    d[key] = Value(s, ref i);
                    Space(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == '}') return d;
                    throw new FormatException("JSON: ',' or '}' expected at " + (i - 1));
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++; Space(s, ref i);
                if (s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Value(s, ref i));
                    Space(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == ']') return l;
                    throw new FormatException("JSON: ',' or ']' expected at " + (i - 1));
                }
            }
            if (c == '"') return Str(s, ref i);
            if (s.Substring(i).StartsWith("true")) { i += 4; return true; }
            if (s.Substring(i).StartsWith("false")) { i += 5; return false; }
            if (s.Substring(i).StartsWith("null")) { i += 4; return null; }
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            if (start == i) throw new FormatException("JSON: unexpected '" + c + "' at " + i);
            return double.Parse(s.Substring(start, i - start), CultureInfo.InvariantCulture);
        }

        static string Str(string s, ref int i)
        {
            if (s[i] != '"') throw new FormatException("JSON: string expected at " + i);
            var sb = new StringBuilder();
            i++;
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
            i++;
            return sb.ToString();
        }

        internal static string Write(object v)
        {
            var sb = new StringBuilder();
            Write(sb, v);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            if (v == null) sb.Append("null");
            else if (v is string s)
            {
                sb.Append('"');
                foreach (char c in s)
                    if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                    else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                sb.Append('"');
            }
            else if (v is bool b) sb.Append(b ? "true" : "false");
            else if (v is IDictionary<string, object> d)
            {
                sb.Append('{');
                bool first = true;
                foreach (var p in d) { if (!first) sb.Append(','); first = false; Write(sb, p.Key); sb.Append(':'); Write(sb, p.Value); }
                sb.Append('}');
            }
            else if (v is System.Collections.IEnumerable e)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in e) { if (!first) sb.Append(','); first = false; Write(sb, item); }
                sb.Append(']');
            }
            else sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Any type is created here, including ones derived from UnityEngine.Object, whereas
        /// Unity's FromJson throws for MonoBehaviour and ScriptableObject types.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            var obj = Activator.CreateInstance(typeof(T), true);
            Fill(obj, (Dictionary<string, object>)Json.Parse(json));
            return (T)obj;
        }

        // Unlike prefab data, keys with no field are skipped, as Unity's JsonUtility does.
        static void Fill(object target, Dictionary<string, object> json)
        {
            foreach (var f in Serialization.Fields(target.GetType()))
            {
                object v;
                if (!json.TryGetValue(f.Name, out v) || v == null) continue;
                if (v is Dictionary<string, object> nested && !f.FieldType.IsPrimitive)
                {
                    var child = Activator.CreateInstance(f.FieldType, true);
                    Fill(child, nested);
                    f.SetValue(target, child);
                }
                else if (v is List<object> items && f.FieldType.IsGenericType)
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                    var et = f.FieldType.GetGenericArguments()[0];
                    foreach (var item in items)
                    {
                        if (item is Dictionary<string, object> d) { var child = Activator.CreateInstance(et, true); Fill(child, d); list.Add(child); }
                        else list.Add(Convert.ChangeType(item, et, CultureInfo.InvariantCulture));
                    }
                    f.SetValue(target, list);
                }
                else f.SetValue(target, Serialization.FromJson(v, f.FieldType, p => null));
            }
        }
    }
}
