/*
 * After the base setup, registers twelve pool logics. Other code reaches them through
 * WEntry.instance.GetLogic<T>(), such as the sheet, atlas, effect and audio pools the loaders use.
 */
using UnityEngine;

public class SnakePoolManager : WPoolManager
{
    public SnakePoolManager() { }

    public override void Initialize()
    {
        base.Initialize();
        AddLogic<WAudioPool>();
        AddLogic<WComponentPool>();
        AddLogic<SnakeAtlasPool>();
        AddLogic<WPanelPool>();
        AddLogic<WEntityPool>();
        AddLogic<WEffectPool>();
        AddLogic<WUIEffectPool>();
        AddLogic<WMainfestPool>();
        AddLogic<WTexturePool>();
        AddLogic<WSheetDataPool>();
        AddLogic<WShaderPool>();
        AddLogic<WGameObjectPool>();
    }
}
