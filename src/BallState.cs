/// <summary>
/// 基础状态
/// </summary>
public class BallState : SnakeEntityState
{
    private Ball _ball;

    /// <summary>
    /// Caches the machine's Ball once, at construction; ball stays null when entityMachine is null.
    /// </summary>
    public BallState(BallMachine machine) : base(machine)
    {
        if (entityMachine != null)
            _ball = entityMachine.GetEntity<Ball>();
    }

    public Ball ball { get { return _ball; } }
}
