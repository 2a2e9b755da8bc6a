/*
 * Base scene that keeps logic cameras keyed by type and forwards each update, fixed update, late
 * update and GUI call to every camera after the base scene's own. Enter guarantees a GamingCamera
 * entry, creating one when the slot is missing or null, so subclasses can fetch it with GetCamera
 * right after base.Enter. DoClean destroys the cameras, empties the dictionary and cleans a fixed
 * set of pools, and DoDestroy runs DoClean first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class SnakeScene : WScene
{
    /// <summary>
    /// 游戏逻辑摄像机
    /// </summary>
    protected Dictionary<Type, WCamera> _type2LCameraDict = new Dictionary<Type, WCamera>();
    private List<SnakeEntity>			_tempWaitRemoveEntityList = new List<SnakeEntity>();
    public Dictionary<Type, WCamera> lCameraDict { get { return _type2LCameraDict; } }

    public override bool Enter(WSceneLoader sceneLoader)
    {
        if (base.Enter(sceneLoader))
        {
            // Covers both a missing key and a null value.
            if (!_type2LCameraDict.ContainsKey(typeof(GamingCamera)))
            {
                _type2LCameraDict.Add(typeof(GamingCamera), null);
            }
            if (_type2LCameraDict[typeof(GamingCamera)] == null)
            {
                _type2LCameraDict[typeof(GamingCamera)] = new GamingCamera(this);
            }
            return true;
        }
        return false;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        foreach (var kv in _type2LCameraDict)
        {
            kv.Value.DoUpdate();
        }
    }

    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        foreach (var kv in _type2LCameraDict)
        {
            kv.Value.DoFixedUpdate();
        }
    }

    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        foreach (var kv in _type2LCameraDict)
        {
            kv.Value.DoLateUpdate();
        }
    }

    public override void DoClean()
    {
        //摄像机的清理
        foreach (var kv in _type2LCameraDict)
        {
            kv.Value.DoDestroy();
        }
        // Cleared so that a later Enter builds a fresh GamingCamera.
        _type2LCameraDict.Clear();

        //对象池的清理
        WEntry.instance.GetManager<WPoolManager>().DoClean(
            new Type[] {
                        typeof(WGameObjectPool),
                        typeof(WAtlasPool),
                        typeof(WPanelPool),
                        typeof(WComponentPool),
                        typeof(WUIEffectPool),
                        typeof(WShaderPool),
                        typeof(WAudioPool),
                        typeof(WMainfestPool),
                        typeof(WSheetDataPool)}, true);
        base.DoClean();
    }

    public override void DoDestroy()
    {
        // DoClean runs before the base destroy, so the cameras and pools are gone first.
        DoClean();
        base.DoDestroy();
    }

    /// <summary>
    /// Hook for finding the entity that owns a transform. It returns null here, and subclasses
    /// search their own entities.
    /// </summary>
    public virtual T GetEntityByChildren<T>(Transform childTf) where T : SnakeEntity
    {
        return null;
    }

    public T GetCamera<T>() where T : WCamera
    {
        // Returns the first camera whose type is T or derives from it, or null; the dictionary key
        // is not consulted.
        Type type = typeof(T);
        foreach (var kv in _type2LCameraDict)
        {
            if (kv.Value.GetType().IsSubclassOf(type) || kv.Value.GetType() == type)
            {
                return (T)kv.Value;
            }
        }
        return null;
    }

    public override void DoOnGUI()
    {
        base.DoOnGUI();
        foreach (var kv in _type2LCameraDict)
        {
            kv.Value.DoOnGUI();
        }
    }
}
