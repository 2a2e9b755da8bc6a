/*
 * A reusable UI element taken from WComponentPool and attached under a given parent. The
 * constructor gets the object synchronously by prefab name, copies the parent's layer onto it,
 * re-parents it with a zeroed local transform and activates it. FindComponentNode and
 * GetComponentInNode look up child nodes through the object's WPanelHierarchy. DoDestroy returns
 * the object to the pool and sets isRelease.
 */
using UnityEngine;

public class WUIComponent : WLogic
{
    private string _prefabName;

    //程序默认在Panel预设上绑在脚本
    protected GameObject _gameObject;
    private RectTransform _rectTf;

    //界面挂载节点的容器
    protected WPanelHierarchy _panelHierarchy;
    /// <summary>
    /// This flag becomes true after DoDestroy has returned the object to the pool.
    /// </summary>
    private bool _isRelease = false;

    public WUIComponent(string prefabName, Transform parent)
    {
        _prefabName = prefabName;

        // The prefab name is turned into a component asset path, and the object comes from the
        // pool at once. No preloading happens here.
        _gameObject = WEntry.instance.GetLogic<WComponentPool>().GetObjectSync<GameObject>(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(prefabName, UIAssetType.Component));
        // If the pool returns nothing, every field except _prefabName stays null.
        if (_gameObject != null)
        {
            WTools.SetLayer(_gameObject, parent.gameObject.layer, true );
            _rectTf = _gameObject.transform as RectTransform;
            _panelHierarchy = _gameObject.GetComponent<WPanelHierarchy>();

            // Position, scale and rotation are reset after parenting, so the element sits at the
            // parent's origin with no leftover transform.
            _rectTf.SetParent(parent);
            _rectTf.localPosition = Vector3.zero;
            _rectTf.localScale = Vector3.one;
            _rectTf.localEulerAngles = Vector3.zero;

            _gameObject.SetActive(true);
        }
    }

    public string prefabName
    { get { return _prefabName; } }

    public GameObject gameObject
    { get { return _gameObject; } }

    public RectTransform rectTf
    { get { return _rectTf; } }

    public bool isRelease
    { get { return _isRelease; } }

    public override void DoDestroy()
    {
        // ToPool keeps the object for reuse instead of destroying it.
        WEntry.instance.GetLogic<WComponentPool>().RetrieveObject(_gameObject, ERetrieveType.ToPool);
        _isRelease = true;
    }

    #region 功能函数


    /// <summary>
    /// 根据节点查找组件
    /// </summary>
    /// <param name="tfName"></param>
    public Transform FindComponentNode(string tfName)
    {
        // Without a WPanelHierarchy, lookups return null, and GetComponentInNode then returns null
        // as well.
        if (_panelHierarchy != null)
        {
            return _panelHierarchy.FindNode(tfName);
        }
        return null;
    }

    /// <summary>
    /// 找组件
    /// </summary>
    /// <param name="tfName"></param>
    public T GetComponentInNode<T>(string tfName) where T : Component
    {
        Transform tf = FindComponentNode(tfName);
        if (tf != null) return tf.GetComponent<T>();

        return default(T);
    }

    #endregion
}
