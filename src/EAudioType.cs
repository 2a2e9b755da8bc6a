/// <summary>
/// AudioRowData.soundType: music follows music_volume, effects follow effect_volume.
/// </summary>
public enum EAudioType
{
    Music = 0,
    Effect = 1
}
