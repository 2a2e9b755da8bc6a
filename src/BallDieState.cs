/*
 * Removes a ball from play: entering with isHeader false destroys a body ball, while isHeader true
 * only deactivates the head's GameObject so that leaving the state shows it again.
 */
using System;
using UnityEngine;

public class BallDieStateArgs : StateArgs {
    public bool isHeader;
    public BallDieStateArgs(bool isHeader,Action<bool> onComplete = null):base(onComplete) {
        this.isHeader = isHeader;
    }
}
/// <summary>
/// 小球消失状态
/// </summary>
public class BallDieState : BallState
{
    BallDieStateArgs _args;
    public BallDieState(BallMachine machine) : base(machine) {
    }
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        bool result = true;
        BallDieStateArgs args = stateArgs as BallDieStateArgs;
        // Without BallDieStateArgs the entry fails, and any onComplete is reported false through a
        // callback registered with WCallBackManager.
        if (args == null)
        {
            result = false;
        }
        if (result)
        {
            if (base.Enter(preState, stateArgs))
            {

                _args = args;
                if (!_args.isHeader)
                {
                    ball.DoDestroy();
                }
                else
                {
                    ball.transform.gameObject.SetActive(false);
                }
                return true;
            }
            return false;
        }
        else
        {
            if (stateArgs != null && stateArgs.onComplete != null)
            {
                WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0, (callBackArgs) =>
                {
                    stateArgs.onComplete(false);
                });
            }
            return false;
        }
    }

    public override bool Leave(WState nextState)
    {
        // Uses the args kept by Enter to reactivate only a hidden head.
        if (base.Leave(nextState))
        {
            if (_args.isHeader)
            {
                ball.transform.gameObject.SetActive(true);
            }
            return true;
        }
        return false;
    }
}
