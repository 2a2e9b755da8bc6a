/*
 * Each LateUpdate looks up the current scene and, if it is a GamingScene with a player ball, eases
 * the camera's y toward the ball's y plus cameraOffset.
 */
using UnityEngine;
/// <summary>
/// 游戏相机的默认状态
/// Follows the player ball vertically with smoothing; x and z stay 0.
/// </summary>
public class GamingCameraDefaultState : WDefaultState
{
    private GamingScene _gamingScene;
    float speed = 2;
    Vector3 _targetPosition = Vector3.zero;
    public GamingCameraDefaultState(GamingCameraMachine  machine):base(machine) { 
    }

    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        return base.Enter(preState, stateArgs);
    }
    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        _gamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as GamingScene;
        if (_gamingScene != null && _gamingScene.playerBall != null) {
            // The Lerp factor speed * deltaTime closes a fixed share of the gap each frame; e.g. 2
            // * 0.016 closes 3.2% of it.
            _targetPosition.y = Mathf.Lerp(cameraMachine.wCamera.transform.position.y,_gamingScene.playerBall.transform.position.y+ _gamingScene.sceneLoader.sceneRowData.cameraOffset,speed*Time.deltaTime);
            cameraMachine.wCamera.transform.position = _targetPosition;
        }
    }
}
