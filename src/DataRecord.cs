/*
 * Stores the player's progress in PlayerPrefs: the ad-watch and gift timestamps, a gift key, a
 * play counter, a rated flag, a revive count, unlocked balls, coins and a top-20 score table. Each
 * DataRecord property reads or writes its own PlayerPrefsKey entry on every access, so nothing is
 * cached between calls. Array values go through PlayerPrefsX, which stores a whole array as one
 * string with '|' between the elements and splits it back on read. PlayerPrefsX offers the same
 * scheme for bools, floats, Vector3 and strings.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class DataRecord 
{
    //记录最好成绩的前20个成绩
    public const int SCORE_RECORD_COUNT = 20;
    /// <summary>
    /// Upper limit that the ReliveNum setter applies.
    /// </summary>
    public const int MAX_RELIVE_NUM = 5;
    public const int RELIVE_PRICES = 100;
    public const int WATCH_AD_COIN = 50;

    //要跟原廠取得⾃動調整時差的 UTC 時間：DateTime.UtcNow;
    public static DateTime WatchADTimeUTC
    {
        // Returns the stored time plus 30 minutes, so a value written through the setter reads
        // back 30 minutes later than written: a stored 10:00 reads as 10:30. When nothing is
        // stored it returns the current UTC time.
        get
        {
            //这个地方是点击看视频观看广告的时候进行调用的东西
            if (PlayerPrefs.GetString(PlayerPrefsKey.WatchADTimeUTC.ToString(),string.Empty) == string.Empty)
            {
                return DateTime.UtcNow;
            }
            else
            {
                return DateTime.Parse(PlayerPrefs.GetString(PlayerPrefsKey.WatchADTimeUTC.ToString()), CultureInfo.InvariantCulture).AddMinutes(30);
                //AddMinutes 设置30分钟的广告使用的间隔
            }
        }
        set
        {
            // Written with DateTime.ToString and read back with DateTime.Parse, both in the
            // invariant culture's format; the stored value carries no DateTimeKind.
            PlayerPrefs.SetString(PlayerPrefsKey.WatchADTimeUTC.ToString(), value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static DateTime GiftTimeUTC
    {
        // Works the same way as WatchADTimeUTC but with a 24-hour offset: a stored 08:00 reads
        // back as 08:00 the next day. When nothing is stored it returns the current UTC time.
        get
        {
            if (PlayerPrefs.GetString(PlayerPrefsKey.GiftTimeUTC.ToString(), string.Empty) == string.Empty)
            {
                return DateTime.UtcNow;
            }
            else
            {
                return DateTime.Parse(PlayerPrefs.GetString(PlayerPrefsKey.GiftTimeUTC.ToString()), CultureInfo.InvariantCulture).AddHours(24);
            }
        }
        set
        {
            PlayerPrefs.SetString(PlayerPrefsKey.GiftTimeUTC.ToString(), value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static int GiftKey
    {
        get
        {
            // Reads as 10001 until a gift key has been stored.
            return PlayerPrefs.GetInt(PlayerPrefsKey.DailyGiftKey.ToString(), 10001);
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.DailyGiftKey.ToString(), value);
        }
    }

    /// <summary>
    /// Gets or sets the play time track.
    /// </summary>
    /// <value>The play time track.</value>
    public static int PlayTimeTrack
    {
        get
        {
            // Starts at 1 when nothing is stored. MagicSDKUtil compares this counter with the
            // online thresholds for interstitials and for the rate prompt.
            return PlayerPrefs.GetInt(PlayerPrefsKey.PlayTimeTrack.ToString(), 1);
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.PlayTimeTrack.ToString(), value);
        }
    }

    public static bool IsRate
    {
        get
        {
            // The setter stores bool.ToString output ("True"/"False"). Convert.ToBoolean accepts
            // either case, and the default "false" covers a missing key.
            return Convert.ToBoolean(PlayerPrefs.GetString(PlayerPrefsKey.IsRateFinish.ToString(), "false"));
        }
        set
        {
            PlayerPrefs.SetString(PlayerPrefsKey.IsRateFinish.ToString(), "" + value);
        }
    }

    //恢复次数相关处理
    public static int ReliveNum
    {
        get
        {
            // -1 when nothing is stored. The setter caps values at MAX_RELIVE_NUM but lets
            // negatives through.
            return PlayerPrefs.GetInt(PlayerPrefsKey.ReliveNum.ToString(), -1);
        }
        set
        {
            // Setting 8 stores 5.
            if (value > MAX_RELIVE_NUM)
            {
                PlayerPrefs.SetInt(PlayerPrefsKey.ReliveNum.ToString(), MAX_RELIVE_NUM);
            }
            else
            {
                PlayerPrefs.SetInt(PlayerPrefsKey.ReliveNum.ToString(), value);
            }
        }
    }

    /// <summary>
    /// 解锁了的小球.
    /// </summary>
    public static int[] UnLockedBalls
    {
        get
        {
            // With no stored list, the result is a one-element array {10001}. A stored list is
            // returned as it is.
            return PlayerPrefsX.GetIntArray(
                PlayerPrefsKey.UnLockedBallsList.ToString(), 
                10001, 
                1);
        }
    }

    /// <summary>
    /// Returns false if key is already in the list. Otherwise it writes a copy one element longer
    /// with key at the end and returns true. Because the read supplies the default {10001} when
    /// nothing is stored, the first unlock of 10002 saves {10001, 10002}, so 10001 is written as
    /// well.
    /// </summary>
    public static bool UnLockedBall(int key)
    {
        int[] array = UnLockedBalls;
        for (int i = 0; i < array.Length; ++i )
        {
            if (key == array[i])
            {
                return false;
            }
        }
        int[] unLocked = new int[array.Length + 1];
        Array.Copy(array, unLocked, array.Length);
        unLocked[unLocked.Length - 1] = key;

        PlayerPrefsX.SetIntArray(PlayerPrefsKey.UnLockedBallsList.ToString(), unLocked);

        return true;
    }

    /// <summary>
    /// Linear search of the same list. With nothing stored, only 10001 counts as unlocked.
    /// </summary>
    public static bool IsUnLockBall(int key)
    {
        int[] array = UnLockedBalls;
        for (int i = 0; i < array.Length; ++i)
        {
            if (key == array[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 硬币数
    /// </summary>
    public static int Coins
    {
        get
        {
            // A missing key reads as 0. The setter stores any int, negative ones included.
            return PlayerPrefs.GetInt(PlayerPrefsKey.CoinsNumber.ToString());
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.CoinsNumber.ToString(), value);
        }
    }

    /// <summary>
    /// 最好成绩数组
    /// </summary>
    public static int[] BestScoreArray
    {
        get
        {
            // On first access the table is saved as SCORE_RECORD_COUNT zeros and then read back.
            // Later calls, AddNewScore among them, find a full-length table.
            if (PlayerPrefs.HasKey(PlayerPrefsKey.ScoreRecord.ToString()))
            {
                return PlayerPrefsX.GetIntArray(PlayerPrefsKey.ScoreRecord.ToString());
            }
            //定義新的陣列
            PlayerPrefsX.SetIntArray(PlayerPrefsKey.ScoreRecord.ToString(), new int[SCORE_RECORD_COUNT]);
            return PlayerPrefsX.GetIntArray(PlayerPrefsKey.ScoreRecord.ToString());
        }
    }

    /// <summary>
    /// 添加一个新的分数
    /// </summary>
    public static bool AddNewScore(int score)
    {
        // Entries the score does not beat are copied into ret. The score takes the first slot it
        // strictly beats, and every later entry moves down one, so the old last entry drops off.
        // For example, 50,30,10,0,… with 40 becomes 50,40,30,10,…, is saved, and the method
        // returns true. A tie lands below the equal entry. A score that beats nothing returns
        // false without saving, so 0 never enters a zero-filled table.
        int[] ret = new int[SCORE_RECORD_COUNT];
        int[] array = BestScoreArray;
        for (int i = 0, aCount = array.Length; i < aCount; ++i)
        {
            if (score > array[i])
            {
                ret[i] = score;
                for (int j = i + 1; j < ret.Length; ++j)
                {
                    ret[j] = array[j - 1];
                }
                PlayerPrefsX.SetIntArray(PlayerPrefsKey.ScoreRecord.ToString(), ret);
                return true;
            }
            ret[i] = array[i];
        }
        
        return false;
    }

    /// <summary>
    /// 重置所有数据
    /// </summary>
    public static bool ResetAllData()
    {
        // Replaces only the score table with zeros and leaves every other key as it was. Returns
        // the result of SetIntArray.
        return PlayerPrefsX.SetIntArray(PlayerPrefsKey.ScoreRecord.ToString(), new int[SCORE_RECORD_COUNT]);
    }
}

/// <summary>
/// Stores an array as a single PlayerPrefs string. Elements are written with their default string
/// form and joined by a separator: '|' for numbers and bools, a chosen character for strings ('\n'
/// by default). Reading splits on the same character and converts each piece.
/// </summary>
public static class PlayerPrefsX
{
    public static bool SetVector3(string key, Vector3 vector)
    {
        // Saved as a three-float array, in the form GetVector3 reads back.
        return SetFloatArray(key, vector.x, vector.y, vector.z);
    }

    public static Vector3 GetVector3(string key)
    {
        float[] vector = GetFloatArray(key);
        // A missing key or fewer than three stored values gives Vector3.zero. Any values past the
        // third are ignored.
        if (vector.Length < 3)
        {
            return Vector3.zero;
        }
        return new Vector3(vector[0],vector[1],vector[2]);
    }

    public static bool SetBoolArray(string key, params bool[] boolArray)
    {
        // An empty array returns false and writes nothing, the same as in the other setters. A
        // getter called on a key that was never written returns an empty array.
        if (boolArray.Length == 0)
        {
            return false;
        }
        var stringBuilder = new StringBuilder();
        // The separator goes after every element except the last, so no trailing '|' turns into an
        // empty piece when the string is split on read.
        for (int i = 0; i < boolArray.Length - 1; i++)
        {
            stringBuilder.Append(boolArray[i]).Append("|");
        }
        stringBuilder.Append(boolArray[boolArray.Length - 1]);
        // If PlayerPrefs.SetString throws, the method reports false instead of passing the
        // exception on.
        try
        {
            PlayerPrefs.SetString(key, stringBuilder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool[] GetBoolArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArray = PlayerPrefs.GetString(key).Split('|');
            bool[] boolArray = new bool[strArray.Length];
            for (int i = 0; i < strArray.Length; i++)
            {
                // Each piece must be bool text such as "True", which is what Append(bool) wrote.
                boolArray[i] = Convert.ToBoolean(strArray[i]);
            }
            return boolArray;
        }
        return new bool[0];
    }

    /// <summary>
    /// Gets the bool array.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <param name="defaultSize">Default size.</param>
    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        // The defaults are used only when the key is missing. A stored array is returned whatever
        // its length.
        if (!PlayerPrefs.HasKey(key))
        {
            bool[] defaultArray = new bool[defaultSize];
            for (int i = 0; i < defaultSize; i++)
            {
                defaultArray[i] = defaultValue;
            }
            return defaultArray;
        }
        return GetBoolArray(key);
    }

    public static bool SetIntArray(string key, params int[] intArray)
    {
        // For example, {3, 0, 12} is stored as "3|0|12".
        if (intArray.Length == 0)
        {
            return false;
        }
        var stringBuilder = new StringBuilder();
        for (int i = 0; i < intArray.Length - 1; i++)
        {
            stringBuilder.Append(intArray[i]).Append("|");
        }
        stringBuilder.Append(intArray[intArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, stringBuilder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArray = PlayerPrefs.GetString(key).Split('|');
            int[] intArray = new int[strArray.Length];
            for (int i = 0; i < strArray.Length; i++)
            {
                intArray[i] = Convert.ToInt32(strArray[i]);
            }
            return intArray;
        }
        return new int[0];
    }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        // A stored array wins regardless of defaultSize. UnLockedBalls passes (10001, 1) and gets
        // {10001} only until something has been saved.
        if (!PlayerPrefs.HasKey(key))
        {
            int[] defaultArray = new int[defaultSize];
            for (int i = 0; i < defaultSize; i++)
            {
                defaultArray[i] = defaultValue;
            }
            return defaultArray;
        }
        return GetIntArray(key);
    }

    public static bool SetFloatArray(string key, params float[] floatArray)
    {
        if (floatArray.Length == 0)
        {
            return false;
        }
        var stringBuilder = new StringBuilder();
        for (int i = 0; i < floatArray.Length - 1; i++)
        {
            stringBuilder.Append(floatArray[i]).Append("|");
        }
        stringBuilder.Append(floatArray[floatArray.Length - 1]);
        try
        {
            PlayerPrefs.SetString(key, stringBuilder.ToString());
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static float[] GetFloatArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArray = PlayerPrefs.GetString(key).Split('|');
            float[] floatArray = new float[strArray.Length];
            for (int i = 0; i < strArray.Length; i++)
            {
                floatArray[i] = Convert.ToSingle(strArray[i]);
            }
            return floatArray;
        }
        return new float[0];
    }

    public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            float[] defaultArray = new float[defaultSize];
            for (int i = 0; i < defaultSize; i++)
            {
                defaultArray[i] = defaultValue;
            }
            return defaultArray;
        }
        return GetFloatArray(key);
    }

    public static bool SetStringArray(string key, char separator, params string[] stringArray)
    {
        if (stringArray.Length == 0)
        {
            return false;
        }
        try
        {
            // An element that itself contains separator comes back split into several elements.
            PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool SetStringArray(string key, params string[] stringArray)
    {
        // Uses '\n', the same separator the one-argument GetStringArray splits on.
        if (!SetStringArray(key, '\n', stringArray))
        {
            return false;
        }
        return true;
    }

    public static string[] GetStringArray(string key, char separator)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key).Split(separator);
        }
        return new string[0];
    }

    public static string[] GetStringArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key).Split('\n');
        }
        return new string[0];
    }

    /// <summary>
    /// When the key exists this behaves like GetStringArray(key, separator). Otherwise it returns
    /// defaultSize copies of defaultValue.
    /// </summary>
    public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key).Split(separator);
        }
        string[] defaultArray = new string[defaultSize];
        for (int i = 0; i < defaultSize; i++)
        {
            defaultArray[i] = defaultValue;
        }
        return defaultArray;
    }

    public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
    {
        return GetStringArray(key, '\n', defaultValue, defaultSize);
    }
}
