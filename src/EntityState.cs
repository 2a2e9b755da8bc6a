/*
 * Entity states add a wall-clock timeout and forward animator progress to the state. The idle
 * state plays the idle animation on entry. On each update a timed-out or completed state asks its
 * entity machine to leave it by type.
 */
using UnityEngine;
using System;
using System.Timers;

public class EntityIdleState : IdleState
{
    public EntityIdleState(WEntityMachine machine) : base(machine)
    {
    }
}
public class IdleState : WEntityState
{
    public IdleState(WEntityMachine machine) : base(machine)
    {
    }
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (base.Enter(preState, stateArgs))
        {
            if (entityMachine.entity.requestAnimator)
            {
                // The last flag is true unless the previous state was also an IdleState, including
                // EntityIdleState, so idle-to-idle transitions pass false.
                entityMachine.entity.wAnimator.PlayAnimation("idle", 1, 0.2f, preState == null || !(preState is IdleState));
            }
            return true;
        }
        return false;
    }
}
public abstract class WEntityState : WState
{
    /// <summary>
    /// Stamped on Enter and on Merge, so merging new arguments restarts the timeout.
    /// </summary>
    protected DateTime _enterDT;
    public WEntityState(WEntityMachine machine) : base(machine)
    {
    }
    public WEntityMachine entityMachine { get { return machine as WEntityMachine; } }
    /// <summary>
    /// -1 means no timeout; subclasses return a positive millisecond count to enable it.
    /// </summary>
    protected virtual int _exitMillSecond { get { return -1; } }
    public virtual void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
    {
    }
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (entityMachine != null)
        {
            if (base.Enter(preState, stateArgs))
            {
                _enterDT = DateTime.Now;
                return true;
            }
            return false;
        }
        DelayCompleteCallBack(stateArgs, false);
        return false;
    }
    public override bool Merge(StateArgs stateArgs)
    {
        if (base.Merge(stateArgs))
        {
            _enterDT = DateTime.Now;
            return true;
        }
        return false;
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_exitMillSecond != -1)
        {
            // Uses DateTime.Now, so the timeout follows wall-clock time, not game time or time
            // scale; with 500, the state completes on the first update more than 500 ms after
            // entry.
            if ((DateTime.Now - _enterDT).TotalMilliseconds > _exitMillSecond)
            {
                Debug.Log("state time out " + _exitMillSecond + " millsecond");
                _statePhase = EStatePhase.Complete;
            }
        }
        // Any state marked Complete, by timeout or by a subclass, leaves through the machine using
        // its runtime type.
        if (_statePhase == EStatePhase.Complete)
        {
            entityMachine.Leave(this.GetType());
        }
    }
}
