/*
 * In-game score and coin display. Open subscribes to the GamingScene events for score, coin and
 * game start, and each handler writes the new value into a Text label. Close unsubscribes them.
 * Open also resets the score label straight away, so it shows 0 before the first score event.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : AnimatorPanel
{
    
    /// <summary>
    /// 分数
    /// </summary>
    public Text _score_text;
    /// <summary>
    /// 金币数量
    /// </summary>
    public Text _coins_text;
    public GamePanel() : base("game_panel")
    { }

    public override void DoStart()
    {
        base.DoStart();
        // The labels stay null if these nodes are missing, which is why every handler checks for
        // null before writing.
        _score_text = this.GetComponentInNode<Text>("Text_score");
        _coins_text = this.GetComponentInNode<Text>("Text_coin");
    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        if (_coins_text != null)
        {
            // The coin label starts from the run's coins until OnCoinChange fires.
            _coins_text.text = WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().coin.ToString();
        }
        // Each Open adds three handlers and Close removes them again.
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().onScoreChange += OnScoreChange;
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().onCoinChange += OnCoinChange;
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().onGameStart += OnStartGame;
        // Calling the handler directly resets the score label to "0" on this Open, not only on
        // later game starts.
        OnStartGame();

    }

    public override void Close()
    {
        base.Close();
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().onScoreChange -= OnScoreChange;
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().onCoinChange -= OnCoinChange;
        WEntry.instance.GetManager<SnakeSceneManager>().GetLogic<GamingScene>().onGameStart -= OnStartGame;
    }

    /// <summary>
    /// 分数改变
    /// </summary>
    /// <param name="score"></param>
    private void OnScoreChange(int score)
    {
        if (_score_text != null)
        {
            _score_text.text = score.ToString();
        }
    }

    /// <summary>
    /// 金币数量改变
    /// </summary>
    /// <param name="coin"></param>
    private void OnCoinChange(int coin)
    {
        if (_coins_text != null)
        {
            _coins_text.text = coin.ToString();
        }
    }
    /// <summary>
    /// 开始游戏
    /// </summary>
    private void OnStartGame()
    {
        if (_score_text != null)
        {
            // Concatenating the empty string with 0 yields the text "0".
            _score_text.text = string.Empty + 0;
        }
    }
}
