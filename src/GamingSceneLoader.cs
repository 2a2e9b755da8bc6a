/*
 * Extends the base scene loading with the preloads the gaming scene needs: two UI components,
 * three UI atlases, the hit effect and sound of the presented ball, the bloom effect of one
 * obstacle row, and the sound of each prop row. The presented ball key comes from PlayerPrefs.
 * When it is unset, a key is chosen and saved first, so the effect and sound lookups that follow
 * use it.
 */
using UnityEngine;

/// <summary>
/// 关卡场景加载器
/// </summary>
public class GamingSceneLoader : WSceneLoader
{
    public GamingSceneLoader() :base(){ }

    protected override void LoadOtherAssets()
    {
        base.LoadOtherAssets();
        
        WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<SnakeUIManager>().GetUIAssetShortPath("block_info_component", UIAssetType.Component),10);
        WEntry.instance.GetLogic<WComponentPool>().Preload(WEntry.instance.GetManager<SnakeUIManager>().GetUIAssetShortPath("item_shop_component", UIAssetType.Component), 10);
        WEntry.instance.GetLogic<SnakeAtlasPool>().PreloadUGUIAtlas(EAtlasType.common_btn);
        WEntry.instance.GetLogic<SnakeAtlasPool>().PreloadUGUIAtlas(EAtlasType.store_ball);
        WEntry.instance.GetLogic<SnakeAtlasPool>().PreloadUGUIAtlas(EAtlasType.helppic_atlas);

        //开局赠送的球 播放的特效 音效
        int key = UnityEngine.PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString(), 0);
        // A stored 0 means no ball has been presented, so the smallest key in the ball sheet is
        // picked; for example, keys 3, 1, 2 give 1. With an empty sheet, key stays 0 and 0 is
        // saved, so this lookup runs again next time.
        if (key == 0)
        {
            var list = WTools.ToDynList(WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().key2RowDataDict.Keys);
            list.Sort();
            if (list.Count > 0)
                key = list[0];
            PlayerPrefs.SetInt(PlayerPrefsKey.PresentBallKey.ToString(), key);
            PlayerPrefs.Save();
        }

        AudioRowData rd_audio = null;
        BallRowData ball_rd = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().GetRowData(key);
        if (ball_rd != null)
        {
            // The effect and sound IDs come from the ball row; ten instances of the hit effect are
            // preloaded but only one of its sound.
            EffectRowData rd_effect = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(ball_rd.hiteffect);
            if (rd_effect != null)
            {
                //用什么特效到外面去加载 ball表里有
                WEntry.instance.GetLogic<WEffectPool>().Preload(rd_effect.resPath, 10);
            }

            rd_audio = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(ball_rd.hitsound);
            if (rd_audio != null)
            {
                WEntry.instance.GetLogic<WAudioPool>().Preload(rd_audio.path, 1);
            }
        }

        //开局刷新的障碍的特效
        ObstacleRowData rd_obstacle = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ObstacleSheetData>().GetRowData(LDefine.EMPTY_SCENE_ID);
        if (rd_obstacle != null)
        {
            EffectRowData rd_effect = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(rd_obstacle.bloom);
            if (rd_effect != null)
            {
                WEntry.instance.GetLogic<WEffectPool>().Preload(rd_effect.resPath, 5);
            }
        }

        foreach (var rd_prop in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<PropSheetData>().key2RowDataDict.Values)
        {
            rd_audio = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(rd_prop.audio);
            if (rd_audio != null)
            {
                WEntry.instance.GetLogic<WAudioPool>().Preload(rd_audio.path, 1);
            }
        }
    }
}
