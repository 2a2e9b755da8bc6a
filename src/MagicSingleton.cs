using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: the first use of Instance makes its object and component (Awake runs
/// then) and keeps them across scene loads.
/// </summary>
public class MagicSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so it is made again.
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}
