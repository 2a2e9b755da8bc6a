using UnityEngine;

/// <summary>
/// A one-shot timer: once expired it stays expired.
/// </summary>
public class WTimer
{
    float _seconds;
    float _startTime;
    float _startUnscaledTime;
    bool _expired;

    public WTimer(float seconds)
    {
        _seconds = seconds;
        _startTime = Time.time;
        _startUnscaledTime = Time.unscaledTime;
    }

    /// <summary>
    /// scaled false counts real time, unaffected by Time.timeScale.
    /// </summary>
    public bool IsExpired(bool scaled = true)
    {
        if (!_expired)
        {
            _expired = (scaled ? Time.time - _startTime : Time.unscaledTime - _startUnscaledTime) >= _seconds;
        }
        return _expired;
    }
}
