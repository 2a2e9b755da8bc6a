/*
 * Adds the lead, follow and die states that a Ball switches between to the base entity machine.
 */
using UnityEngine;

public class BallMachine : SnakeEntityMachine
{
    public BallMachine(Ball ball) : base(ball) { 

    }
    public override void Initialize()
    {
        base.Initialize();
        
        RegistState(new BallLeadState(this));
        RegistState(new BallFollowState(this));
        RegistState(new BallDieState(this));
    }
}
