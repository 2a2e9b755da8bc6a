/*
 * Camera state types: the argument class carries no data of its own, and the abstract base state
 * only enters when it belongs to a camera machine, otherwise it reports failure.
 */
using UnityEngine;
public class CameraStateArgs : StateArgs
{
    public CameraStateArgs(int id) : base(null)
    {
    }
}
public abstract class WCameraState : WState
{
    public WCameraState(WCameraMachine machine) : base(machine)
    {
    }
    protected WCameraMachine cameraMachine { get { return machine as WCameraMachine; } }
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (cameraMachine != null)
        {
            return base.Enter(preState, stateArgs);
        }
        // Without a camera machine, the completion callback for these arguments is scheduled with
        // a failure flag and entry is refused.
        DelayCompleteCallBack(stateArgs, false);
        return false;
    }
}
