using UnityEngine;

/// <summary>
/// Loads a scene: Enter(scene, sceneId) reads the scene's SceneSheetData row, runs LoadOtherAssets
/// as a batch and, once its loads are in, hands the scene to the scene manager.
/// </summary>
public class WSceneLoader : WMultBatchLoader
{
    WScene _scene;
    SceneRowData _sceneRowData;

    public WScene scene { get { return _scene; } }
    public SceneRowData sceneRowData { get { return _sceneRowData; } }

    public override bool Enter(params object[] args)
    {
        // A run going on refuses (base logs it) and keeps its scene.
        if (state == EWMultBatchLoaderState.Loading)
        {
            return base.Enter(args);
        }
        WScene scene = args != null && args.Length > 1 ? args[0] as WScene : null;
        if (scene == null || !(args[1] is int))
        {
            Debug.LogError("场景加载参数异常,需要(场景,场景ID)!");
            return false;
        }
        SceneSheetData sheet = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<SceneSheetData>();
        SceneRowData rowData = sheet != null ? sheet.GetRowData((int)args[1]) : null;
        if (rowData == null)
        {
            Debug.LogError("场景配置不存在,场景ID " + args[1]);
            return false;
        }
        _scene = scene;
        _sceneRowData = rowData;
        AddLoader(new WBatchLoader(1f, LoadOtherAssets));
        return base.Enter(args);
    }

    /// <summary>
    /// Asks for the assets the scene needs besides the launch ones.
    /// </summary>
    protected virtual void LoadOtherAssets() { }

    protected override void OnComplete()
    {
        base.OnComplete();
        WEntry.instance.GetManager<WSceneManager>().EnterScene(this);
    }
}
