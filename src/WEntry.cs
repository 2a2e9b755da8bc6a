/*
 * Boots the game from one persistent MonoBehaviour and drives it every frame. Awake keeps the
 * first instance alive across scene loads. Start runs a coroutine that loads the client config,
 * then calls the AddAllManager hook, initializes the managers, creates and initializes the state
 * machine, and calls the Initialize hook. Frame callbacks reach the machine first and then the
 * managers in registration order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Text;

/// <summary>
/// 游戏入口
/// </summary>
public class WEntry : MonoBehaviour {
	/// <summary>
	/// Gates only OnGUI forwarding; the other frame callbacks ignore it.
	/// </summary>
	protected bool _showUnityGUI = true;
    private WGameMachine _gameMachine;

    private static WEntry _instance;
    private Dictionary<Type, WLogicManager> _type2LogicManagerDict = new Dictionary<Type, WLogicManager>();
    /// <summary>
    /// Keeps the registration order that the dictionary lacks; only AddManager appends to both, so
    /// they always hold the same managers.
    /// </summary>
    private List<Type> _typesList = new List<Type>();
    public static WEntry instance
    {
        get { return _instance; }
    }

    public WGameMachine gameMachine
    {
        get { return _gameMachine; }
    }


    //流程：Awake-->Start-->Update
    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }else if (_instance.gameObject == gameObject)
        {
            // A second WEntry on the same GameObject removes just this component, while a copy on
            // another GameObject destroys that whole object.
            DestroyImmediate(this);
            Debug.LogWarning("只允许挂载一个 " + GetType());
        }
        else
        {
            DestroyImmediate(gameObject);
            Debug.LogWarning("只允许存在一个 " + GetType());
        }
    }

    protected virtual void Start()
    {
        StartCoroutine(LoadClientConfig());
    }

    protected virtual void Update()
    {
        // The machine is assigned only at the end of the config coroutine, so until then no frame
        // callback reaches the machine or any manager.
        if (_gameMachine != null)
        {
            _gameMachine.DoUpdate();
            for (int i = 0,max=_typesList.Count; i < max; i++)
            {
                _type2LogicManagerDict[_typesList[i]].DoUpdate();
            }
        }

    }
    


    protected virtual void FixedUpdate()
    {
        if (_gameMachine != null)
        {
            _gameMachine.DoFixedUpdate();
            for (int i = 0, max = _typesList.Count; i < max; i++)
            {
                _type2LogicManagerDict[_typesList[i]].DoFixedUpdate();
            }
        }
    }

    protected virtual void LateUpdate()
    {
        if (_gameMachine != null)
        {
            _gameMachine.DoLateUpdate();
            for (int i = 0, max = _typesList.Count; i < max; i++)
            {
                _type2LogicManagerDict[_typesList[i]].DoLateUpdate();
            }
        }
    }
    protected virtual void OnGUI()
    {
		if (_showUnityGUI&&_gameMachine != null) {
			_gameMachine.DoOnGUI ();
			for (int i = 0, max = _typesList.Count; i < max; i++) {
				_type2LogicManagerDict [_typesList [i]].DoOnGUI ();
			}
		}
    }

    IEnumerator LoadClientConfig()
    {
        WWW www = new WWW(ClientConfig.CONFIG_FILE_PATH);
        yield return www;

        // A failed download still calls Init, with empty text, so startup continues after the
        // error is logged.
        if (string.IsNullOrEmpty(www.error))
        {
            ClientConfig.Init(Encoding.UTF8.GetString(www.bytes));

        }
        else
        {
            ClientConfig.Init(string.Empty);

            Debug.LogError("游戏配置 "+ClientConfig .CONFIG_FILE_PATH+" 加载失败!");
        }


        www.Dispose();
        www = null;

        //添加所有manager
        AddAllManager();
        //初始化管理类
        foreach (WLogicManager logicManager in _type2LogicManagerDict.Values)
        {
            logicManager.Initialize();
        }
        //创建状态机
        _gameMachine = CreateGameMachine();
        // Managers are initialized before the machine exists, so the machine's Initialize and the
        // Initialize hook can already use them.
        _gameMachine.Initialize();
        //进入Do
        Initialize();
    }

    /// <summary>
    /// 具体的添加
    /// AddManager<PanelManager>();
    /// ........
    /// </summary>
    protected virtual void AddAllManager()
    { }
    /// <summary>
    /// 创建状态机
    /// </summary>
    protected virtual WGameMachine CreateGameMachine()
    {
        return new WGameMachine();
    }
    /// <summary>
    /// 初始化之后进入的状态
    /// </summary>
    protected virtual void Initialize()
    { }

    /// <summary>
    /// 添加一个Manager
    /// </summary>
    protected void AddManager<T>() where T : WLogicManager, new()
    {
        Type type = typeof(T);
        // Each type registers once; a repeat logs an error and keeps the first instance.
        if (!_type2LogicManagerDict.ContainsKey(type))
        {
            _type2LogicManagerDict.Add(type, new T());
            _typesList.Add(type);
        }
        else
        {
            Debug.LogError("重复添加" + type + "!");
        }
    }
    /// <summary>
    /// 获取一个Manager
    /// </summary>
    public T GetManager<T>() where T : WLogicManager, new()
    {
        Type type = typeof(T);

        for (int i = 0,max=_typesList.Count; i < max; i++)
        {
            // Matches the exact type or a subclass, so asking for a base type returns the first
            // registered manager derived from it, or null.
            if (type == _typesList[i] || _typesList[i].IsSubclassOf(type))
            {
                return _type2LogicManagerDict[_typesList[i]] as T;
            }
        }
        return null;
    }
    /// <summary>
    /// 获取一个逻辑处理对象(panel,model,ctrl)
    /// </summary>
    public T GetLogic<T>() where T : WLogic, new()
    {
        T result = default(T);
        for (int i = 0,max=_typesList.Count;i<max; i++)
        {
            // Managers are asked in registration order and the first non-null logic wins; for
            // class types default(T) is null, so a miss everywhere returns null.
            result =  _type2LogicManagerDict[_typesList[i]].GetLogic<T> ();
            if (result != default(T))
            {
                return result;
            }
        }
        return result;
    }

	public WLogic GetLogic(Type t)
	{
		WLogic result = null;
		for (int i = 0, max = _typesList.Count; i < max; i++)
		{
			result = _type2LogicManagerDict[_typesList[i]].GetLogic(t);
			if (result != null)
			{
				return result;
			}
		}
		return result;
	}


}
