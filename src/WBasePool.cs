/*
 * Base for asset pools keyed by short path, plus the entry type used for pooled instances. Each
 * pool creates an inactive group GameObject under the pool manager's group root, and anything
 * parented beneath it stays hidden. The protected dictionaries hold loaded assets and the queued
 * preload and get-object callbacks with their argument lists. Subclasses fill these dictionaries
 * and override the virtual load, get and unload methods, which are empty or return defaults here.
 * DoDestroy removes the group GameObject with everything under it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One pooled instance: the GameObject, the short path it was made from, and inUse, which
/// WMultInstancePool sets when the instance is handed out and clears when it is retrieved.
/// </summary>
public class WMultPoolObject
{
    public string shortPath;
    public bool inUse;
    public GameObject gameobject;

    public WMultPoolObject(string shortPath, GameObject gb)
    {
        this.shortPath = shortPath;
        gameobject = gb;
    }
}

public abstract class WBasePool : WLogic
{
    /// <summary>
    /// Parent for everything this pool keeps; it is created inactive, so children under it are
    /// inactive in the hierarchy.
    /// </summary>
    protected GameObject _groupRoot;
    /// <summary>
    /// 短路径-》实例
    /// </summary>
    protected Dictionary<string, UnityEngine.Object> _path2Asset = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// 短路径-》预加载回调
    /// </summary>
    protected Dictionary<string, List<Action<string, object[]>>> _path2PreLoadCallBack = new Dictionary<string, List<Action<string, object[]>>>();
    /// <summary>
    /// 短路径-》预加载回调的参数
    /// </summary>
    protected Dictionary<string, List<object[]>> _path2PreLoadCallBackArgs = new Dictionary<string, List<object[]>>();

    /// <summary>
    /// 短路径-》同步获取物体回调
    /// </summary>
    protected Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>> _path2GetObjectCallBack = new Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>>();
    /// <summary>
    /// 短路径-》同步获取物体回调参数
    /// </summary>
    protected Dictionary<string, List<object[]>> _path2GetObjectCallBackParams = new Dictionary<string, List<object[]>>();

    /// <summary>
    /// 正在获取的短路径List
    /// </summary>
    protected List<string> _inLoadingAssets = new List<string>();

    /// <summary>
    /// 资源清除时忽略的短路径List
    /// </summary>
    protected List<string> _ignorePathListWhenClean = new List<string>();

    public WBasePool(string groupName)
    {
        _groupRoot = new GameObject(groupName);
        // Needs a WPoolManager registered in WEntry before any pool is constructed, or this lookup
        // has nothing to parent to.
        _groupRoot.transform.SetParent(WEntry.instance.GetManager<WPoolManager>().poolGroupRoot.transform);
        // Deactivating the root keeps idle pooled objects from rendering or running their scripts.
        _groupRoot.SetActive(false);
    }

    /// <summary>
    /// 主资源是否作为其他资源的依赖列表中
    /// </summary>
    protected virtual bool mainAssetIsDependAsset { get { return true; } }
    /// <summary>
    /// 是否保存从assetbundle中读出来的主asset
    /// 比如，一个Tex2D的assetbundle，你GetObject获取的是Tex2D的Instance,还是hold其ab到内存池中
    /// </summary>
    protected virtual bool saveMainAssetBundle { get { return true; } }

    /// <summary>
    /// 预加载，
    /// 注意不是真的实例化出前置短路径表示的对象，而是解析该短路径中有几个resources资源
    /// 然后加载对应的resources，保存到内存池到_path2Asset中
    /// </summary>
    public virtual void Preload(string shortPath, uint count = 1, Action<string, object[]> callBack = null, params object[] args)
    {

    }

    public virtual T GetObjectSync<T>(string shortPath) where T : UnityEngine.Object
    {
        // Base version has no lookup and always returns null.
        return null;
    }

    public virtual void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {

    }

    public virtual void UnLoadAsset(string shortPath)
    {

    }

    public void UnLoadAsset(UnityEngine.Object asset)
    {
        // Scans _path2Asset by reference and unloads only the first matching key; leaving the loop
        // at once means the enumeration is not continued after UnLoadAsset(key) has run.
        if (asset != null)
        {
            foreach (string key in _path2Asset.Keys)
            {
                if (_path2Asset[key] == asset)
                {
                    UnLoadAsset(key);
                    break;
                }
            }
        }
    }

    public virtual bool MarkAssetIgnoreWhenClean(string shortPath)
    {
        // Returns true here without adding anything to _ignorePathListWhenClean.
        return true;
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
        if (_groupRoot != null)
        {
            // DestroyImmediate removes the group root and all pooled children in the same call,
            // not at the end of the frame.
            GameObject.DestroyImmediate(_groupRoot);
        }
    }

    /// <summary>
    /// Hook run when an asset finishes loading; WMultInstancePool calls this first, then builds
    /// instances.
    /// </summary>
    protected virtual void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {

    }

    public virtual bool IsAssetExists(string shortPath)
    {
        UnityEngine.Object tempAsset = null;
        // A path counts as present only when its key exists and the stored object is non-null;
        // with Unity's == a destroyed asset also reads as null, so it returns false.
        if (_path2Asset.TryGetValue(shortPath, out tempAsset))
        {
            return tempAsset != null;
        }
        return false;
    }
}
