/*
 * Registers the launch and gaming scene loaders after the base initialization.
 */
using UnityEngine;

/// <summary>
/// 关卡加载管理器
/// </summary>
public class SnakeSceneLoaderManager : WSceneLoaderManager
{
    public override void Initialize()
    {
        base.Initialize();
        AddLogic<LaunchLoader>();
        AddLogic<GamingSceneLoader>();
	}
}
