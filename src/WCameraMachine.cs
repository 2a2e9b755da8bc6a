/// <summary>
/// A camera state machine that holds its camera and registers WDefaultState on Initialize. Whenever
/// the base leaves no trunk state, it enters WDefaultState, so the camera always ends up in a
/// state.
/// </summary>
public class WCameraMachine : WStateMachine
{
    protected WCamera _wCamera;
    public WCameraMachine(WCamera lCamera)
    {
        _wCamera = lCamera;
    }
    public WCamera wCamera { get { return _wCamera; } }
    public override void Initialize()
    {
        base.Initialize();
        RegistState(new WDefaultState(this));
    }
    protected override void WhileThunkStateIsNull()
    {
        base.WhileThunkStateIsNull();
        if (_currentTrunkState == null)
        {
            Enter<WDefaultState>(null);
        }
    }
}
