/*
 * A game state that SnakeGameMachine registers; it adds nothing to SnakeGameState.
 */
using UnityEngine;

public class GamingState : SnakeGameState
{
    public GamingState(SnakeGameMachine machine) : base(machine) { }
}
