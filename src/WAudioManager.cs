using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays AudioSheetData rows by key through the WAudio objects it keeps and updates. The three
/// volumes (0..1) are kept in PlayerPrefs.
/// </summary>
public class WAudioManager : WLogicManager
{
    List<WAudio> _audios = new List<WAudio>();
    float _golbalVolume = 1;
    float _musicVolume = 1;
    float _effectVolume = 1;

    public override void Initialize()
    {
        base.Initialize();
        _golbalVolume = PlayerPrefs.GetFloat(WPlayerPrefsKey.Global_volume.ToString(), 1);
        _musicVolume = PlayerPrefs.GetFloat(WPlayerPrefsKey.Music_volume.ToString(), 1);
        _effectVolume = PlayerPrefs.GetFloat(WPlayerPrefsKey.Effect_volume.ToString(), 1);
    }

    public float golbalVolume
    {
        get { return _golbalVolume; }
        set { _golbalVolume = SaveVolume(WPlayerPrefsKey.Global_volume, value); }
    }

    public float music_volume
    {
        get { return _musicVolume; }
        set { _musicVolume = SaveVolume(WPlayerPrefsKey.Music_volume, value); }
    }

    public float effect_volume
    {
        get { return _effectVolume; }
        set { _effectVolume = SaveVolume(WPlayerPrefsKey.Effect_volume, value); }
    }

    /// <summary>
    /// Plays the row on a sleeping WAudio (or a new one). Music already in play is left playing.
    /// </summary>
    public void Play(int key)
    {
        AudioSheetData sheet = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>();
        AudioRowData row = sheet != null ? sheet.GetRowData(key) : null;
        if (row == null)
        {
            Debug.LogWarning("音频配置不存在 " + key);
            return;
        }
        WAudio audio = null;
        for (int i = 0; i < _audios.Count; i++)
        {
            if (row.soundType == (int)EAudioType.Music && _audios[i].config != null && _audios[i].config.key == key
                && _audios[i].state != EAudioPlayState.Sleeping)
            {
                _audios[i].Play();
                return;
            }
            if (audio == null && _audios[i].state == EAudioPlayState.Sleeping)
            {
                audio = _audios[i];
            }
        }
        if (audio == null)
        {
            audio = new WAudio();
            _audios.Add(audio);
        }
        audio.AttachClip(row);
        // While the clip loads this marks it to play once loaded.
        audio.Play();
    }

    /// <summary>
    /// Stops every sound of the row; their WAudio objects sleep until reused.
    /// </summary>
    public void Stop(int key)
    {
        for (int i = 0; i < _audios.Count; i++)
        {
            if (_audios[i].config != null && _audios[i].config.key == key)
            {
                _audios[i].DoClean();
            }
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        for (int i = 0; i < _audios.Count; i++)
        {
            _audios[i].DoUpdate();
        }
    }

    public override void DoDestroy()
    {
        for (int i = 0; i < _audios.Count; i++)
        {
            _audios[i].DoDestroy();
        }
        _audios.Clear();
        base.DoDestroy();
    }

    static float SaveVolume(WPlayerPrefsKey key, float value)
    {
        value = Mathf.Clamp01(value);
        PlayerPrefs.SetFloat(key.ToString(), value);
        PlayerPrefs.Save();
        return value;
    }
}
