/*
 * Camera state machine that registers the default follow state and enters it whenever no trunk
 * state is active.
 */
using UnityEngine;

public class GamingCameraMachine : WCameraMachine
{
    public GamingCameraMachine(GamingCamera cam):base(cam){ 

    }
    /// <summary>
    /// 初始化
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        RegistState(new GamingCameraDefaultState(this));
    }
    /// <summary>
    /// 作为主状态是空的时候
    /// </summary>
    protected override void WhileThunkStateIsNull()
    {
        if (_currentTrunkState == null)
        {
            this.Enter<GamingCameraDefaultState>();
        }
        base.WhileThunkStateIsNull();
    }
}
