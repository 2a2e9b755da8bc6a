using UnityEngine;
using System;

/// <summary>
/// Manager of the asset pools (its logics). poolGroupRoot is made with the manager, so it exists
/// before any pool puts its group root under it.
/// </summary>
public class WPoolManager : WLogicManager
{
    GameObject _poolGroupRoot;

    public WPoolManager()
    {
        _poolGroupRoot = new GameObject("PoolGroupRoot");
        GameObject.DontDestroyOnLoad(_poolGroupRoot);
    }

    public GameObject poolGroupRoot { get { return _poolGroupRoot; } }

    /// <summary>
    /// Assets the pools asked for and not in yet.
    /// </summary>
    public int inLoadingCount
    {
        get
        {
            int count = 0;
            foreach (WLogic logic in _logicDict.Values)
            {
                if (logic is WNoneInstancePool) count += (logic as WNoneInstancePool).inLoadingCount;
            }
            return count;
        }
    }

    /// <summary>
    /// Cleans the pools of the listed types; with includeSubclass also the pools derived from them
    /// (WAtlasPool -> SnakeAtlasPool).
    /// </summary>
    public void DoClean(Type[] types, bool includeSubclass)
    {
        for (int i = 0; i < _logicDictKeyList.Count; i++)
        {
            Type type = _logicDictKeyList[i];
            if (Array.Exists(types, t => t == type || (includeSubclass && type.IsSubclassOf(t))))
            {
                _logicDict[type].DoClean();
            }
        }
    }
}
