/*
 * Parses KEY=VALUE text into static settings. Init first resets every setting to its default, then
 * applies each recognised line in order, so a key given twice keeps its last valid value. Unknown
 * keys and bad values log a warning and leave the default. The language is gathered in a local and
 * assigned once at the end through LANGUAGE, so onLanguageChange fires at most once per Init, and
 * only when the language differs.
 */
using UnityEngine;
using System;

/// <summary>
/// Game settings read at start from StreamingAssets/config.txt: KEY=VALUE lines named by ConfigKey.
/// Missing, empty or unreadable settings keep their defaults.
/// </summary>
public static class ClientConfig
{
    static SystemLanguage _language = SystemLanguage.English;

    public static event Action<SystemLanguage> onLanguageChange;

    public static string CONFIG_FILE_PATH { get { return "file://" + Application.streamingAssetsPath + "/config.txt"; } }
    //包体内资源根路径
    public static string PACK_ASSET_ROOT_PATH { get { return "file://" + Application.streamingAssetsPath + "/"; } }
    //资源服务器根路径(CDN)
    public static string REOMTE_ASSET_ROOT_PATH = string.Empty;
    public static EAssetsUpdateMode UPDATE_MODE = EAssetsUpdateMode.Off;
    public static int WWW_SYNC_NUM = 5;
    public static bool SHOW_LOG;

    /// <summary>
    /// Setting another language tells onLanguageChange.
    /// </summary>
    public static SystemLanguage LANGUAGE
    {
        get { return _language; }
        set
        {
            if (_language != value)
            {
                _language = value;
                if (onLanguageChange != null) onLanguageChange(value);
            }
        }
    }

    public static void Init(string text)
    {
        // Resetting here means a later Init whose text omits a key goes back to the default
        // instead of keeping an earlier value.
        REOMTE_ASSET_ROOT_PATH = string.Empty;
        UPDATE_MODE = EAssetsUpdateMode.Off;
        WWW_SYNC_NUM = 5;
        SHOW_LOG = false;
        SystemLanguage language = SystemLanguage.English;

        // Null text acts as empty. Trim below strips the '\r' left by CRLF lines.
        string[] lines = (text ?? string.Empty).Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            // An index of 0 means an empty name, so a line like "=x" is skipped as well.
            int eq = line.IndexOf('=');
            // Blank lines, lines without '=' and comments (#) are skipped.
            if (eq <= 0 || line.StartsWith("#")) continue;
            string name = line.Substring(0, eq).Trim();
            // Only the first '=' splits, so "CDN=a=b" gives the value "a=b".
            string value = line.Substring(eq + 1).Trim();
            ConfigKey key;
            // Key names must match case exactly. IsDefined rejects numeric names such as "7",
            // which TryParse would otherwise accept.
            if (!Enum.TryParse(name, out key) || !Enum.IsDefined(typeof(ConfigKey), key))
            {
                Debug.LogWarning("未知的配置项 " + name);
                continue;
            }
            switch (key)
            {
                case ConfigKey.CDN:
                    // The root is joined with short paths, so it ends in '/'.
                    REOMTE_ASSET_ROOT_PATH = value.Length == 0 || value.EndsWith("/") ? value : value + "/";
                    break;
                case ConfigKey.UPDATE_MODE:
                    EAssetsUpdateMode mode;
                    if (Enum.TryParse(value, true, out mode) && Enum.IsDefined(typeof(EAssetsUpdateMode), mode)) UPDATE_MODE = mode;
                    else Debug.LogWarning("配置项 " + name + " 的值无效: " + value);
                    break;
                case ConfigKey.WWW_SYNC_NUM:
                    int num;
                    if (int.TryParse(value, out num) && num > 0) WWW_SYNC_NUM = num;
                    else Debug.LogWarning("配置项 " + name + " 的值无效: " + value);
                    break;
                case ConfigKey.SHOW_LOG:
                    // Any other value, including an empty one, turns logging off.
                    SHOW_LOG = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    break;
                case ConfigKey.FORCE_LANGUAGE:
                    SystemLanguage forced;
                    if (Enum.TryParse(value, true, out forced) && Enum.IsDefined(typeof(SystemLanguage), forced)) language = forced;
                    else Debug.LogWarning("配置项 " + name + " 的值无效: " + value);
                    break;
            }
        }
        LANGUAGE = language;
    }
}
