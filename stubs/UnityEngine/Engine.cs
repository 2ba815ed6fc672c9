// Stand-in for the Unity engine (not Unity): lifecycle, frame loop, coroutines, Invoke, Destroy,
// Instantiate and scenes. Everything runs on the thread that calls EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static int frameCount;
        internal static float time, deltaTime, unscaledTime, unscaledDeltaTime, timeScale = 1f;
        internal static int mouseUpFrame = -1;
        internal static readonly List<string> errors = new List<string>();

        internal sealed class Pending
        {
            public readonly MonoBehaviour owner; public readonly string method; public readonly float due;
            public Pending(MonoBehaviour owner, string method, float due) { this.owner = owner; this.method = method; this.due = due; }
        }

        internal static IEnumerable<GameObject> AllInScene()
        {
            foreach (var r in roots.ToArray())
                foreach (var go in Walk(r, false)) yield return go;
        }

        /// <summary>Depth first over a hierarchy; with activeOnly the inactive branches are skipped.</summary>
        internal static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (go.destroyed || (activeOnly && !go.active)) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                foreach (var d in Walk(c.go, activeOnly)) yield return d;
        }

        // ---- messages ----
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsAbstract) { found = m; break; }
            methodCache[key] = found;
            return found;
        }

        internal static void Message(Component target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m != null) Call(() => m.Invoke(target, args));
        }

        /// <summary>Runs script code; an exception is logged and the engine goes on, as Unity does.</summary>
        internal static void Call(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                errors.Add(e.ToString());
                Console.Error.WriteLine("exception: " + e);
            }
        }

        /// <summary>
        /// When no component has the method, nothing happens here, while Unity's SendMessage by
        /// default logs an error that the message had no receiver.
        /// </summary>
        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour)
                {
                    var m = FindMethod(c.GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(c.GetType(), methodName, 0);
                    if (m != null) Call(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }));
                }
        }

        // ---- activation ----
        static void Activate(GameObject go)
        {
            foreach (var g in Walk(go, true))
                foreach (var c in g.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b == null || b.destroyed || !g.activeInHierarchy) continue;
                    if (!b.awoken) { b.awoken = true; Message(b, "Awake"); }
                    if (b.EnabledFlag && !b.enabledCalled && !b.destroyed && g.activeInHierarchy) { b.enabledCalled = true; Message(b, "OnEnable"); }
                }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var g in Walk(go, false))
                foreach (var c in g.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b == null) continue;
                    coroutines.RemoveAll(co => { if (co.owner == b) co.done = true; return co.owner == b; });
                    if (b.enabledCalled) { b.enabledCalled = false; Message(b, "OnDisable"); }
                }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.active == value) return;
            bool was = go.activeInHierarchy;
            go.active = value;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.EnabledFlag == value) return;
            b.EnabledFlag = value;
            var mb = b as MonoBehaviour;
            if (mb == null || !b.go.activeInHierarchy) return;
            if (value && mb.awoken && !mb.enabledCalled) { mb.enabledCalled = true; Message(mb, "OnEnable"); }
            else if (!value && mb.enabledCalled) { mb.enabledCalled = false; Message(mb, "OnDisable"); }
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (t.parentT == p) return;
            var go = t.go;
            bool was = go.activeInHierarchy;
            Vector3 world = t.position;
            if (t.parentT != null) t.parentT.children.Remove(t);
            else roots.Remove(go);
            t.parentT = p;
            if (p != null) p.children.Add(t);
            else if (go.inScene) roots.Add(go);
            // Only the world position is restored here, while in Unity worldPositionStays also
            // keeps the world rotation and scale.
            if (worldPositionStays) t.position = world;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if ((type == typeof(Canvas) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) && !(go.transform is RectTransform))
                UseRectTransform(go);
            var c = CreateComponent(go, type);
            var b = c as MonoBehaviour;
            if (b != null && go.activeInHierarchy)
            {
                b.awoken = true;
                Message(b, "Awake");
                if (b.EnabledFlag && !b.destroyed && go.activeInHierarchy) { b.enabledCalled = true; Message(b, "OnEnable"); }
            }
            return c;
        }

        /// <summary>UI components need a RectTransform: it takes the plain Transform's place, as in Unity.</summary>
        static void UseRectTransform(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform { go = go, localPosition = old.localPosition, localScale = old.localScale, parentT = old.parentT };
            rt.children.AddRange(old.children);
            foreach (var c in old.children) c.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            go.components[0] = rt;
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                int i = name.IndexOf('/');
                var root = Find(name.Substring(0, i));
                var t = root == null ? null : root.transform.Find(name.Substring(i + 1));
                return t != null && t.go.activeInHierarchy ? t.go : null;
            }
            foreach (var go in AllInScene())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null)
            {
                Deactivate(go);
                var all = new List<GameObject>(Walk(go, false));
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                foreach (var g in all) g.destroyed = true;
                var t = go.transform;
                if (t.parentT != null) t.parentT.children.Remove(t);
                roots.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is MonoBehaviour mb && mb.enabledCalled) { mb.enabledCalled = false; Message(mb, "OnDisable"); }
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            var b = c as MonoBehaviour;
            if (b != null)
            {
                coroutines.RemoveAll(co => { if (co.owner == b) co.done = true; return co.owner == b; });
                invokes.RemoveAll(p => p.owner == b);
                if (b.awoken) Message(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            // Marks the root of the target's hierarchy, while Unity only accepts root objects or
            // their components and warns about any other.
            if (go != null) go.transform.root.go.keepOnLoad = true;
        }

        // ---- instantiate: a deep copy of a hierarchy, serialized fields copied, inner references re-pointed ----
        internal static Object Instantiate(Object original, Transform parent)
        {
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(srcGo, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component)
                    Serialization.CopyFields((Component)pair.Key, (Component)pair.Value, map);
            copy.name = srcGo.name + "(Clone)";
            if (parent != null) { copy.transform.parentT = parent; parent.children.Add(copy.transform); }
            else roots.Add(copy);
            foreach (var g in Walk(copy, false)) g.inScene = true;
            if (copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? (Object)copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var copy = new GameObject(src.name, src.transform is RectTransform, false) { active = src.active };
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = CreateComponent(copy, c.GetType());
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.go, map);
                cc.transform.parentT = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // Starts even when the owner's object is inactive and runs up to the first yield,
            // while Unity logs an error and doesn't start the coroutine.
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            coroutines.RemoveAll(co => { bool hit = co.owner == owner && which(co); if (hit) co.done = true; return hit; });
        }

        static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved = false;
                Call(() => moved = top.MoveNext());
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.waitFrame = frameCount;
                if (y is WaitForSeconds w) co.waitUntil = time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); return false; }
            var w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return time >= co.waitUntil;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.done;
            return frameCount > co.waitFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co, endOfFrame)) Step(co);
        }

        internal static bool WaitingOnAsync()
        {
            foreach (var co in coroutines)
                if (co.wait is AsyncOperation op && !op.isDone) return true;
            return false;
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            var behaviours = new List<MonoBehaviour>();
            foreach (var r in roots.ToArray())
                foreach (var g in Walk(r, true))
                    foreach (var c in g.components)
                        if (c is MonoBehaviour b && b.enabledCalled) behaviours.Add(b);
            foreach (var b in behaviours)
                if (!b.started && !b.destroyed && b.enabledCalled) { b.started = true; Message(b, "Start"); }
            foreach (var b in behaviours)
                if (b.started && !b.destroyed && b.enabledCalled) Message(b, "Update");
            RunCoroutines(false);
            foreach (var p in invokes.ToArray())
                if (time >= p.due && invokes.Remove(p) && !p.owner.destroyed)
                {
                    var m = FindMethod(p.owner.GetType(), p.method, 0);
                    if (m != null) Call(() => m.Invoke(p.owner, null));
                }
            foreach (var b in behaviours)
                if (b.started && !b.destroyed && b.enabledCalled) Message(b, "LateUpdate");
            RunCoroutines(true);
            // Queued destroys run after the end-of-frame coroutines here, while Unity destroys
            // before rendering, so before WaitForEndOfFrame resumes.
            foreach (var d in destroyQueue.ToArray())
                if (time >= d.Value) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
        }

        internal static void LoadSceneNow(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (var r in roots.ToArray())
                if (!r.keepOnLoad) DestroyNow(r);
            build();
        }
    }

    internal sealed class ReferenceEqualityComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
        public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
    }
}
