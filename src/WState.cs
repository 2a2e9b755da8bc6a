using UnityEngine;
using System;

public class StateArgs
{
	/// <summary>
	/// Gets true only when the state left after reaching Complete; refused entries and early leaves
	/// report false.
	/// </summary>
	public Action<bool> onComplete;

	public StateArgs(Action<bool> callback)
	{
		onComplete = callback;
	}
}

public abstract class WState:WLogic
{
	private WStateMachine _machine;

	protected EStatePhase _statePhase;

	/// <summary>
	/// 完成状态的回调
	/// </summary>
	private StateArgs _stateArgs;

	public WState(WStateMachine machine)
	{
		_machine = machine;
	}

	public WStateMachine machine
	{
		get
		{
			return _machine;
		}
	}

	public virtual EStateLevel stateLevel
	{
		get
		{
			return EStateLevel.Trunk;
		}
	}

	public virtual EStatePhase statePhase
	{
		get
		{
			return _statePhase;
		}
	}

	public virtual bool Enter(WState preState,StateArgs stateArgs)
	{
		// Re-entering a state that is already Doing is refused, and the caller's callback still
		// fires with false.
		if(_machine != null && _statePhase != EStatePhase.Doing)
		{
			_stateArgs = stateArgs;
			_statePhase = EStatePhase.Doing;
			return true;
		}
		DelayCompleteCallBack(stateArgs,false,0f);
		return false;
	}

	/// <summary>
	/// 优先于Enter进行调用
	/// </summary>
	/// <returns><c>true</c>, if merge was done, <c>false</c> otherwise.</returns>
	/// <param name="stateArgs">State arguments.</param>
	public virtual bool Merge(StateArgs stateArgs)
	{
		return false;
	}

	/// <summary>
	/// 将状态设置为 Empty,并根据之前是否为 Complete 执行完成回调
	/// </summary>
	/// <returns><c>true</c>, if leave was done, <c>false</c> otherwise.</returns>
	/// <param name="nextState">Next state.</param>
	public virtual bool Leave(WState nextState)
	{
		EStatePhase prePhase = _statePhase;
		// Leaving twice is a no-op, so the completion callback fires at most once for each entry.
		if(_statePhase != EStatePhase.Empty)
		{
			_statePhase = EStatePhase.Empty;
			DelayCompleteCallBack(_stateArgs,(prePhase == EStatePhase.Complete),0f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// 根据阶段执行回调
	/// </summary>
	/// <param name="stateArgs">State arguments.</param>
	/// <param name="isComplete">If set to <c>true</c> is complete.</param>
	/// <param name="delay">Delay.</param>
	protected void DelayCompleteCallBack(StateArgs stateArgs,bool isComplete,float delay = 0f)
	{
		// The callback goes through WCallBackManager, so it runs later and never inside Enter or
		// Leave.
		if(stateArgs != null && stateArgs.onComplete != null)
		{
			WEntry.instance.GetManager<WCallBackManager>().AddCallBack(delay,delegate(object[] args) {
				stateArgs.onComplete(isComplete);
			});
		}
	}
}
