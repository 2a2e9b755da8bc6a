/*
 * Daily gift box. The gift sheet row at DataRecord.GiftKey decides what is shown and paid out, and
 * DataRecord.GiftTimeUTC decides when it may be collected. Open shows the reward and either starts
 * a countdown with a grey collect button or shows a green ready button. DoUpdate counts down each
 * frame and switches to ready once the time passes. Collecting pays the reward, advances GiftKey,
 * shows the next reward or closes, and stores the current time in GiftTimeUTC.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GiftPanel : AnimatorPanel
{
    /// <summary>
    /// 奖励图位置
    /// </summary>
    private RectTransform _reward_rect;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button _close_btn;
    /// <summary>
    /// 领取按钮
    /// </summary>
    private Button _collect_btn;
    /// <summary>
    /// 标题
    /// </summary>
    private Text _title_text;
    /// <summary>
    /// 内容
    /// </summary>
    private Text _content_text;
    /// <summary>
    /// 金币礼物
    /// </summary>
    private GameObject _coingift_obj;
    /// <summary>
    /// 时间计数起点
    /// </summary>
    private DateTime giftReadyTime;
    /// <summary>
    /// 开始计时
    /// </summary>
    private bool _timeCount_begin;
    /// <summary>
    /// 生成临时Item
    /// </summary>
    private ItemShopComponent tempItem;

    public GiftPanel() : base("gift_panel") { }

    public override void DoStart()
    {
        base.DoStart();
        _reward_rect = this.GetComponentInNode<RectTransform>("object_reward_gift");
        _close_btn = this.GetComponentInNode<Button>("Button_close_gift");
        _collect_btn = this.GetComponentInNode<Button>("Button_collect_gift");
        _title_text = this.GetComponentInNode<Text>("Text_title_gift");
        _content_text = this.GetComponentInNode<Text>("Text_content_gift");
        // The coin gift is found through its RectTransform and kept as a GameObject so it can be
        // shown or hidden whole.
        _coingift_obj = this.GetComponentInNode<RectTransform>("coin_gift").gameObject;
        _close_btn.onClick.AddListener(OnClose);
        _collect_btn.onClick.AddListener(OnCollectGift);
    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        // Hidden first, so a row whose model is neither 1 nor 2 shows no coin gift.
        _coingift_obj.SetActive(false);
       bool _isHaveReward= ShowReward(DataRecord.GiftKey);
       giftReadyTime = DataRecord.GiftTimeUTC;
        //判断奖励是否存在   
       if (_isHaveReward)//奖励存在
        {
            // Compare is positive while the ready time lies ahead. For example, ready at 12:00 UTC
            // and now 11:30 starts a 30-minute countdown.
            if (DateTime.Compare(giftReadyTime, DateTime.UtcNow) > 0)//大于
            {
                _collect_btn.GetComponent<Image>().color = new Color(104f/255,104f/255,104f/255,1);
                _timeCount_begin = true;
            }
            else//小于
            {
                _collect_btn.GetComponent<Image>().color = new Color(93f / 255, 193f/ 255, 0, 1);
                _content_text.text = "<b>Today's prize is ready!</b>";
                _timeCount_begin = false; 
            }
       }
       else//奖励不存在
       {
           _timeCount_begin = false;
           _content_text.text = "<b>Box is Empty</b>";
       }
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_timeCount_begin)
        {
            if (DateTime.Compare(giftReadyTime, DateTime.UtcNow) > 0)
            {
                // The remaining span is turned into a DateTime only so it can be formatted as
                // HH:mm:ss. With 2 hours 5 minutes 3 seconds left, the label shows 02:05:03.
                TimeSpan ts = giftReadyTime - DateTime.UtcNow;
                DateTime dt = Convert.ToDateTime(ts.ToString());
                string str = string.Format("{0:HH:mm:ss}", dt);
                _content_text.text = "<b>NextPrize</b>  <color=red><size=50>" + str + "</size></color> ";
            }
            else
            {
                // When the ready time passes while the panel is open, it switches to the ready
                // state without being reopened.
                _content_text.text = "<b>Today's prize is ready!</b>";
                _collect_btn.GetComponent<Image>().color = new Color(93 / 255f, 193f / 255f, 0,1);
                _timeCount_begin = false;
            }
        }
    }
    public override void Close()
    {
        // The shop item built by ShowReward is destroyed here so it does not stay under the reward
        // rect after closing.
        _coingift_obj.SetActive(false);
        if (tempItem != null)
        {
            tempItem.DoDestroy();
        }
        tempItem = null;
        base.Close();
    }

    protected override void OnPressBack()
    {
        base.OnPressBack();
        Close();
    }

    /// <summary>
    /// 显示奖励图 true为存在 false为不存在
    /// </summary>
    /// <returns></returns>
    private bool ShowReward(int key)
    {
        // Returns true whenever the sheet has a row for the key, even when its model matches no
        // case and nothing is drawn.
        GiftSheetData _giftSheetData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<GiftSheetData>();
        if (_giftSheetData.key2RowDataDict.ContainsKey(key))
        {
            GiftRowData _current = null;
            _giftSheetData.key2RowDataDict.TryGetValue(key, out _current);
            switch (_current.model)
            {
                case 1:
                    // Model 1 is a coin reward. Any ball item left from a previous key is
                    // destroyed, and the coin object shows the reward amount.
                    if (tempItem != null)
                    {
                        tempItem.DoDestroy();
                    }
                    tempItem = null;
                    _coingift_obj.SetActive(true);
                    _coingift_obj.GetComponentInChildren<Text>().text = _current.reward.ToString();
                    break;
                case 2:
                    _coingift_obj.SetActive(false);
                    if (tempItem != null)
                    {
                        tempItem.DoDestroy();
                    }
                    // Model 2 treats reward as a ball sheet key and builds a shop item under the
                    // reward rect, centred and scaled to 70 percent.
                    tempItem = new ItemShopComponent(_reward_rect, WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().GetRowData(_current.reward),true);
                    tempItem.rectTf.anchoredPosition = Vector2.zero;
                    tempItem.rectTf.localScale = new Vector3(0.7f, 0.7f, 1);
                    break;
                default:
                    break;
            }
            return true;
        }
        else
        {
            return false;
        }   
    }
    /// <summary>
    /// 获取奖励数据（通过key）
    /// </summary>
    /// <param name="key"></param>
    private void GetReward(int key)
    {
        GiftSheetData _giftSheetData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<GiftSheetData>();
        if (_giftSheetData.key2RowDataDict.ContainsKey(key))
        {
            GiftRowData _current = null;
            _giftSheetData.key2RowDataDict.TryGetValue(key, out _current);
            switch (_current.model)
            {
                case 1:
                    DataRecord.Coins += _current.reward;
                    break;
                case 2:
                    // When UnLockedBall returns false, the ball's price is paid in coins instead.
                    if (!DataRecord.UnLockedBall(_current.reward))
                    {
                        DataRecord.Coins += WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>().GetRowData(_current.reward).price;
                    }
                    break;
                default:
                    break;
            }
        }
    }


    private void OnCollectGift()
    {
        if (_timeCount_begin)
        {//领取后按钮为灰色，不能领取，可以通过此方法代替，忽略领取许可
            return;
        }
        // The reward is paid and the event logged for the current key before GiftKey is
        // incremented. ShowReward then displays the row for the new key.
        GetReward(DataRecord.GiftKey);
        MagicSingleton<MagicSdk>.Instance.onEvent("Daily_gift",DataRecord.GiftKey.ToString());
        DataRecord.GiftKey++;
        if (!ShowReward(DataRecord.GiftKey))
        {//奖励不存在，关闭界面
            Close();
        }
        _timeCount_begin = true;
        _collect_btn.GetComponent<Image>().color = new Color(104f / 255, 104f / 255, 104f / 255, 1);
        // The current time is stored as the new gift time and copied into giftReadyTime. HomePanel
        // reads the same stored value for its red point.
        DataRecord.GiftTimeUTC = DateTime.UtcNow;
        giftReadyTime = DataRecord.GiftTimeUTC;
    }
    private void OnClose()
    {
        Close();
     }
}
