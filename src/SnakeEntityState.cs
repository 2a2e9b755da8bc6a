using UnityEngine;

/// <summary>
/// This is the base for states run by a SnakeEntityMachine and adds nothing of its own.
/// </summary>
public abstract class SnakeEntityState : WEntityState
{
    public SnakeEntityState(SnakeEntityMachine machine) : base(machine) { }
}
