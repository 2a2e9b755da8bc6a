// Pipeline tests: the pool rules on the booted game's pools, and every sheet, view and panel loading cleanly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("WEntry")]
public class PipelineTests
{
    static T Sheet<T>() where T : ScriptableObject { return WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<T>(); }

    [Fact]
    public void PoolsPreloadHandOutReuseRetrieveAndClean()
    {
        Game.Boot();
        WPoolManager pools = WEntry.instance.GetManager<WPoolManager>();
        WEffectPool effects = WEntry.instance.GetLogic<WEffectPool>();
        // The level loader preloads 10 hit effects of the present ball and 5 bloom effects of the empty obstacle.
        BallRowData ball = Sheet<BallSheetData>().GetRowData(PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString()));
        string hit = Sheet<EffectSheetData>().GetRowData(ball.hiteffect).resPath;
        string bloom = Sheet<EffectSheetData>().GetRowData(Sheet<ObstacleSheetData>().GetRowData(LDefine.EMPTY_SCENE_ID).bloom).resPath;
        Assert.NotEqual(hit, bloom);
        Transform idle = pools.poolGroupRoot.transform.Find("WEffectPool/Instances");
        Func<GameObject, int> idleLike = go => idle.Cast<Transform>().Count(t => t.name == go.name);

        GameObject a = effects.GetObjectSync<GameObject>(hit);
        Assert.Null(a.transform.parent);
        Assert.True(a.activeInHierarchy);
        Assert.Equal(9, idleLike(a));
        Assert.Equal(15 - 1, idle.childCount);
        GameObject b = effects.GetObjectSync<GameObject>(hit);
        Assert.NotSame(a, b);
        effects.RetrieveObject(a);
        Assert.Same(idle, a.transform.parent);
        Assert.Same(a, effects.GetObjectSync<GameObject>(hit)); // an idle instance is reused
        effects.Preload(hit, 12); // builds only the shortfall of idle instances
        Assert.Equal(12, idleLike(a));

        // Clean of the listed pools only: every instance of the effect pool goes, handed out or not.
        string component = WEntry.instance.GetManager<SnakeUIManager>().GetUIAssetShortPath("block_info_component", UIAssetType.Component);
        pools.DoClean(new[] { typeof(WEffectPool) }, false);
        Assert.False(effects.IsAssetExists(hit));
        Assert.True(a == null && b == null);
        Assert.Equal(0, idle.childCount);
        Assert.True(WEntry.instance.GetLogic<WComponentPool>().IsAssetExists(component));
        // Subclasses only when asked: WAtlasPool -> SnakeAtlasPool.
        string atlas = WEntry.instance.GetManager<SnakeUIManager>().GetUIAssetShortPath(EAtlasType.common_btn.ToString(), UIAssetType.Atlas);
        pools.DoClean(new[] { typeof(WAtlasPool) }, false);
        Assert.True(WEntry.instance.GetLogic<SnakeAtlasPool>().IsAssetExists(atlas));
        pools.DoClean(new[] { typeof(WAtlasPool) }, true);
        Assert.False(WEntry.instance.GetLogic<SnakeAtlasPool>().IsAssetExists(atlas));

        // A cleaned path loads again on request; the callback comes later, from the pool's update.
        GameObject again = null;
        effects.GetObjectNoSync(hit, (path, obj, args) => again = (GameObject)obj);
        Assert.Null(again);
        Game.Run("wait 5");
        Assert.NotNull(again);
        Assert.True(effects.IsAssetExists(hit));
        Assert.Empty(Game.LogLines("Error"));
    }

    [Fact]
    public void EverySheetViewAndPanelLoadsWithoutErrorOrWarning()
    {
        Game.Boot();
        // Every sheet type of the game is in the sheet pool with rows.
        Type[] sheetTypes = typeof(WSheetDataPool).Assembly.GetTypes().Where(t => !t.IsAbstract && t.BaseType != null
            && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(WSheetData<>)).ToArray();
        Assert.Equal(13, sheetTypes.Length);
        foreach (Type t in sheetTypes)
        {
            object sheet = typeof(WSheetDataPool).GetMethod("GetSheet").MakeGenericMethod(t).Invoke(WEntry.instance.GetLogic<WSheetDataPool>(), null);
            Assert.True(sheet != null, t.Name);
            Assert.True(((ICollection)t.GetProperty("key2RowDataDict").GetValue(sheet)).Count > 0, t.Name);
        }

        // Every view bundle of the manifest loads into its pool as a GameObject.
        WMainfestPool manifests = WEntry.instance.GetLogic<WMainfestPool>();
        string[] names = manifests.manifest2allbundlenames[manifests.project2manifest[EResourcesProject.Resources]];
        var views = new Dictionary<string, UnityEngine.Object>();
        foreach (string name in names.Where(n => n.StartsWith("assets/wpanels/") || n.StartsWith("assets/wcomponents/")))
        {
            WBasePool pool = name.StartsWith("assets/wpanels/") ? WEntry.instance.GetLogic<WPanelPool>() : WEntry.instance.GetLogic<WComponentPool>();
            pool.GetObjectNoSync("bundle_resources/" + name, (path, obj, args) => views[path] = obj);
        }
        Assert.Equal(14, names.Count(n => n.StartsWith("assets/wpanels/") || n.StartsWith("assets/wcomponents/")));
        Game.Run("wait 10");
        Assert.Equal(14, views.Count);
        Assert.All(views, v => Assert.True(v.Value is GameObject, v.Key));

        // Every panel the game registers opens and closes.
        WUIManager ui = WEntry.instance.GetManager<WUIManager>();
        WPanel[] panels = typeof(WPanel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(WPanel)) && !t.IsAbstract)
            .Select(t => ui.GetPanel(t)).Where(p => p != null).ToArray();
        Assert.Equal(11, panels.Length);
        foreach (WPanel panel in panels)
        {
            if (!ui.IsPanelOpened(panel)) ui.OpenPanel(panel.GetType()); // home is open already
            Game.Run("wait 3");
            Assert.True(ui.IsPanelOpened(panel), panel.prefabName);
            Assert.True(Game.Shown(panel.prefabName), panel.prefabName);
            ui.ClosePanel(panel.GetType());
            Game.Run("wait 3");
        }

        Assert.Empty(Game.LogLines("Error"));
        // The one warning of a boot: the launch loading hands over to the level loading with the loading panel still open.
        Assert.Equal(new[] { "[Warning] LoadingPanel,已经打开！" }, Game.LogLines("Warning"));
    }
}
