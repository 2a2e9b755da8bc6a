/// <summary>
/// Runs scene and launch loaders (its logics); currentLoader is the one entered last.
/// </summary>
public class WSceneLoaderManager : WLogicManager
{
    WMultBatchLoader _currentLoader;

    public WMultBatchLoader currentLoader { get { return _currentLoader; } }

    public bool EnterLoading(WMultBatchLoader loader, object[] args)
    {
        if (loader == null)
        {
            return false;
        }
        _currentLoader = loader;
        return loader.Enter(args);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // A loader that is not one of the logics is updated here.
        if (_currentLoader != null && !_logicDict.ContainsValue(_currentLoader))
        {
            _currentLoader.DoUpdate();
        }
    }
}
