// Stand-in for the Unity engine (not Unity): which fields are serialized (public or [SerializeField],
// of a serializable type), how Instantiate copies them and how prefab data sets them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            if (fieldCache.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            fieldCache[type] = list;
            return list;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            string unityName = "m_" + char.ToUpperInvariant(name[0]) + name.Substring(1);
            foreach (var f in Fields(type))
                if (f.Name == name) return f;
            foreach (var f in Fields(type))
                if (f.Name == unityName) return f;
            return null;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Clone(f.GetValue(src), map, depth));
        }

        static object Clone(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object)
            {
                object mapped;
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            if (depth > 10) return null;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(Clone(item, map, depth + 1));
                return copy;
            }
            // A struct is returned as the same boxed value, so an array, list or class inside it
            // stays shared between the original and the copy. Unity's Instantiate copies
            // serialized struct contents in full.
            if (v.GetType().IsValueType) return v;
            var obj = New(v.GetType());
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        /// <summary>Sets fields of target from a JSON object; fields named there must exist.</summary>
        internal static void SetFields(object target, Dictionary<string, object> json, Func<string, GameObject> resolve)
        {
            foreach (var pair in json)
            {
                if (pair.Key == "type") continue;
                var f = FindField(target.GetType(), pair.Key);
                if (f == null) throw new FormatException(target.GetType().Name + " has no serialized field '" + pair.Key + "'");
                f.SetValue(target, FromJson(pair.Value, f.FieldType, resolve));
            }
        }

        internal static object FromJson(object json, Type t, Func<string, GameObject> resolve)
        {
            if (json == null) return null;
            if (t == typeof(GameObject)) return resolve((string)json);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var go = resolve((string)json);
                var c = go == null ? null : go.GetComponent(t);
                if (c == null) throw new FormatException("no " + t.Name + " at '" + json + "'");
                return c;
            }
            if (t == typeof(Sprite)) return Sprite.Placeholder((string)json);
            if (t == typeof(AudioClip)) return AudioClip.Placeholder((string)json);
            if (t == typeof(string)) return json.ToString();
            if (t.IsEnum) return json is string s ? Enum.Parse(t, s) : Enum.ToObject(t, Convert.ToInt32(json));
            if (t.IsPrimitive) return Convert.ChangeType(json, t, CultureInfo.InvariantCulture);
            var items = json as List<object>;
            if (t == typeof(Vector2)) return new Vector2(F(items[0]), F(items[1]));
            if (t == typeof(Vector3)) return new Vector3(F(items[0]), F(items[1]), items.Count > 2 ? F(items[2]) : 0);
            if (t == typeof(Rect)) return new Rect(F(items[0]), F(items[1]), F(items[2]), F(items[3]));
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(FromJson(items[i], t.GetElementType(), resolve), i);
                return a;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                var e = (Events.UnityEventBase)New(t);
                foreach (var call in items)
                    e.calls.Add((Events.PersistentCall)FromJson(call, typeof(Events.PersistentCall), resolve));
                return e;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var item in items) l.Add(FromJson(item, et, resolve));
                return l;
            }
            var obj = New(t);
            SetFields(obj, (Dictionary<string, object>)json, resolve);
            return obj;
        }

        static float F(object o) { return Convert.ToSingle(o, CultureInfo.InvariantCulture); }
    }
}
