/*
 * Offers rating and feedback. Each button plays the click sound and closes the panel. Rate and
 * email first call MagicSDKUtil.RateUs or SendEmail.SendEmailToUS and then open ThankPanel, while
 * back only closes. The device back key also closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePanel : AnimatorPanel
{
   private Button _rate_btn;
   private Button _email_btn;
   private Button _back_btn;
   private GameObject _rate_obj;
    public RatePanel() : base("rate_panel")
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        _rate_btn = this.GetComponentInNode<Button>("Button_rate");
        _email_btn = this.GetComponentInNode<Button>("Button_email");
        _back_btn = this.GetComponentInNode<Button>("Button_back");
        _rate_obj = this.GetComponentInNode<RectTransform>("Rate").gameObject;

        WEventTriggerListener.Get(_rate_btn.gameObject).onUp = OnRateButton;
        WEventTriggerListener.Get(_email_btn.gameObject).onUp = OnEmailButton;
        WEventTriggerListener.Get(_back_btn.gameObject).onUp = OnBackButton;
    }


    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Close runs after the base back handling, so the device back key dismisses the panel as the
    /// back button does, but without the click sound.
    /// </summary>
    protected override void OnPressBack()
    {
        base.OnPressBack();
        Close();
    }

    private void OnRateButton(GameObject obj)
    {
        Debug.Log("成功调用OnRateGame");
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        MagicSDKUtil.RateUs();
        Close();
        // Opened after Close in both the rate and email handlers, so ThankPanel replaces this
        // panel rather than sitting over it.
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<ThankPanel>(null);
    }

    private void OnEmailButton(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        SendEmail.SendEmailToUS();
        Close();
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<ThankPanel>(null);
    }

    private void OnBackButton(GameObject obj)
    { 
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        Close();
    }
}
