/*
 * Keeps loaded UI atlases indexed by EAtlasType. A preload requests an atlas by its enum name, and
 * the load callback parses the loaded prefab's name back into EAtlasType and stores its WAtlas, so
 * prefab names must match enum member names. Lookups return null until that callback has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnakeAtlasPool : WAtlasPool
{
    /// <summary>
    /// key：ugui类型 v：图集
    /// </summary>
    private Dictionary<EAtlasType, WAtlas> _etype2Atlas = new Dictionary<EAtlasType, WAtlas>();

    public SnakeAtlasPool() { }

    protected override void OnAssetLoadBack(string shortPath, Object asset)
    {
        base.OnAssetLoadBack(shortPath, asset);

        if (asset is GameObject)
        {
            WAtlas atlas = (asset as GameObject).GetComponent<WAtlas>();
            if (atlas != null)
            {
                // Enum.Parse throws if the prefab name is not an EAtlasType member; a second atlas
                // of the same type only triggers a warning, and the first one is kept.
                EAtlasType eUGUIType = (EAtlasType)System.Enum.Parse(typeof(EAtlasType), asset.name);
                if (!_etype2Atlas.ContainsKey(eUGUIType))
                    _etype2Atlas.Add(eUGUIType, atlas);
                else
                    Debug.LogWarning("重名的UGUI图集?" + asset.name);
            }
            else
                Debug.LogError("图集 " + shortPath + " 加载完成，但是没有图集UGUIAtlas组件!");
        }
    }

    /// <summary>
    /// 预加载某类图集（不会立刻加载）
    /// </summary>
    public void PreloadUGUIAtlas(EAtlasType aType)
    {
        Preload(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(aType.ToString(), UIAssetType.Atlas));
    }

    /// <summary>
    /// 获得图集
    /// </summary>
    public WAtlas GetAtlas(EAtlasType atlasType)
    {
        WAtlas atlas = null;
        if (!_etype2Atlas.TryGetValue(atlasType, out atlas))
            Debug.LogWarning("未加载或不存在图集:" + atlasType.ToString());
        return atlas;
    }

    /// <summary>
    /// 获得精灵
    /// </summary>
    public Sprite GetSprite(EAtlasType atlasType, string spriteName)
    {
        // GetAtlas has already logged a warning whenever this check fails and null is returned.
        var atlas = GetAtlas(atlasType);
        if (atlas != null)
            return atlas.GetSpriteByName(spriteName);
        return null;
    }
}
