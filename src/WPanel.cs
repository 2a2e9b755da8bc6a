/*
 * Top-level panel that owns a list of sub-panels and manages the panel's load, open and close
 * cycle through WUIManager. PreLoad asks several pools for the panel prefab and for the assets the
 * panel and its sub-panels list. It counts each request in _inPreloadingAssetPathList. When the
 * last callback arrives, it fetches the prefab and runs OnPrefabLoadBack. That step places the
 * object under the UI canvas, sets it up and passes it on to every sub-panel. Open, Close,
 * DoUpdate, DoOnGUI and UpdateLanguage each pass the call on to sub-panels, either the opened ones
 * or those marked for direct opening.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 面板接口
/// </summary>
public abstract class WPanel : WBasePanel
{
    private bool _isMode = false;
    private string _prefabName = string.Empty;
    /// <summary>
    /// int.MinValue is the default meaning "no fixed depth"; LoadingPanel passes 1000.
    /// </summary>
    private int _fixDepth = int.MinValue;

    protected List<WSubPanel> _subPanels = new List<WSubPanel>();
    /// <summary>
    /// This records, for each sub-panel, whether it opens together with the parent panel.
    /// </summary>
    private Dictionary<WSubPanel, bool> _subPanels2isDirectOpen = new Dictionary<WSubPanel, bool>();
    //还需要预载的资源
    protected List<string> _inPreloadingAssetPathList = new List<string>();

    public WPanel( string prefabName,int fixDepth = int.MinValue, bool isMode = false)
    {
        _prefabName = prefabName;
        _fixDepth = fixDepth;
        _isMode = isMode;
    }

    public string prefabName { get { return _prefabName; } }
    public int fixDepth { get { return _fixDepth; } }
    public bool isMode { get { return _isMode; } }




    #region 生命周期

    /// <summary>
    /// 缓存的预制体回调事件
    /// </summary>
    public override void OnPrefabLoadBack(string shortPath,Object asset, params object[] args)
    {
        // If the asset is not a GameObject, an empty placeholder named after the panel type plus
        // "_FailBack" is set up the same way.
        GameObject goTmp = asset as GameObject;

        if (goTmp == null)
        {
            goTmp = new GameObject(GetType().ToString() + "_FailBack");
        }

        // A WPanelHierarchy is added when the prefab has none, so the base class's node lookups
        // have a component to call.
        if(goTmp.GetComponent<WPanelHierarchy>() == null)
        {
            goTmp.AddComponent<WPanelHierarchy>();
        }

        goTmp.transform.SetParent(WEntry.instance.GetManager<WUIManager>().canvas.transform);
        if (goTmp.transform is RectTransform)
        {
            RectTransform rectf = goTmp.transform as RectTransform;
            rectf.localPosition = Vector3.zero;
            rectf.sizeDelta = Vector2.zero;
            rectf.localScale = Vector3.one;
        }
        // The object starts inactive; Open activates it.
        goTmp.SetActive(false);
        // Renaming to prefabName lets a later PreLoad find the object under the canvas and skip
        // requesting the prefab again.
        goTmp.name = prefabName;

        base.OnPrefabLoadBack(shortPath,asset, args);

        // Sub-panels receive the same asset, so they share the parent's GameObject and node index.
        for (int i = 0; i < _subPanels.Count; i++)
        {
            _subPanels[i].OnPrefabLoadBack(shortPath, asset, args);
        }

        // Language is applied last, after DoStart has cached the nodes.
        UpdateLanguage(ClientConfig.LANGUAGE);
    }

    /// <summary>
    /// 加载完整后执行的事件
    /// </summary>
    public override void DoStart()
    {
        base.DoStart();

        if (_isMode)
        {
            ChangeMode( true );
        }
    }


    /// <summary>
    /// 预载所有需要的组件资源
    /// </summary>
    /// <returns></returns>
    public override List<string> ParsePreLoadComponents(params object[] args)
    {
        List<string> componentAsset = base.ParsePreLoadComponents(args);
        for (int i = 0; i < _subPanels.Count; i++)
        {
            // Sub-panels are queried with no arguments; args is used only for this panel's own
            // list.
            componentAsset.AddRange(_subPanels[i].ParsePreLoadComponents());
        }
        return componentAsset;
    }

    /// <summary>
    /// 预载所有需要的纹理资源
    /// </summary>
    /// <returns></returns>
    public override List<string> ParsePreLoadTextures(params object[] args)
    {
        List<string> textureAsset = base.ParsePreLoadTextures(args);

        for (int i = 0; i < _subPanels.Count; i++)
        {
            textureAsset.AddRange(_subPanels[i].ParsePreLoadTextures());
        }
        return textureAsset;
    }

    /// <summary>
    /// 预载所有需要的UideEffect资源
    /// </summary>
    /// <returns></returns>
    public override List<string> ParsePreLoadUIEffects(params object[] args)
    {
        List<string> list = base.ParsePreLoadUIEffects(args);

        for (int i = 0; i < _subPanels.Count; i++)
        {
            list.AddRange(_subPanels[i].ParsePreLoadUIEffects());
        }
        return list;
    }

    /// <summary>
    /// 预载资源
    /// </summary>
    public void PreLoad(params object[] args)
    {
        // Preloading is skipped entirely once the panel has its GameObject.
        if (_gameobject == null)
        {
            Transform findTf = WEntry.instance.GetManager<WUIManager>().canvas.transform.Find(prefabName);
            if ( findTf == null )
            {
                string uiAssetPath = WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(_prefabName, UIAssetType.Panel);
                WEntry.instance.GetLogic<WPanelPool>().Preload( uiAssetPath, 1 , (shortPath, arguments)=> { OnPreloadingCallBack( shortPath, arguments ); } );
                // Every requested path is recorded here. OnPreloadingCallBack finishes loading
                // only when the list is empty again.
                _inPreloadingAssetPathList.Add(uiAssetPath);
            }

            // Component, texture and effect assets are requested even when the panel object
            // already sits on the canvas.
            List<string> assetPath = ParsePreLoadComponents( args );
            for (int i = 0, max = assetPath.Count; i < max; ++i)
            {
                string shortPath = assetPath[i];
                WEntry.instance.GetLogic<WComponentPool>().Preload(shortPath, 10 , (shortPathTmp, arguments) => { OnPreloadingCallBack(shortPathTmp, arguments); });
                _inPreloadingAssetPathList.Add(shortPath);
            }

            assetPath = ParsePreLoadTextures(args);
            for (int i = 0, max = assetPath.Count; i < max; ++i)
            {
                string shortPath = assetPath[i];
                WEntry.instance.GetLogic<WTexturePool>().Preload(shortPath, 10 , (shortPathTmp, arguments) => { OnPreloadingCallBack(shortPathTmp, arguments); });
                _inPreloadingAssetPathList.Add(shortPath);
            }

            assetPath = ParsePreLoadUIEffects( args );
            for (int i = 0, max = assetPath.Count; i < max; ++i)
            {
                string shortPath = assetPath[i];
                WEntry.instance.GetLogic<WUIEffectPool>().Preload(shortPath, 2 , (shortPathTmp, arguments) => { OnPreloadingCallBack(shortPathTmp, arguments); });
                _inPreloadingAssetPathList.Add(shortPath);
            }
        }
    }

    private void OnPreloadingCallBack(string shortPath, params object[] args)
    {
        // List.Remove drops one entry, so a path listed twice needs two callbacks. A path that is
        // not in the list changes nothing.
        if (_inPreloadingAssetPathList.Contains(shortPath))
        {
            _inPreloadingAssetPathList.Remove(shortPath);
        }

        // If PreLoad requests nothing, no callback arrives and this step is never reached from
        // PreLoad.
        if(_inPreloadingAssetPathList.Count == 0)
        {
            string uiAssetPath = WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(_prefabName, UIAssetType.Panel);
            // The prefab is taken from WPanelPool synchronously here, after all requested assets
            // have reported back.
            OnPrefabLoadBack(uiAssetPath, WEntry.instance.GetLogic<WPanelPool>().GetObjectSync<GameObject>(uiAssetPath), new object[] { });
        }
    }
    #endregion


    #region 多语言接口

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage( currentLanguage );
        // Closed sub-panels are skipped.
        for(int i=0; i<_subPanels.Count; i++)
        {
            if (_subPanels[i].isOpened)
                _subPanels[i].UpdateLanguage( currentLanguage );
        }
    }
    #endregion


    /// <summary>
    /// 打开界面
    /// </summary>
    public override void Open(params object[] args)
    {
        if (!isOpened)
        {
            // When WUIManager already counts this panel as open, the open is done locally: set the
            // flag, activate the object and open the direct-open sub-panels. Otherwise the request
            // goes to WUIManager.OpenPanel with this panel's type.
            if (WEntry.instance.GetManager<WUIManager>().IsPanelOpened(this))
            {
                base.Open(args);
                _gameobject.SetActive(true);

                for(int i=0; i<_subPanels.Count; i++)
                {
                    if (_subPanels2isDirectOpen.ContainsKey(_subPanels[i])
                        && _subPanels2isDirectOpen[_subPanels[i]])
                    {
                        _subPanels[i].Open(args);
                    }
                }
            }
            else
            {
                WEntry.instance.GetManager<WUIManager>().OpenPanel(GetType(), null, args);
            }
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void Close()
    {
        if (isOpened)
        {
            // This mirrors Open. The close is done locally only when WUIManager no longer lists
            // the panel; otherwise the request goes to ClosePanel. Every opened sub-panel is
            // closed, whatever its direct-open flag.
            if (!WEntry.instance.GetManager<WUIManager>().IsPanelOpened(this))
            {
                base.Close();
                _gameobject.SetActive(false);
			
                for (int i = 0; i < _subPanels.Count; i++)
                {
                    if (_subPanels[i].isOpened)
                    {
                        _subPanels[i].Close();
                    }
                }
            }
            else
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel(GetType());
            }
        }
    }


    public override void DoUpdate()
    {
        base.DoUpdate();
        
        for(int i=0; i< _subPanels.Count; i++)
        {
            // Only opened sub-panels receive updates; DoOnGUI below follows the same rule.
            if (_subPanels[i].isOpened) _subPanels[i].DoUpdate();
        }
    }

    public override void DoOnGUI()
    {
        base.DoOnGUI();

        for (int i = 0; i < _subPanels.Count; i++)
        {
            if( _subPanels[i].isOpened ) _subPanels[i].DoOnGUI();
        }
    }
    #region function

    /// <summary>
    /// 加入一个子界面
    /// </summary>
    /// <param name="sub"></param>
    protected void AddSubDailog( WSubPanel sub, bool isDirectOpen = true )
    {
        // Adding a sub-panel twice keeps one list entry and its first isDirectOpen value.
        // Sub-panels need to be added before PreLoad and OnPrefabLoadBack so they take part in
        // both.
        if (!_subPanels.Contains(sub))
        {
            _subPanels.Add(sub);
        }

        if(!_subPanels2isDirectOpen.ContainsKey(sub))
        {
            _subPanels2isDirectOpen.Add( sub, isDirectOpen );
        }
    }

    /// <summary>
    /// 获取子界面
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetSubPanel<T>() where T : WSubPanel
    {
        foreach (WSubPanel sub in _subPanels)
        {
            // The type must match exactly: a subclass of T is not found. The first match wins.
            if (sub.GetType() == typeof(T))
            {
                return sub as T;
            }
        }

        return null;
    }

    /// <summary>
    /// 子界面是否打开
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public bool IsSubPanelOpened<T>() where T : WSubPanel
    {
        foreach (WSubPanel sub in _subPanels)
        {
            if (sub.GetType() == typeof(T))
            {
                return sub.isOpened;
            }
        }
        // If no sub-panel of type T exists, the result is false.
        return false;
    }

    public void ChangeMode( bool mode )
    {
    }
    #endregion
}
