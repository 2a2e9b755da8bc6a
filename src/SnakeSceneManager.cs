/*
 * Registers GamingScene as a scene logic after the base initialization.
 */
using UnityEngine;

/// <summary>
/// 关卡管理器
/// </summary>
public class SnakeSceneManager : WSceneManager
{
    public override void Initialize()
    {
        base.Initialize();
        AddLogic<GamingScene>();
    }
}
