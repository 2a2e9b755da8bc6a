/*
 * A pooled game object holder. A container transform is either supplied by the caller or taken
 * from the game object pool. LoadGameObject only records a path; the next DoUpdate requests the
 * instance asynchronously from the pool. The callback keeps the result only if it still matches
 * the path and the holder is not released. The old instance goes back to the pool, and the new one
 * is parented and reset. DoDestroy returns what this holder took and marks it released.
 */
using System;
using UnityEngine;

public abstract class WGameObject : WLogic
{
    Transform _transform;
    protected bool _isReleased;
    protected string _bundlePath;

    GameObject _loadGameobject;
    WMultInstancePool _pool;
    Transform _specifyTransfram;
    bool _needLoad;
    public WGameObject(WMultInstancePool pool, Transform parent = null)
    {
        _pool = pool;
        _specifyTransfram = parent;
        if (_specifyTransfram != null)
        {
            _transform = _specifyTransfram;
        }
        else
        {
            // Without a parent, a container object is borrowed from WGameObjectPool; DoDestroy
            // returns it only in this case.
            _transform = WEntry.instance.GetLogic<WGameObjectPool>().GetObjectSync<GameObject>().transform;
        }
    }
    public virtual string name { get { return string.Empty; } set { } }
    public Transform transform { get { return _transform; } }
    public bool isReleased { get { return _isReleased; } }
    public GameObject loadGameobject { get { return _loadGameobject; } }
    public WMultInstancePool pool { get { return _pool; } }
    public Transform specifyTransfram { get { return _specifyTransfram; } }
    public void LoadGameObject(string shortPath, bool forceUpdate = false)
    {
        // Requesting the same path again is ignored unless forceUpdate is set. A change returns
        // the current instance at once, and the new load waits for the next DoUpdate.
        if (shortPath != _bundlePath || forceUpdate)
        {
            CleanGameObject();
            _bundlePath = shortPath;
            _needLoad = true;
        }
    }
    void OnGameObjectLoadComplete(string shortPath, UnityEngine.Object asset, params object[] args)
    {
        // A result for a path that has since changed, or one arriving after release, goes straight
        // back to the pool. A later result for the same path replaces the earlier instance, which
        // goes back to the pool.
        if (!_isReleased && shortPath == _bundlePath)
        {
            CleanGameObject();
            _loadGameobject = asset as GameObject;
            InitGameObject();
        }
        else if (_pool != null)
        {
            _pool.RetrieveObject(asset);
        }
    }
    protected virtual void CleanGameObject()
    {
        if (_pool != null)
        {
            _pool.RetrieveObject(_loadGameobject);
        }
        _loadGameobject = null;
    }

    protected virtual void InitGameObject()
    {
        if (_loadGameobject != null)
        {
            // Parented under the container with identity local pose, and given the container's
            // layer, so subclasses can adjust from a known baseline.
            _loadGameobject.transform.SetParent(_transform);
            _loadGameobject.transform.localPosition = Vector3.zero;
            _loadGameobject.transform.localEulerAngles = Vector3.zero;
            _loadGameobject.transform.localScale = Vector3.one;
            _loadGameobject.SetLayer(_transform.gameObject.layer);
        }
    }
    public override void DoUpdate()
    {
        if (_needLoad)
        {
            if (_pool != null)
            {
                // One request per LoadGameObject call; _needLoad is cleared even without a pool,
                // so the warning is logged once per request.
                _pool.GetObjectNoSync(_bundlePath, OnGameObjectLoadComplete);
            }
            else
            {
                Debug.LogWarning("未指定LGameObject使用的内存池，无法加载对象!");
            }
            _needLoad = false;
        }
    }
    public override void DoDestroy()
    {
        if (_isReleased)
        {
            return;
        }
        // Routes through LoadGameObject so that, when the path changes, CleanGameObject gives the
        // current instance back to its pool.
        LoadGameObject(string.Empty);
        if (_specifyTransfram == null)
        {
            WEntry.instance.GetLogic<WGameObjectPool>().RetrieveObject(_transform.gameObject);
        }
        _specifyTransfram = null;
        _transform = null;
        _isReleased = true;
    }
}
