/*
 * Wraps a Unity Animator so that play requests made before an Animator is usable are remembered
 * and applied later. PlayAnimation records the latest state name and speed, then either crossfades
 * on layer 0 or, when the Animator can't play that state, stores a start time that Update advances
 * each frame. Assigning the animator property replays the stored request or carries the old
 * Animator's state over to the new one. Update is meant to run every frame: it keeps the Animator
 * on the requested state and raises onNormalizedTimeUpdate with the state hash and normalized
 * time.
 */
using UnityEngine;

public class WAnimator
{
    /// <summary>
    /// Last requested state name; while it is empty, assigning an Animator replays nothing.
    /// </summary>
    private string _preRequestStateName = string.Empty;

    /// <summary>
    /// Set only by PlayAnimation: true when the Animator is enabled and initialized, has a
    /// controller, and has the state on layer 0. Update chooses between counting time itself and
    /// reading the Animator by this flag.
    /// </summary>
    private bool _validState;

    private float _preRequestStateSpeed = 1f;

    private Animator _animator;

    private int _crtShortNameHash = int.MaxValue;

    private float _crtNormalizedTime = 0f;

    private AnimatorStateInfo _currentStateInfo;

    /// <summary>
    /// 动画归一化时间更新回调
    /// </summary>
    public event System.Action<int,float> onNormalizedTimeUpdate;
    
    /// <summary>
    /// 动画机
    /// </summary>
    public Animator animator {
        get
        {
            return _animator;
        }
        set
        {
            // When the first usable Animator arrives (none yet, or the old one disabled), the stored
            // request is replayed from the time accumulated while no Animator was usable.
            if ((_animator == null || !_animator.enabled) && value != null)
            {
                _animator = value;
                _animator.logWarnings = ClientConfig.SHOW_LOG;
                if (!string.IsNullOrEmpty(_preRequestStateName))
                {
                    PlayAnimation(_preRequestStateName, _preRequestStateSpeed,0,true,_crtNormalizedTime);
                }
            }
            else if (_animator != null && value == null)
            {
                _animator = value;
                if (!string.IsNullOrEmpty(_preRequestStateName))
                {
                    PlayAnimation(_preRequestStateName, _preRequestStateSpeed, 0, true, _crtNormalizedTime);
                }
            }
            else if (_animator != null && value != null && _animator.enabled)
            {
                // During a transition, the destination state is read, so the new Animator gets the
                // state being entered rather than the one being left.
                AnimatorStateInfo preState;
                if (_animator.IsInTransition(0))
                {
                    preState = _animator.GetNextAnimatorStateInfo(0);
                }
                else
                {
                    preState = _animator.GetCurrentAnimatorStateInfo(0);
                }

                _animator = value;
                _animator.speed = _preRequestStateSpeed;
                // A zero fade puts the new Animator straight into the old one's state at the same
                // time: 0.4 through a loop stays 0.4.
                _animator.CrossFade(preState.shortNameHash, 0, 0, preState.normalizedTime);
                
            }
        }
    }

    public void PlayAnimation(string stateName, float speed = 1, float fadeTime = 0.05f, bool rePlay = false,float normalizeRate = 0)
    {
        _preRequestStateName = stateName;
        _preRequestStateSpeed = speed;
        _validState = _animator != null && _animator.runtimeAnimatorController != null && _animator.enabled && _animator.isInitialized &&
                      _animator.HasState(0, Animator.StringToHash(stateName));

        // Repeating the current state without rePlay leaves the Animator untouched; only the
        // stored name and speed change.
        if (_crtShortNameHash == Animator.StringToHash(stateName))
        {
            if (rePlay)
            {
                if (_validState)
                {
                    _animator.speed = speed;
                    _animator.CrossFade(stateName, fadeTime, 0, normalizeRate);
                }
                else
                {
                    // With no usable Animator, the start time is kept so that Update can advance
                    // it and a later Animator can resume from it.
                    _crtNormalizedTime = normalizeRate;
                }
            }
        }
        else
        {
            _crtShortNameHash = Animator.StringToHash(_preRequestStateName);
            if (_validState)
            {
                _animator.speed = speed;
                _animator.CrossFade(stateName, fadeTime, 0, normalizeRate);
            }
            else
            {
                _crtNormalizedTime = normalizeRate;
            }
        }

   
    }
    
    public void Update()
    {
        if (!_validState)
        {
            // Adds elapsed seconds scaled by speed: 0.25 s at speed 2 adds 0.5.
            _crtNormalizedTime += Time.deltaTime*_preRequestStateSpeed;
        }
        else
        {
            if (_animator.IsInTransition(0))
            {
                _currentStateInfo = _animator.GetNextAnimatorStateInfo(0);
                // During a transition, the destination state is reported with time 0.
                _crtNormalizedTime = 0;
            }
            else
            {
                _currentStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
                if (!_currentStateInfo.IsName(_preRequestStateName))
                {
                    // If the Animator has moved to another state, it is sent back to the requested
                    // one instantly, from its start.
                    _animator.CrossFade(_preRequestStateName,0,0,0);
                }
                _crtNormalizedTime = _currentStateInfo.normalizedTime;
            }
            _crtShortNameHash = _currentStateInfo.shortNameHash;
        }

        if (onNormalizedTimeUpdate != null)
        {
            onNormalizedTimeUpdate(_crtShortNameHash, _crtNormalizedTime);
        }
    }

    public bool isInState(string stateName)
    {
        if (_animator != null && _animator.enabled)
        {
            // During a transition, the check is made against the destination state.
            if (_animator.IsInTransition(0))
            {
                _currentStateInfo = _animator.GetNextAnimatorStateInfo(0);
            }
            else
            {
                _currentStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            }

            return _currentStateInfo.IsName(stateName);
        }

        return false;
    }

}
