// Part of the engine stand-in: GameObject (components, activation, lookups, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Loaded from a bundle: no messages, not in the live scene, never found by physics.</summary>
        internal bool isAsset;
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        public int layer;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            AttachRaw(typeof(Transform));
            if (!isAsset) MakeLive(); else this.isAsset = true;
        }

        /// <summary>Live (scene) objects, for root enumeration and Find.</summary>
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal void MakeLive() { isAsset = false; s_Live.Add(this); }

        /// <summary>The first active live object with this name (or path from a root).</summary>
        public static GameObject Find(string name)
        {
            foreach (var root in EngineLoop.rootObjects)
            {
                if (!root.activeSelf) continue;
                var hit = name.Contains("/") ? (name.StartsWith(root.name + "/") ? root.transform.Find(name.Substring(root.name.Length + 1)) : null) : FindIn(root.transform, name);
                if (hit != null && hit.gameObject.activeInHierarchy) return hit.gameObject;
            }
            return null;
        }
        static Transform FindIn(Transform t, string name)
        {
            if (t.gameObject.name == name) return t;
            foreach (Transform c in t) if (c.gameObject.activeSelf) { var r = FindIn(c, name); if (r != null) return r; }
            return null;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfRaw; } }
        public bool activeInHierarchy
        {
            get { var p = transform.parent; return activeSelfRaw && !destroyed && (p == null || p.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivating only stops coroutines and activating only runs pending Awake calls, whereas
        /// Unity also sends OnDisable and OnEnable to the behaviours in the tree.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            if (value) Activate();
            else StopCoroutines(this);
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (var c in go.components) if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            foreach (Transform t in go.transform) StopCoroutines(t.gameObject);
        }

        /// <summary>Runs Awake on every not yet awoken behaviour of this active live tree.</summary>
        internal void Activate()
        {
            if (isAsset || !activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) EngineLoop.Awake(mb);
            foreach (Transform t in transform) t.gameObject.Activate();
        }

        internal Component AttachRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {   // a RectTransform takes the place of the Transform
                if (transform.GetType() == t) return transform;
                var old = transform;
                var rt = (Transform)Activator.CreateInstance(t, true);
                rt.go = this;
                rt.TakeOver(old);
                components[0] = rt;
                old.destroyed = true;
                return rt;
            }
            var c = AttachRaw(t);
            if (c is MonoBehaviour mb && !isAsset && activeInHierarchy) EngineLoop.Awake(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t && !c.destroyed) l.Add(t); return l.ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(l, includeInactive, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(l, includeInactive, false);
            return l.ToArray();
        }
        void Collect<T>(List<T> l, bool includeInactive, bool first)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (c is T t && !c.destroyed) { l.Add(t); if (first) return; }
            foreach (Transform ch in transform) { ch.gameObject.Collect(l, includeInactive, first); if (first && l.Count > 0) return; }
        }

        /// <summary>Calls the named method (public or private, one parameter or none) on every enabled MonoBehaviour.</summary>
        internal void SendToBehaviours(string message, object arg)
        {
            if (isAsset || destroyed) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Messages.Send(mb, message, arg);
        }

        /// <summary>
        /// No OnDisable or OnDestroy message reaches the behaviours of the destroyed tree, whereas
        /// Unity sends OnDestroy to each of them.
        /// </summary>
        internal override void DestroyNow()
        {
            transform.Detach();
            MarkDestroyed(this);
        }
        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) { c.destroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
            foreach (Transform t in go.transform) MarkDestroyed(t.gameObject);
        }
    }
}
