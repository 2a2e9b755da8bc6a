/*
 * Shows the game-over screen and runs the revive countdown. Open reads the score and earned coins
 * from GamingScene, flags a new record and calls ReliveGame. ReliveGame offers a paid revive or a
 * video revive with a five-second timer, or goes straight to RestartGame. DoUpdate drains the
 * timer and calls RestartGame at zero; RestartGame shows an ad, records the coins and score and
 * reveals the restart group. hasReliveChance, willShowVideo and clock are shared by these
 * handlers. Taking a revive clears the chance, so the next game over skips to the result, and a
 * video revive defers its video to that RestartGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverPanel:AnimatorPanel
{
    private GameObject _relive_obj;
    private GameObject _restart_obj;
    private GameObject _newRecord_obj;

    private Button _restart_btn;
    private Button _pay_btn;
    private Button _watchAd_btn;
    private Button _main_btn;
    private Text _score_text;
    private Text _coins_text;
    private Text _coinAdd_text;
    private Text _paycoin_text;
    private Image _timeProcess_img;
    private Text _timeCounter_text;
    private bool willShowVideo;

    ///是否是可能额复活的时间内
    private bool hasReliveChance = true;
    /// <summary>
    /// Countdown length in seconds; the progress fill is clock / time.
    /// </summary>
    private float time = 5;
    /// <summary>
    /// A negative value means no countdown is running; DoUpdate only ticks while clock is above
    /// zero.
    /// </summary>
    private float clock = -1;

    public OverPanel():base("over_panel")
    {   
    }

    public override void DoStart()
    {
        base.DoStart();
        _score_text = this.GetComponentInNode<Text>("Text_score");
        _coins_text = this.GetComponentInNode<Text>("Text_coin");
        _coinAdd_text = this.GetComponentInNode<Text>("Text_coinadd");
        _paycoin_text = this.GetComponentInNode<Text>("Text_coinNum");
        _relive_obj = this.GetComponentInNode<RectTransform>("Relive").gameObject;
        _restart_obj = this.GetComponentInNode<RectTransform>("restart").gameObject;
        _newRecord_obj = this.GetComponentInNode<RectTransform>("NewRecord").gameObject;
        _timeProcess_img = this.GetComponentInNode<Image>("Image_process");
        _timeCounter_text = this.GetComponentInNode<Text>("Text_timeCounter");


        _restart_btn = this.GetComponentInNode<Button>("Button_restart");
        _pay_btn = this.GetComponentInNode<Button>("Button_pay");
        _watchAd_btn = this.GetComponentInNode<Button>("Button_ad");
        _main_btn = this.GetComponentInNode<Button>("Button_backHome");

        // Handlers fire on pointer up through WEventTriggerListener rather than Button.onClick.
        WEventTriggerListener.Get(_restart_btn.gameObject).onUp = OnRestart;
        WEventTriggerListener.Get(_pay_btn.gameObject).onUp = OnPay;
		WEventTriggerListener.Get(_watchAd_btn.gameObject).onUp = OnWatchAd;
		WEventTriggerListener.Get(_main_btn.gameObject).onUp = OnBackHome;

    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        // All three groups start hidden; ReliveGame or RestartGame then shows the one that
        // applies.
        _relive_obj.SetActive(false);
        _restart_obj.SetActive(false);
        _newRecord_obj.SetActive(false);

        var score = WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().socre;
        var coinAdd = WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().coin;
        var coins = DataRecord.Coins;
        // Compared before RestartGame records this score, so it is measured against the previous
        // best.
        if (score > DataRecord.BestScoreArray[0]) { _newRecord_obj.SetActive(true); }
        UpdateText(score, coins, coinAdd);
        ReliveGame();

    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Ticks only while the revive group is visible in the hierarchy, so hiding it pauses the
        // countdown.
        if (_relive_obj.activeInHierarchy && clock > 0)
        {
            clock -= Time.deltaTime;
            // E.g. with 2.3 s left of 5 the fill is 0.46 and the label reads 3.
            _timeProcess_img.fillAmount = clock / time;
            _timeCounter_text.text = Mathf.CeilToInt(clock).ToString();
            if (clock <= 0)
            {
                RestartGame();
                // RestartGame does not touch clock, so setting it negative here is what stops
                // further ticks.
                clock = -1;
            }
        }
    }

    public override void Close()
    {
        base.Close();
        // Clearing the clock on close and destroy means no countdown carries into the next Open
        // unless ReliveGame starts one.
        clock = -1;
    }
    
    public override void DoDestroy()
    {
        base.DoDestroy();
        clock = -1;
    }

    private void ReliveGame()
    {
        //如果已经复活过了或者金币不够  
        if (!hasReliveChance || (DataRecord.Coins < 100 && !MagicSingleton<MagicSdk>.Instance.HasVideo()))
        {
            RestartGame();
            return; 
        }

        _relive_obj.SetActive(true);
        _restart_obj.SetActive(false);
        _pay_btn.gameObject.SetActive(false);
		_watchAd_btn.gameObject.SetActive(false);
		_paycoin_text.text = "x" + 100; 
        // The pay button shows when ReliveNum is positive and coins exceed 100, or whenever no
        // video is ready, and each showing uses up one ReliveNum. E.g. with exactly 100 coins and
        // a ready video, the ad button shows instead.
        if ((DataRecord.ReliveNum > 0 && DataRecord.Coins > 100) || !MagicSingleton<MagicSdk>.Instance.HasVideo())
        {
            _pay_btn.gameObject.SetActive(true);
            DataRecord.ReliveNum--;
            Debug.Log("-------->弹出复活的判断 ： "+DataRecord.ReliveNum);
            Debug.Log("-------->弹出复活的判断 ： "+MagicSingleton<MagicSdk>.Instance.HasVideo());
        }

        else if (MagicSingleton<MagicSdk>.Instance.HasVideo())
        {
			_watchAd_btn.gameObject.SetActive(true);

		}
        else
        {
            RestartGame();
            return;
        }
        // Reached only when a button was shown, since both restart paths return first.
        clock = time;
    }

    private void RestartGame()
    {
        // A video revive taken earlier shows its video here if one is still ready; otherwise an
        // interstitial is shown.
        if(willShowVideo)
        {
            if(MagicSingleton<MagicSdk>.Instance.HasVideo()){
                MagicSingleton<MagicSdk>.Instance.ShowVideo();
            }
        }
        else{
            MagicSDKUtil.ShowInterstitial();
        }
        
        // Resets for the next run, so its game over can offer a revive again.
        hasReliveChance = true;
        willShowVideo = false;
        //显示评分图标
        if(MagicSDKUtil.NeedToShowRateBoard())
        {
                WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<RatePanel>(null);
        }
        
        _relive_obj.SetActive(false);
        _restart_obj.SetActive(true);

        var score = WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().socre;
        var coinAdd = WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().coin;
        // Earned coins and the score are recorded on this path, not when a revive is taken.
        DataRecord.Coins += coinAdd;
        DataRecord.AddNewScore(score);
        MagicSingleton<MagicSdk>.Instance.onEvent("Game_end");
    }

    private void UpdateText(int score, int coins, int coinAdd)
    {
        _score_text.text = score.ToString();
        _coins_text.text = coins.ToString();
        _coinAdd_text.text = "+ " + coinAdd;
    }

    private void OnRestart(GameObject obj)
    {
        Close();
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        DataRecord.PlayTimeTrack++;
        // Start(true) is used for a new game; both revive handlers call Start(false).
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().Start(true);
        MagicSingleton<MagicSdk>.Instance.onEvent("Game_start");
    }

    private void OnPay(GameObject obj)
    {
        // Below 100 coins the tap is ignored and the countdown keeps running.
        if (DataRecord.Coins >= 100)
        {
            Close();
            WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
            hasReliveChance = false;
            clock = -1;
            DataRecord.Coins -= 100;
            WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().Start(false);
        }
    }

	private void OnWatchAd(GameObject obj)
	{
        Close();
        MagicSingleton<MagicSdk>.Instance.onEvent("Shop_video");
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        // The next game over then skips to RestartGame, where willShowVideo makes it show the
        // video.
        hasReliveChance = false;
        willShowVideo = true;
        clock = -1;
        // A video revive sets the paid-revive allowance back to 5.
        DataRecord.ReliveNum = 5;
        WEntry.instance.GetManager<SnakeUIManager>().ClosePanel(this.GetType());
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().Start(false);
	}

    private void OnBackHome(GameObject obj)
    {
        Close();
        // Returning home restores the revive chance for the next game.
        hasReliveChance = true;
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<HomePanel>(null);
    }
}
