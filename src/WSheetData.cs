/*
 * Spreadsheet-style tables stored as Unity ScriptableObject assets. Each sheet keeps a serialized
 * row list, and on the first lookup it indexes those rows by integer key into a dictionary that
 * later lookups reuse. The parse helpers turn cell values into numbers, booleans, vectors, colours
 * and flat or nested lists. When a conversion fails they fall back to zero, white or empty results
 * instead of throwing. Nested lists are wrapped in small serializable classes, and each concrete
 * table pairs a row class with a non-generic sheet subclass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class WSheetData<T> : ScriptableObject where T : WRowData ,new()
{
    /// <summary>
    /// Unity does not serialize this index; it is built from _rows on demand and emptied by
    /// CopyDataFromOther so that the next lookup rebuilds it.
    /// </summary>
    private Dictionary<int,T> _key2RowDataDict = new Dictionary<int,T>();

    /// <summary>
    /// Only the rows are stored in the asset, and the key index is derived from them at runtime.
    /// </summary>
    [SerializeField]
    private List<T> _rows = new List<T>();

    public Dictionary<int,T> key2RowDataDict
    {
        get
        {
            // An empty dictionary means the index is not built yet, so a sheet with no rows runs
            // this loop again on every access. Rows added through rows after the first build stay
            // out of the index until it is cleared.
            if (this._key2RowDataDict.Count == 0)
            {
                for (int i = 0, count = this._rows.Count; i < count; i++)
                {
                    // When two rows share a key, the first one wins. Each later row with that key
                    // is logged and left out of the index, though it still stays in rows.
                    if (this._key2RowDataDict.ContainsKey(this._rows[i].key))
                    {
                        Debug.LogError(this.GetType() + ",数据表包含重复ID项目,ID " + this._rows[i].key);
                    }
                    else
                    {
                        this._key2RowDataDict.Add(this._rows[i].key, this._rows[i]);
                    }
                }
            }
            return this._key2RowDataDict;
        }
    }

    public void CopyDataFromOther(WSheetData<T> holder)
    {
        // Clearing comes first so that the next key2RowDataDict access rebuilds from the new rows
        // instead of returning the old index.
        this._key2RowDataDict.Clear();
        // This assigns the other sheet's list object itself, so afterwards both sheets share one
        // row list.
        this._rows = holder.rows;
    }

    public List<T> rows
    {
        get
        {
            return this._rows;
        }
    }

    public T GetRowData(uint key)
    {
        T result;
        // The uint is cast to int for the lookup. In an unchecked context a key above int.MaxValue
        // wraps to a negative number.
        this.key2RowDataDict.TryGetValue((int)key, out result);
        // Key 0 counts as "no reference": a miss on 0 returns null without a message, while a miss
        // on any other key logs a warning and also returns null.
        if (result == null && key != 0u)
        {
            Debug.LogWarning("can't fing id:" + key + " in staticdata:" + this.GetType());
        }
        return result;
    }

    public T GetRowData(int key)
    {
        T result;
        this.key2RowDataDict.TryGetValue(key, out result);
        if (result == null && key != 0)
        {
            Debug.LogWarning("can't fing id:" + key + " in staticdata:" + this.GetType());
        }
        return result;
    }

    /// <summary>
    /// The separators are ignored here. Text outside 0 to 255, such as "300", or text that is not a
    /// number throws inside Convert and comes back as 0.
    /// </summary>
    public virtual byte GetByte(object s,string separator1 = null,string separator2 = null)
    {
        try
        {
            return Convert.ToByte(s);
        }
        catch
        {
        }
        return 0;
    }

    /// <summary>
    /// Cells use '.' as the decimal mark whatever the device's culture, so "1.5" is 1.5
    /// everywhere. Failures yield 0.
    /// </summary>
    public virtual float GetFloat(object s,string separator1 = null,string separator2 = null)
    {
        try
        {
            // Convert parses with thousands separators allowed, so "1,5" reads as 15 rather than
            // failing.
            return Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch
        {
        }
        return 0f;
    }

    public virtual int GetInt32(object s,string separator1 = null,string separator2 = null)
    {
        try
        {
            // Text such as "1.5" is not an integer and gives 0. A boxed float or double, by
            // contrast, is rounded to the nearest integer, with halves going to the even one.
            return Convert.ToInt32(s);
        }
        catch
        {
        }
        return 0;
    }

    public virtual string GetString(object s,string separator1 = null,string separator2 = null)
    {
        try
        {
            // A null argument gives an empty string, not null.
            return Convert.ToString(s);
        }
        catch
        {
        }
        return string.Empty;
    }

    public virtual bool GetBoolean(object s,string separator1 = null,string separator2 = null)
    {
        try
        {
            string text = Convert.ToString(s);
            // Only empty text and "0" are false, so anything else, even "false", returns true.
            return !string.IsNullOrEmpty(text) && !(text == "0");
        }
        catch
        {
        }
        return false;
    }

    public virtual Vector2 GetVector2(object arg,string separator1 = null,string separator2 = null)
    {
        string text = Convert.ToString(arg);
        if (string.IsNullOrEmpty(text) || text.Equals("0"))
        {
            // Vector3.zero converts implicitly to Vector2.zero here.
            return Vector3.zero;
        }
        // separator1 is required, because a null separator throws and nothing catches it. Each
        // character of separator1 splits on its own, so passing ",;" splits on both commas and
        // semicolons.
        string[] array = text.Split(separator1.ToCharArray());
        // The text must split into exactly two parts: with "," the cell "1.5,2" gives (1.5, 2),
        // while "1,2,3" gives zero.
        if (array.Length != 2)
        {
            return Vector3.zero;
        }
        float x = this.GetFloat(array[0], null, null);
        float y = this.GetFloat(array[1], null, null);
        return new Vector2(x, y);
    }

    public virtual Vector3 GetVector3(object arg,string separator1 = null,string separator2 = null)
    {
        string text = Convert.ToString(arg);
        if (string.IsNullOrEmpty(text) || text.Equals("0"))
        {
            return Vector3.zero;
        }
        string[] array = text.Split(separator1.ToCharArray());
        // The text must split into exactly three parts, otherwise the result is zero. Each part is
        // parsed by GetFloat, so a bad part becomes 0 and does not reject the vector.
        if (array.Length != 3)
        {
            return Vector3.zero;
        }
        float x = this.GetFloat(array[0], null, null);
        float y = this.GetFloat(array[1], null, null);
        float z = this.GetFloat(array[2], null, null);
        return new Vector3(x, y, z);
    }

    public virtual Color GetColor(object arg,string separator1 = null,string separator2 = null)
    {
        // Alpha comes from white and stays 1; only r, g and b are read from the cell.
        Color color = Color.white;
        string text = Convert.ToString(arg);
        if (string.IsNullOrEmpty(text) || text.Equals("0"))
        {
            return Color.white;
        }
        string[] array = text.Split(separator1.ToCharArray());
        if (array.Length != 3)
        {
            return color;
        }
        // Cells hold channels from 0 to 255, which are scaled to Unity's 0 to 1 range, so
        // "255,128,0" becomes (1, 0.502, 0, 1). Values above 255 are not clamped.
        color.r = this.GetFloat(array[0], null, null) / 255f;
        color.g = this.GetFloat(array[1], null, null) / 255f;
        color.b = this.GetFloat(array[2], null, null) / 255f;
        return color;
    }

    public virtual List<byte> GetByteList(object arg,string separator1 = null,string separator2 = null)
    {
        List<byte> list = new List<byte>();
        string s = Convert.ToString(arg);
        string[] array = s.Split(separator1.ToCharArray());
        for (int i = 0, count = array.Length; i < count; i++)
        {
            // Empty pieces from doubled or trailing separators are skipped, so "1,,2," gives [1,
            // 2] and an empty cell gives an empty list. A piece that fails to parse still adds a
            // 0.
            if (string.IsNullOrEmpty(array[i]))
            {
                continue;
            }
            list.Add(this.GetByte(array[i], null, null));
        }
        return list;
    }

    public virtual List<int> GetIntList(object arg,string separator1 = null,string separator2 = null)
    {
        List<int> list = new List<int>();
        string s = Convert.ToString(arg);
        string[] array = s.Split(separator1.ToCharArray());
        for (int i = 0, count = array.Length; i < count; i++)
        {
            if (string.IsNullOrEmpty(array[i]))
            {
                continue;
            }
            list.Add(this.GetInt32(array[i], null, null));
        }
        return list;
    }

    public virtual List<float> GetFloatList(object arg,string separator1 = null,string separator2 = null)
    {
        List<float> list = new List<float>();
        string s = Convert.ToString(arg);
        string[] array = s.Split(separator1.ToCharArray());
        for (int i = 0, count = array.Length; i < count; i++)
        {
            if (string.IsNullOrEmpty(array[i]))
            {
                continue;
            }
            list.Add(this.GetFloat(array[i], null, null));
        }
        return list;
    }

    public virtual List<string> GetStringList(object arg,string separator1 = null,string separator2 = null)
    {
        List<string> list = new List<string>();
        string text = Convert.ToString(arg);
        string[] array = text.Split(separator1.ToCharArray());
        // Unlike the numeric lists, this keeps empty pieces: "a,,b" gives three entries, and an
        // empty cell gives a list holding one empty string.
        for (int i = 0, count = array.Length; i < count; i++)
        {
            list.Add(array[i]);
        }
        return list;
    }

    /// <summary>
    /// The outer split uses separator1 and the inner split uses separator2, and both are required.
    /// Empty groups stay as empty inner lists, so "1_2;;3" with ";" and "_" gives [[1,2],[],[3]].
    /// Unlike the other helpers, this one is not virtual.
    /// </summary>
    public List<BaseByteList> GetByteListList(object arg, string separator1 = null, string separator2 = null)
    {
        List<BaseByteList> list = new List<BaseByteList>();
        string text = Convert.ToString(arg);
        string[] groups = text.Split(separator1.ToCharArray());
        for (int i = 0; i < groups.Length; i++)
        {
            string[] values = groups[i].Split(separator2.ToCharArray());
            BaseByteList item = new BaseByteList();
            item.list = new List<byte>();
            for (int j = 0; j < values.Length; j++)
            {
                if (string.IsNullOrEmpty(values[j]))
                {
                    continue;
                }
                item.list.Add(this.GetByte(values[j], null, null));
            }
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// This splits the same way as GetByteListList, with each value parsed by GetInt32 so bad text
    /// becomes 0.
    /// </summary>
    public virtual List<BaseIntList> GetIntListList(object arg,string separator1 = null,string separator2 = null)
    {
        List<BaseIntList> list = new List<BaseIntList>();
        string text = Convert.ToString(arg);
        string[] groups = text.Split(separator1.ToCharArray());
        for (int i = 0; i < groups.Length; i++)
        {
            string[] values = groups[i].Split(separator2.ToCharArray());
            BaseIntList item = new BaseIntList();
            item.list = new List<int>();
            for (int j = 0; j < values.Length; j++)
            {
                if (string.IsNullOrEmpty(values[j]))
                {
                    continue;
                }
                item.list.Add(this.GetInt32(values[j], null, null));
            }
            list.Add(item);
        }
        return list;
    }

    public virtual List<BaseStringList> GetStringListList(object arg,string separator1 = null,string separator2 = null)
    {
        List<BaseStringList> list = new List<BaseStringList>();
        string text = Convert.ToString(arg);
        string[] groups = text.Split(separator1.ToCharArray());
        for (int i = 0; i < groups.Length; i++)
        {
            string[] values = groups[i].Split(separator2.ToCharArray());
            BaseStringList item = new BaseStringList();
            item.list = new List<string>();
            for (int j = 0; j < values.Length; j++)
            {
                // Empty strings are dropped inside each group here, unlike GetStringList, which
                // keeps them.
                if (string.IsNullOrEmpty(values[j]))
                {
                    continue;
                }
                item.list.Add(this.GetString(values[j], null, null));
            }
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// This splits the same way as the other nested helpers, with each value going through GetFloat
    /// and its invariant-culture parsing.
    /// </summary>
    public virtual List<BaseFloatList> GetFloatListList(object arg,string separator1 = null,string separator2 = null)
    {
        List<BaseFloatList> list = new List<BaseFloatList>();
        string text = Convert.ToString(arg);
        string[] groups = text.Split(separator1.ToCharArray());
        for (int i = 0; i < groups.Length; i++)
        {
            string[] values = groups[i].Split(separator2.ToCharArray());
            BaseFloatList item = new BaseFloatList();
            item.list = new List<float>();
            for (int j = 0; j < values.Length; j++)
            {
                if (string.IsNullOrEmpty(values[j]))
                {
                    continue;
                }
                item.list.Add(this.GetFloat(values[j], null, null));
            }
            list.Add(item);
        }
        return list;
    }

}

/// <summary>
/// Unity cannot serialize a list of lists directly, so each inner list is wrapped in one of these
/// classes to be stored.
/// </summary>
[Serializable]
public class BaseStringList
{
    public List<string> list;
}
[Serializable]
public class BaseIntList
{
    public List<int> list;
}
[Serializable]
public class BaseFloatList
{
    public List<float> list;
}
[Serializable]
public class BaseByteList
{
    public List<byte> list;
}
/// <summary>
/// These wrap one level further: a list of already wrapped lists held inside a serializable class.
/// </summary>
[Serializable]
public class BaseStringListList
{
    public List<BaseStringList> list;
}
[Serializable]
public class BaseIntListList
{
    public List<BaseIntList> list;
}
[Serializable]
public class BaseFloatListList
{
    public List<BaseFloatList> list;
}
/// <summary>
/// Each row class adds its columns to WRowData, whose key is the one the sheet indexes rows by.
/// </summary>
[Serializable]
public class ColorRowData : WRowData
{
    public int range;
    public Color color;
}
/// <summary>
/// Each table needs a concrete, non-generic subclass like this one, since Unity cannot create or
/// serialize an asset of an open generic ScriptableObject type.
/// </summary>
public class ColorSheetData : WSheetData<ColorRowData> { }

[Serializable]
public class EffectRowData : WRowData
{
    public string resPath;
    public float delayTime;
    public float lastTime;
    public float originTime;
}
public class EffectSheetData : WSheetData<EffectRowData> { }

[Serializable]
public class FullBlockNumRowData : WRowData
{
    public List<int> rowRange;
    public List<int> columnRange;
    public float offset;
}
public class FullBlockNumSheetData : WSheetData<FullBlockNumRowData> { }

[Serializable]
public class GiftRowData : WRowData
{
    public int model;
    public int reward;
}
public class GiftSheetData : WSheetData<GiftRowData> { }

[Serializable]
public class ObstacleRowData : WRowData
{
    public string resPath;
    public int bloom;
}
public class ObstacleSheetData : WSheetData<ObstacleRowData> { }

[Serializable]
public class PropChanceRowData : WRowData
{
    public List<int> rowRange;
    public int prop;
    /// <summary>
    /// Nested columns use BaseIntList wrappers so that Unity can serialize them, which is the shape
    /// GetIntListList returns.
    /// </summary>
    public List<BaseIntList> propNum;
    public List<BaseIntList> propValue;
}
public class PropChanceSheetData : WSheetData<PropChanceRowData> { }

[Serializable]
public class PropRowData : WRowData
{
    public string resPath;
    public float standSize;
    public int audio;
}
public class PropSheetData : WSheetData<PropRowData> { }

[Serializable]
public class ScatteredBlockNumRowData : WRowData
{
    public List<int> rowRange;
    /// <summary>
    /// This is another nested column, wrapped the same way so it serializes as a list of int lists.
    /// </summary>
    public List<BaseIntList> columnRange;
}
public class ScatteredBlockNumSheetData : WSheetData<ScatteredBlockNumRowData> { }

[Serializable]
public class SceneRowData : WRowData
{
    public float speed;
    public int preRow;
    public float increase;
    public float maxSpeed;
    public float sideGap;
    public Vector2 blockSize;
    public Vector2 wallSize;
    public int horizontallMaxNum;
    public int sectionLength;
    public List<int> blockNumRange;
    public string scenePath;
    public float cameraOffset;
    public int music;
}
public class SceneSheetData : WSheetData<SceneRowData> { }

[Serializable]
public class TextRowData : WRowData
{
    public string english;
}
public class TextSheetData : WSheetData<TextRowData> { }

[Serializable]
public class WallChanceRowData : WRowData
{
    public List<int> rowRange;
    /// <summary>
    /// These are nested int lists per row, in the wrapped form that Unity can store in the asset.
    /// </summary>
    public List<BaseIntList> wallHeight;
    public List<BaseIntList> columnCount;
}
public class WallChanceSheetData : WSheetData<WallChanceRowData> { }
