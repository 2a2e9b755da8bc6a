/*
 * Settings dialog. Two buttons toggle the music and sound-effect volumes on WAudioManager between
 * 0 and 1 and show an on or off sprite. The close button and the back key close the panel, and the
 * how-to-play button opens HelpPanel. Open syncs both sprites with the current volumes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanel : AnimatorPanel
{
    /// <summary>
    /// 音乐按钮
    /// </summary>
    private Button _music_btn;
    /// <summary>
    /// 音效按钮
    /// </summary>
    private Button _sound_btn;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button _close_btn;
    /// <summary>
    /// 玩法演示
    /// </summary>
    private Button _howToPlay_btn;
    /// <summary>
    /// 音乐按钮
    /// </summary>
    private Image _music_img;
    /// <summary>
    /// 音效按钮
    /// </summary>
    private Image _sound_img;
    /// <summary>
    /// 按钮开
    /// </summary>
    private Sprite _btn_on;
    /// <summary>
    /// 按钮关
    /// </summary>
    private Sprite _btn_off;

    public OptionsPanel():base("options_panel")
    {

    }
    public override void DoStart()
    {
        base.DoStart();
        _music_btn = this.GetComponentInNode<Button>("Button_music");
        // The Button and the Image come from the same node, so the sprite that shows the state is
        // the button's own graphic.
        _music_img = this.GetComponentInNode<Image>("Button_music");
        _sound_btn = this.GetComponentInNode<Button>("Button_sound");
        _sound_img = this.GetComponentInNode<Image>("Button_sound");
        _close_btn = this.GetComponentInNode<Button>("Button_close");
        _howToPlay_btn = this.GetComponentInNode<Button>("Button_howtoplay");
        // Both sprites are loaded once and shared by the music and sound buttons.
        _btn_on = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.common_btn, "btn_on");
        _btn_off = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.common_btn, "btn_off");
        WEventTriggerListener.Get(_music_btn.gameObject).onUp = OnMusic;
        WEventTriggerListener.Get(_sound_btn.gameObject).onUp = OnSound;
        WEventTriggerListener.Get(_close_btn.gameObject).onUp = OnClose;
        WEventTriggerListener.Get(_howToPlay_btn.gameObject).onUp = OnShowHelp;
    }
    public override void Open(params object[] args)
    {
        base.Open(args);
        // Any volume above 0 counts as on; only exactly 0 shows the off sprite.
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0)
        {//按钮的状态
            _music_img.sprite = _btn_on;
        }
        else
        {
            _music_img.sprite = _btn_off;
        }

        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0)
        {
            _sound_img.sprite = _btn_on;
        }
        else
        {
            _sound_img.sprite = _btn_off;
        }
    }
    protected override void OnPressBack()
    {
        base.OnPressBack();
        Close();
    }

    private void OnMusic(GameObject obj)
    {
        // The toggle does not remember the old level. A volume of 0.4 goes to 0, and the next
        // press sets 1, not 0.4.
        if (WEntry.instance.GetManager<WAudioManager>().music_volume > 0)
        {
            _music_img.sprite = _btn_off;
            WEntry.instance.GetManager<WAudioManager>().music_volume = 0;
        }
        else
        {
            _music_img.sprite = _btn_on;
            WEntry.instance.GetManager<WAudioManager>().music_volume = 1;
        }
        // The click plays after the music change here, while OnSound plays it before changing the
        // effect volume.
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
    }
    private void OnSound(GameObject obj)
    { 
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        if (WEntry.instance.GetManager<WAudioManager>().effect_volume > 0)
        {
           _sound_img.sprite = _btn_off ;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 0;
        }
        else
        {
             _sound_img.sprite = _btn_on;
            WEntry.instance.GetManager<WAudioManager>().effect_volume = 1;
        }
    }
    private void OnClose(GameObject obj)
    {
        // Close runs first and the click is played afterwards.
        Close();
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
    }
    /// <summary>
    /// 打开游戏演示
    /// </summary>
    /// <param name="obj"></param>
    private void OnShowHelp(GameObject obj)
    {
        // HelpPanel's last step calls Resume on GamingScene whichever panel opened it, and this
        // button plays no click.
        WEntry.instance.GetManager<SnakeUIManager>().OpenPanel<HelpPanel>();
    }
}
