using UnityEngine;

/// <summary>
/// Pool of empty holder objects. The empty path stands for a template object named
/// WDefine.GAMEOBJECT_POOL_ASSET that is never loaded nor unloaded, so holders are handed out and
/// retrieved like any instance.
/// </summary>
public class WGameObjectPool : WMultInstancePool
{
    public WGameObjectPool()
        : base("WGameObjectPool")
    {
        GameObject holder = new GameObject(WDefine.GAMEOBJECT_POOL_ASSET);
        holder.transform.SetParent(_groupRoot.transform);
        _path2Asset.Add(string.Empty, holder);
    }

    public T GetObjectSync<T>() where T : Object
    {
        return GetObjectSync<T>(string.Empty);
    }
}
