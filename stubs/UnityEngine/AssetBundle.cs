// Part of the engine stand-in: asset bundles read from the JSON bundle format (see BundleReader.cs) and their manifest.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        JArray _json;
        Object[] _assets;

        /// <summary>Null when the data is not a bundle file ({"assets":[...]}).</summary>
        internal static AssetBundle FromBytes(byte[] data, string url)
        {
            try
            {
                // Only UTF-8 JSON text of the form {"assets":[...]} loads here, whereas Unity
                // reads its own binary bundle format; a real Unity bundle file fails to parse as
                // JSON, so it gives null here just as any other unreadable data does.
                var assets = JObject.Parse(Encoding.UTF8.GetString(data))["assets"] as JArray;
                if (assets == null) return null;
                string file = url.Substring(url.LastIndexOf('/') + 1);
                return new AssetBundle { _json = assets, name = Uri.UnescapeDataString(file) };
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The bundle's assets in file order, built once on first use.</summary>
        Object[] assets
        {
            get
            {
                if (_assets == null)
                {
                    if (_json == null)
                    {
                        Debug.LogError("AssetBundle " + name + " was unloaded");
                        return new Object[0];
                    }
                    _assets = BundleReader.Read(_json, name);
                }
                return _assets;
            }
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] all = LoadAllAssets(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        /// <summary>Assets of the type; for a component type, the root GameObjects' components.</summary>
        public Object[] LoadAllAssets(Type type)
        {
            var list = new List<Object>();
            foreach (Object o in assets)
            {
                Object a = As(o, type);
                if (a != null) list.Add(a);
            }
            return list.ToArray();
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        /// <summary>By asset name, ignoring case, a folder and an extension ("assets/x/Home.prefab" finds "home").</summary>
        public Object LoadAsset(string name, Type type)
        {
            string shortName = name.Substring(name.LastIndexOf('/') + 1);
            foreach (Object o in assets)
            {
                if (string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(o.name, shortName, StringComparison.OrdinalIgnoreCase)
                    || shortName.StartsWith(o.name + ".", StringComparison.OrdinalIgnoreCase))
                {
                    Object a = As(o, type);
                    if (a != null) return a;
                }
            }
            return null;
        }

        static Object As(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            var go = o as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        /// <summary>Frees the bundle; with true also destroys the assets loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && _assets != null)
                foreach (Object o in _assets)
                    if (o != null) DestroyImmediate(o, true);
            _json = null;
            _assets = null;
        }
    }

    public class AssetBundleManifest : Object
    {
        [Serializable]
        public class BundleInfo
        {
            public string name;
            public string hash;
            public List<string> dependencies = new List<string>();
        }

        [SerializeField]
        List<BundleInfo> bundles = new List<BundleInfo>();

        BundleInfo Find(string bundle) { return bundles.Find(b => b.name == bundle); }

        public string[] GetAllAssetBundles() { return bundles.ConvertAll(b => b.name).ToArray(); }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            BundleInfo b = Find(assetBundleName);
            return b == null ? new Hash128() : Hash128.Parse(b.hash);
        }

        /// <summary>Direct and indirect dependencies, nearest first.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var todo = new Queue<string>();
            todo.Enqueue(assetBundleName);
            while (todo.Count > 0)
            {
                BundleInfo b = Find(todo.Dequeue());
                if (b == null) continue;
                foreach (string d in b.dependencies)
                    if (d != assetBundleName && !result.Contains(d)) { result.Add(d); todo.Enqueue(d); }
            }
            return result.ToArray();
        }
    }
}
