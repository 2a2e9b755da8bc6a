/*
 * Sets up an orthographic camera whose visible width exactly fits the scene's block grid plus a
 * side gap on each side, and derives the height from the screen aspect ratio. It also places two
 * invisible colliders on the wall layer just outside the left and right edges. view_rect and
 * pixel2WorldUnit expose the visible area and the world size of one screen pixel, both computed
 * once in the constructor.
 */
using UnityEngine;

public class GamingCamera : WCamera
{
    SnakeScene _owner_scene;
    Rect _view_rect = new Rect();


    float _pixel2WorldUnit;				//一个屏幕像素在世界坐标系中的大小（可以理解为缩放比例）
    BoxCollider2D _leftWall;			//左边的隐形墙（刀刃砍不到）
    BoxCollider2D _rightWall;			//右边的隐形墙（刀刃砍不到）

    public GamingCamera(SnakeScene scene, Camera cam = null)
        : base(null)
    {
        _owner_scene = scene;

        transform.gameObject.name = "游戏相机";

        camera.orthographic = true;
        camera.nearClipPlane = -2f;
        camera.farClipPlane = 10f;
        camera.backgroundColor = new Color(35 / 255f, 35 / 255f, 35 / 255f);
        camera.cullingMask = 2147483615;

        // For example, a block width of 1, 6 blocks and a gap of 0.5 give a width of 7 units. On a
        // 1080×1920 screen the height is then 7 / 0.5625 ≈ 12.44, the orthographicSize 6.22, and
        // one pixel about 0.0065 units.
        _view_rect.width = scene.sceneLoader.sceneRowData.blockSize.x * scene.sceneLoader.sceneRowData.horizontallMaxNum
            + scene.sceneLoader.sceneRowData.sideGap * 2;
        _view_rect.height = _view_rect.width / ((float)Screen.width / (float)Screen.height);
        // position is the bottom-left corner, taken from the camera's position at construction. It
        // is not updated if the camera moves later.
        _view_rect.position = camera.transform.position + Vector3.left * _view_rect.width / 2 + Vector3.down * _view_rect.height / 2;

        camera.orthographicSize = _view_rect.height / 2;
        //把一个像素的长度转化为对应的Unity里面的坐标值
        _pixel2WorldUnit = _view_rect.width/Screen.width;

        #region 左右墙的隐形操作
        // Each wall is 0.2 units wide and as tall as the view, centred 0.1 units beyond its edge
        // so that its inner face lies exactly on the visible border.
        _leftWall = (new GameObject("左边刀砍不动的墙")).AddComponent<BoxCollider2D>();
        _leftWall.size = new Vector2(0.2f, _view_rect.height);
        _leftWall.transform.SetParent(transform);
        _leftWall.transform.localPosition = Vector3.left * (_view_rect.width / 2 + _leftWall.size.x / 2);
        _leftWall.gameObject.layer = LDefine.Layer_Wall;

        _rightWall = (new GameObject("右边刀砍不动的墙")).AddComponent<BoxCollider2D>();
        _rightWall.size = new Vector2(0.2f, _view_rect.height);
        _rightWall.transform.SetParent(transform);
        _rightWall.transform.localPosition = Vector3.right * (_view_rect.width / 2 + _leftWall.size.x / 2);
        _rightWall.gameObject.layer = LDefine.Layer_Wall;
        #endregion
    }

    public Rect view_rect
    {
        get
        {
            return _view_rect;
        }
    }

    public float pixel2WorldUnit
    {
        get
        {
            return _pixel2WorldUnit;
        }
    }

    /// <summary>
    /// Returns a GamingCameraMachine bound to this camera in place of the WCamera default.
    /// </summary>
    protected override WCameraMachine CreateMachine()
    {
        return new GamingCameraMachine(this);
    }
}
