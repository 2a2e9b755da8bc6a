using System;
using System.Collections.Generic;
using System.Xml.Serialization;


/// <summary>
/// Each field holds one attribute of a sheet row. The sample below shows the audio source format.
/// </summary>
[Serializable]
public class AudioRowData : WRowData
{
	//sound:<sound type="1,3,5" delay_time="60" fade_in_time="0" fade_out_time="0" volume="0.6" params="400" 
	//loop="-1" interval="2" random="1" path="music/city1" />
	public byte soundType;
	public List<string> typeParams;
	public float delayTime;
	public float fadeInTime;
	public float fadeOutTime;
	public float volume;
	public int loopCount;
	public float interval;
	public int random;
	public string path;
}




/// <summary>
/// Typed sheet of audio rows. It adds nothing to WSheetData.
/// </summary>
public class AudioSheetData : WSheetData<AudioRowData> {
}







[Serializable]
public class BallRowData : WRowData
{
	public string resPath;
	public float standSize;
	public int length;
	public int price;
	public int hiteffect;
	public int hitsound;
	public int buysound;
}


public class BallSheetData:WSheetData<BallRowData>{
}
