using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Pool that keeps one shared asset per short path and hands out the asset itself. Bundles are
/// loaded through WLoadManager and the pool takes the bundle's first asset; waiting callbacks run
/// from DoUpdate once the asset is in _path2Asset (a failed load stores null, so they get null).
/// </summary>
public abstract class WNoneInstancePool : WBasePool
{
    public WNoneInstancePool(string poolName)
        : base(poolName)
    {
    }

    /// <summary>
    /// Assets asked for and not in yet.
    /// </summary>
    public int inLoadingCount { get { return _inLoadingAssets.Count; } }

    public override void Preload(string shortPath, uint count = 1, Action<string, object[]> callBack = null, params object[] args)
    {
        if (string.IsNullOrEmpty(shortPath)) shortPath = string.Empty;
        if (callBack != null) AddCallBack(_path2PreLoadCallBack, _path2PreLoadCallBackArgs, shortPath, callBack, args);
        LoadAsset(shortPath);
    }

    public override void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {
        if (string.IsNullOrEmpty(shortPath)) shortPath = string.Empty;
        if (callBack != null) AddCallBack(_path2GetObjectCallBack, _path2GetObjectCallBackParams, shortPath, callBack, callBackArgs);
        LoadAsset(shortPath);
    }

    /// <summary>
    /// Hands out at once what DoUpdate hands out to a callback: the asset itself here, an idle or
    /// new instance in a WMultInstancePool. Only this request is pending during that DoUpdate; the
    /// other callbacks are set aside and put back, so this may run inside a pool callback.
    /// </summary>
    public override T GetObjectSync<T>(string shortPath)
    {
        if (string.IsNullOrEmpty(shortPath)) shortPath = string.Empty;
        if (shortPath != string.Empty && !IsAssetExists(shortPath))
        {
            Debug.LogError("资源未加载,无法同步获取:" + shortPath);
            return null;
        }
        var getCallBacks = _path2GetObjectCallBack;
        var getArgs = _path2GetObjectCallBackParams;
        var preCallBacks = _path2PreLoadCallBack;
        var preArgs = _path2PreLoadCallBackArgs;
        UnityEngine.Object result = null;
        _path2GetObjectCallBack = new Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>>();
        _path2GetObjectCallBackParams = new Dictionary<string, List<object[]>>();
        _path2PreLoadCallBack = new Dictionary<string, List<Action<string, object[]>>>();
        _path2PreLoadCallBackArgs = new Dictionary<string, List<object[]>>();
        AddCallBack(_path2GetObjectCallBack, _path2GetObjectCallBackParams, shortPath, (path, obj, args) => result = obj, null);
        try
        {
            DoUpdate();
        }
        finally
        {
            _path2GetObjectCallBack = getCallBacks;
            _path2GetObjectCallBackParams = getArgs;
            _path2PreLoadCallBack = preCallBacks;
            _path2PreLoadCallBackArgs = preArgs;
        }
        return result as T;
    }

    /// <summary>
    /// The shared asset stays in the pool; only ToDestroyAndUnLoad unloads it.
    /// </summary>
    public virtual void RetrieveObject(UnityEngine.Object obj, ERetrieveType retrieveType = ERetrieveType.ToPool)
    {
        if (retrieveType == ERetrieveType.ToDestroyAndUnLoad)
        {
            UnLoadAsset(obj);
        }
    }

    /// <summary>
    /// Forgets the asset and unloads its bundle; a load still running is dropped when it comes back.
    /// </summary>
    public override void UnLoadAsset(string shortPath)
    {
        if (string.IsNullOrEmpty(shortPath)) return;
        _path2Asset.Remove(shortPath);
        _inLoadingAssets.Remove(shortPath);
        WEntry.instance.GetManager<WLoadManager>().UnLoad(shortPath);
    }

    /// <summary>
    /// Unloads every asset that is in and not kept through cleans; loads still running finish.
    /// </summary>
    public override void DoClean()
    {
        base.DoClean();
        List<string> paths = WTools.ToDynList<string>(_path2Asset.Keys);
        for (int i = 0; i < paths.Count; i++)
        {
            if (!_ignorePathListWhenClean.Contains(paths[i]))
            {
                UnLoadAsset(paths[i]);
            }
        }
    }

    /// <summary>
    /// Runs the callbacks of every path whose asset is in (the empty path is always served). Each
    /// path's lists are taken out before they run, so a callback may ask again.
    /// </summary>
    public override void DoUpdate()
    {
        List<string> paths = WTools.ToDynList<string>(_path2PreLoadCallBack.Keys);
        List<Action<string, object[]>> preCallBacks;
        for (int i = 0; i < paths.Count; i++)
        {
            if ((_path2Asset.ContainsKey(paths[i]) || paths[i] == string.Empty) && _path2PreLoadCallBack.TryGetValue(paths[i], out preCallBacks))
            {
                List<object[]> args = _path2PreLoadCallBackArgs[paths[i]];
                _path2PreLoadCallBack.Remove(paths[i]);
                _path2PreLoadCallBackArgs.Remove(paths[i]);
                for (int j = 0; j < preCallBacks.Count; j++)
                {
                    preCallBacks[j](paths[i], args[j]);
                }
            }
        }

        paths = WTools.ToDynList<string>(_path2GetObjectCallBack.Keys);
        List<Action<string, UnityEngine.Object, object[]>> getCallBacks;
        UnityEngine.Object asset;
        for (int i = 0; i < paths.Count; i++)
        {
            if ((_path2Asset.ContainsKey(paths[i]) || paths[i] == string.Empty) && _path2GetObjectCallBack.TryGetValue(paths[i], out getCallBacks))
            {
                List<object[]> args = _path2GetObjectCallBackParams[paths[i]];
                _path2GetObjectCallBack.Remove(paths[i]);
                _path2GetObjectCallBackParams.Remove(paths[i]);
                _path2Asset.TryGetValue(paths[i], out asset);
                for (int j = 0; j < getCallBacks.Count; j++)
                {
                    getCallBacks[j](paths[i], asset, args[j]);
                }
            }
        }
    }

    /// <summary>
    /// The asset is in: stored (null for a failed load) for DoUpdate to hand out.
    /// </summary>
    protected override void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {
        base.OnAssetLoadBack(shortPath, asset);
        _inLoadingAssets.Remove(shortPath);
        _path2Asset[shortPath] = asset;
    }

    /// <summary>
    /// The asset the pool keeps from a loaded bundle: its first one.
    /// </summary>
    protected virtual UnityEngine.Object TakeAsset(AssetBundle bundle)
    {
        UnityEngine.Object[] assets = bundle.LoadAllAssets();
        return assets != null && assets.Length != 0 ? assets[0] : null;
    }

    /// <summary>
    /// Starts the load unless the asset is in or loading; the empty path is never loaded, and a
    /// path whose load failed is loaded again.
    /// </summary>
    void LoadAsset(string shortPath)
    {
        if (shortPath == string.Empty || IsAssetExists(shortPath) || _inLoadingAssets.Contains(shortPath)) return;
        _path2Asset.Remove(shortPath);
        _inLoadingAssets.Add(shortPath);
        WEntry.instance.GetManager<WLoadManager>().Load(shortPath, OnBundleLoadBack);
    }

    void OnBundleLoadBack(string shortPath, AssetBundle bundle)
    {
        // Unloaded while it was loading.
        if (!_inLoadingAssets.Contains(shortPath))
        {
            WEntry.instance.GetManager<WLoadManager>().UnLoad(shortPath);
            return;
        }
        UnityEngine.Object asset = bundle != null ? TakeAsset(bundle) : null;
        if (bundle != null && asset == null)
        {
            Debug.LogError("资源包中没有可用的资源:" + shortPath);
        }
        OnAssetLoadBack(shortPath, asset);
    }

    static void AddCallBack<T>(Dictionary<string, List<T>> callBacks, Dictionary<string, List<object[]>> args, string shortPath, T callBack, object[] callBackArgs)
    {
        if (!callBacks.ContainsKey(shortPath))
        {
            callBacks.Add(shortPath, new List<T>());
            args.Add(shortPath, new List<object[]>());
        }
        callBacks[shortPath].Add(callBack);
        args[shortPath].Add(callBackArgs);
    }
}
