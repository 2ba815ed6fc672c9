// Stand-in for the Unity player's own part (not Unity): settings, scenes, the frame loop, pointer and
// keyboard input to the object at a path, and the open screens printed as text. The player and the
// tests drive the app through this class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        public static string ResourcesPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        public static string DataPath { get { return Application.dataPath; } set { Application.dataPath = value; } }
        public static string Version { get { return Application.appVersion; } set { Application.appVersion = value; } }
        public static string DeviceModel { get { return SystemInfo.model; } set { SystemInfo.model = value; } }
        /// <summary>The file the phone's gallery answers with.</summary>
        public static string PickedFile;
        /// <summary>Debug.Log output goes to stderr while the app's logger is on.</summary>
        public static bool PrintLog = true;
        /// <summary>What the device stand-ins did (Android calls, permissions), in order.</summary>
        public static readonly List<string> DeviceLog = new List<string>();
        /// <summary>Exceptions thrown by the app's scripts (logged, the engine goes on).</summary>
        public static List<string> Errors { get { return Engine.errors; } }

        internal static void Device(string line)
        {
            DeviceLog.Add(line);
            Console.Error.WriteLine("android: " + line);
        }

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
        public static void LoadScene(string name) { Engine.LoadSceneNow(name); }

        /// <summary>One frame; the frame time is the real time since the last one (at most a third of a second).</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = (float)Math.Min(Math.Max(now - lastFrame, 0.001), 0.333);
            lastFrame = now;
            Engine.Frame(dt);
        }

        /// <summary>Frames at about 60 per second for that many real seconds.</summary>
        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do { Frame(); Thread.Sleep(15); } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>True while a web request is out or a script waits for one.</summary>
        public static bool Busy { get { return UnityEngine.Networking.UnityWebRequest.inFlight > 0 || Engine.WaitingOnAsync(); } }

        /// <summary>
        /// Runs frames until nothing has been busy for `quiet` seconds and 3 frames, counted from the end of the
        /// first frame (or `timeout` passes): a slow frame cannot end it before what it opened has started.
        /// </summary>
        public static void Settle(float quiet = 0.4f, float timeout = 20f)
        {
            double start = clock.Elapsed.TotalSeconds, idleSince = -1;
            int idleFrames = 0;
            while (clock.Elapsed.TotalSeconds - start < timeout)
            {
                Frame();
                Thread.Sleep(15);
                double now = clock.Elapsed.TotalSeconds;
                if (Busy || idleSince < 0) { idleSince = now; idleFrames = 0; }
                else if (++idleFrames >= 3 && now - idleSince >= quiet) return;
            }
        }

        /// <summary>Runs frames until the condition holds; false when `timeout` seconds pass first.</summary>
        public static bool WaitUntil(Func<bool> condition, float timeout = 20f)
        {
            double end = clock.Elapsed.TotalSeconds + timeout;
            while (clock.Elapsed.TotalSeconds < end)
            {
                if (condition()) return true;
                Frame();
                Thread.Sleep(15);
            }
            return condition();
        }

        // ---- paths ----

        /// <summary>
        /// "Root/child/grandchild" over active objects; "name[i]" is the i-th active sibling of that name.
        /// The root is the top-most open screen of that name.
        /// </summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            GameObject go = null;
            foreach (var r in SortedRoots().Reverse())
                if (Matches(r, parts[0])) { go = r; break; }
            for (int i = 1; i < parts.Length && go != null; i++)
            {
                string name; int index;
                Split(parts[i], out name, out index);
                go = go.transform.children.Select(c => c.go).Where(c => c.active && c.name == name).Skip(index).FirstOrDefault();
            }
            if (go == null) throw new ArgumentException("nothing active at '" + path + "'");
            return go;
        }

        static bool Matches(GameObject go, string part) { string name; int index; Split(part, out name, out index); return go.activeInHierarchy && go.name == name; }

        static void Split(string part, out string name, out int index)
        {
            index = 0;
            name = part;
            int b = part.LastIndexOf('[');
            if (b > 0 && part.EndsWith("]") && int.TryParse(part.Substring(b + 1, part.Length - b - 2), out index)) name = part.Substring(0, b);
        }

        static IEnumerable<GameObject> SortedRoots()
        {
            return Engine.roots.Where(r => r.activeInHierarchy && r.GetComponent<Canvas>() != null)
                .Select((r, i) => new { r, i }).OrderBy(x => x.r.GetComponent<Canvas>().sortingOrder).ThenBy(x => x.i).Select(x => x.r).ToList();
        }

        // ---- input ----

        static T Handler<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parentT)
                foreach (var c in t.go.components)
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) return h;
            return null;
        }

        static void Each<T>(GameObject go, Action<T> action) where T : class
        {
            var first = Handler<T>(go) as Component;
            if (first == null) return;
            foreach (var h in first.go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) Engine.Call(() => action(h));
        }

        static PointerEventData Pointer(GameObject go) { return new PointerEventData { pointerPress = go }; }

        public static void Press(string path)
        {
            var go = Find(path);
            Each<IPointerDownHandler>(go, h => h.OnPointerDown(Pointer(go)));
        }

        /// <summary>Lets go of the pointer over the object: pointer up, then a click on what handles clicks.</summary>
        public static void Release(string path)
        {
            var go = Find(path);
            Engine.mouseUpFrame = Engine.frameCount + 1;
            Each<IPointerUpHandler>(go, h => h.OnPointerUp(Pointer(go)));
            Each<IPointerClickHandler>(go, h => h.OnPointerClick(Pointer(go)));
        }

        public static void Click(string path)
        {
            Press(path);
            Release(path);
        }

        public static void Toggle(string path) { Click(path); }

        /// <summary>Typing into an InputField; on a Dropdown it picks the option with that text (or index).</summary>
        public static void Type(string path, string text)
        {
            var go = Find(path);
            var input = go.GetComponent<InputField>();
            var dropdown = go.GetComponent<Dropdown>();
            if (input != null && input.Usable) Engine.Call(() => input.Type(text));
            else if (dropdown != null && dropdown.Usable)
            {
                int index = dropdown.options.FindIndex(o => o.text == text);
                if (index < 0 && !int.TryParse(text, out index)) throw new ArgumentException("no option '" + text + "' at '" + path + "'");
                Engine.Call(() => dropdown.value = index);
            }
            else throw new ArgumentException("no usable InputField or Dropdown at '" + path + "'");
        }

        /// <summary>Presses on the object, drags by (dx, dy) over a few frames (y up), lets go.</summary>
        public static void Drag(string path, float dx, float dy)
        {
            var go = Find(path);
            Each<IPointerDownHandler>(go, h => h.OnPointerDown(Pointer(go)));
            Each<IBeginDragHandler>(go, h => h.OnBeginDrag(Pointer(go)));
            const int steps = 5;
            for (int i = 0; i < steps; i++)
            {
                var e = new PointerEventData { pointerPress = go, delta = new Vector2(dx / steps, dy / steps) };
                Each<IDragHandler>(go, h => h.OnDrag(e));
                Frame();
            }
            Each<IEndDragHandler>(go, h => h.OnEndDrag(Pointer(go)));
            Engine.mouseUpFrame = Engine.frameCount + 1;
            Each<IPointerUpHandler>(go, h => h.OnPointerUp(Pointer(go)));
        }

        // ---- the screen as text ----

        /// <summary>
        /// Every active object of the open screens (roots with a Canvas, lowest sortingOrder first), one per
        /// line and indented: name, then "text" of a Text, [input "text"], [x]/[ ] for a Toggle, &lt;sprite&gt;,
        /// [button], [dropdown "caption"], [slider v].
        /// </summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var r in SortedRoots()) Print(sb, r, r.name, 0);
            return sb.ToString();
        }

        static void Print(StringBuilder sb, GameObject go, string label, int depth)
        {
            sb.Append(' ', depth * 2).Append(label);
            foreach (var c in go.components)
            {
                if (c is Behaviour b && !b.EnabledFlag) continue;
                if (c is Text t && t.text != "") sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
                else if (c is InputField f) sb.Append(" [input \"").Append(f.text).Append("\"]");
                else if (c is UI.Toggle g) sb.Append(g.isOn ? " [x]" : " [ ]");
                else if (c is Image i && i.sprite != null) sb.Append(" <").Append(SpriteName(i.sprite)).Append('>');
                else if (c is Button) sb.Append(" [button]");
                else if (c is Dropdown d) sb.Append(" [dropdown \"").Append(d.value < d.options.Count ? d.options[d.value].text : "").Append("\" of ").Append(string.Join(" | ", d.options.Select(o => o.text))).Append(']');
                else if (c is Slider s) sb.Append(" [slider ").Append(s.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
            }
            sb.Append('\n');
            var kids = go.transform.children.Select(k => k.go).Where(k => k.active).ToList();
            foreach (var k in kids)
            {
                var same = kids.Where(o => o.name == k.name).ToList();
                Print(sb, k, same.Count > 1 ? k.name + "[" + same.IndexOf(k) + "]" : k.name, depth + 1);
            }
        }

        static string SpriteName(Sprite s)
        {
            string size = s.texture == null ? "" : s.texture.width + "x" + s.texture.height;
            if (s.placeholder || string.IsNullOrEmpty(s.name)) return s.placeholder ? s.name : "image " + size;
            return System.IO.Path.GetFileName(s.name) + " " + size;
        }
    }
}
