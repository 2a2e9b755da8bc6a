using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Ball-skin shop: one ItemShopComponent per BallSheetData row, in key order, built on every open
/// and released on close. The tiles buy and choose themselves; the panel marks the chosen one.
/// </summary>
public class ShopPanel : AnimatorPanel
{
    /// <summary>
    /// Tiles a row.
    /// </summary>
    private const int COLUMN_NUM = 3;

    private RectTransform _content_rect;
    /// <summary>
    /// Frame moved onto the chosen tile.
    /// </summary>
    private RectTransform _selected_rect;
    private Button _close_btn;
    private Text _coins_text;
    private List<ItemShopComponent> _itemList = new List<ItemShopComponent>();

    public ShopPanel() : base("shop_panel")
    {

    }

    public override List<string> ParsePreLoadComponents(params object[] args)
    {
        return new List<string>() { WEntry.instance.GetManager<SnakeUIManager>().GetUIAssetShortPath("item_shop_component", UIAssetType.Component) };
    }

    public override void DoStart()
    {
        base.DoStart();
        _content_rect = this.GetComponentInNode<RectTransform>("Content_shop");
        _selected_rect = this.GetComponentInNode<RectTransform>("Image_selected_shop");
        _close_btn = this.GetComponentInNode<Button>("Button_close_shop");
        _coins_text = this.GetComponentInNode<Text>("Text_coins_shop");

        WEventTriggerListener.Get(_close_btn.gameObject).onUp = OnClose;
    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        _selected_rect.gameObject.SetActive(false);
        BallSheetData sheet = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<BallSheetData>();
        List<int> keys = WTools.ToDynList(sheet.key2RowDataDict.Keys);
        keys.Sort();
        for (int i = 0; i < keys.Count; ++i)
        {
            // The tile marks itself through SelectedItem when it is the saved choice.
            ItemShopComponent item = new ItemShopComponent(_content_rect, sheet.key2RowDataDict[keys[i]]);
            // Named by key so each tile can be told apart; the prefab name is put back on release.
            item.gameObject.name = "item_shop_" + keys[i];
            // A pooled tile last shown by the gift panel still has its button hidden.
            item.FindComponentNode("Button_selected").gameObject.SetActive(true);
            Vector2 size = item.rectTf.sizeDelta;
            item.rectTf.anchoredPosition = new Vector2((_itemList.Count % COLUMN_NUM - (COLUMN_NUM - 1) * 0.5f) * size.x,
                -(_itemList.Count / COLUMN_NUM + 0.5f) * size.y);
            _itemList.Add(item);
        }
        if (_itemList.Count > 0)
        {
            int rowNum = (_itemList.Count + COLUMN_NUM - 1) / COLUMN_NUM;
            _content_rect.sizeDelta = new Vector2(_content_rect.sizeDelta.x, rowNum * _itemList[0].rectTf.sizeDelta.y);
        }
        _coins_text.text = DataRecord.Coins.ToString();
    }

    public override void Close()
    {
        base.Close();
        ReleaseItems();
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
        ReleaseItems();
    }

    protected override void OnPressBack()
    {
        base.OnPressBack();
        Close();
    }

    /// <summary>
    /// Called by a tile when it becomes the chosen one (on open, or after a tap that bought or
    /// chose it): the frame moves onto it and the coins shown follow a purchase.
    /// </summary>
    public void SelectedItem(RectTransform rectTf)
    {
        _selected_rect.SetParent(rectTf, false);
        _selected_rect.anchoredPosition = Vector2.zero;
        _selected_rect.gameObject.SetActive(true);
        _coins_text.text = DataRecord.Coins.ToString();
    }

    private void OnClose(GameObject obj)
    {
        WEntry.instance.GetManager<WAudioManager>().Play(LDefine.BUTTON_AUDIO_ID);
        Close();
    }

    /// <summary>
    /// The frame goes back to the content before the tiles return to the pool, so it never leaves
    /// with a tile.
    /// </summary>
    private void ReleaseItems()
    {
        if (_selected_rect == null)
        {
            return;
        }
        _selected_rect.SetParent(_content_rect, false);
        _selected_rect.gameObject.SetActive(false);
        _content_rect.anchoredPosition = Vector2.zero;
        for (int i = 0; i < _itemList.Count; ++i)
        {
            _itemList[i].gameObject.name = _itemList[i].prefabName;
            _itemList[i].DoDestroy();
        }
        _itemList.Clear();
    }
}
