/*
 * Wraps one row of the ranking list. The constructor widens the row to the screen, finds its
 * medal, background, rank and score widgets by node name, and records where the rank marker
 * starts. RankPanel then restyles these public widgets and may move the marker; DoDestroy puts the
 * marker back at the recorded position.
 */
using UnityEngine;
using UnityEngine.UI;


public class ItemRankComponent : WUIComponent
{
    public Image _medal_img;
    public Image _bg_img;
    public RectTransform _rank_img_rect;
    public Text _rank_text;
    public Text _score_text;

    private Vector2 _originalPos;

    public ItemRankComponent(RectTransform rectTf) : base("item_rank_component", rectTf)
    {
        // Only the width follows the screen; the prefab height is kept, and RankPanel uses it as
        // the height of every row.
        rectTf.sizeDelta = new Vector2(Screen.width, rectTf.sizeDelta.y);
        _medal_img = GetComponentInNode<Image>("Image_medal");
        _bg_img = GetComponentInNode<Image>("Image_colorbg");
        _rank_img_rect = GetComponentInNode<RectTransform>("Image_rank");
        // Captured before any caller shifts the marker, so this is the value DoDestroy restores.
        _originalPos = _rank_img_rect.anchoredPosition;
        _rank_text = GetComponentInNode<Text>("Text_rank");
        _score_text = GetComponentInNode<Text>("Text_rankscore");
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
        // Resets the medal, texts and rank offset so a reused row shows no leftover state.
        _medal_img.enabled = true;
        _rank_text.text = string.Empty;
        _score_text.text = string.Empty;
        _rank_img_rect.anchoredPosition = _originalPos;
    }

    private void ResetPosZToZero(RectTransform rect, float ZAsix = 0.0f)
    {
        Vector3 temp = rect.anchoredPosition3D;
        temp.z = ZAsix;
        rect.localPosition = temp;
    }
}
