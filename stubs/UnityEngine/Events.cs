// Stand-in for the Unity engine (not Unity): UnityEvent with persistent calls (from prefab data)
// and listeners added in code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A call wired in the prefab: the component of class "Component" on target runs "Method"
    /// (as in Unity: public or not, the most derived first), with arg (a GameObject) when set, else with
    /// the event's own arguments or none.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;
        public GameObject arg;

        /// <summary>
        /// Every stored call runs whenever the event fires; unlike Unity, a call has no call state,
        /// so it cannot be switched off or limited to the editor.
        /// </summary>
        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            int dot = method.IndexOf('.');
            string typeName = method.Substring(0, dot), methodName = method.Substring(dot + 1);
            Component comp = null;
            foreach (var c in target.components)
                for (var t = c.GetType(); t != null && comp == null; t = t.BaseType)
                    if (t.Name == typeName || t.FullName == typeName) comp = c;
            if (comp == null) throw new InvalidOperationException("no " + typeName + " on " + target.name);
            object[] args = arg != null ? new object[] { arg } : eventArgs;
            MethodInfo m = Find(comp.GetType(), methodName, args) ?? Find(comp.GetType(), methodName, new object[0]);
            if (m == null) throw new MissingMethodException(typeName, methodName);
            m.Invoke(comp, m.GetParameters().Length == 0 ? null : args);
        }

        static MethodInfo Find(Type type, string name, object[] args)
        {
            for (var t = type; t != null; t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name) continue;
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length; i++)
                    if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) fits = false;
                if (fits) return m;
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> calls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();


        public void RemoveAllListeners() { listeners.Clear(); }

        protected void InvokeAll(params object[] args)
        {
            foreach (var c in calls.ToArray()) c.Invoke(args);
            foreach (var l in listeners.ToArray()) l.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }
}
