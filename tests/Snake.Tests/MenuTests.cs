// Menu tests: shop, rank, options and help, daily gift, rate and the back key, driven by taps through the host.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("WEntry")]
public class MenuTests
{
    const string Shop = "SnakeEntry/Canvas/shop_panel/Content_shop/item_shop_";

    static int ChosenBall { get { return PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString()); } }

    static WAudioManager Audio { get { return WEntry.instance.GetManager<WAudioManager>(); } }

    // The background music's source (scene music 10003 is the only music row that plays on the home screen).
    static AudioSource Music()
    {
        AudioRowData row = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(LDefine.BACKGROUND_AUDIO_ID);
        AudioClip clip = WEntry.instance.GetLogic<WAudioPool>().GetObjectSync<AudioClip>(row.path);
        return WEntry.instance.GetComponents<AudioSource>().Single(a => a.isPlaying && a.clip == clip);
    }

    [Fact]
    public void ShopListsEverySkinBuysOnlyWithEnoughCoinsChoosesAndTheChoiceIsTheNextBall()
    {
        string data = Game.Boot();
        DataRecord.Coins = 250;
        Game.Run("tap Button_store_home", "wait 10");
        var keys = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().key2RowDataDict.Keys.ToList();
        Assert.True(keys.Count >= 3);
        Assert.All(keys, k => Assert.True(Game.Shown(Shop + k)));
        Assert.Equal(keys.Count, GameObject.Find("Content_shop").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.name.StartsWith("item_shop_")));
        Assert.Equal("250", Game.Text("Text_coins_shop"));
        Assert.Equal("100", Game.Text(Shop + "10002/Image_Lock/Text_coins"));
        Assert.False(Game.Shown(Shop + "10002/Object_ball"));
        Assert.True(Game.Shown(Shop + "10001/Image_selected_shop"));

        // 250 coins buy 10002 (100): coins drop, it is unlocked, chosen and marked.
        Game.Run("tap " + Shop + "10002/Button_selected");
        Assert.Equal(150, DataRecord.Coins);
        Assert.True(DataRecord.IsUnLockBall(10002));
        Assert.Equal(10002, ChosenBall);
        Assert.Equal("150", Game.Text("Text_coins_shop"));
        Assert.False(Game.Shown(Shop + "10002/Image_Lock"));
        Assert.True(Game.Shown(Shop + "10002/Image_selected_shop"));

        // 150 coins do not buy 10003 (200): nothing changes.
        Game.Run("tap " + Shop + "10003/Button_selected");
        Assert.Equal(150, DataRecord.Coins);
        Assert.False(DataRecord.IsUnLockBall(10003));
        Assert.Equal(10002, ChosenBall);
        Assert.True(Game.Shown(Shop + "10003/Image_Lock"));

        // Owned skins are chosen for free.
        Game.Run("tap " + Shop + "10001/Button_selected");
        Assert.Equal(10001, ChosenBall);
        Game.Run("tap " + Shop + "10002/Button_selected", "tap Button_close_shop", "wait 5");
        Assert.Equal(10002, ChosenBall);
        Assert.Equal(150, DataRecord.Coins);
        Assert.False(Game.Shown("shop_panel"));

        // The next run's ball wears the chosen skin.
        Game.Run("tap Button_play_home", "wait 10");
        Ball ball = WEntry.instance.GetLogic<GamingScene>().playerBall;
        Assert.Equal(10002, ball.rowData.key);
        Assert.Equal("ball_1", ball.loadGameobject.GetComponent<SpriteRenderer>().sprite.name);

        // Saved: a restart finds the coins, the purchase and the choice.
        Game.Boot(data);
        Assert.Equal(150, DataRecord.Coins);
        Game.Run("tap Button_store_home", "wait 10");
        Assert.True(Game.Shown(Shop + "10002/Object_ball"));
        Assert.True(Game.Shown(Shop + "10002/Image_selected_shop"));
        Assert.Equal(10002, WEntry.instance.GetLogic<GamingScene>().playerBall.rowData.key);
    }

    [Fact]
    public void RankListsSavedScoresBestFirstWithThreeMedalsAndCloseEmptiesIt()
    {
        Game.Boot();
        foreach (int s in new[] { 10, 30, 5, 20 }) DataRecord.AddNewScore(s);
        for (int open = 0; open < 2; open++)
        {
            Game.Run("tap Button_rank_home", "wait 10");
            Transform content = GameObject.Find("rank_panel").transform.Find("Scroll/Content");
            var rows = content.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            Assert.Equal(new[] { "30", "20", "10", "5" }, rows.Select(r => r.Find("Text_rankscore").GetComponent<UnityEngine.UI.Text>().text));
            Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Select(r => r.Find("Image_rank/Text_rank").GetComponent<UnityEngine.UI.Text>().text));
            // The second open reuses pooled rows: the medals must still be on the first three only.
            Assert.Equal(new[] { true, true, true, false }, rows.Select(r => r.Find("Image_medal").gameObject.activeSelf));
            Game.Run("tap Button_close", "wait 5");
            Assert.False(Game.Shown("rank_panel"));
            Assert.DoesNotContain(content.Cast<Transform>(), t => t.gameObject.activeSelf);
        }
    }

    [Fact]
    public void MusicAndSoundSwitchesAreKeptAfterRestartMusicFollowsAndHelpShowsItsSteps()
    {
        string data = Game.Boot();
        float full = Music().volume;
        Assert.True(full > 0);
        Game.Run("tap Button_setting_home", "wait 10", "tap Button_music", "tap Button_sound", "wait 5");
        Assert.Equal(0f, Audio.music_volume);
        Assert.Equal(0f, Audio.effect_volume);
        Assert.Equal(0f, Music().volume);

        Game.Boot(data);
        Assert.Equal(0f, Audio.music_volume);
        Assert.Equal(0f, Audio.effect_volume);
        Assert.Equal(0f, Music().volume);
        Game.Run("tap Button_setting_home", "wait 10", "tap Button_music", "tap Button_sound", "wait 5");
        Assert.Equal(1f, Audio.music_volume);
        Assert.Equal(1f, Audio.effect_volume);
        Assert.Equal(full, Music().volume);

        // How to play: four steps, the fifth tap closes help and leaves the options and home screen as they were.
        Game.Run("tap Button_howtoplay", "wait 10");
        Assert.True(Game.Shown("help_panel"));
        string[] steps = new string[4];
        for (int i = 0; i < 4; i++)
        {
            steps[i] = Game.Text("Text_helpContent");
            Game.Run("tap Button_helpnext");
        }
        Assert.Equal(4, steps.Distinct().Count());
        Assert.DoesNotContain(steps, string.IsNullOrEmpty);
        Game.Run("wait 5");
        Assert.False(Game.Shown("help_panel"));
        Assert.True(Game.Shown("options_panel"));
        Assert.True(Game.Shown("home_panel"));
        Assert.False(Game.Shown("game_panel"));
    }

    [Fact]
    public void DailyGiftPaysCoinsOrABallMovesOnAndStartsTheCountdown()
    {
        string data = Game.Boot();
        Assert.True(Game.Shown("Button_gift_home"));
        Assert.True(Game.Shown("Image_redpoint_home"));
        // Gift 10001 pays 50 coins; the next one is 10002 and the 24-hour wait starts.
        Game.Run("tap Button_gift_home", "wait 10", "tap Button_collect_gift", "wait 5");
        Assert.Equal(50, DataRecord.Coins);
        Assert.Equal(10002, DataRecord.GiftKey);
        Assert.InRange((DataRecord.GiftTimeUTC - DateTime.UtcNow).TotalHours, 23.9, 24);
        Assert.Contains("23:59:5", Game.Text("Text_content_gift"));
        // While waiting, collecting again pays nothing.
        Game.Run("tap Button_collect_gift", "wait 5", "tap Button_close_gift", "wait 5");
        Assert.Equal(50, DataRecord.Coins);
        Assert.Equal(10002, DataRecord.GiftKey);

        // After a restart the wait goes on: no red point, the panel counts down.
        Game.Boot(data);
        Assert.True(Game.Shown("Button_gift_home"));
        Assert.False(Game.Shown("Image_redpoint_home"));
        Game.Run("tap Button_gift_home", "wait 10");
        Assert.Contains("23:59:", Game.Text("Text_content_gift"));
        Game.Run("tap Button_close_gift", "wait 5");

        // Gift 10002 is ball 10002: paid as the ball when new, as its price (100) when owned.
        foreach (bool owned in new[] { false, true })
        {
            Game.Boot();
            DataRecord.GiftKey = 10002;
            if (owned) DataRecord.UnLockedBall(10002);
            Game.Run("tap Button_gift_home", "wait 10", "tap Button_collect_gift", "wait 5");
            Assert.True(DataRecord.IsUnLockBall(10002));
            Assert.Equal(owned ? 100 : 0, DataRecord.Coins);
            Assert.Equal(10003, DataRecord.GiftKey);
        }

        // Two ball gifts in a row (10003 made one here): the second's tile takes the first's place.
        Game.Boot();
        DataRecord.GiftKey = 10002;
        GiftRowData next = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<GiftSheetData>().GetRowData(10003);
        next.model = 2;
        next.reward = 10003;
        Game.Run("tap Button_gift_home", "wait 10", "tap Button_collect_gift", "wait 5");
        Assert.Equal(1, GameObject.Find("object_reward_gift").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
    }

    [Fact]
    public void RateAndEmailOpenTheThankYouPanelEmailOpensMailtoAndBackOnlyCloses()
    {
        Game.Boot();
        Game.Run("tap Button_rate_home", "wait 10", "tap Button_rate", "wait 10");
        Assert.False(Game.Shown("rate_panel"));
        Assert.True(Game.Shown("thank_panel"));
        Game.Run("tap Button_ok_thank", "wait 5");
        Assert.False(Game.Shown("thank_panel"));

        Game.Run("tap Button_rate_home", "wait 10", "tap Button_email", "wait 10");
        Assert.False(Game.Shown("rate_panel"));
        Assert.True(Game.Shown("thank_panel"));
        Assert.Contains(Game.Log.Split('\n'), l => l.StartsWith("[OpenURL] mailto:") && l.Contains("?subject=") && l.Contains("&body="));
        Game.Run("tap Button_ok_thank", "wait 5");

        Game.Run("tap Button_rate_home", "wait 10", "tap Button_back", "wait 10");
        Assert.False(Game.Shown("rate_panel"));
        Assert.False(Game.Shown("thank_panel"));
        Assert.True(Game.Shown("home_panel"));
    }

    [Fact]
    public void AndroidBackKeyClosesOnlyTheTopPanelAndOnHomeAsksForTheExitPrompt()
    {
        Game.Boot(platform: RuntimePlatform.Android);
        foreach (string open in new[] { "Button_store_home", "Button_rank_home", "Button_setting_home", "Button_gift_home", "Button_rate_home" })
        {
            Game.Run("tap " + open, "wait 10");
            string top = GameObject.Find("SnakeEntry/Canvas").transform.Cast<Transform>().Last(t => t.gameObject.activeSelf).name;
            Assert.NotEqual("home_panel", top);
            Game.Run("key Escape", "wait 5");
            Assert.False(Game.Shown(top));
            Assert.True(Game.Shown("home_panel"));
        }
        // Rate then thanks: one press closes the thank-you panel only.
        Game.Run("tap Button_rate_home", "wait 10", "tap Button_rate", "wait 10", "key Escape", "wait 5");
        Assert.False(Game.Shown("thank_panel"));
        Assert.DoesNotContain("响应返回事件按钮的panel是 home_panel", Game.Log);

        // On the home screen the key goes to HomePanel, which asks the SDK for its exit prompt (the
        // stand-in's Java bridge shows nothing); the game keeps running.
        Game.Run("key Escape", "wait 5");
        Assert.Contains("响应返回事件按钮的panel是 home_panel", Game.Log);
        Assert.True(Game.Shown("home_panel"));
    }
}
