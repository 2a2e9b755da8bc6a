/// <summary>
/// An abstract game state that enters only when owned by a WGameMachine; otherwise it schedules the
/// failure callback and refuses entry.
/// </summary>
public abstract class WGameState : WState
{
    public WGameState(WGameMachine machine) : base(machine)
    {
    }
    public WGameMachine gameMachine { get { return machine as WGameMachine; } }
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (gameMachine != null)
        {
            return base.Enter(preState, stateArgs);
        }
        DelayCompleteCallBack(stateArgs, false);
        return false;
    }
}
