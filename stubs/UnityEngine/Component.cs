// Part of the engine stand-in: Component, Behaviour, MonoBehaviour (messages, coroutines), ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>
        /// Removing a component here sends no OnDisable or OnDestroy message, whereas Unity calls
        /// OnDestroy on a destroyed MonoBehaviour.
        /// </summary>
        internal override void DestroyNow()
        {
            if (this is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
            go.components.Remove(this);
            destroyed = true;
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        /// <summary>
        /// Setting this only stores the flag, whereas Unity also sends OnEnable or OnDisable when
        /// it changes on an active object.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine();
            co.stack.Push(routine);
            coroutines.Add(co);
            Coroutines.Step(this, co);
            return co;
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            // Only Awake is sent here, whereas Unity also calls OnEnable on a newly created
            // ScriptableObject.
            Messages.Send(so, "Awake", null);
            return so;
        }
    }

    /// <summary>Message methods found by reflection, private ones included.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type t, string name)
        {
            if (s_Cache.TryGetValue((t, name), out var m)) return m;
            for (var bt = t; bt != null && m == null; bt = bt.BaseType)
                foreach (var mi in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
            s_Cache[(t, name)] = m;
            return m;
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

        internal static void Send(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }
    }

    static class Coroutines
    {
        /// <summary>Advances a coroutine while what it waits on is over.</summary>
        internal static void Step(MonoBehaviour owner, Coroutine co)
        {
            while (!co.done)
            {
                if (co.waitingOn != null && !Ready(co.waitingOn)) return;
                co.waitingOn = null;
                if (co.stack.Count == 0) { Finish(owner, co); return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(owner, co); return; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any other yielded value waits exactly one frame here, whereas in Unity a
                // WaitForSeconds waits that much scaled time.
                co.waitingOn = (y is WWW || y is Coroutine) ? y : new FrameWait(Time.frameCount);
                return;
            }
        }
        sealed class FrameWait { internal readonly int frame; internal FrameWait(int f) { frame = f; } }

        static bool Ready(object w)
        {
            if (w is FrameWait fw) return Time.frameCount > fw.frame;
            if (w is Coroutine c) return c.done;
            return ((WWW)w).isDone;
        }
        static void Finish(MonoBehaviour owner, Coroutine co) { co.done = true; owner.coroutines.Remove(co); }
    }
}
