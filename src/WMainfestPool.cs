using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the projects' manifests. WLoadManager loads a manifest bundle under the valid manifest
/// version; the manifests stay through cleans, since every later load needs them.
/// </summary>
public class WMainfestPool : WNoneInstancePool
{
    /// <summary>
    /// 工程 -> 资源版本信息的短路径
    /// </summary>
    public static Dictionary<EResourcesProject, string> project2versionInfoPath = new Dictionary<EResourcesProject, string>()
    {
        { EResourcesProject.Resources, WDefine.project_resources_bundle_folder_name + "/" + WDefine.version_info_asset_bundle_name },
    };
    /// <summary>
    /// 工程 -> 资源清单的短路径
    /// </summary>
    public static Dictionary<EResourcesProject, string> project2manifestPath = new Dictionary<EResourcesProject, string>()
    {
        { EResourcesProject.Resources, WDefine.project_resources_bundle_folder_name + "/" + WDefine.project_resources_bundle_folder_name },
    };

    public Dictionary<EResourcesProject, AssetBundleManifest> project2manifest = new Dictionary<EResourcesProject, AssetBundleManifest>();
    public Dictionary<AssetBundleManifest, string[]> manifest2allbundlenames = new Dictionary<AssetBundleManifest, string[]>();

    public WMainfestPool() : base("WMainfestPool") { }

    public void PreLoadAllManifest()
    {
        foreach (string shortPath in project2manifestPath.Values)
        {
            Preload(shortPath);
        }
    }

    protected override void OnAssetLoadBack(string shortPath, Object asset)
    {
        base.OnAssetLoadBack(shortPath, asset);
        AssetBundleManifest manifest = asset as AssetBundleManifest;
        foreach (var kv in project2manifestPath)
        {
            // A failed load leaves null for the project (LaunchLoader checks for it).
            if (kv.Value == shortPath)
            {
                project2manifest[kv.Key] = manifest;
                if (manifest != null)
                {
                    manifest2allbundlenames[manifest] = manifest.GetAllAssetBundles();
                    _ignorePathListWhenClean.Add(shortPath);
                }
            }
        }
    }
}
