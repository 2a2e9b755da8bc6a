/*
 * The default camera state; it adds no behavior beyond WCameraState.
 */
using UnityEngine;
public class WDefaultState : WCameraState
{
    CameraStateArgs _defStateArgs;
    public WDefaultState(WCameraMachine machine) : base(machine)
    {
    }
}
