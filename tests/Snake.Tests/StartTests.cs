// Start tests: a fresh data folder boots to the home screen; a second boot finds the content cached.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("WEntry")]
public class StartTests
{
    const string Loaded = "资源包加载完成,url ";

    static int LoadedAt(string log, string bundle)
    {
        int at = log.IndexOf(Loaded + ClientConfig.PACK_ASSET_ROOT_PATH + "bundle_resources/" + bundle);
        Assert.True(at >= 0, bundle + " not loaded");
        return at;
    }

    static void AssertHome(string bestScore)
    {
        Assert.IsType<GamingState>(WEntry.instance.gameMachine.currentTrunkState);
        Assert.IsType<GamingScene>(WEntry.instance.GetManager<WSceneManager>().currentScene);
        Assert.True(Game.Shown("home_panel"));
        Assert.False(Game.Shown("loading_panel"));
        Assert.Equal(bestScore, Game.Text("Text_score_home"));
        Assert.True(Game.Shown("Button_gift_home"));
        // Music 10003 plays its clip from the audio pool.
        AudioRowData music = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(LDefine.BACKGROUND_AUDIO_ID);
        AudioClip clip = WEntry.instance.GetLogic<WAudioPool>().GetObjectSync<AudioClip>(music.path);
        Assert.Contains(WEntry.instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip == clip && a.loop);
    }

    [Fact]
    public void FreshBootShowsHomeAndSecondBootFindsContentCached()
    {
        string data = Game.Boot();
        string log = Game.Log;
        // Content check: every bundle of the pack cached, then the manifest version saved.
        Assert.Contains("缓存内嵌资源成功,url " + ClientConfig.PACK_ASSET_ROOT_PATH + "bundle_resources/assets/wpanels/home_panel.prefab.bundle", log);
        Assert.Contains("保存可用的资源配置版本号:1", log);
        Assert.Equal(1, PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
        // Launch loading (manifest, sheets, atlases) before the level loading (components, help atlas, hit effect).
        int launch = new[] { "assets/wxlsxassets/scenesheetdata.asset.bundle", "assets/watlases/common_bg.prefab.bundle" }.Max(b => LoadedAt(log, b));
        Assert.True(LoadedAt(log, "bundle_resources") < launch);
        Assert.True(launch < new[] { "assets/wcomponents/block_info_component.prefab.bundle", "assets/watlases/helppic_atlas.prefab.bundle",
            "assets/weffects/hit.prefab.bundle" }.Min(b => LoadedAt(log, b)));
        Assert.Equal(1f, WEntry.instance.GetLogic<LaunchLoader>().progress);
        Assert.Equal(1f, WEntry.instance.GetLogic<GamingSceneLoader>().progress);
        // The object pool's 100 holders were made at launch; the level has taken some.
        Assert.InRange(WEntry.instance.GetManager<WPoolManager>().poolGroupRoot.transform.Find("WGameObjectPool/Instances").childCount, 50, 99);
        AssertHome("0");
        DataRecord.AddNewScore(42);

        Game.Boot(data);
        Assert.DoesNotContain("需要从内嵌资源缓存", Game.Log);
        Assert.DoesNotContain("缓存内嵌资源成功", Game.Log);
        AssertHome("42");
    }
}
