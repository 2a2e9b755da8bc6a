/*
 * Keeps several live GameObject instances per short path on top of WNoneInstancePool's asset
 * handling. Once an asset is in _path2Asset, Preload and OnAssetLoadBack instantiate idle copies
 * and park them under the inactive Instances root. Each DoUpdate drains the queued preload and
 * get-object callbacks for paths whose asset is present, handing out idle copies first and
 * instantiating more when none are left. RetrieveObject parks an instance again for reuse, while
 * UnLoadAsset and DoClean destroy a path's instances. _path2PoolObjectDict and _path2PreLoadCount
 * are the state these methods share.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class WMultInstancePool : WNoneInstancePool
{
    /// <summary>
    /// Child of the inactive group root, so instances parked here are inactive; it takes the group
    /// root's layer.
    /// </summary>
    protected GameObject _instanceRoot;

    /// <summary>
    /// 短路径-》实例队列
    /// </summary>
    protected Dictionary<string, List<WMultPoolObject>> _path2PoolObjectDict = new Dictionary<string, List<WMultPoolObject>>();
    /// <summary>
    /// 预加载时, 某个短路径对应的预加载数量
    /// </summary>
    protected Dictionary<string, uint> _path2PreLoadCount = new Dictionary<string, uint>();

    public WMultInstancePool(string pollName)
        : base(pollName)
    {
        _instanceRoot = new GameObject("Instances");
        _instanceRoot.transform.SetParent(_groupRoot.transform);
        WTools.SetLayer(_instanceRoot, _groupRoot.layer, true);
    }

    /// <summary>
    /// Runs on every instance before it is handed out. It resets the layer to Layer_Default because
    /// parking an instance gives it the instance root's layer.
    /// </summary>
    public virtual void InstanceInit(GameObject gb)
    {
        if (gb != null)
        {
            WTools.SetLayer(gb, WDefine.Layer_Default, true);
        }
    }

    public override void DoUpdate()
    {
        // Loops over a list made from the keys, not the live key collection, because entries are
        // removed inside the loop.
        List<string> tempPathList = WTools.ToDynList<string>(_path2PreLoadCallBack.Keys);
        foreach (string path in tempPathList)
        {
            // An empty path, which Preload uses in place of null, is flushed even without a loaded
            // asset, so its callbacks still run.
            if (_path2Asset.ContainsKey(path) || path == string.Empty)
            {
                for (int i = 0, count = _path2PreLoadCallBack[path].Count; i < count; i++)
                {
                    if (_path2PreLoadCallBack[path][i] != null)
                    {
                        // Callbacks run in queue order, each with the argument array at the same
                        // index in _path2PreLoadCallBackArgs.
                        _path2PreLoadCallBack[path][i](path, _path2PreLoadCallBackArgs[path][i]);
                    }
                }
                _path2PreLoadCallBack.Remove(path);
                _path2PreLoadCallBackArgs.Remove(path);
            }
        }

        tempPathList = WTools.ToDynList<string>(_path2GetObjectCallBack.Keys);
        UnityEngine.Object tempAsset;
        WMultPoolObject poolObject = null;
        foreach (string path in tempPathList)
        {
            if (_path2Asset.ContainsKey(path) || path == string.Empty)
            {
                // tempAsset stays null for the empty path or when the stored asset is null.
                _path2Asset.TryGetValue(path, out tempAsset);
                List<WMultPoolObject> poolObjects = new List<WMultPoolObject>();
                if (_path2PoolObjectDict.ContainsKey(path))
                {
                    for (int i = 0, count = _path2PoolObjectDict[path].Count; i < count; i++)
                    {
                        poolObject = _path2PoolObjectDict[path][i];
                        // Entries whose GameObject was destroyed are pruned. Stepping i and count
                        // back keeps the next entry from being skipped: with [dead A, B], A is
                        // removed at i 0 and B is then checked at i 0.
                        if (poolObject.gameobject == null)
                        {
                            _path2PoolObjectDict[path].RemoveAt(i);
                            i--;
                            count--;
                            continue;
                        }
                        if (poolObject.shortPath == path && !poolObject.inUse)
                        {
                            poolObjects.Add(poolObject);
                        }
                    }
                }
                // Each non-null callback takes an idle instance if one is left, else a new copy of
                // the asset, else null. With three callbacks and one idle instance, the first gets
                // the idle one and the other two get new copies.
                for (int i = 0, count = _path2GetObjectCallBack[path].Count; i < count; i++)
                {
                    var callBack = _path2GetObjectCallBack[path][i];
                    if (callBack != null)
                    {
                        if (poolObjects.Count != 0)
                        {
                            poolObject = poolObjects[0];
                            poolObjects.RemoveAt(0);
                        }
                        else if (tempAsset != null)
                        {
                            poolObject = CreatePoolObject(path, UnityEngine.Object.Instantiate(tempAsset) as GameObject);
                            if (!_path2PoolObjectDict.ContainsKey(path))
                            {
                                _path2PoolObjectDict.Add(path, new List<WMultPoolObject>());
                            }
                            // New copies join the path's list at once, so RetrieveObject can find
                            // them later.
                            _path2PoolObjectDict[path].Add(poolObject);
                        }
                        else
                        {
                            poolObject = null;
                        }
                        if (poolObject != null)
                        {
                            InstanceInit(poolObject.gameobject);
                            // inUse keeps this instance from being handed out again until it is
                            // retrieved. Unparenting moves it out of the inactive group root so it
                            // can be active in the scene.
                            poolObject.inUse = true;
                            poolObject.gameobject.transform.SetParent(null);
                            callBack(path, poolObject.gameobject, _path2GetObjectCallBackParams[path][i]);
                        }
                        else
                        {
                            callBack(path, null, _path2GetObjectCallBackParams[path][i]);
                        }
                    }
                }
                // The whole queue for the path is dropped once drained, including any null
                // callbacks.
                _path2GetObjectCallBack.Remove(path);
                _path2GetObjectCallBackParams.Remove(path);
            }
        }
    }

    public override void Preload(string shortPath, uint count = 1, Action<string, object[]> callBack = null, params object[] args)
    {

        // Null is turned into the empty string so it can serve as a dictionary key.
        if (string.IsNullOrEmpty(shortPath)) shortPath = string.Empty;
        if (!_path2PreLoadCount.ContainsKey(shortPath))
        {
            _path2PreLoadCount.Add(shortPath, 0);
        }
        // The pending count adds up across calls and is held between 1 and 200. For example, 0
        // plus 0 gives 1, and 150 plus 100 gives 200.
        _path2PreLoadCount[shortPath] = (uint)Mathf.Max(1, _path2PreLoadCount[shortPath] + count);
        _path2PreLoadCount[shortPath] = (uint)Mathf.Min(200, _path2PreLoadCount[shortPath]);

        // If the asset is already loaded, idle copies are made now instead of waiting for
        // OnAssetLoadBack.
        if (_path2Asset.ContainsKey(shortPath))
        {
            if (_path2Asset[shortPath] is GameObject)
            {
                GameObject tempGB = _path2Asset[shortPath] as GameObject;
                if (!_path2PoolObjectDict.ContainsKey(shortPath))
                {
                    _path2PoolObjectDict.Add(shortPath, new List<WMultPoolObject>());
                }
                int idleNum = 0;
                foreach (WMultPoolObject poolObj in _path2PoolObjectDict[shortPath])
                {
                    if (!poolObj.inUse && poolObj.gameobject != null)
                        idleNum++;
                }

                // Only this call's count is compared with the idle instances that are still alive.
                // With count 3 and one idle, two copies are made. The pending count is cleared
                // only when copies are made here; otherwise it stays.
                if (count > idleNum)
                {
                    WMultPoolObject poolObj;
                    for (int i = 0; i < count - idleNum; i++)
                    {
                        poolObj = CreatePoolObject(shortPath, GameObject.Instantiate<GameObject>(tempGB));
                        // New copies are parked under the inactive instance root as idle
                        // instances.
                        poolObj.gameobject.transform.SetParent(_instanceRoot.transform);
                        _path2PoolObjectDict[shortPath].Add(poolObj);
                    }
                    _path2PreLoadCount.Remove(shortPath);
                }
            }
        }
        // The same arguments then go to WNoneInstancePool.Preload.
        base.Preload(shortPath, count, callBack, args);
    }

    public override void RetrieveObject(UnityEngine.Object obj, ERetrieveType retrieveType = ERetrieveType.ToPool)
    {
        // The object is matched by reference across every path's list. The break ends only the
        // current path's list, and the outer loop goes on through the other paths.
        foreach (var item in _path2PoolObjectDict)
        {
            foreach (var pObj in item.Value)
            {
                if (pObj.gameobject == obj)
                {
                    // inUse is cleared even when the GameObject was already destroyed; only a live
                    // one is parked.
                    pObj.inUse = false;
                    if (pObj.gameobject != null)
                    {
                        RetrieveMultPoolObject(pObj, retrieveType);
                    }
                    break;
                }
            }
        }
    }

    public override void UnLoadAsset(string shortPath)
    {
        // Empty paths are ignored, so nothing is unloaded for the empty-path key here.
        if (string.IsNullOrEmpty(shortPath)) return;
        if (_path2PreLoadCount.ContainsKey(shortPath))
        {
            _path2PreLoadCount.Remove(shortPath);
        }
        if (_path2PoolObjectDict.ContainsKey(shortPath))
        {
            foreach (WMultPoolObject po in _path2PoolObjectDict[shortPath])
            {
                // Every instance of the path is destroyed, including ones still handed out, before
                // the asset itself goes to the base unload.
                RetrieveMultPoolObject(po, ERetrieveType.ToDestroy);
            }
            _path2PoolObjectDict[shortPath].Clear();
            _path2PoolObjectDict.Remove(shortPath);
        }
        base.UnLoadAsset(shortPath);
    }

    //清除无效的内存池
    public override void DoClean()
    {
        // Base cleanup runs first. Then pending preload counts are dropped for paths not listed in
        // _inLoadingAssets, and pools whose path no longer has an asset in _path2Asset are
        // destroyed.
        base.DoClean();

        List<string> tempPathList = WTools.ToDynList<string>(_path2PreLoadCount.Keys);
        for (int i = 0, count = tempPathList.Count; i < count; i++)
        {
            if (!_inLoadingAssets.Contains(tempPathList[i]) && _path2PreLoadCount.ContainsKey(tempPathList[i]))
            {
                _path2PreLoadCount.Remove(tempPathList[i]);
            }
        }

        tempPathList = WTools.ToDynList<string>(_path2PoolObjectDict.Keys);
        List<WMultPoolObject> tempPoolObjects;
        for (int i = 0, count = tempPathList.Count; i < count; i++)
        {
            if (!_path2Asset.ContainsKey(tempPathList[i]) && _path2PoolObjectDict.TryGetValue(tempPathList[i], out tempPoolObjects))
            {
                for (int j = 0, jcount = tempPoolObjects.Count; j < jcount; j++)
                {
                    RetrieveMultPoolObject(tempPoolObjects[j], ERetrieveType.ToDestroy);
                }
                _path2PoolObjectDict.Remove(tempPathList[i]);
            }
        }
    }

    protected override void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {
        base.OnAssetLoadBack(shortPath, asset);
        // Copies are made only if the base load put the path into _path2Asset and the asset is a
        // GameObject.
        if (_path2Asset.ContainsKey(shortPath))
        {
            if (asset is GameObject)
            {
                if (_path2PreLoadCount.ContainsKey(shortPath))
                {
                    if (!_path2PoolObjectDict.ContainsKey(shortPath))
                    {
                        _path2PoolObjectDict.Add(shortPath, new List<WMultPoolObject>());
                    }
                    // The count gathered by earlier Preload calls is used here. For example,
                    // Preload 5 and then 3 before loading gives 8 idle copies, and the count is
                    // then cleared.
                    uint tempCount = _path2PreLoadCount[shortPath];
                    WMultPoolObject temppoolObj;
                    for (int i = 0; i < tempCount; i++)
                    {
                        temppoolObj = CreatePoolObject(shortPath, UnityEngine.Object.Instantiate(asset) as GameObject);
                        temppoolObj.gameobject.transform.SetParent(_instanceRoot.transform);
                        _path2PoolObjectDict[shortPath].Add(temppoolObj);
                    }
                    _path2PreLoadCount.Remove(shortPath);
                }
            }
            else if (asset != null)
            {
                // Non-GameObject assets only log a warning; no instances are made.
                Debug.LogWarning("非GameObject类型用了多实例内存池!");
            }
        }
    }

    /// <summary>
    /// Factory used wherever an instance is made, so a subclass can return its own entry type.
    /// </summary>
    protected virtual WMultPoolObject CreatePoolObject(string shortPath, GameObject instance)
    {
        return new WMultPoolObject(shortPath, instance);
    }

    protected virtual void RetrieveMultPoolObject(WMultPoolObject poolObj, ERetrieveType retrieveType = ERetrieveType.ToPool)
    {
        if (retrieveType == ERetrieveType.ToDestroy)
        {
            // Destroyed immediately, and the reference is nulled so later scans treat the entry as
            // dead. DoUpdate prunes such entries, and Preload does not count them as idle.
            GameObject.DestroyImmediate(poolObj.gameobject);
            poolObj.gameobject = null;
        }
        else if (poolObj.gameobject != null)
        {
            // Parking under the inactive root with its layer hides the instance until it is handed
            // out again.
            poolObj.gameobject.transform.SetParent(_instanceRoot.transform);
            WTools.SetLayer(poolObj.gameobject, _instanceRoot.layer, true);
        }
        else
        {
            Debug.LogWarning("非GameObject类型用了多实例内存池!");
        }
    }
}
