/*
 * Opens, closes, layers and updates UGUI panels under one Canvas and UI camera. Open requests join
 * a queue, and only its head loads at a time. LoadPanelPrefab preloads the prefab,
 * PreloadPanelAsset requests the textures, components and effects that the pools lack, and
 * OnAssetPreloadCallBack counts them down. DirectOpenPanel then shows the panel, runs its callback
 * and starts the next head, while a close aimed at the loading head is deferred through
 * _waitClosePanel. Open panels sit in a dynamic or a fixed list whose order sets the drawing
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class WUIManager : WLogicManager
{
	Camera _uicamera;
	//canvas
	Canvas _canvas;
	CanvasScaler _canvasScale;

	//当前字体
	Font _defaultFont;
	/// <summary>
	/// 所有打开的界面列表，
	/// </summary>
	List<WPanel> _waitOpenPanelsList = new List<WPanel> ();
	//对应界面的打开回调
	Dictionary<WPanel, Action<WPanel>> _waitOpenCallBackDict = new Dictionary<WPanel, Action<WPanel>>();

	/// <summary>
	/// Args and callbacks for queued panels are added and removed together with the queue entry;
	/// PreloadPanelAsset and DirectOpenPanel index them directly, so a panel must be queued when
	/// they run.
	/// </summary>
	Dictionary<WPanel, object[]> _waitOpenArgsDict = new Dictionary<WPanel, object[]>();

	/// <summary>
	/// Set only when the queue head is closed mid-load; DirectOpenPanel then skips showing it, and
	/// a later open of the same panel cancels the request.
	/// </summary>
	WPanel _waitClosePanel;

	//可控制Layer的Panel列表
	List<WPanel> _dynamicDepthPanelList = new List<WPanel>();
	//不可控制layer的Panel列表
	List<WPanel> _fixDepthPanelList = new List<WPanel>();

	//Panel与其内资源对应的列表
	Dictionary<WPanel, List<string>> _panel2PreloadingAssets = new Dictionary<WPanel, List<string>>();



	public WUIManager ()
	{
		GameObject canvas=null;

		// Canvas and UICamera must be direct children of the WEntry object, so this constructor
		// needs WEntry.instance, which Awake sets before managers are added.
		canvas = WEntry.instance.transform.Find ("Canvas").gameObject;
		if (canvas != null) {
			_canvas = canvas.GetComponent<Canvas> ();
			
		}
		if (_canvas != null) {
			_canvasScale = _canvas.GetComponent<CanvasScaler> ();
		}

		GameObject uicamera = WEntry.instance.transform.Find ("UICamera").gameObject;
		if (uicamera != null) {
			_uicamera=uicamera.GetComponent<Camera>();
		}


		if(_canvas==null){
			Debug.LogError ("缺少UI系统的Canvas组件!");
		}

		if(_uicamera==null){
			Debug.LogError ("UI系统缺少相机!");
		}
        ClientConfig.onLanguageChange += ClientConfig_onLanguageChange;

	}

    public Camera camera
    {
        get { return _uicamera; }
    }

    public Font defaultFont
    {
        get { return _defaultFont; }
    }

    public bool enableUI
    {
        // Reads false when there is no camera; setting it then does nothing.
        get { return _uicamera != null && _uicamera.enabled; }
        set
        {
            if (_uicamera != null)
                _uicamera.enabled = value;
        }
    }

    public Canvas canvas
    {
        get { return _canvas; }
    }

    public CanvasScaler canvasScale
    {
        get { return _canvasScale; }
    }

    ~WUIManager()
    {
        ClientConfig.onLanguageChange -= ClientConfig_onLanguageChange;
    }

    private void ClientConfig_onLanguageChange(SystemLanguage language)
    {
        // Every registered panel that has a GameObject gets the new language, whether it is open
        // or not.
        for (int i = 0, max = _logicDictKeyList.Count; i < max; i++)
        {
            WPanel panel = _logicDict[_logicDictKeyList[i]] as WPanel;
            if (panel != null && panel.gameobject != null)
            {
                panel.UpdateLanguage(language);
            }
        }
    }

    /// <summary>
    /// 打开界面，封装了各种细节
    /// </summary>
    /// <param name="panel">打开真正的界面.</param>
    /// <param name="callBack">界面打开后的回调.</param>
    /// <param name="args">界面打开需要参数.</param>
    void OpenPanel(WPanel panel,Action<WPanel> callBack=null,params object[] args){
		if (panel != null) {
			//不允许重复加载
			if(_dynamicDepthPanelList.Contains(panel)||_fixDepthPanelList.Contains(panel)){
				// An already open panel gets its callback at once, and the args of this call are
				// discarded.
				if(callBack!=null){
					callBack(panel);
				}
				Debug.LogWarning(panel+",已经打开！");
				return;
			}



            // The head (index 0) is mid-load, so its args are left untouched and so is its callback,
            // unless a close was requested meanwhile: this open cancels that close and brings its own
            // callback. Any other queued copy is moved to the back with the new callback and args.
            int waitopenindex = _waitOpenPanelsList.IndexOf(panel);

            //首位上的元素忽略
            if (waitopenindex == 0 && _waitClosePanel == panel)
            {
                _waitClosePanel = null;
                _waitOpenCallBackDict[panel] = callBack;
            }
            else if (waitopenindex != 0)
            {
                //检测到已经打开的列表中有这个界面了，那就替换
                if (waitopenindex != -1)
                {
                    _waitOpenCallBackDict.Remove(panel);
                    _waitOpenArgsDict.Remove(panel);
                    _waitOpenPanelsList.Remove(panel);
                }
                //添加到等待打开的列表中
                _waitOpenPanelsList.Add(panel);
                _waitOpenCallBackDict.Add(panel,callBack);
                _waitOpenArgsDict.Add(panel, args);
            }

            //如果等待打开的列表只有一个需要进行预加载的话，直接打开
            if (_waitOpenPanelsList.Count == 1 && waitopenindex!=0)
            {
                LoadPanelPrefab(panel);
            }

		}
	}
	/// <summary>
	/// 界面获得焦点应放在相应的显示层级最上面
	/// </summary>
	void FocusPanel(WPanel target){
		// Only dynamic panels can be refocused: the target moves to the end of its list and
		// siblings are reordered, while fixed panels stay above it.
		if (_dynamicDepthPanelList.Contains(target)) {
			if (_dynamicDepthPanelList.Count!=1 && _dynamicDepthPanelList[_dynamicDepthPanelList.Count-1]!=target) {
				_dynamicDepthPanelList.Remove (target);
				_dynamicDepthPanelList.Add (target);

				UpdatePanelSibling ();
			}
		}
	}
	/// <summary>
	/// 根据优先级调整物体顺序
	/// </summary>
	void UpdatePanelSibling(){
        // Each pass moves panels to the front from last to first, which leaves dynamic panels
        // first and fixed ones after them, each in list order. E.g. dynamic [A, B] and fixed [F]
        // end as A, B, F, so F draws on top, then B; other canvas children stay after these.
        for (int i = _fixDepthPanelList.Count-1; i >=0; i--)
        {
			_fixDepthPanelList [i].gameobject.transform.SetAsFirstSibling();
		}


        for (int i = _dynamicDepthPanelList.Count-1; i>=0; i--)
        {
			_dynamicDepthPanelList [i].gameobject.transform.SetAsFirstSibling();
		}

	}
	/// <summary>
	/// 关闭，调整会物件对象池
	/// </summary>
	/// <param name="target">Target.</param>
	void ClosePanel(WPanel target){
        
        if (target != null)
        {
            //如果在等待打开的列表中，那就从等待打开的列表中移除
            if(_waitOpenPanelsList.Contains(target))
            {
                // A waiting panel that is not loading is simply dropped; the loading head cannot
                // be stopped, so its close is only recorded.
                if (_waitOpenPanelsList.IndexOf(target) != 0)
                {
                    _waitOpenArgsDict.Remove(target);
                    _waitOpenCallBackDict.Remove(target);
                    _waitOpenPanelsList.Remove(target);
                }
                else
                {
                    _waitClosePanel = target;
                }
            }
            else
            {
                // The panel leaves its depth list without a sibling reorder; a panel that is
                // neither open nor queued is left alone.
                if (_dynamicDepthPanelList.Contains(target))
                {
                    _dynamicDepthPanelList.Remove(target);
                    target.Close();
                }
                else if (_fixDepthPanelList.Contains(target))
                {
                    _fixDepthPanelList.Remove(target);
                    target.Close();
                }

                // Reached from DirectOpenPanel after the head is dequeued, which clears the
                // deferred request once the close is carried out.
                if (_waitClosePanel == target)
                {
                    _waitClosePanel = null;
                }
            }
        }
	}


	void LoadPanelPrefab(WPanel target){

        // The pool preload is skipped when the panel already has a GameObject or a canvas child
        // carries its prefab name; DirectOpenPanel reuses that child.
        if (target.gameobject == null)
        {
            Transform canvasChild = canvas.transform.Find(target.prefabName);
            if (canvasChild == null)
            {
                // The panel travels in args so that OnPanelPreLoadBack can continue with asset
                // preloading for it.
                WEntry.instance.GetLogic<WPanelPool>().Preload(
                    GetUIAssetShortPath(target.prefabName, UIAssetType.Panel), 1,
                    args: new object[] { target },
                    callBack: OnPanelPreLoadBack);
            }
            else
            {
                PreloadPanelAsset(target);
            }
        }
        else
        {
            PreloadPanelAsset(target);
        }
		
	}
	void OnPanelPreLoadBack(string shortPath,object[] args){
		if (args != null && args.Length != 0 && args[0] is WPanel) {
			PreloadPanelAsset ((WPanel)args [0]);
		} else {
			Debug.LogError ("逻辑异常!");
		}
	}

	/// <summary>
	/// 预加载全部资源，永久缓存
	/// </summary>
	/// <param name="target">Target.</param>
	void PreloadPanelAsset(WPanel target){
		string item = string.Empty;


		//全部添加进去，然后再排除
		List<string> preloadingAssets=null;

		// One pending list per panel stays in the dictionary and is reused across opens; it must
		// be empty here, because a non-empty list means assets from an earlier load are still
		// pending.
		if (!_panel2PreloadingAssets.TryGetValue (target, out preloadingAssets)) {
			_panel2PreloadingAssets.Add (target, new List<string> ());
		}

		preloadingAssets = _panel2PreloadingAssets [target];

		if (preloadingAssets.Count != 0) {
			Debug.LogError ("逻辑错误！");
		}


		// Each asset list comes from the panel itself, given the args of the queued open; names
		// are lowercased before they are compared and requested.
		List<string> temptexturelst = target.ParsePreLoadTextures (_waitOpenArgsDict [target]);
		for (int i = 0,max=temptexturelst.Count; i < max; i++) {
			item = temptexturelst [i].ToLower ();
			// An asset is requested only if it is neither pending for this panel nor held by its
			// pool, so a name repeated in the lists is requested once.
			if (!preloadingAssets.Contains (item) && !WEntry.instance.GetLogic<WTexturePool> ().IsAssetExists (item)) {
				preloadingAssets.Add (item);
				WEntry.instance.GetLogic<WTexturePool> ().Preload (item, 0, args: new object[]{ target }, callBack: OnAssetPreloadCallBack);
			}

		}

		List<string> tempCompontlst = target.ParsePreLoadComponents (_waitOpenArgsDict [target]);
		for (int i = 0,max=tempCompontlst.Count; i < max; i++) {
			item = tempCompontlst [i].ToLower ();
			if (!preloadingAssets.Contains (item) && !WEntry.instance.GetLogic<WComponentPool> ().IsAssetExists (item)) {
				preloadingAssets.Add (item);
				WEntry.instance.GetLogic<WComponentPool> ().Preload (item, 5, args: new object[]{ target }, callBack: OnAssetPreloadCallBack);
			}
		}

		List<string> tempEffectLst = target.ParsePreLoadUIEffects (_waitOpenArgsDict [target]);

		for (int i = 0,max=tempEffectLst.Count; i < max; i++) {
			item = tempEffectLst [i].ToLower ();
			if (!preloadingAssets.Contains (item) && !WEntry.instance.GetLogic<WUIEffectPool> ().IsAssetExists (item)) {
				preloadingAssets.Add (item);
				WEntry.instance.GetLogic<WUIEffectPool> ().Preload (item, 1, args: new object[]{ target }, callBack: OnAssetPreloadCallBack);
			}
		}

		// 如果均是预加载过的资源
		if (preloadingAssets.Count == 0) {
            // Nothing is pending, so the panel opens within this same call.
            DirectOpenPanel(target);			
		}

	}

	void OnAssetPreloadCallBack(string shortPath,object[] args){

		WPanel panel = null;

		if (args != null && args.Length != 0) {
			panel = args [0] as WPanel;
		}

		if (panel != null) {
			List<string> list = null;
			// Paths not in the pending list are ignored, and the panel opens when its last pending
			// asset arrives. E.g. with two textures pending, the first callback leaves one and the
			// second opens the panel.
			if (_panel2PreloadingAssets.TryGetValue (panel, out list)) {
				if (list.Contains (shortPath)) {
					list.Remove (shortPath);
				}
				if (list.Count == 0) {
					DirectOpenPanel (panel);
				}
			} else {
				Debug.LogError ("逻辑错误");
			}

		} else {
			Debug.LogError ("逻辑错误");
		}
	}

	void DirectOpenPanel(WPanel panel){
		if (_waitOpenPanelsList.Count > 0) {
			// Only the queue head may be opened; any other panel logs an error and leaves the
			// queue unchanged.
			if (_waitOpenPanelsList [0] == panel) {

                //如果在预加载资源的时候关闭了界面
                if (_waitClosePanel == panel)
                {
                    // A close recorded during loading cancels this open: the panel is not shown
                    // and its callback never runs, but it still leaves the queue below.
                    _waitClosePanel = null;
                }
                else
                {
                    //加载预制件 已经实例化 展示View
                    if (panel.gameobject == null)
                    {
                        // The prefab comes synchronously from the panel pool that LoadPanelPrefab
                        // preloaded, or an existing canvas child with the prefab's name is used
                        // instead.
                        string panelshortname = GetUIAssetShortPath(panel.prefabName, UIAssetType.Panel);
                        Transform canvasChild = canvas.transform.Find(panel.prefabName);
                        if (canvasChild == null)
                        {
                            panel.OnPrefabLoadBack(panelshortname, WEntry.instance.GetLogic<WPanelPool>().GetObjectSync<GameObject>(panelshortname), new object[0] { });
                        }
                        else
                        {
                            panel.OnPrefabLoadBack(panelshortname, canvasChild.gameObject, new object[0] { });
                        }

                    }

                    // A fixDepth of int.MinValue marks a dynamic panel; any other value puts it in
                    // the fixed list, above all dynamic panels.
                    if(panel.fixDepth== int.MinValue)
                    {
                        _dynamicDepthPanelList.Add(panel);
                    }
                    else
                    {
                        _fixDepthPanelList.Add(panel);
                    }


                    // Open and the callback run while the panel is still the queue head, so a
                    // ClosePanel call from either is only recorded until the dequeue below.
                    panel.Open(_waitOpenArgsDict[panel]);

                    UpdatePanelSibling();


                    if (_waitOpenCallBackDict[panel] != null)
                    {
                        _waitOpenCallBackDict[panel](panel);
                    }

                }
                //从等待打开中移除
                _waitOpenArgsDict.Remove(panel);
                _waitOpenCallBackDict.Remove(panel);
                _waitOpenPanelsList .RemoveAt(0);

                // A close requested by the panel's Open or its callback is carried out now.
                if (_waitClosePanel == panel)
                {
                    ClosePanel(panel);
                }

                

                // The next head starts loading here, which also picks up a panel queued by the
                // callback, since that OpenPanel call found the queue non-empty.
                if (_waitOpenPanelsList.Count != 0)
                {
                    LoadPanelPrefab(_waitOpenPanelsList[0]);
                }
			}else{
				Debug.LogError ("逻辑错误！");
			}

		} else {
			Debug.LogError ("逻辑错误！");
		}
	}



	#region Attach Method
	/// <summary>
	/// 打开指定类型
	/// </summary>
	/// <param name="panelType">Panel type.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="args">Arguments.</param>
	public void OpenPanel(Type panelType,Action<WPanel> callBack=null,params object[] args){
		// This overload resolves through this manager's own GetLogic, while the generic one
		// searches every registered manager via WEntry.
		WPanel target = GetPanel (panelType);
		if (target != null) {
			OpenPanel (target, callBack, args);
		} else {
			Debug.LogError (panelType + ",未注册，无法打开!");
		}
	}
	/// <summary>
	/// 打开指定类型
	/// </summary>
	/// <param name="callBack">Call back.</param>
	/// <param name="args">Arguments.</param>
	public void OpenPanel<T>(Action<WPanel> callBack=null,params object[] args) where T:WPanel,new(){
		WPanel target = GetPanel<T> ();
		if (target != null) {
			OpenPanel (target, callBack, args);
		} else {
			Debug.LogError (typeof(T)+",未注册，无法打开!");
		}
	}

	public void FocusPanel<T>() where T:WPanel,new(){
		FocusPanel (GetPanel<T>());
	}

    public void FocusPanel(Type t)
    {
        FocusPanel(WEntry.instance.GetLogic(t) as WPanel);
    }

	/// <summary>
	/// 关闭界面
	/// </summary>
	/// <param name="t">T.</param>
	public void ClosePanel(Type t){
		// The lookup goes through WEntry, so any registered logic of type t is found, and a
		// non-panel logic is reported as unregistered.
		WPanel temp = WEntry.instance.GetLogic (t) as WPanel;
		if (temp != null) {
			ClosePanel (temp);
		}else if(t!=null){
			Debug.LogError ("关闭一个未注册的界面,"+t);
		}else{
			Debug.LogError ("关闭一个未注册的界面!");
		}
	}

	public void ClosePanel<T>() where T:WPanel,new(){
		WPanel target = GetPanel<T> ();
		if (target != null) {
			ClosePanel (target);
		} else {
			Debug.LogError ("关闭一个未注册的界面,"+ typeof(T));
		}
	}

	/// <summary>
	/// 关闭全部指定的界面--并没有检测到底有没有这个界面
	/// </summary>
    /// <param name="types">Types.</param>
    /// <param name="except">为true 关闭不在types中的所有对象,为false关闭在types中的对象</param>
	public void ClosePanel(Type[] types,bool except =false){

		// Each registered logic key is checked against types: with except false the matching keys
		// are closed, and with true all others are. E.g. types [A] and keys [A, B] close A, or B
		// when except is true.
		for (int i = 0, max = _logicDictKeyList.Count; i < max; i++) {
			if (Array.IndexOf (types, _logicDictKeyList [i]) != -1) {
                if (!except)
                {
                    ClosePanel(_logicDictKeyList[i]);
                }
			} else if (except) {
                ClosePanel(_logicDictKeyList[i]);
			}
		}
	}


	/// <summary>
	/// 获取到Panel
	/// </summary>
	/// <returns>The panel.</returns>
	public T GetPanel<T>()where T:WPanel,new(){
		return WEntry.instance.GetLogic<T> ();
	}
	/// <summary>
	/// 获取到Panel
	/// </summary>
	/// <returns>The panel.</returns>
	/// <param name="t">T.</param>
	public WPanel GetPanel(Type t){
		return GetLogic (t) as WPanel;
	}
	/// <summary>
	/// 界面是否被打开
	/// </summary>
	/// <returns><c>true</c>, if opened was paneled, <c>false</c> otherwise.</returns>
	public bool IsPanelOpened<T>() where T:WPanel,new(){
		WPanel target = GetPanel<T> ();
		if (_dynamicDepthPanelList.Contains (target)) {
			return true;
		}
		if (_fixDepthPanelList.Contains (target)) {
			return true;
		}
		return false;
	}

	public bool IsPanelOpened(WPanel target)
	{
		if (_dynamicDepthPanelList.Contains(target))
		{
			return true;
		}
		if (_fixDepthPanelList.Contains(target))
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// 判断是否在最上层
    /// </summary>
    public bool IsPanelOnTop<T>(bool containFixDepth = true) where T:WPanel,new()
    {
        return IsPanelOnTop(GetPanel<T>(), containFixDepth);
    }


    public bool IsPanelOnTop(WPanel target, bool containFixDepth = true)
    {
        if (target == null)
            return false;
        // While any fixed panel is open and fixed panels count, only the last fixed panel is on
        // top, which matches the sibling order that UpdatePanelSibling sets.
        if (containFixDepth && _fixDepthPanelList.Count != 0)
        {
            return _fixDepthPanelList[_fixDepthPanelList.Count - 1] == target;
        }
        else if (_dynamicDepthPanelList.Count != 0)
        {
            return _dynamicDepthPanelList[_dynamicDepthPanelList.Count - 1] == target;
        }
        return false;
    }
	#endregion


    public bool IsTouchOrMouseOnUI()
    {
        // The parameterless overload tests the mouse pointer, and it needs a current EventSystem.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return true;
        }
        return false;
    }


	#region mono 
	public override void DoUpdate(){
        // Runs over a copy of each list, so panels opened, closed or refocused during an update
        // neither shift nor repeat the others; a panel closed before its turn is skipped.
        WPanel[] panels = _dynamicDepthPanelList.ToArray();
        for (int i = 0, max = panels.Length; i < max; i++)
        {
            if (_dynamicDepthPanelList.Contains(panels[i]))
                panels[i].DoUpdate();
		}

		panels = _fixDepthPanelList.ToArray();
		for (int i = 0, max = panels.Length; i < max; i++) {
			if (_fixDepthPanelList.Contains(panels[i]))
				panels[i].DoUpdate ();
		}
	}
	public override void DoLateUpdate(){
        // Same copy-then-check loop as DoUpdate, dynamic panels first and then fixed ones.
        WPanel[] panels = _dynamicDepthPanelList.ToArray();
        for (int i = 0, max = panels.Length; i < max; i++)
        {
            if (_dynamicDepthPanelList.Contains(panels[i]))
                panels[i].DoLateUpdate();
		}

		panels = _fixDepthPanelList.ToArray();
		for (int i = 0, max = panels.Length; i < max; i++) {
			if (_fixDepthPanelList.Contains(panels[i]))
				panels[i].DoLateUpdate ();
		}
	}
	public override void DoOnGUI(){
        WPanel[] panels = _dynamicDepthPanelList.ToArray();
        for (int i = 0, max = panels.Length; i < max; i++)
        {
            if (_dynamicDepthPanelList.Contains(panels[i]))
                panels[i].DoOnGUI();
		}

		panels = _fixDepthPanelList.ToArray();
		for (int i = 0, max = panels.Length; i < max; i++) {
			if (_fixDepthPanelList.Contains(panels[i]))
				panels[i].DoOnGUI ();
		}
	}



    #endregion

    #region UIAseest
    public virtual string GetUIAssetShortPath(string assetName,UIAssetType assetType){
		string ret=string.Empty;
		switch (assetType) {
		case UIAssetType.Panel:
			// E.g. Panel "ShopPanel" gives
			// "bundle_resources/assets/wpanels/shoppanel.prefab.bundle"; the other types differ
			// only in the folder.
			ret ="bundle_resources/"+ "Assets/WPanels".ToLower() + "/" + assetName + ".prefab";
			break;
		case UIAssetType.Component:
			ret = "bundle_resources/" + "Assets/WComponents".ToLower() + "/" + assetName + ".prefab";
			break;
		case UIAssetType.Atlas:
			ret = "bundle_resources/" + "Assets/WAtlases".ToLower() + "/" + assetName + ".prefab";
			break;
		case UIAssetType.UIEffect:
				ret = "bundle_resources/" + "Assets/WEffects".ToLower() + "/" + assetName + ".prefab";
			break;
		default:
			// Any other type uses the name as the whole path, still lowercased and with ".bundle"
			// appended.
			ret = assetName;
			break;
		}

        return ret.ToLower()+".bundle";
    }

    #endregion





}
