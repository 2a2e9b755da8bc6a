/*
 * Lists the saved best scores as rows. Open adds one ItemRankComponent for each entry of
 * BestScoreArray up to the first zero. The first three rows get medals and highlight colours, and
 * row backgrounds alternate. ArrangeRankListView then sizes the scroll content to fit. Close and
 * DoDestroy destroy every row and reset the scroll position, so each Open rebuilds the list from
 * the current record.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class RankPanel:AnimatorPanel
{
    private RectTransform _content_rect;
    private Button _close_btn;
    private List<ItemRankComponent> _itemList = new List<ItemRankComponent>();
    private ItemRankComponent _item;

    private float _contentHeight = 150;
    /// <summary>
    /// Flipped once per added row to alternate oddLineColor and evenLineColor.
    /// </summary>
    private bool isOddLine = true;

    public Color oddLineColor = new Color(0.2f,0.2f,0.2f,1);
    public Color evenLineColor = new Color(0.25f,0.25f,0.25f,1);
    public Color bestScoreColor = new Color(1f,0.4f,0.4f,1);

    public RankPanel() :base ("rank_panel")
    {
        
    }

    public override List<string> ParsePreLoadComponents(params object[] args)
    {
        // Names the row component asset to be loaded along with the panel, so rows can be built
        // during Open.
        return new List<string>() { WEntry.instance.GetManager<SnakeUIManager>().GetUIAssetShortPath("item_rank_component", UIAssetType.Component) };
    }

    public override void DoStart()
    {
        base.DoStart();
        _content_rect = this.GetComponentInNode<RectTransform>("Content");
        _close_btn = this.GetComponentInNode<Button>("Button_close");

        WEventTriggerListener.Get(_close_btn.gameObject).onUp = OnClose;
    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        for (int i = 0; i < DataRecord.SCORE_RECORD_COUNT; ++i)
        {
            // A zero ends the list, so no row is made for it or for any entry after it; e.g. {120,
            // 80, 0, 50} gives two rows.
            if (DataRecord.BestScoreArray[i] == 0)
            {
                break;
            }
            AddNewListItem(DataRecord.BestScoreArray[i]);
        }
        // With no rows the content keeps its previous height.
        ArrangeRankListView();
    }


    public override void Close()
    {
        base.Close();
        // Scroll returns to the top and every row is destroyed, so the next Open starts from an
        // empty list.
        _content_rect.anchoredPosition = Vector2.zero;
        for (int i = 0; i < _itemList.Count; ++i)
        {
            _itemList[i].DoDestroy();
        }
        _itemList.Clear();
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
        _content_rect.anchoredPosition = Vector2.zero;
        for (int i = 0; i < _itemList.Count; ++i)
        {
            _itemList[i].DoDestroy();
        }
        _itemList.Clear();
    }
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

    private void ArrangeRankListView()
    {
        if (_itemList.Count > 0)
        {
            // Every row is taken to be as tall as the first; e.g. 7 rows of 150 give a content
            // height of 1050.
            _contentHeight = _itemList.Count * _itemList[0].rectTf.sizeDelta.y;
            _content_rect.sizeDelta = new Vector2(_content_rect.sizeDelta.x, _contentHeight);
        }
    }

    private void AddNewListItem(int score)
    {
        // Without the content node no row can be parented, so the score is dropped with an error
        // log.
        if (_content_rect == null) {
            Debug.LogError("Content不存在");
            return;
        }
        _item = new ItemRankComponent(_content_rect);

        Color color = Color.white;
        // The count before adding is the zero-based rank, so the first three rows get a medal, a
        // rank marker raised by 15 and bestScoreColor on the score.
        if (_itemList.Count < 3)
        {
            _item._medal_img.gameObject.SetActive(true);
            _item._rank_img_rect.anchoredPosition = new Vector2(_item._rank_img_rect.anchoredPosition.x, _item._rank_img_rect.anchoredPosition.y + 15);
            _item._score_text.color = bestScoreColor;
            // Each of the top three gets its medal sprite from the common_btn atlas and its own
            // rank text colour.
            if (_itemList.Count == 0)
            {
                _item._medal_img.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.common_btn, "icon_gold");
                ColorUtility.TryParseHtmlString("#a56101", out color);
                _item._rank_text.color = color;
            }
            else if (_itemList.Count == 1)
            {
                _item._medal_img.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.common_btn, "icon_silver");
                ColorUtility.TryParseHtmlString("#6b7583", out color);
                _item._rank_text.color = color;
            }
            else if (_itemList.Count == 2)
            {
                _item._medal_img.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.common_btn, "icon_gold");
                ColorUtility.TryParseHtmlString("#834600", out color);
                _item._rank_text.color = color;
            }
        }
        else
        {
            // From the fourth row onward, score and rank text stay white.
            _item._score_text.color = color;
            _item._rank_text.color = color;
        }
        // The rank label is one-based, so the first row reads 1.
        _item._rank_text.text = string.Empty + (_itemList.Count + 1);
        _item._score_text.text = string.Empty + score;

        if (isOddLine)
        {
            _item._bg_img.color = oddLineColor;
        }
        else
        {
            _item._bg_img.color = evenLineColor;
        }
        isOddLine = !isOddLine;
        _itemList.Add(_item);
    }
}
