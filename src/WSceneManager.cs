/// <summary>
/// Holds the current scene and updates only it. A scene loader that has finished hands its scene in
/// through EnterScene.
/// </summary>
public class WSceneManager : WLogicManager
{
    WScene _currentScene;

    public WScene currentScene { get { return _currentScene; } }

    /// <summary>
    /// Cleans the scene before (when another one) and enters the loader's scene.
    /// </summary>
    public bool EnterScene(WSceneLoader sceneLoader)
    {
        WScene scene = sceneLoader != null ? sceneLoader.scene : null;
        if (scene == null)
        {
            return false;
        }
        if (_currentScene != null && _currentScene != scene)
        {
            _currentScene.DoClean();
        }
        _currentScene = null;
        if (scene.Enter(sceneLoader))
        {
            _currentScene = scene;
            return true;
        }
        UnityEngine.Debug.LogError("进入场景失败 " + scene);
        return false;
    }

    public override void DoUpdate()
    {
        if (_currentScene != null) _currentScene.DoUpdate();
    }

    public override void DoFixedUpdate()
    {
        if (_currentScene != null) _currentScene.DoFixedUpdate();
    }

    public override void DoLateUpdate()
    {
        if (_currentScene != null) _currentScene.DoLateUpdate();
    }

    public override void DoOnGUI()
    {
        if (_currentScene != null) _currentScene.DoOnGUI();
    }
}
