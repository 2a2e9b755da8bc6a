// Update tests: the content check against a server (a folder the CDN setting points at): an accepted
// update is fetched, cached and loaded; content above the app version is refused; off or unreachable
// runs on the built-in content; Debug mode retries.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("WEntry")]
public class UpdateTests
{
    const string TextSheet = "assets/wxlsxassets/textsheetdata.asset.bundle";
    const string Version = "assets/version.asset.bundle";
    const int HelpTitleKey = 1000110001;
    const string Updated = "Updated title";
    static string _builtInTitle;

    /// <summary>
    /// A temp folder: "assets", the shipped StreamingAssets with the settings added to its config, and
    /// "server", a copy of its bundles with a new help title in the text sheet and that bundle's new hash
    /// in the manifest. Returns the assets folder.
    /// </summary>
    static string MakeAssets(string settings, out string server)
    {
        string root = Path.Combine(Path.GetTempPath(), "snake-tests", Guid.NewGuid().ToString("N"));
        string assets = Path.Combine(root, "assets");
        server = Path.Combine(root, "server");
        Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), assets);
        Copy(Path.Combine(assets, "bundle_resources"), Path.Combine(server, "bundle_resources"));
        File.AppendAllText(Path.Combine(assets, "config.txt"), "\n" + settings.Replace("SERVER", "file://" + server) + "\n");
        string sheet = Path.Combine(server, "bundle_resources", TextSheet);
        Edit(sheet, j =>
        {
            JToken row = j["assets"][0]["_rows"].First(r => (int)r["key"] == HelpTitleKey);
            _builtInTitle = (string)row["english"];
            row["english"] = Updated;
        });
        string hash = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(sheet))).ToLowerInvariant();
        Edit(Path.Combine(server, "bundle_resources", "bundle_resources"), j => j["assets"][0]["bundles"].First(b => (string)b["name"] == TextSheet)["hash"] = hash);
        return assets;
    }

    static void Copy(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    static void Edit(string file, Action<JObject> edit)
    {
        JObject j = JObject.Parse(File.ReadAllText(file));
        edit(j);
        File.WriteAllText(file, j.ToString());
    }

    static void NeedsApp(string bundleRoot, string version)
    {
        Edit(Path.Combine(bundleRoot, "bundle_resources", Version), j => j["assets"][0]["supportMinVersionCode"] = version);
    }

    /// <summary>The help title as the loaded text sheet gives it.</summary>
    static string Title()
    {
        return ReadTextFromXML.getTextFromId(WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<TextSheetData>(), HelpTitleKey);
    }

    static int ValidVersion { get { return PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString(), 0); } }

    [Fact]
    public void ServerUpdateIsFetchedCachedAndLoaded()
    {
        // Fewer download slots than bundles: the copies go in rounds.
        string assets = MakeAssets("UPDATE_MODE=Auto\nCDN=SERVER\nWWW_SYNC_NUM=5", out string server);
        string data = Game.Boot(assetsDir: assets);
        Assert.Contains("成功使用当前资源服务器最新资源", Game.Log);
        // The pack's manifest was cached under version 1, the server's under 2: the valid one.
        Assert.Equal(2, ValidVersion);
        Assert.Contains("资源包加载完成,url file://" + server + "/bundle_resources/" + TextSheet, Game.Log);
        // Every bundle of the server's manifest is in the cache, not only the ones loaded so far.
        AssetBundleManifest manifest = WEntry.instance.GetLogic<WMainfestPool>().project2manifest[EResourcesProject.Resources];
        Assert.All(manifest.GetAllAssetBundles(), b => Assert.True(Caching.IsVersionCached("file://" + server + "/bundle_resources/" + b, manifest.GetAssetBundleHash(b)), b));
        Game.Run("tap Button_play_home", "wait 30");
        Assert.Equal(Updated, Game.Text("Text_helpTitle"));

        // Next start with the update off and the server gone: the cached server content stays in use.
        Directory.Delete(server, true);
        File.AppendAllText(Path.Combine(assets, "config.txt"), "UPDATE_MODE=Off\n");
        Game.Boot(data, assets);
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(Updated, Title());
        Assert.Empty(Game.LogLines("Error"));
    }

    [Fact]
    public void ContentAboveTheAppVersionIsRefused()
    {
        // The server's content needs app 1.0.1 (the app is 1.0.0): refused, the built-in content runs.
        string assets = MakeAssets("UPDATE_MODE=Auto\nCDN=SERVER", out string server);
        NeedsApp(server, "1.0.1");
        Game.Boot(assetsDir: assets);
        Assert.Contains("[Error] 远程资源包不支持当前版本应用程序!", Game.LogLines("Error"));
        Assert.DoesNotContain("加载服务器资源配置", Game.Log);
        Assert.Equal(1, ValidVersion);
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(_builtInTitle, Title());

        // Built-in content needing 1.0.1 is refused too; the server's (1.0.0) then stands in for it.
        NeedsApp(assets, "1.0.1");
        NeedsApp(server, "1.0.0");
        Game.Boot(assetsDir: assets);
        Assert.Contains("[Error] 内嵌资源包不支持当前版本应用程序!", Game.LogLines("Error"));
        Assert.DoesNotContain("需要从内嵌资源缓存", Game.Log);
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(Updated, Title());

        // With neither, there is no content to run on: the game says so and quits.
        File.AppendAllText(Path.Combine(assets, "config.txt"), "UPDATE_MODE=Off\n");
        Game.Boot(assetsDir: assets);
        Assert.Contains("[Error] 无法找到一个完整的资源系统，无法完全单机运行!", Game.LogLines("Error"));
        Assert.Contains("[Quit]", Game.Log);
    }

    [Fact]
    public void ManifestsWithNoBundlesEndTheCheck()
    {
        // The built-in and the server's manifest both list no bundle: the check still ends.
        string assets = MakeAssets("UPDATE_MODE=Auto\nCDN=SERVER", out string server);
        foreach (string root in new[] { assets, server })
            Edit(Path.Combine(root, "bundle_resources", "bundle_resources"), j => j["assets"][0]["bundles"] = new JArray());
        var boot = System.Threading.Tasks.Task.Run(() => Game.Boot(assetsDir: assets));
        Assert.True(boot.Wait(TimeSpan.FromSeconds(60)));
        Assert.Contains("成功使用当前资源服务器最新资源", Game.Log);
    }

    [Fact]
    public void OffModeOrNoServerRunsOnBuiltInContent()
    {
        string assets = MakeAssets("UPDATE_MODE=Off\nCDN=SERVER", out string server);
        Game.Boot(assetsDir: assets);
        Assert.DoesNotContain(server, Game.Log);
        Assert.Equal(1, ValidVersion);
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(_builtInTitle, Title());

        // Auto with the server unreachable: the failed update ends on the built-in content.
        Directory.Delete(server, true);
        File.AppendAllText(Path.Combine(assets, "config.txt"), "UPDATE_MODE=Auto\n");
        Game.Boot(assetsDir: assets);
        Assert.Contains("无法完整的更新到当前资源服务器的资源版本!", Game.Log);
        Assert.Equal(1, ValidVersion);
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(_builtInTitle, Title());
    }

    [Fact]
    public void DebugModeRetriesAFailedUpdateEveryFiveSeconds()
    {
        string assets = MakeAssets("UPDATE_MODE=Debug\nCDN=SERVER", out string server);
        Directory.Move(server, server + "_away");
        Func<int> failures = () => Game.LogLines("Error").Count(l => l.Contains("5秒后自动进行重试"));
        // The first try fails at once, the game waits on the check; a retry comes 5 s (300 frames) later.
        Game.Boot(assetsDir: assets, frames: 200);
        Assert.Equal(1, failures());
        Assert.IsType<WVeriftCacheState>(WEntry.instance.gameMachine.currentTrunkState);
        Game.Run("wait 300");
        Assert.Equal(2, failures());
        Assert.False(Game.Shown("home_panel"));
        // Once the server is back the next retry updates and the game goes on with its content.
        Directory.Move(server + "_away", server);
        Game.Run("wait 350");
        Assert.Equal(2, failures());
        Assert.Contains("成功使用当前资源服务器最新资源", Game.Log);
        Assert.True(Game.Shown("home_panel"));
        Assert.Equal(Updated, Title());
    }
}
