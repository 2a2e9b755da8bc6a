/*
 * 
 * 文字显示依据ID
 * 
 * */
using UnityEngine;


public static class ReadTextFromXML
{
    /// <summary>
    /// Takes the row's english text and turns every '&amp;' into a newline, with none added at the
    /// end, so "Game&amp;Over" becomes "Game\nOver". Text without '&amp;' comes back unchanged.
    /// </summary>
    public static string getTextFromId(TextSheetData sheetData, int key)
    {
        string allText = sheetData.GetRowData(key).english;
        string retText = string.Empty;
        //相当于换行字符
        string[] retLS = allText.Split('&');
        for (int i = 0, lCount = retLS.Length; i < lCount; ++i)
        {
            if (i == lCount - 1)
            {
                retText += retLS[i];
            }
            else
            {
                retText += retLS[i] + "\n";
            }
        }
        return retText;
    }
}
