/*
 * Drives the snake head each frame while the scene is gaming. A mouse or touch drag moves it
 * sideways, and a speed from the scene's row data pushes it up. Both axes are smoothed before the
 * head moves. The horizontal target is clamped between the view edges and the nearest block or
 * wall in the drag direction, and a line cast then stops the move at any block or wall in the way.
 */
using UnityEngine;

/// <summary>
/// 蛇头
/// </summary>
public class BallLeadState : BallState
{
    private GamingScene _scene;

    /// <summary>
    /// 当前水平速度
    /// </summary>
    private float _crtXSpeed = 0;
    /// <summary>
    /// 当前垂直速度
    /// </summary>
    private float _crtYSpeed = 0;
    /// <summary>
    /// 蛇头手指栗滑动的偏移
    /// </summary>
    private float _touchOffsetX = 0;
    /// <summary>
    /// 目标位置
    /// </summary>
    private Vector3 _targetPos;
    /// <summary>
    /// 上一个触摸坐标
    /// </summary>
    private float _preTouchPositionX;
    /// <summary>
    /// 最小的x
    /// </summary>
    private float _minX = 0;
    /// <summary>
    /// 最大的x
    /// </summary>
    private float _maxX = 0;

    public BallLeadState(BallMachine machine) : base(machine) { }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        // Only the root ball, whose rootBall is itself, may lead; entry also needs the owner scene
        // to be a GamingScene.
        if (ball != null && ball.gamingCamera != null && ball.rootBall == ball)
        {
            var crtScene = ball.ownerScene as GamingScene;
            if (crtScene != null)
            {
                if (base.Enter(preState, stateArgs))
                {
                    _scene = crtScene;
                    ball.transform.gameObject.name = "@我是蛇头@";
                    return true;
                }
                else
                    return false;
            }
        }

        if (stateArgs != null && stateArgs.onComplete != null)
            WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0, (args) => stateArgs.onComplete(false));
        return false;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (!_scene.isGaming)
            return;

        //               ___________________.view_rect.xMax
        //              |
        //              |
        //              |
        //              |
        //-______________|.view_rect.xMin

        RaycastHit2D hit = new RaycastHit2D();
        //设定目标位置起始位置是当前位置
        _targetPos = ball.transform.position;
        //按下鼠标设置，为防止第一次触发偏移量过大，只在这里设置上一次触摸位置
        if (Input.GetMouseButtonDown(0))
            _preTouchPositionX = Input.mousePosition.x;
        //水平位置控制
        if (Input.GetMouseButton(0))
        {
            // Pixel drag since the last frame, converted to world units; for example, 10 px at
            // 0.01 units per pixel gives 0.1.
            _touchOffsetX = ball.gamingCamera.pixel2WorldUnit * (Input.mousePosition.x - _preTouchPositionX);
            //只有手指水平方向确实有偏移才进行逻辑处理
            if (_touchOffsetX != 0)
            {
                // Bounds are the view edges inset by the collider's world radius, so the whole
                // circle stays in view; for example, xMin -3, radius 0.5 and scale 1 give -2.5.
                _minX = ball.gamingCamera.view_rect.xMin + ball.circleCollider2D.radius * ball.circleCollider2D.transform.lossyScale.x;
                _maxX = ball.gamingCamera.view_rect.xMax - ball.circleCollider2D.radius * ball.circleCollider2D.transform.lossyScale.x;

                //检测碰撞
                if (ball.circleCollider2D != null)
                    hit = Physics2D.CircleCast(ball.transform.position, ball.circleCollider2D.radius * ball.circleCollider2D.transform.lossyScale.x, _touchOffsetX > 0 ?
                        Vector3.right : Vector3.left, ball.gamingCamera.view_rect.size.x, (1 << LDefine.Layer_Block) | (1 << LDefine.Layer_Wall));

                // A block or wall hit moves only the bound on the drag side, to one radius short
                // of the contact point, so the head stops touching it instead of passing through.
                if (hit.collider != null)
                {
                    if (_touchOffsetX > 0)
                        _maxX = Mathf.Min(_maxX, hit.point.x - ball.circleCollider2D.radius * ball.circleCollider2D.transform.lossyScale.x);
                    else
                        _minX = Mathf.Max(_minX, hit.point.x + ball.circleCollider2D.radius * ball.circleCollider2D.transform.lossyScale.x);
                }

                //修改目标水平位置
                _targetPos.x += _touchOffsetX * 4;
                // Clamping comes after the fourfold gain, so 0.1 units of drag asks for +0.4 but
                // never goes past _minX or _maxX.
                _targetPos.x = Mathf.Min(_maxX, _targetPos.x);
                _targetPos.x = Mathf.Max(_minX, _targetPos.x);
            }

            // Updated on every held frame, even without movement, so the next offset is a
            // per-frame delta.
            _preTouchPositionX = Input.mousePosition.x;
        }

        //垂直控制
        _crtYSpeed = _scene.sceneLoader.sceneRowData.speed + Mathf.FloorToInt((float)ball.row / (float)_scene.sceneLoader.sceneRowData.preRow) * _scene.sceneLoader.sceneRowData.increase;
        // Speed steps up by increase every preRow rows and is capped; for example, speed 0.1,
        // preRow 10, increase 0.02 and row 25 give 0.1 + 2 * 0.02 = 0.14, capped to a maxSpeed of
        // 0.12.
        _crtYSpeed = Mathf.Min(_crtYSpeed, _scene.sceneLoader.sceneRowData.maxSpeed);
        _targetPos.y += _crtYSpeed;

        //速度平滑
        _targetPos.x = Mathf.Lerp(ball.transform.position.x, _targetPos.x, 0.4f);
        // x covers 40% of the gap each frame, while y lerps by smoothDeltaTime, so the actual
        // climb per frame is about speed times that frame time.
        _targetPos.y = Mathf.Lerp(ball.transform.position.y, _targetPos.y, Time.smoothDeltaTime);

        // Blocks and walls (layers 8 and 9, mask 768) in the way cut the move short: only y is set
        // to the contact point, and x keeps its smoothed value.
        hit = Physics2D.Linecast(ball.transform.position, _targetPos, (1 << LDefine.Layer_Block) | (1 << LDefine.Layer_Wall));
        if (hit.collider != null)
        {
            _targetPos.y = hit.point.y;
        }

        ball.transform.position = _targetPos;
    }
}
