using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Thank-you note shown after the player rates the game or writes to us; its button closes it.
/// </summary>
public class ThankPanel : AnimatorPanel
{
    private Button _ok_btn;

    public ThankPanel() : base("thank_panel")
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        _ok_btn = this.GetComponentInNode<Button>("Button_ok_thank");

        WEventTriggerListener.Get(_ok_btn.gameObject).onUp = OnClose;
    }

    /// <summary>
    /// The hardware back key closes it, like its button.
    /// </summary>
    protected override void OnPressBack()
    {
        base.OnPressBack();
        Close();
    }

    private void OnClose(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        Close();
    }
}
