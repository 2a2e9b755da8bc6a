using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Runs one trunk state at a time and any number of branch states beside it. Entering a trunk state
/// first leaves the current one (a refused Leave refuses the Enter); a state already in is offered
/// Merge before it is entered again. A state that reaches Complete is left by the machine after its
/// update, and with no trunk state the machine calls WhileThunkStateIsNull on each update.
/// </summary>
public class WStateMachine : WLogic
{
    //注册的状态,按注册顺序
    protected List<WState> _states = new List<WState>();
    protected WState _currentTrunkState;
    protected List<WState> _branchStates = new List<WState>();

    public event Action<Type> onEnterState;
    public event Action<Type> onLeaveState;

    public WState currentTrunkState { get { return _currentTrunkState; } }

    /// <summary>
    /// Subclasses register their states here.
    /// </summary>
    public virtual void Initialize() { }

    /// <summary>
    /// One state per type; a second one of the same type is ignored.
    /// </summary>
    public void RegistState(WState state)
    {
        if (state == null || _states.Exists(s => s.GetType() == state.GetType()))
        {
            Debug.LogError("状态注册失败 " + state);
            return;
        }
        _states.Add(state);
    }

    public T GetState<T>() where T : WState
    {
        return GetState(typeof(T)) as T;
    }

    /// <summary>
    /// The first registered state that is the type or derives from it.
    /// </summary>
    public WState GetState(Type type)
    {
        return _states.Find(s => s.GetType() == type || s.GetType().IsSubclassOf(type));
    }

    /// <summary>
    /// True when the trunk state or a branch state is T or derives from it.
    /// </summary>
    public bool isInState<T>() where T : WState
    {
        return FindActive(typeof(T)) != null;
    }

    public bool Enter<T>(StateArgs args = null) where T : WState
    {
        return Enter(typeof(T), args);
    }

    public bool Enter(Type type, StateArgs args = null)
    {
        WState state = GetState(type);
        if (state == null)
        {
            Debug.LogError("未注册的状态 " + type);
            RefuseCallBack(args);
            return false;
        }
        bool isIn = state == _currentTrunkState || _branchStates.Contains(state);
        if (isIn && state.Merge(args))
        {
            return true;
        }
        if (state.stateLevel == EStateLevel.Trunk)
        {
            WState preState = _currentTrunkState;
            if (preState != null)
            {
                if (!preState.Leave(state))
                {
                    RefuseCallBack(args);
                    return false;
                }
                _currentTrunkState = null;
                if (onLeaveState != null) onLeaveState(preState.GetType());
            }
            if (state.Enter(preState, args))
            {
                _currentTrunkState = state;
                if (onEnterState != null) onEnterState(state.GetType());
                return true;
            }
            return false;
        }
        // A branch state already in leaves before it enters again.
        if (isIn && !LeaveState(state))
        {
            RefuseCallBack(args);
            return false;
        }
        if (state.Enter(_currentTrunkState, args))
        {
            _branchStates.Add(state);
            if (onEnterState != null) onEnterState(state.GetType());
            return true;
        }
        return false;
    }

    public bool Leave<T>() where T : WState
    {
        return Leave(typeof(T));
    }

    /// <summary>
    /// Leaves the state in (trunk or branch) that is the type or derives from it; false when none is
    /// in or it refuses.
    /// </summary>
    public bool Leave(Type type)
    {
        WState state = FindActive(type);
        return state != null && LeaveState(state);
    }

    public override void DoUpdate()
    {
        if (_currentTrunkState == null)
        {
            WhileThunkStateIsNull();
        }
        if (_currentTrunkState != null)
        {
            _currentTrunkState.DoUpdate();
        }
        WState[] branches = _branchStates.ToArray();
        for (int i = 0; i < branches.Length; i++)
        {
            if (_branchStates.Contains(branches[i])) branches[i].DoUpdate();
        }
        LeaveCompleteStates();
    }

    public override void DoFixedUpdate()
    {
        if (_currentTrunkState != null) _currentTrunkState.DoFixedUpdate();
        WState[] branches = _branchStates.ToArray();
        for (int i = 0; i < branches.Length; i++) branches[i].DoFixedUpdate();
    }

    public override void DoLateUpdate()
    {
        if (_currentTrunkState != null) _currentTrunkState.DoLateUpdate();
        WState[] branches = _branchStates.ToArray();
        for (int i = 0; i < branches.Length; i++) branches[i].DoLateUpdate();
    }

    public override void DoOnGUI()
    {
        if (_currentTrunkState != null) _currentTrunkState.DoOnGUI();
        WState[] branches = _branchStates.ToArray();
        for (int i = 0; i < branches.Length; i++) branches[i].DoOnGUI();
    }

    /// <summary>
    /// Leaves every state in (their callbacks get false unless they had completed).
    /// </summary>
    public override void DoDestroy()
    {
        WState trunk = _currentTrunkState;
        _currentTrunkState = null;
        if (trunk != null) trunk.Leave(null);
        WState[] branches = _branchStates.ToArray();
        _branchStates.Clear();
        for (int i = 0; i < branches.Length; i++) branches[i].Leave(null);
        base.DoDestroy();
    }

    /// <summary>
    /// Called on each update while no trunk state is in; subclasses enter their default state.
    /// </summary>
    protected virtual void WhileThunkStateIsNull() { }

    WState FindActive(Type type)
    {
        if (_currentTrunkState != null && (_currentTrunkState.GetType() == type || _currentTrunkState.GetType().IsSubclassOf(type)))
        {
            return _currentTrunkState;
        }
        return _branchStates.Find(s => s.GetType() == type || s.GetType().IsSubclassOf(type));
    }

    bool LeaveState(WState state)
    {
        if (!state.Leave(null))
        {
            return false;
        }
        if (state == _currentTrunkState) _currentTrunkState = null;
        else _branchStates.Remove(state);
        if (onLeaveState != null) onLeaveState(state.GetType());
        return true;
    }

    void LeaveCompleteStates()
    {
        if (_currentTrunkState != null && _currentTrunkState.statePhase == EStatePhase.Complete)
        {
            LeaveState(_currentTrunkState);
        }
        WState[] branches = _branchStates.ToArray();
        for (int i = 0; i < branches.Length; i++)
        {
            if (branches[i].statePhase == EStatePhase.Complete && _branchStates.Contains(branches[i])) LeaveState(branches[i]);
        }
    }

    /// <summary>
    /// A refused entry reports false to the caller later, as WState does.
    /// </summary>
    void RefuseCallBack(StateArgs args)
    {
        if (args != null && args.onComplete != null)
        {
            WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0, delegate(object[] a) { args.onComplete(false); });
        }
    }
}
