/*
 * Game entry point. Before the base start it sets the frame rate, single touch and the physics
 * layer rules. It registers managers in a fixed order and, once initialised, verifies cached
 * resources. On success it enters a launch loading state that carries the gaming scene loading
 * arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class SnakeEntry : WEntry
{
    protected override void Start()
    {
        if (QualitySettings.vSyncCount == 0)
        {
            // The 60 fps target is set only with vSync off, because with vSync on Unity follows
            // the vSync count instead.
            Application.targetFrameRate = 60;
        }
        // After this loop, no pair of the 32 layers collides in 2D or 3D physics. The next four
        // lines reopen only head with block, wall and prop, and body with prop, all in 2D.
        for (int i = 0; i < 32; i++) //初始化设置，32个Layer两两之间的碰撞都关掉
        {
            for (int j = 0; j < 32; j++)
            {
                Physics2D.IgnoreLayerCollision(i, j, true);
                Physics.IgnoreLayerCollision(i, j, true);
            }
        }
        Physics2D.IgnoreLayerCollision(LDefine.Layer_SnakeHeader, LDefine.Layer_Block, false);
        Physics2D.IgnoreLayerCollision(LDefine.Layer_SnakeHeader, LDefine.Layer_Wall, false);
        Physics2D.IgnoreLayerCollision(LDefine.Layer_SnakeHeader, LDefine.Layer_Prop, false);
        Physics2D.IgnoreLayerCollision(LDefine.Layer_SnakeBody, LDefine.Layer_Prop, false);
        Input.multiTouchEnabled = false;
        base.Start();
    }

    /// <summary>
    /// 添加所有的电脑游戏管理器
    /// </summary>
    protected override void AddAllManager()
    {
        base.AddAllManager();
        AddManager<WLoadManager>();
        AddManager<WCallBackManager>();
        AddManager<SnakePoolManager>();
        AddManager<WAudioManager>();
        AddManager<WConnectsManager>();
        AddManager<WMsgHandleManager>();
        AddManager<SnakeUIManager>();
        AddManager<SnakeSceneLoaderManager>();
        AddManager<SnakeSceneManager>();//场景管理器必需放在最后一个。SnakeSceneManager实现了所有逻辑接口
    }

    protected override WGameMachine CreateGameMachine()
    {
        return new SnakeGameMachine();
    }

    protected override void Initialize()
    {
        //调用游戏机初始化
        base.Initialize();
        gameMachine.Enter<WVeriftCacheState>(new StateArgs(OnVeriftCacheComplete));  
    }
    /// <summary>
    /// 资源验证回调
    /// </summary>
    /// <param name="complete"></param>
    private void OnVeriftCacheComplete(bool complete)
    {
        if (complete)
        {
            if (PlayerPrefs.HasKey(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()))
            {//回调资源校验回调
                // The gaming arguments are built first and nested as the last argument of the
                // launch arguments. Entering WLoadingState with the launch loader therefore
                // carries the gaming scene loader, its scene arguments and the GamingState target.
                LoadingStateArgs LoadingStateArgsGaming = new LoadingStateArgs(WEntry.instance.GetLogic<GamingSceneLoader>(), new object[] { WEntry.instance.GetLogic<GamingScene>(), 10001 }, typeof(GamingState));
                LoadingStateArgs LoadingStateArgsLanuch = new LoadingStateArgs(WEntry.instance.GetLogic<LaunchLoader>(), null, typeof(WLoadingState), LoadingStateArgsGaming);
                gameMachine.Enter<WLoadingState>(LoadingStateArgsLanuch); 
            }
            else 
            {
                Debug.LogError("无法找到一个完整的资源系统，无法完全单机运行!");
                // The manifest version key in PlayerPrefs is required; without it the app quits.
                Application.Quit();
            }  
        }
        else 
        {
            // A failed verification only logs, and no further state is entered.
            Debug.LogError("资源验证过程以外中断！！！！！！！！！！！！！");
        }       
    }
    
}
