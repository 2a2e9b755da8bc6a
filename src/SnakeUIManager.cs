using UnityEngine;

/// <summary>
/// UI manager of the game: registers every panel the game opens.
/// </summary>
public class SnakeUIManager : WUIManager
{
    public override void Initialize()
    {
        base.Initialize();
        AddLogic<LoadingPanel>();
        AddLogic<HomePanel>();
        AddLogic<GamePanel>();
        AddLogic<OverPanel>();
        AddLogic<OptionsPanel>();
        AddLogic<RankPanel>();
        AddLogic<HelpPanel>();
        AddLogic<GiftPanel>();
        AddLogic<RatePanel>();
        AddLogic<ShopPanel>();
        AddLogic<ThankPanel>();
    }
}
