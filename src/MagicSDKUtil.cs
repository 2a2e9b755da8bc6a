/*
 * Decides from online parameters when to show ads and the rating prompt. Each entry point fetches
 * a parameter string through MagicSdk.GetOnlineParam, pulls one number out of it with
 * parseUMengOnlineConfig, and checks that number against DataRecord.PlayTimeTrack or
 * DataRecord.IsRate before calling MagicSdk. A missing value means nothing is shown.
 */
using UnityEngine;
using System;

public static class MagicSDKUtil
{
    //插屏广告调用
    /*
    插屏广告的经常会根据云端的配置在不同的时候进行投放
    */
    public static void ShowInterstitial()
    {
        //从MagicSDK中获得在线参数
        //key值，对应到与云端配置的关键字中的Key的值
        string value = MagicSingleton<MagicSdk>.Instance.GetOnlineParam("in_app_ad_opts");
        //返回一个value 中 用以 “{}“里面包含的一个key对应的value值，对应的key在外面配置的中都有显示对应
        string ret = parseUMengOnlineConfig(value, "ad_interstitial");
        if (ret == string.Empty)
        {
            return;
        }

        //这部分为调用插屏广告的 阷值大小 
        //如果需要修改出现插屏广告的阷值，可以直接改变云端的阷值
        int num = Convert.ToInt32(ret);
        // A threshold of n shows an interstitial on every nth tracked play, for example on tracks
        // 3, 6 and 9 when n is 3. A value of 0 turns interstitials off.
        if (num != 0 && DataRecord.PlayTimeTrack % num == 0)
        {
            MagicSingleton<MagicSdk>.Instance.ShowInterstitial();
        }
    }

    //Banner广告调用
    /*
    Banner广告与插屏广告的调用类型很相似
    他们同样都会根据云端配置的阷值，来进行展示的动作
    */
    public static void ShowBanner()
    {
        string value = MagicSingleton<MagicSdk>.Instance.GetOnlineParam("in_app_ad_opts");
        string ret = parseUMengOnlineConfig(value, "ad_banner");
        if (ret == string.Empty)
        {
            return;
        }

        int num = Convert.ToInt32(ret);
        // 0 hides the banner. 2 shows it only once IsRate is true and otherwise leaves it
        // unchanged. 1, 3 and any other number show it.
        switch (num)
        {
            case 0:
                MagicSingleton<MagicSdk>.Instance.HideBanner();
                break;
            case 1:
                MagicSingleton<MagicSdk>.Instance.ShowBanner();
                break;
            case 2:
                if (DataRecord.IsRate)
                {
                    MagicSingleton<MagicSdk>.Instance.ShowBanner();
                }
                break;
            case 3:
                MagicSingleton<MagicSdk>.Instance.ShowBanner();
                break;
            default:
                MagicSingleton<MagicSdk>.Instance.ShowBanner();
                break;
        }
    }

    public static bool NeedToShowRateBoard()
    {
        string value = MagicSingleton<MagicSdk>.Instance.GetOnlineParam("in_add_opts");
        string ret = parseUMengOnlineConfig(value, "rate_pop");
        if (ret == string.Empty)
        {
            return false;
        }

        int num = Convert.ToInt32(ret);
        // An exact match, so the prompt fires on one track only: with a value of 4 the result is
        // true when PlayTimeTrack is 4 and false at 3 or 5.
        if (num != 0 && DataRecord.PlayTimeTrack == num)
        {
            return true;
        }
        return false;
    }

    public static void RateUs()
    {
        // Opens the store page on Android and iPhone. On any other platform nothing happens.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
        }
    }

    /**
     * 解析友盟在线参数
     * @param str
     * @param keyStr
     * @return
     */
    public static string parseUMengOnlineConfig(string str, string keyStr)
    {
        // Reads str as a series of {key=value} groups and skips spaces, tabs and newlines. Inside
        // a brace, characters before '=' build the key and characters after it build the value. At
        // '}' the key is compared with keyStr: a match returns the value, otherwise both are
        // reset. For example, "{ad_banner = 1}{ad_interstitial=3}" with "ad_interstitial" returns
        // "3". Text outside braces is ignored. No match or an empty argument logs a message and
        // returns empty.
        if (str != string.Empty && keyStr != string.Empty)
        {
            int len = str.Length;
            string key = string.Empty;
            string value = string.Empty;
            bool keyFlag = false;
            bool isInBrace = false;
            for (int i = 0; i < len; i++)
            {
                bool validate = (str[i] != ' ') && (str[i] != '\n') && (str[i] != '\t');
                if (str[i] == '{')
                {
                    isInBrace = true;
                }
                else if (str[i] == '}')
                {
                    isInBrace = false;
                    keyFlag = false;
                    if (string.Compare(keyStr, key) == 0)
                    {
                        return value;
                    }
                    key = string.Empty;
                    value = string.Empty;
                }
                else if (str[i] == '=' && isInBrace)
                {
                    keyFlag = true;
                }
                else if (validate && !keyFlag && isInBrace)
                {
                    key += str[i];
                }
                else if (keyFlag && validate)
                {
                    value += str[i];
                }
            }
        }
        Debug.Log("Maybe UMengOnlineConfigSTR is unable !");
        return string.Empty;
    }
}
