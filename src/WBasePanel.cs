/*
 * Base for panels and sub-panels. It keeps the panel's GameObject, its WPanelHierarchy node index
 * and its open flag. OnPrefabLoadBack stores the loaded object and then calls DoStart, so
 * subclasses can look up nodes in DoStart. Open and Close here only flip the flag, and DoDestroy
 * hands the object back to WPanelPool for destruction.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 面板接口
/// </summary>
public abstract class WBasePanel : WLogic
{
    // 程序默认在Panel预设上绑在脚本
    protected GameObject _gameobject;
    public GameObject gameobject
    { get { return _gameobject; } }


    // 界面挂载节点的容器,用于快捷查找
    protected WPanelHierarchy _panelHierarchy;

    //界面是否打开了
    private bool _isOpened = false;
    public bool isOpened
    { get { return _isOpened; } }

    /// <summary>
    /// 预制体加载完成的回调
    /// </summary>
    public virtual void OnPrefabLoadBack(string shortPath, Object asset, params object[] args)
    {
        // A non-GameObject or null asset leaves _gameobject null. The error is logged, but DoStart
        // still runs below.
        _gameobject = asset as GameObject;
        if (_gameobject != null)
        {
            //获取挂载所有子节点的hierarchy,便子节点的查找
            _panelHierarchy = _gameobject.GetComponent<WPanelHierarchy>();
            if (_panelHierarchy == null)
            {
                Debug.LogWarning("Panel预设缺少PanelHierarchy组件，无节点记录信息！");
            }
        }
        else
            Debug.LogError("界面" + GetType() + "的GameObjec不存在！");

        // DoStart runs only after _gameobject and _panelHierarchy are set, so overrides can use
        // FindUINode safely.
        DoStart();
    }

    /// <summary>
    /// 加载完整后执行的事件
    /// </summary>
    public virtual void DoStart() { }

    /// <summary>
    /// 预载所有需要的纹理资源
    /// </summary>
    /// <returns></returns>
    public virtual List<string> ParsePreLoadTextures(params object[] args)
    { return new List<string>(); }

    /// <summary>
    /// 预载所有需要的UIEffect资源
    /// </summary>
    /// <returns></returns>
    public virtual List<string> ParsePreLoadUIEffects(params object[] args)
    {
        return new List<string>();
    }

    /// <summary>
    /// 预载所有需要的组件资源
    /// </summary>
    /// <returns></returns>
    public virtual List<string> ParsePreLoadComponents(params object[] args)
    { return new List<string>(); }

    #region 多语言接口

    public virtual void UpdateLanguage(SystemLanguage currentLanguage) { }
    #endregion


    #region 开关流程

    /// <summary>
    /// 打开界面
    /// </summary>
    public virtual void Open(params object[] args)
    {
        _isOpened = true;
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public virtual void Close()
    {
        _isOpened = false;
    }

    
  


    public override void DoDestroy()
    {
        // The object goes back with ERetrieveType.ToDestroy, unlike WUIComponent, which returns
        // its object with ToPool.
        WEntry.instance.GetLogic<WPanelPool>().RetrieveObject(_gameobject, ERetrieveType.ToDestroy);

    }

    #endregion

    /// <summary>
    /// 释放UI特效
    /// </summary>
    /// <param name="tf"></param>
    public void ReleaseUIEffect(Transform tf)
    {
    }


    /// <summary>
    /// 根据节点查找组件
    /// </summary>
    /// <param name="tfName"></param>
    public Transform FindUINode(string tfName)
    {
        // Without a WPanelHierarchy on the prefab, every node lookup returns null.
        if(_panelHierarchy != null)
        {
            return _panelHierarchy.FindNode( tfName );
        }
        return null;
    }

    /// <summary>
    /// 找组件
    /// </summary>
    /// <param name="tfName"></param>
    public T GetComponentInNode<T>(string tfName) where T : Component
    {
        Transform tf = FindUINode(tfName);
        if (tf != null) return tf.GetComponent<T>();

        // A missing node gives null, because T is always a Component, which is a reference type.
        return default(T);
    }
}
