/*
 * Main menu. It shows the best score and shows the gift button only while the gift sheet has a row
 * for the current GiftKey, adding a red point when that gift is ready. Its buttons open the
 * settings, rank, store, rate and gift panels. Play closes this panel, starts GamingScene and
 * opens GamePanel, pausing for the help guide on early plays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HomePanel : AnimatorPanel
{
    /// <summary>
    /// 玩游戏
    /// </summary>
    private Button _play_btn;
    /// <summary>
    /// 设置游戏
    /// </summary>
    private Button _setting_btn;
    /// <summary>
    /// 排行榜
    /// </summary>
    private Button _rank_btn;
    /// <summary>
    /// 商店
    /// </summary>
    private Button _store_btn;
    /// <summary>
    /// 评价
    /// </summary>
    private Button _rate_btn;
    /// <summary>
    /// 礼物
    /// </summary>
    private Button _gift_btn;
    /// <summary>
    /// 红点
    /// </summary>
    private Image _redpoint_img;
    /// <summary>
    /// 分数显示
    /// </summary>
    private Text _score_text;
    public HomePanel() : base("home_panel")
    {

    }
    public override void DoStart()
    {
        base.DoStart();
        _play_btn = this.GetComponentInNode<Button>("Button_play_home");
        _setting_btn = this.GetComponentInNode<Button>("Button_setting_home");
        _rank_btn = this.GetComponentInNode<Button>("Button_rank_home");
        _store_btn = this.GetComponentInNode<Button>("Button_store_home");
        _rate_btn = this.GetComponentInNode<Button>("Button_rate_home");
        _gift_btn = this.GetComponentInNode<Button>("Button_gift_home");
        _redpoint_img = this.GetComponentInNode<Image>("Image_redpoint_home");
        _score_text = this.GetComponentInNode<Text>("Text_score_home");
        // The gift button uses Unity's onClick. The buttons below react on pointer release through
        // WEventTriggerListener onUp, and their handlers receive a GameObject.
        _gift_btn.onClick.AddListener(OnOPenGift);
        //按下注册
        WEventTriggerListener.Get(_play_btn.gameObject).onUp = OnPlayGame;
        WEventTriggerListener.Get(_setting_btn.gameObject).onUp = OnOpenSetting;
        WEventTriggerListener.Get(_rank_btn.gameObject).onUp = OnOpenRank;
        WEventTriggerListener.Get(_store_btn.gameObject).onUp = OnOpenStore;
        WEventTriggerListener.Get(_rate_btn.gameObject).onUp = OnRateGame;
    }
    public override void Open(params object[] args)
    {
        base.Open(args);
        if (_score_text != null)
        {
            // Only the first entry of BestScoreArray is shown.
            _score_text.text = DataRecord.BestScoreArray[0].ToString();
        }
        //礼物存在显示图标
        if (WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<GiftSheetData>().key2RowDataDict.ContainsKey(DataRecord.GiftKey))
        {
            _gift_btn.gameObject.SetActive(true);
            // The red point shows when GiftTimeUTC has come or passed, meaning a gift is ready
            // now.
            if (DateTime.Compare(DataRecord.GiftTimeUTC, DateTime.UtcNow) <= 0)
            {
                _redpoint_img.gameObject.SetActive(true);
            }
            else
            {
                _redpoint_img.gameObject.SetActive(false);
            }
        }
        else
        {
            _gift_btn.gameObject.SetActive(false);
        }
      
    }
    public override void DoUpdate()
    {
        base.DoUpdate();

    }
    public override void Close()
    {
        base.Close();
    }
    protected override void OnPressBack()
    {
        base.OnPressBack();
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        // Back on the home panel calls ShowExit on the SDK instead of closing the panel.
        MagicSingleton<MagicSdk>.Instance.ShowExit();
    }
    //打开游戏按钮
    private void OnPlayGame(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        Close();
        WEntry.instance.GetLogic<GamingScene>().Start(true);
        // The check runs before the increment. Starting from 0, the guide appears on the first and
        // second plays, while PlayTimeTrack is 0 and then 1, and not from the third play on.
        if (DataRecord.PlayTimeTrack <= 1)
        {
            // The game stays paused while HelpPanel is open; HelpPanel resumes it after its last
            // step.
            WEntry.instance.GetLogic<GamingScene>().Pause();
            WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<HelpPanel>();
        }
        DataRecord.PlayTimeTrack++;
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<GamePanel>();
        MagicSingleton<MagicSdk>.Instance.onEvent("Game_start");
    }
    //打开设置按钮
    private void OnOpenSetting(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<OptionsPanel>();
    }
    //打开排行榜
    private void OnOpenRank(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<RankPanel>();
    }
    //打开商店
    private void OnOpenStore(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<ShopPanel>();
    }
    //打开评分界面
    private void OnRateGame(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<RatePanel>();
    }
    /// <summary>
    /// 打开礼物界面
    /// </summary>
    private void OnOPenGift()
    {
        // Unlike the other buttons, opening the gift panel plays no button sound.
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<GiftPanel>();
    }
}
