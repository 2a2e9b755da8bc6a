/*
 * Moves a ball along the path of its root ball. Each frame, while birth progress is below 1, the
 * ball slides from the path point one unit behind its slot (nodeLength + 1) toward its slot
 * (nodeLength). Once progress reaches 1 it calls ShowNextWaiting on the ball, and from then on the
 * ball is pinned to its slot.
 */
using UnityEngine;

/// <summary>
/// 自己的蛇身
/// </summary>
public class BallFollowState : BallState
{
    /// <summary>
    /// 先后依次出生的时间
    /// </summary>
    private const float born_time = 0.1f;

    private SnakeScene _scene;

    /// <summary>
    /// 出生进度
    /// </summary>
    private float _bornRate = 0;

    /// <summary>
    /// 出生进度
    /// </summary>
    public float bornRate { get { return _bornRate; } }

    private Vector3 _prePosition;

    public BallFollowState(BallMachine machine) : base(machine) { }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (ball != null && ball.gamingCamera != null)
        {
            var crtScene = ball.ownerScene;
            if (crtScene != null)
            {
                if (base.Enter(preState, stateArgs))
                {
                    _scene = crtScene;
                    return true;
                }
                else
                    return false;
            }
        }

        // Reached only when the ball, its camera or its scene is missing; a failing base.Enter
        // returns false earlier, without this onComplete(false) callback.
        if (stateArgs != null && stateArgs.onComplete != null)
            WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0, (args) => stateArgs.onComplete(false));
        return false;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_bornRate < 1)
        {
            // born_time is 0.1 s, so at about 60 fps each frame adds roughly 0.17 and the slide
            // lasts about six frames.
            _bornRate += Time.deltaTime / born_time;
            _prePosition = ball.rootBall.GetPositionByLength(ball.nodeLength + 1);
            ball.transform.position = Vector3.Lerp(_prePosition, ball.rootBall.GetPositionByLength(ball.nodeLength), _bornRate);
            if (_bornRate >= 1)
            {
                ball.ShowNextWaiting();
                _bornRate = 1;
            }
        }
        else
        {
            ball.transform.position = ball.rootBall.GetPositionByLength(ball.nodeLength);
        }
    }
}
