/// <summary>
/// Project-wide constants: file suffixes, two special asset addresses, the root folder for each
/// asset category, and indices of the Unity layers the project uses.
/// </summary>
public static class WDefine
{
    //common_const
    public const string SHADER_SUFFIX = ".shader";
    public const string BUNDLE_SUFFIX = ".bundle";
    public const int EmptySceneID = 10001;
    public const string MODEL_RENDER2Texture_ASSET = "我是[特批]的ModelRenderPool允许的假资源地址~";
    public const string GAMEOBJECT_POOL_ASSET = "我是[特批]的TransfromPool允许的假资源地址~";
    public const string project_resources_bundle_folder_name = "bundle_resources";
    public const string version_info_asset_bundle_name = "assets/version.asset.bundle";
    /// <summary>
    /// This has the same value as sheet_data_root, so changing one folder means changing both.
    /// </summary>
    public const string xlsx_asset_folder = "Assets/WXlsxAssets";
    public const string xlsx_file_folder = "WXlsx";
    //【Asset】
    public const string sprite_floder_root = "Assets/WSprites";
    public const string atlas_prefab_root = "Assets/WAtlases";
    public const string two_d_texture_root = "Assets/W2DTextures";
    public const string three_d_texture_root = "Assets/W3DTextures";
    public const string audio_root = "Assets/WAudios";
    public const string model_prefab_root = "Assets/WModels";
    public const string effect_prefab_root = "Assets/WEffects";
    public const string two_d_effect_prefab_root = "Assets/W2DEffects";
    public const string panel_prefab_root = "Assets/WPanels";
    public const string component_prefab_root = "Assets/WComponents";
    public const string scene_root = "Assets/WScenes";
    public const string sheet_data_root = "Assets/WXlsxAssets";
    //【Layer】
    public const int Layer_Default = 0;
    public const int Layer_TransparentFX = 1;
    public const int Layer_IgnoreRaycast = 2;
    public const int Layer_Three = 3;
    public const int Layer_Water = 4;
    public const int Layer_UI = 5;
    public const int Layer_Six = 6;
    public const int Layer_Seven = 7;
    /// <summary>
    /// This is the last of Unity's 32 layers (0 to 31). Its mask bit, 1 &lt;&lt; 31, is negative
    /// when held in an int.
    /// </summary>
    public const int Layer_Hide = 31;
}
