using UnityEngine;

/// <summary>
/// Pool of the data sheets: one sheet asset a path.
/// </summary>
public class WSheetDataPool : WNoneInstancePool
{
    public WSheetDataPool() : base("WSheetDataPool") { }

    /// <summary>
    /// The loaded sheet of type T; null (and an error) when none is in.
    /// </summary>
    public T GetSheet<T>() where T : ScriptableObject
    {
        foreach (Object asset in _path2Asset.Values)
        {
            T sheet = asset as T;
            if (sheet != null) return sheet;
        }
        Debug.LogError("数据表未加载:" + typeof(T));
        return null;
    }
}
