using UnityEngine;

public class SnakeGameMachine : WGameMachine
{
    public SnakeGameMachine() { }

    public override void Initialize()
    {
        base.Initialize();
        // GamingState is the only state this machine registers.
        RegistState(new GamingState(this));
    }
}
