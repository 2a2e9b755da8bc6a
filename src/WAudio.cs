/*
 * Plays one configured audio clip through an AudioSource added to the WEntry object, with a
 * chance-based start, asynchronous loading, fade-in and fade-out, and a play-time limit.
 * AttachClip may request the clip from WAudioPool, and OnClipLoadComplete fills the source and
 * moves the state to Ready. Play, Stop, Pause and Resume act according to the state; while Loading
 * they only decide whether to play once loaded. DoUpdate ramps the volume and ends playback after
 * loopCount clip lengths. DoClean returns the clip to the pool and resets; DoDestroy removes the
 * source.
 */
using UnityEngine;

public class WAudio : WLogic
{
    private AudioSource _sources;

    private AudioRowData _config;

    private float _totalPlayTime = 0;

    private bool _playWhenLoaded = true;

    private EAudioPlayState _state = EAudioPlayState.Sleeping;

    public WAudio()
    {
        _sources = WEntry.instance.gameObject.AddComponent<AudioSource>();
        // Looping is on so a clip can repeat, and DoUpdate ends playback by elapsed time instead.
        _sources.loop = true;
        _sources.enabled = false;
    }

    public AudioRowData config => _config;
    
    /// <summary>
    /// 当前播放状态
    /// </summary>
    public EAudioPlayState state => _state;

    public float targetVolume
    {
        get
        {
            // Volume is the product of three factors: 0.8 config × 0.5 global × 1.0 music gives
            // 0.4. With no config, it is 1.
            if (_config != null)
            {
                if (_config.soundType == (int) EAudioType.Music)
                {
                    return _config.volume * WEntry.instance.GetManager<WAudioManager>().golbalVolume * WEntry.instance.GetManager<WAudioManager>().music_volume;
                }
                else
                {
                    return _config.volume * WEntry.instance.GetManager<WAudioManager>().golbalVolume * WEntry.instance.GetManager<WAudioManager>().effect_volume;
                }
            }

            return 1;
        }
    }

    /// <summary>
    /// 附着AudioClip
    /// </summary>
    /// <param name="config"></param>
    public void AttachClip(AudioRowData config)
    {
        if (_config != null)
        {
            DoClean();
        }

        _config = config;

        // random is a chance out of 10000, since Random.Range(0, 10000) yields 0 to 9999: 5000
        // loads about half the time, 10000 always, 0 never. Otherwise the state stays Sleeping.
        if (_config!=null && Random.Range(0, 10000)<_config.random)
        {
            //加载文件需要使用异步，只能通过接口return 返回
            WEntry.instance.GetLogic<WAudioPool>().GetObjectNoSync(_config.path, OnClipLoadComplete);
            _state = EAudioPlayState.Loading;
            // A new clip plays once loaded unless Stop or Pause comes before that.
            _playWhenLoaded = true;
        }
        else
        {
            _state = EAudioPlayState.Sleeping;
        }
    }

    private void OnClipLoadComplete(string path, UnityEngine.Object clip,params object[] args)
    {
        // A different path means the config changed or was cleared after the request, so this clip
        // goes back to the pool.
        if (_config != null && _config.path == path)
        {
            _sources.clip = clip as AudioClip;
            if (_sources.clip == null)
            {
                _state = EAudioPlayState.Sleeping;
            }
            else
            {
                // Fades that don't fit are split evenly: a 3 s clip with 2 s fades gets 1.5 s
                // each. This changes the config object itself.
                if ((_config.fadeInTime + _config.fadeOutTime) > _sources.clip.length)
                {
                    _config.fadeInTime = _config.fadeOutTime = _sources.clip.length / 2f;
                }

                // A negative loop count becomes 9999 repeats, and zero becomes 1.
                if (_config.loopCount < 0)
                {
                    _config.loopCount = 9999;
                }
                _config.loopCount = Mathf.Max(1, _config.loopCount);
                _state = EAudioPlayState.Ready;

                if (_playWhenLoaded)
                {
                    Play(true);
                }
            }
        }
        else
        {
            WEntry.instance.GetLogic<WAudioPool>().RetrieveObject(clip, ERetrieveType.ToPool);
        }
    }

    /// <summary>
    /// 播放音频
    /// </summary>
    /// <param name="rePlay">如果正在播放先Stop再Play</param>
    public void Play(bool rePlay = false)
    {
        switch (_state)
        {
            case EAudioPlayState.Loading:
                _playWhenLoaded = true;
                break;
            case EAudioPlayState.Ready:
                _sources.enabled = true;
                _sources.Play();
                _totalPlayTime = 0;
                _state = EAudioPlayState.Playing;
                break;
            case EAudioPlayState.Playing:
                // Stop returns the state to Ready, so the inner Play(false) starts again from the
                // beginning.
                if (rePlay)
                {
                    Stop();
                    Play(false);
                }

                break;
            case EAudioPlayState.Pause:
                if (rePlay)
                {
                    Stop();
                    Play(false);
                }
                else
                {
                    _sources.UnPause();
                    _state = EAudioPlayState.Playing;
                }
                break;
        }
    }

    /// <summary>
    /// 停止播放音频
    /// </summary>
    public void Stop()
    {
        switch (_state)
        {
            case EAudioPlayState.Loading:
                _playWhenLoaded = false;
                break;
            case EAudioPlayState.Ready:
                return;
            case EAudioPlayState.Playing: 
            case EAudioPlayState.Pause:
                _sources.Stop();
                _sources.enabled = false;
                // The clip stays attached, so Play can start it again.
                _state = EAudioPlayState.Ready;
                break;
        }
    }


    /// <summary>
    /// 暂停播放
    /// </summary>
    public void Pause()
    {
        switch (_state)
        {
            case EAudioPlayState.Loading:
                _playWhenLoaded = false;
                break;
            case EAudioPlayState.Playing:
                _sources.Pause();
                _state = EAudioPlayState.Pause;
                break;
        }
    }

    public void Resume()
    {
        switch (_state)
        {
            case EAudioPlayState.Pause:
                _sources.UnPause();
                _state = EAudioPlayState.Playing;
                break;
            case EAudioPlayState.Loading:
                _playWhenLoaded = true;
                break;
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // Paused and Loading states add no time, so pauses don't count toward the limit.
        switch (_state)
        {
            case EAudioPlayState.Ready:
                return;
            case EAudioPlayState.Playing:
                // Unscaled time keeps fades and the limit running when Time.timeScale changes.
                _totalPlayTime += Time.unscaledDeltaTime;
                if (_totalPlayTime <= _config.fadeInTime)
                {
                    // A linear ramp: with a 2 s fade-in, 0.5 s in gives a quarter of targetVolume.
                    _sources.volume = _totalPlayTime / _config.fadeInTime * targetVolume;
                }
                else if ((_totalPlayTime + _config.fadeOutTime) > _config.loopCount * _sources.clip.length &&
                         _totalPlayTime < _config.loopCount * _sources.clip.length)
                {
                    // The fade-out covers the last fadeOutTime seconds before loopCount × clip
                    // length. A 4 s clip with 2 loops and a 1 s fade ends at 8 s, so 7.5 s gives
                    // half volume.
                    _sources.volume = (_config.loopCount * _sources.clip.length - _totalPlayTime) / _config.fadeOutTime *
                                      targetVolume;
                }
                else if (_totalPlayTime >= _config.loopCount * _sources.clip.length)
                {
                    Stop();
                    // Sleeping keeps the clip, but Play and Resume do nothing until AttachClip is
                    // called again.
                    _state = EAudioPlayState.Sleeping;
                }
                else
                {
                    // Reapplying targetVolume lets volume setting changes take effect during
                    // playback.
                    if (_sources.volume != targetVolume)
                    {
                        _sources.volume = targetVolume;
                    }
                }

                break;
        }
    }

    public override void DoClean()
    {
        base.DoClean();
        
        // Stopping first disables the source before its clip is returned to the pool.
        Stop();
        if (_sources.clip != null)
        {
            WEntry.instance.GetLogic<WAudioPool>().RetrieveObject(_sources.clip, ERetrieveType.ToPool);
        }

        _sources.clip = null;
        _config = null;
        _totalPlayTime = 0;
        _state = EAudioPlayState.Sleeping;
    }

    public override void DoDestroy()
    {
        // Removes the AudioSource the constructor added, at once.
        Object.DestroyImmediate(_sources);
        
        base.DoDestroy();
    }
}
