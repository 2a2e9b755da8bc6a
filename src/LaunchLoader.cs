/*
 * Runs launch loading as four batches added in a fixed order: asset manifests, then every shader
 * bundle, then every static data sheet bundle, then common atlases and a game object pool preload.
 * The shader and sheet batches read bundle names from the manifest pool's project2manifest and
 * manifest2allbundlenames dictionaries, and the first batch asks that same pool to preload all
 * manifests.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 启动加载器
/// </summary>
public class LaunchLoader : WMultBatchLoader
{
    public LaunchLoader() : base() { }

    public override bool Enter(params object[] args)
    {
        // The four numbers given to the batches sum to 1.0 (0.1 + 0.3 + 0.4 + 0.2).
        AddLoader(new WBatchLoader(0.1f, LoadAllMainfest));
        AddLoader(new WBatchLoader(0.3f, LoadAllShader));
        AddLoader(new WBatchLoader(0.4f, LoadAllStaticData));
        AddLoader(new WBatchLoader(0.2f, LoadOthers));
        if (base.Enter(args))
            return true;
        return false;
    }

    /// <summary>
    /// 预加载所有资源的描述文件
    /// </summary>
    private void LoadAllMainfest()
    {
        WEntry.instance.GetLogic<WMainfestPool>().PreLoadAllManifest();
    }

    /// <summary>
    /// 加载所有 .shader.bundle 结尾的资源
    /// </summary>
    private void LoadAllShader()
    {
        string subfix = ".shader.bundle";

        // Keys are copied into a list before iterating; a project with no manifest or no bundle
        // name array is skipped.
        List<EResourcesProject> projects = WTools.ToDynList(WEntry.instance.GetLogic<WMainfestPool>().project2manifest.Keys);
        for (int j = 0,jMax = projects.Count; j < jMax; j++)
        {
            var project = projects[j];
            AssetBundleManifest manifest;
            string[] allBundleNames;
            if (WEntry.instance.GetLogic<WMainfestPool>().project2manifest.TryGetValue(project, out manifest) && manifest != null
                && WEntry.instance.GetLogic<WMainfestPool>().manifest2allbundlenames.TryGetValue(manifest, out allBundleNames))
            {
                for (int i = 0,iMax = allBundleNames.Length; i < iMax; i++)
                {
                    // For example, a bundle named a/b.shader.bundle becomes the project's prefix
                    // plus /a/b.shader.bundle. Names with other endings are still built into a
                    // path but never requested.
                    string shortPath = WTools.GetAssetPathPrefix(project) + "/" + allBundleNames[i];
                    if (allBundleNames[i].EndsWith(subfix))
                        WEntry.instance.GetLogic<WShaderPool>().GetObjectNoSync(shortPath);
                }
            }
        }
    }

    /// <summary>
    /// 加载所有的静态数据表
    /// </summary>
    private void LoadAllStaticData()
    {
        // Lowercased because the match below uses case-sensitive Contains, and Unity stores asset
        // bundle names in lower case.
        string sheetFolder = "Assets/WXlsxAssets".ToLower();
        string subfix = ".asset.bundle";
        // Only the Resources project is scanned, and this lookup needs that key to be present. A
        // bundle counts as a sheet only if its name contains the folder and ends in .asset.bundle.
        var manifest = WEntry.instance.GetLogic<WMainfestPool>().project2manifest[EResourcesProject.Resources];
        if (manifest != null)
        {
            foreach (var bundleName in WEntry.instance.GetManager<WPoolManager>().GetLogic<WMainfestPool>().manifest2allbundlenames[manifest])
            {
                if (bundleName.Contains(sheetFolder) && bundleName.EndsWith(subfix))
                    WEntry.instance.GetLogic<WSheetDataPool>().GetObjectNoSync(WTools.GetAssetPathPrefix(EResourcesProject.Resources) + "/" + bundleName);
            }
        }
    }

    /// <summary>
    /// 加载其它进入游戏必备的东西
    /// </summary>
    private void LoadOthers()
    {
        WEntry.instance.GetLogic<SnakeAtlasPool>().PreloadUGUIAtlas(EAtlasType.common_btn);
        WEntry.instance.GetLogic<SnakeAtlasPool>().PreloadUGUIAtlas(EAtlasType.common_bg);
        WEntry.instance.GetLogic<SnakeAtlasPool>().PreloadUGUIAtlas(EAtlasType.store_ball);
        WEntry.instance.GetLogic<WGameObjectPool>().Preload(string.Empty, 100);
    }
}
