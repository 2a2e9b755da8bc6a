/// <summary>
/// A scene entered by the scene manager with the loader that loaded it.
/// </summary>
public abstract class WScene : WLogic
{
    WSceneLoader _sceneLoader;

    public WSceneLoader sceneLoader { get { return _sceneLoader; } }

    public virtual bool Enter(WSceneLoader sceneLoader)
    {
        if (sceneLoader == null)
        {
            return false;
        }
        _sceneLoader = sceneLoader;
        return true;
    }
}
