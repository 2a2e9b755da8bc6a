using UnityEngine;

public class SnakeGameMachine : WGameMachine
{
    public SnakeGameMachine() { }

    public override void Initialize()
    {
        base.Initialize();
        // Adds GamingState to the launch states the base machine registers.
        RegistState(new GamingState(this));
    }
}
