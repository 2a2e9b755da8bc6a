/*
 * Base sheet row with an int key; isValidString rejects null, empty and "0".
 */
using System;

[Serializable]
public class WRowData
{
	public int key;

	public static bool isValidString(string str){
		return !string.IsNullOrEmpty (str) && str != "0";
	}
}
