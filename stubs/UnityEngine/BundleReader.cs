// Part of the engine stand-in: builds a bundle's assets from its JSON file.
// Format: {"assets":[ASSET,...]}; ASSET = {"type":"ClassName","name":"...", member:value, ...}.
// - "type": UnityEngine.X, UnityEngine.UI.X, UnityEngine.EventSystems.X, UnityEngine.Events.X or a global X
//   (the game's classes); may be left out where the field's own type is concrete (children: GameObject).
// - Other keys set a field (public or [SerializeField], base classes included) or a public settable property.
// - GameObject: "components" (a "Transform"/"RectTransform" entry sets the object's own transform, a
//   RectTransform one turns it into one first), "children" (GameObjects), "active": false.
// - Values: numbers, strings, bools, enums by name or number, structs as their float constructor's arguments
//   ([x,y], [x,y,z], [r,g,b,a] or [r,g,b]), arrays/lists as arrays, [Serializable] classes as objects.
// - Engine objects: inline {"type":"Sprite","name":"btn_on"}; a plain string "btn_on" = a new object of the
//   field's type with that name (Sprite, AudioClip, Font...); "@A/B" = root.transform.Find("A/B") of this
//   top-level asset ("@" = its root; the root's own name is not in the path), made into the field's type
//   (GameObject, Transform, or GetComponent of it); "@A/B:Text" names the component type. Resolved last.
// Every object made here is an asset: GameObjects are created with isAsset (no messages, no physics).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class BundleReader
    {
        /// <summary>One top-level asset being built: its root object and the "@" references left to set.</summary>
        class Ctx
        {
            public GameObject root;
            public List<Action> refs = new List<Action>();
            public string where;
        }

        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static readonly string[] _namespaces = { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems.", "UnityEngine.Events.", "" };
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object[] Read(JArray assets, string bundle)
        {
            var list = new List<Object>();
            foreach (JToken t in assets)
            {
                var ctx = new Ctx { where = bundle + ": " + (string)t["name"] };
                Object o = t is JObject ? ReadObject((JObject)t, typeof(Object), ctx) : null;
                foreach (Action a in ctx.refs) a();
                if (o != null) list.Add(o);
                else if (!(t is JObject)) Debug.LogError(bundle + ": an asset is no JSON object: " + t.ToString(Newtonsoft.Json.Formatting.None));
            }
            return list.ToArray();
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (_types.TryGetValue(name, out found)) return found;
            foreach (string ns in name.Contains(".") ? new[] { "" } : _namespaces)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = asm.GetType(ns + name);
                    if (found != null) break;
                }
                if (found != null) break;
            }
            return _types[name] = found;
        }

        static Object ReadObject(JObject j, Type declared, Ctx ctx)
        {
            string typeName = (string)j["type"];
            Type t = typeName == null ? declared : FindType(typeName);
            if (t == null || !typeof(Object).IsAssignableFrom(t) || t.IsAbstract || !declared.IsAssignableFrom(t))
            {
                Debug.LogError(ctx.where + ": no engine object type '" + (typeName ?? declared.Name) + "' here");
                return null;
            }
            string name = (string)j["name"] ?? t.Name;
            if (t == typeof(GameObject)) return ReadGameObject(j, null, ctx);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var holder = new GameObject(name, true);
                if (ctx.root == null) ctx.root = holder;
                Component c = typeof(Transform).IsAssignableFrom(t) ? OwnTransform(holder, t) : holder.AddComponent(t);
                SetMembers(c, j, ctx);
                return c;
            }
            Object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            SetMembers(o, j, ctx);
            return o;
        }

        static GameObject ReadGameObject(JObject j, GameObject parent, Ctx ctx)
        {
            var go = new GameObject((string)j["name"] ?? "GameObject", true);
            if (ctx.root == null) ctx.root = go;
            SetMembers(go, j, ctx);
            foreach (JToken c in (j["components"] as JArray) ?? new JArray())
            {
                string typeName = (string)c["type"];
                Type t = typeName == null ? null : FindType(typeName);
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                {
                    Debug.LogError(ctx.where + ": no component type '" + typeName + "'");
                    continue;
                }
                Component comp = typeof(Transform).IsAssignableFrom(t) ? OwnTransform(go, t) : go.GetComponent(t) ?? go.AddComponent(t);
                SetMembers(comp, (JObject)c, ctx);
            }
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (JToken c in (j["children"] as JArray) ?? new JArray())
                ReadGameObject((JObject)c, go, ctx);
            if (j["active"] != null && !(bool)j["active"]) go.SetActive(false);
            return go;
        }

        /// <summary>The object's transform, made a RectTransform first when that is asked for.</summary>
        static Component OwnTransform(GameObject go, Type t)
        {
            if (t == typeof(RectTransform) && !(go.transform is RectTransform)) go.AddComponent(typeof(RectTransform));
            return go.transform;
        }

        static void SetMembers(object target, JObject j, Ctx ctx)
        {
            foreach (JProperty p in j.Properties())
            {
                if ((p.Name == "type" && target is Object) || (target is GameObject && (p.Name == "components" || p.Name == "children" || p.Name == "active")))
                    continue;
                FieldInfo f = null;
                PropertyInfo prop = null;
                for (Type b = target.GetType(); b != null && f == null && prop == null; b = b.BaseType)
                {
                    f = b.GetField(p.Name, Members);
                    if (f != null && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) f = null;
                    prop = f == null ? b.GetProperty(p.Name, Members) : null;
                    if (prop != null && (prop.SetMethod == null || !prop.SetMethod.IsPublic)) prop = null;
                }
                if (f == null && prop == null)
                {
                    if (p.Name != "type") // else it named the class
                        Debug.LogWarning(ctx.where + ": " + target.GetType().Name + " has no field or property '" + p.Name + "'");
                    continue;
                }
                Action<object> set = v => { if (f != null) f.SetValue(target, v); else prop.SetValue(target, v); };
                Type t = f != null ? f.FieldType : prop.PropertyType;
                try
                {
                    object value = ToValue(p.Value, t, ctx, set);
                    if (value != null || !t.IsValueType) set(value);
                }
                catch (Exception e)
                {
                    Debug.LogError(ctx.where + ": " + p.Name + " = " + p.Value.ToString(Newtonsoft.Json.Formatting.None) + " is no " + t.Name + " (" + e.Message + ")");
                }
            }
        }

        /// <summary>The JSON value as type t; an "@" reference returns null now and calls late with the object later.</summary>
        static object ToValue(JToken tok, Type t, Ctx ctx, Action<object> late)
        {
            if (tok.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (tok.Type == JTokenType.String)
                {
                    string s = (string)tok;
                    if (!s.StartsWith("@")) return ReadObject(new JObject { ["name"] = s }, t, ctx);
                    ctx.refs.Add(() => late(Resolve(s, t, ctx)));
                    return null;
                }
                return ReadObject((JObject)tok, t, ctx);
            }
            if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
            if (t == typeof(string)) return (string)tok;
            if (t.IsPrimitive) return tok.ToObject(t);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                var src = (JArray)tok;
                Array arr = Array.CreateInstance(et, src.Count);
                for (int i = 0; i < src.Count; i++)
                {
                    int k = i;
                    object v = ToValue(src[i], et, ctx, x => arr.SetValue(x, k));
                    if (v != null) arr.SetValue(v, i);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (JToken e in (JArray)tok)
                {
                    int k = list.Count;
                    list.Add(ToValue(e, et, ctx, x => list[k] = x));
                }
                return list;
            }
            if (t.IsValueType && tok is JArray)
                return Struct(t, (JArray)tok);
            // a "type" naming a subclass picks it; else "type" may be a field of the class
            Type own = tok["type"] is JValue && tok["type"].Type == JTokenType.String ? FindType((string)tok["type"]) : null;
            object o = Activator.CreateInstance(own != null && t.IsAssignableFrom(own) ? own : t, true);
            SetMembers(o, (JObject)tok, ctx);
            return o;
        }

        /// <summary>A struct from its float constructor's arguments, else its float fields in order ([r,g,b] colours get a=1).</summary>
        static object Struct(Type t, JArray a)
        {
            var args = new object[a.Count];
            for (int i = 0; i < a.Count; i++) args[i] = (float)a[i];
            foreach (ConstructorInfo c in t.GetConstructors())
            {
                ParameterInfo[] ps = c.GetParameters();
                if (ps.Length == args.Length && Array.TrueForAll(ps, p => p.ParameterType == typeof(float)))
                    return c.Invoke(args);
            }
            object o = Activator.CreateInstance(t);
            FieldInfo[] fs = Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public), f => f.FieldType == typeof(float));
            for (int i = 0; i < fs.Length; i++)
                fs[i].SetValue(o, i < args.Length ? args[i] : (t == typeof(Color) ? 1f : 0f));
            return o;
        }

        /// <summary>An "@path[:Type]" reference inside the current top-level asset, as type t.</summary>
        static object Resolve(string s, Type t, Ctx ctx)
        {
            string path = s.Substring(1);
            int colon = path.IndexOf(':');
            Type want = colon < 0 ? t : FindType(path.Substring(colon + 1));
            if (colon >= 0) path = path.Substring(0, colon);
            Transform tf = ctx.root == null ? null : path.Length == 0 ? ctx.root.transform : ctx.root.transform.Find(path);
            object found = null;
            if (tf != null && want != null)
            {
                if (want == typeof(GameObject) || want == typeof(Object)) found = tf.gameObject;
                else if (want.IsInstanceOfType(tf)) found = tf;
                else if (typeof(Component).IsAssignableFrom(want)) found = tf.GetComponent(want);
            }
            if (found == null || !t.IsInstanceOfType(found))
            {
                Debug.LogError(ctx.where + ": reference " + s + " finds no " + t.Name);
                return null;
            }
            return found;
        }
    }
}
