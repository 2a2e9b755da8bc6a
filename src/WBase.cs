/*
 * Shared enumerations for the project: states for loaders, bundle units, audio playback, network
 * clients and messages, keys for config values and saved preferences, and categories for UI
 * assets, atlases and retrieval modes. No member is given an explicit value, so each takes its
 * position counted from zero, and any code that stores or compares them by number depends on this
 * order.
 */
using UnityEngine;

public enum EEntityPartsType
{
    Body
}

public enum ELanguage
{
    None,
    SimpleChinese
}

/// <summary>
/// The names and order follow the four rendering modes of Unity's Standard shader, so the ordinals
/// 0 to 3 line up with that list.
/// </summary>
public enum RenderingMode
{
    Opaque,
    Cutout,
    Fade,
    Transparent,
}

public enum EWMultBatchLoaderState
{
    Waiting,
    Loading,
    Complete
}
public enum BundleUnitState
{
    READY,
    LOADING,
    LOAD_BUNDLE,
    LOAD_ASSET,
    LOAD_COMPLETED
}
public enum ClientState
{
    NotConnect,
    Connecting,
    Connected,
    Closing
}
public enum EAssetLoaderState
{
    Adding,
    Loading, 
    Initing,
    Completed
}

public enum ERetrieveType
{
    ToPool,
    ToDestroy,
    ToDestroyAndUnLoad
}

public enum EAudioPlayState
{
    Loading,
    Ready,
    Playing,
    Pause,
    Sleeping,
}

public enum UIAssetType
{
    Panel,
    UIFont,
    Component,
    Atlas,
    UIEffect,
    Texture
}

/// <summary>
/// NONE comes first, so default(ConfigKey) and the value 0 both mean no key.
/// </summary>
public enum ConfigKey
{
    NONE,
    CDN,
    UPDATE_MODE,    //原始资源每次启动的更新模式
    ASSETS_ENCRYPT, //资源文件是否采取加密
    WWW_SYNC_NUM,   //Assets预加载过程中最大同步加载资源数
    SHOW_LOG,
    TIME_SCALE,     //游戏时间速度
    CLEAN_CACHE,    //是否清理Cache
    FORCE_LANGUAGE
}

public enum EAssetsUpdateMode
{
    Debug,
    Auto,
    Wifi,
    Off
}

public enum EStateLevel { Trunk, Branch }
public enum EStatePhase { Empty, Doing, Break, Complete }

public enum EAtlasType  { common_btn, common_bg, store_ball , model_atlas, helppic_atlas}
public enum EResourcesProject { Min, Resources, Max}
public enum PlayerPrefsKey
{
    LastAccount,
    LastPassWord,
    /// <summary>
    /// Keys are stored by name (ToString()), so renaming one loses the data players saved under it.
    /// </summary>
    SlicePack_Quqlity_,
    SlicePack_Vip_AutoSlice,
    StartUpTimes,
    PresentBallKey,
    UnLockedBallsList,
    CoinsNumber,
    ScoreRecord,
    ReliveNum,
    IsRateFinish,
    PlayTimeTrack,
    WatchADTimeUTC,
    GiftTimeUTC,
    DailyGiftKey
}


public enum MessageState
{
    Waiting,
    Finish,
    TimeOut
}

