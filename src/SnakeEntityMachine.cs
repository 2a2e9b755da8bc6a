/*
 * Entity machine for grid entities, adding nothing to WEntityMachine.
 */
using UnityEngine;

public class SnakeEntityMachine : WEntityMachine
{
    public SnakeEntityMachine(SnakeEntity entity):base(entity) { 
    }
}
