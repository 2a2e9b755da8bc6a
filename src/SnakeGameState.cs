/*
 * Base of the snake game states, tying each one to a SnakeGameMachine; it adds no behaviour.
 */
using UnityEngine;

public class SnakeGameState : WGameState
{
    public SnakeGameState(SnakeGameMachine machine):base(machine){}
}
