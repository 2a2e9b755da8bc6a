using UnityEngine;

public class InitMagicSDK : MonoBehaviour {
    // Use this for initialization
    
    void Awake()
    {
        // Both calls are queued on the Android UI thread in this order, so onCreate runs before
        // the launch interstitial.
        MagicSingleton<MagicSdk>.Instance.Init();
        MagicSingleton<MagicSdk>.Instance.BeginShowInterstitial();
    }

    void Start()
    {
        // Keeps this object across scene loads so pause and resume keep reaching the SDK.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Called when [application pause].当游戏出现挂起状态时候进行调用
    /// </summary>
    /// <param name="pauseStatus">if set to <c>true</c> [pause status].</param>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            MagicSingleton<MagicSdk>.Instance.OnPause(); //调用sdk中的activity的onPause方法
        }
        else
        {
            MagicSingleton<MagicSdk>.Instance.OnResume(); ////调用sdk中的activity的onResume方法
        }
    }
}
