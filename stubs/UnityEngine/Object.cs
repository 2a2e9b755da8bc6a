// Part of the engine stand-in: Object (identity, null-equality of destroyed objects, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public class Object
    {
        static int s_NextId;
        readonly int _id = ++s_NextId;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && IsNull(this); }
        public override int GetHashCode() { return _id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>Destroys at the end of the frame (or after t seconds); null is ignored.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, so any object is destroyed at once,
        /// whereas Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        /// <summary>There is a single scene that never unloads, so every object already survives.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { destroyed = true; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Cloner.Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }
    }

    /// <summary>Deep copy of a GameObject tree: serialized fields copied, references inside the tree re-pointed.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject srcRoot = original is GameObject g ? g : (original as Component)?.gameObject;
            if (srcRoot == null)
            {   // a plain asset (ScriptableObject, Sprite ...): shallow object, fields copied
                var o = (Object)Activator.CreateInstance(original.GetType(), true);
                o.name = original.name + "(Clone)";
                map[original] = o;
                CopyFields(original, o, map);
                return o;
            }
            GameObject root = CopyTree(srcRoot, null, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            if (parent != null) root.transform.SetParent(parent, worldStays);
            else root.transform.position = srcRoot.transform.position;
            root.Activate();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.layer = src.layer;
            go.activeSelfRaw = src.activeSelf;
            map[src] = go;
            foreach (var c in src.components)
            {
                Component nc;
                if (c is Transform)
                {
                    if (c.GetType() != go.transform.GetType()) go.AddComponent(c.GetType());
                    nc = go.transform;
                }
                else nc = go.AttachRaw(c.GetType());
                map[c] = nc;
            }
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Transform child in src.transform) CopyTree(child.gameObject, go.transform, map);
            go.MakeLive();
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        internal static List<FieldInfo> SerializedFields(Type t)
        {
            if (s_Fields.TryGetValue(t, out var list)) return list;
            list = new List<FieldInfo>();
            for (var bt = t; bt != null && bt != typeof(Object) && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(f.FieldType)) continue;
                    list.Add(f);
                }
            s_Fields[t] = list;
            return list;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A jagged array or a list of lists passes here because the element type is checked
            // recursively, unlike Unity, which does not serialize nested arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.IsValueType || t.IsClass) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
        }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> map)
        {
            // A null array, list or [Serializable] class field stays null in the clone, whereas
            // Unity's serializer gives it an empty array, list or new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                var a = (Array)v; var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map), i);
                return na;
            }
            if (v is IList l)
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(CopyValue(e, et, map));
                return nl;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            var copy = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(v.GetType());
            if (!t.IsValueType) { var ctor = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); if (ctor != null) copy = ctor.Invoke(null); }
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
