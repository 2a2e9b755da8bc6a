/*
 * 
 * 退出对话框监听回调函数
 * 
 * */

using UnityEngine;

/// <summary>
/// Java callback proxy passed to the SDK's showExit call. onExit forwards to MagicSdk.Exit, and no
/// only logs.
/// </summary>
public class ExitListener : AndroidJavaProxy
{
    public ExitListener():
        base("com.magic.lib.ExitListener")
    {
    }

    public void onExit()
    {
        MagicSingleton<MagicSdk>.Instance.Exit();
        return;
    }

    public void no()
    {
        Debug.Log("ExitListener no");
        return;
    }
}
