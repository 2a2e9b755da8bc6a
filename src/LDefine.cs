/*
 * Holds shared constants: sheet row IDs, event name strings, physics layer indices, and a bundle
 * path prefix and suffix. The layer values are bit positions, so the block and wall mask used in
 * BallLeadState is (1 << 8) | (1 << 9) = 768. GamingSceneLoader reads its obstacle row with
 * EMPTY_SCENE_ID.
 */
using UnityEngine;

/// <summary>
/// 常用的静态变量
/// </summary>
public static class LDefine
{
    #region 常量
    /// <summary>
    /// 空障碍ID
    /// </summary>
    public const int EMPTY_SCENE_ID = 10001;

    /// <summary>
    /// 金币道具ID
    /// </summary>
    public const int COIN_PROP_ID = 20001;

    public const int BLOCK_OBSTACLE_ID = 10001;

    public const int WALL_OBSTACLE_ID = 10002;

    public const int BACKGROUND_AUDIO_ID = 10003;

    public const int BUTTON_AUDIO_ID = 10006;

    public const string Shop_Buy_Theme = "Shop_buy_theme";
    public const string Shop_Video = "Revive_video";
    public const string Revive_Video = "Shop_video";
    public const string Game_start = "Game_start";
    public const string Game_end = "Game_end";
    public const string Daily_gift = "Daily_gift";

    /// <summary>
    /// 障碍层
    /// </summary>
    public const int Layer_Block = 8;
    /// <summary>
    /// 墙层
    /// </summary>
    public const int Layer_Wall = 9;

    /// <summary>
    /// 道具层
    /// </summary>
    public const int Layer_Prop = 10;

    /// <summary>
    /// 蛇头层
    /// </summary>
    public const int Layer_SnakeHeader = 11;

    /// <summary>
    /// 蛇身层
    /// </summary>
    public const int Layer_SnakeBody = 12;

    public const string BallSpriteStart = "bundle_resources/assets/wmodels/balls/";
    public const string BallSpriteEnd = ".prefab.bundle";


    #endregion
}
