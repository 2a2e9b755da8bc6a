using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base of every manager: holds one logic per type and forwards the frame calls to its logics in
/// registration order.
/// </summary>
public abstract class WLogicManager : WLogic
{
    protected Dictionary<Type, WLogic> _logicDict = new Dictionary<Type, WLogic>();
    //注册顺序
    protected List<Type> _logicDictKeyList = new List<Type>();

    /// <summary>
    /// Called once by WEntry after ClientConfig.Init; managers register their logics here.
    /// </summary>
    public virtual void Initialize() { }

    /// <summary>
    /// Registers a new T; a second registration of the same type is logged and the first one kept.
    /// </summary>
    public T AddLogic<T>() where T : WLogic, new()
    {
        Type type = typeof(T);
        WLogic logic;
        if (_logicDict.TryGetValue(type, out logic))
        {
            Debug.LogError("重复添加" + type + "!");
            return logic as T;
        }
        T result = new T();
        _logicDict.Add(type, result);
        _logicDictKeyList.Add(type);
        return result;
    }

    public T GetLogic<T>() where T : WLogic
    {
        return GetLogic(typeof(T)) as T;
    }

    /// <summary>
    /// The first registered logic that is t or derives from it; null when there is none.
    /// </summary>
    public WLogic GetLogic(Type t)
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++)
        {
            if (_logicDictKeyList[i] == t || _logicDictKeyList[i].IsSubclassOf(t))
            {
                return _logicDict[_logicDictKeyList[i]];
            }
        }
        return null;
    }

    public override void DoUpdate()
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++) _logicDict[_logicDictKeyList[i]].DoUpdate();
    }

    public override void DoFixedUpdate()
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++) _logicDict[_logicDictKeyList[i]].DoFixedUpdate();
    }

    public override void DoLateUpdate()
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++) _logicDict[_logicDictKeyList[i]].DoLateUpdate();
    }

    public override void DoOnGUI()
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++) _logicDict[_logicDictKeyList[i]].DoOnGUI();
    }

    public override void DoClean()
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++) _logicDict[_logicDictKeyList[i]].DoClean();
    }

    /// <summary>
    /// Destroys every logic (each runs its own DoClean) instead of cleaning them first.
    /// </summary>
    public override void DoDestroy()
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++) _logicDict[_logicDictKeyList[i]].DoDestroy();
    }
}
