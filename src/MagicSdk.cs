/*
 * Connects the game to a Java SDK on Android through Unity's JNI classes. Awake stores the current
 * Unity activity and the SDK and analytics Java classes, but only on Android. The other members
 * depend on those handles, so on other platforms, or before Awake has run, actions do nothing and
 * queries return false or empty. Most actions are posted to the Android UI thread with
 * runOnUiThread and a private method that makes the static Java call. HasVideo and GetOnlineParam
 * call synchronously because they return a value.
 */
using UnityEngine;


    //这是最大的SDK类
    //最大类的初始化的程序
public class MagicSdk : MagicSingleton<MagicSdk>
{
    private AndroidJavaObject activity = null;    
    private AndroidJavaClass sdkClass = null;
    private AndroidJavaClass umengClass = null;
    private AndroidJavaClass umengEventClass = null;

    //Awake在类型创建实例的时候进行执行
	void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The Unity activity taken from this class is passed as the first argument to most SDK
            // calls.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            //绑定activity
            activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            //和java相关的初始化
            sdkClass = new AndroidJavaClass("com.magic.lib.SDKAgent");
            //友盟相关初始化
            umengClass = new AndroidJavaClass("com.umeng.analytics.game.UMGameAgent");
            umengEventClass = new AndroidJavaClass("com.umeng.analytics.MobclickAgent");
        }
    }

    /// <summary>
    /// Makes the static call only on Android. The generic overload returns default(T) everywhere
    /// else: false for bool, null for string.
    /// </summary>
    private void SafeCall(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            sdkClass.CallStatic(method, args);
        }
    }

    private T SafeCall<T>(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return sdkClass.CallStatic<T>(method, args);
        }
        return default(T);
    }

    public void Init()
    {
        if (activity != null)
        {
            // Posts _Init to the UI thread, which calls onCreate with the activity and then turns
            // on debug mode.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_Init));
        }
    }
    private void _Init()
    {
        SafeCall("onCreate", activity);
        SafeCall("setDebug", true);
    }

    public void OnPause()
    {
        Debug.Log("XXX OnPause");
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_OnPause));
        }
    }
    private void _OnPause()
    {
        SafeCall("onPause", activity);
    }

    public void OnResume()
    {
        Debug.Log("XXX OnResume");
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_OnResume));
        }
    }
    private void _OnResume()
    {
        SafeCall("onResume", activity);
    }

    public void ShowExit()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowExit));
        }
    }
    void _ShowExit()
    {
        // Passes a new ExitListener, through which Java can call back onExit, which in turn calls
        // Exit here.
        SafeCall("showExit", activity, new ExitListener());
    }

    //ShowInterstitial对应的插屏广告调用的执行程
    public void ShowInterstitial()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial));
        }
    }
    void _ShowInterstitial()
    {
        // Calls the same Java method as _BeginShowInterstitial, but with "main" in place of
        // "home", followed by null and 0.
        SafeCall("showInterstitial", activity, "main", null, 0);
    }

    public void BeginShowInterstitial()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_BeginShowInterstitial));
        }
    }
    void _BeginShowInterstitial()
    {
        SafeCall("showInterstitial", activity, "home", null, 0);
    }

    //ShowBanner 对应的Banner广告调用类型
    public void ShowBanner()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBanner));
        }
    }
    void _ShowBanner()
    {
        SafeCall("showBanner", activity);
    }

    public void HideBanner()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_HideBanner));
        }
    }
    void _HideBanner()
    {
        SafeCall("hideBanner", activity);
    }

    //视频广告的调用代码
    public void ShowVideo()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowVideo));
        }
    }
    void _ShowVideo()
    {
        // Unlike the other SDK calls, this one passes no activity.
        SafeCall("showVideo");
    }

    public bool HasVideo()
    {
        bool retVal = false;
        if (activity != null)
        {
            // A synchronous call on the calling thread, since a result is needed. Returns false
            // when there is no activity.
            retVal = SafeCall<bool>("hasVideo");
        }
        else
        {
            retVal = false;
        }
        return retVal;
    }

    public string GetOnlineParam(string key)
    {
        if (activity != null)
        {
            // Synchronous. MagicSDKUtil parses the returned string. Returns empty when there is no
            // activity.
            return SafeCall<string>("getOnlineParam", key);
        }
        return string.Empty;
    }

    public void Exit()
    {
        if (activity != null)
        {
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_Exit));
        }
    }
    void _Exit()
    {
        SafeCall("exit",activity);
    }
    //adjust部分内容多半是与后台统计数据相关的
    public void AdjustEvent(string eventName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Builds an event object from eventName and passes it to the static trackEvent. Runs
            // only on Android and does not use the stored activity.
            AndroidJavaObject jo = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", eventName);
            AndroidJavaClass jc = new AndroidJavaClass("com.adjust.sdk.Adjust");
            jc.CallStatic("trackEvent", jo);
        }
    }
    public bool IsDevAdOn()
    {
        return false;
    }

    public void DevAdClick()
    {
    }

    //友盟相关的部分代码，和后台数据统计有关的
    private void UmengSafeCall(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            umengClass.CallStatic(method, args);
        }
    }

    private T UmengSafeCall<T>(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return umengClass.CallStatic<T>(method, args);
        }
        return default(T);
    }
    /// <summary>
    /// Each level event is logged first and then passed to the static method of the same name on
    /// umengClass.
    /// </summary>
    public void startLevel(string EventId)
    {
        Debug.Log("startLevel" + EventId);
        UmengSafeCall("startLevel", EventId);
    }
    public void finishLevel(string EventId)
    {
        Debug.Log("finishLevel" + EventId);
        UmengSafeCall("finishLevel", EventId);
    }
    public void failLevel(string EventId)
    {
        Debug.Log("failLevel" + EventId);
        UmengSafeCall("failLevel", EventId);
    }

    private void UmengEventSafeCall(string method, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            umengEventClass.CallStatic(method, args);
        }
    }
    public void onEvent(string eventId, string param)
    {
        Debug.Log("onEvent : " + eventId + "  |  " + param);
        // Forwards the event only when Awake has set up both the activity and the event class.
        if (umengEventClass != null && activity != null)
        {
            UmengSafeCall("onEvent", activity, eventId, param);
        }
    }
    public void onEvent(string eventId)
    {
        Debug.Log("onEvent : " + eventId);
        if (umengEventClass != null && activity != null)
        {
            UmengSafeCall("onEvent", activity, eventId);
        }
    }
}
