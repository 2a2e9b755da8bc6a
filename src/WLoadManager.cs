using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Loads asset bundles for the pools. A short path "bundle_resources/&lt;bundle name&gt;" loads from
/// root URL + short path through WWW.LoadFromCacheOrDownload: a project's manifest bundle under the
/// valid manifest version, every other bundle under its hash in that manifest and after its
/// dependencies, at most ClientConfig.WWW_SYNC_NUM at once. A bundle asked for before its manifest
/// is in waits for it. Loaded bundles are kept until UnLoad.
/// </summary>
public class WLoadManager : WLogicManager
{
    class BundleLoad
    {
        public string shortPath;
        public EResourcesProject project;
        public bool isManifest;
        public string[] dependencies;
        public WWW www;
        public List<Action<string, AssetBundle>> callBacks = new List<Action<string, AssetBundle>>();
    }

    Dictionary<string, AssetBundle> _path2Bundle = new Dictionary<string, AssetBundle>();
    //等待或正在加载的资源包,按请求顺序
    List<BundleLoad> _loads = new List<BundleLoad>();
    //工程 -> 资源根路径(随其清单而定)
    Dictionary<EResourcesProject, string> _project2RootPath = new Dictionary<EResourcesProject, string>();

    public WLoadManager() { }

    /// <summary>
    /// Bundle loads asked for and not finished (waiting for a manifest, a dependency or a slot, or
    /// loading).
    /// </summary>
    public int loadingCount { get { return _loads.Count; } }

    /// <summary>
    /// Loads the bundle of the short path; callBack gets it (null when it failed), at once when it
    /// is already loaded, else from DoUpdate.
    /// </summary>
    public void Load(string shortPath, Action<string, AssetBundle> callBack)
    {
        AssetBundle bundle;
        if (_path2Bundle.TryGetValue(shortPath, out bundle))
        {
            if (callBack != null) callBack(shortPath, bundle);
            return;
        }
        BundleLoad load = _loads.Find(l => l.shortPath == shortPath);
        if (load == null)
        {
            load = new BundleLoad();
            load.shortPath = shortPath;
            if (!FindProject(shortPath, out load.project, out load.isManifest))
            {
                Debug.LogError("资源不属于任何资源工程:" + shortPath);
                if (callBack != null) callBack(shortPath, null);
                return;
            }
            _loads.Add(load);
        }
        if (callBack != null) load.callBacks.Add(callBack);
    }

    public void UnLoad(string shortPath)
    {
        AssetBundle bundle;
        if (_path2Bundle.TryGetValue(shortPath, out bundle))
        {
            _path2Bundle.Remove(shortPath);
            if (bundle != null) bundle.Unload(false);
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Finished loads hand their bundle on; a callback may ask for more.
        for (int i = 0; i < _loads.Count; i++)
        {
            BundleLoad load = _loads[i];
            if (load.www == null || !load.www.isDone) continue;
            AssetBundle bundle = string.IsNullOrEmpty(load.www.error) ? load.www.assetBundle : null;
            if (bundle == null)
                Debug.LogError("资源包加载失败,url " + load.www.url + " error " + load.www.error);
            else
            {
                _path2Bundle[load.shortPath] = bundle;
                Debug.Log("资源包加载完成,url " + load.www.url);
            }
            load.www.Dispose();
            _loads.RemoveAt(i--);
            for (int j = 0; j < load.callBacks.Count; j++)
            {
                load.callBacks[j](load.shortPath, bundle);
            }
        }

        int inLoading = _loads.FindAll(l => l.www != null).Count;
        for (int i = 0; i < _loads.Count && inLoading < Mathf.Max(1, ClientConfig.WWW_SYNC_NUM); i++)
        {
            if (_loads[i].www == null && StartLoad(_loads[i])) inLoading++;
        }
    }

    /// <summary>
    /// Starts the WWW of a load when it can go: false while its manifest or a dependency is not in.
    /// </summary>
    bool StartLoad(BundleLoad load)
    {
        string prefix = WTools.GetAssetPathPrefix(load.project) + "/";
        string rootPath;
        if (load.isManifest)
        {
            // WVeriftCacheState caches every manifest under a new version and saves the version of
            // the last valid one: it came from the server when the server's manifest is cached
            // under that version, else from the pack. The project's bundles use the same root.
            int version = PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString(), 0);
            rootPath = ClientConfig.PACK_ASSET_ROOT_PATH;
            if (!string.IsNullOrEmpty(ClientConfig.REOMTE_ASSET_ROOT_PATH)
                && Caching.IsVersionCached(GetURL(ClientConfig.REOMTE_ASSET_ROOT_PATH, load.shortPath), version))
            {
                rootPath = ClientConfig.REOMTE_ASSET_ROOT_PATH;
            }
            _project2RootPath[load.project] = rootPath;
            load.www = WWW.LoadFromCacheOrDownload(GetURL(rootPath, load.shortPath), version);
            return true;
        }

        WMainfestPool mainfestPool = WEntry.instance.GetLogic<WMainfestPool>();
        AssetBundleManifest manifest;
        mainfestPool.project2manifest.TryGetValue(load.project, out manifest);
        if (manifest == null || !_project2RootPath.TryGetValue(load.project, out rootPath)) return false;

        string bundleName = load.shortPath.Substring(prefix.Length);
        if (load.dependencies == null)
        {
            if (Array.IndexOf(mainfestPool.manifest2allbundlenames[manifest], bundleName) < 0)
            {
                Debug.LogError("资源清单中没有该资源包:" + load.shortPath);
            }
            load.dependencies = manifest.GetAllDependencies(bundleName);
            for (int i = 0; i < load.dependencies.Length; i++)
            {
                Load(prefix + load.dependencies[i], null);
            }
        }
        for (int i = 0; i < load.dependencies.Length; i++)
        {
            if (_loads.Exists(l => l.shortPath == prefix + load.dependencies[i])) return false;
        }
        load.www = WWW.LoadFromCacheOrDownload(GetURL(rootPath, load.shortPath), manifest.GetAssetBundleHash(bundleName));
        return true;
    }

    /// <summary>
    /// The project of a short path: its manifest path, or its folder prefix.
    /// </summary>
    static bool FindProject(string shortPath, out EResourcesProject project, out bool isManifest)
    {
        foreach (var kv in WMainfestPool.project2manifestPath)
        {
            project = kv.Key;
            isManifest = kv.Value == shortPath;
            if (isManifest || shortPath.StartsWith(WTools.GetAssetPathPrefix(kv.Key) + "/")) return true;
        }
        project = EResourcesProject.Min;
        isManifest = false;
        return false;
    }

    /// <summary>
    /// Same URL form as WVeriftCacheState's, so its cached copies are found.
    /// </summary>
    static string GetURL(string rootPath, string shortPath)
    {
        return System.Web.HttpUtility.UrlPathEncode(rootPath + shortPath);
    }
}
