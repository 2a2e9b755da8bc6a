/*
 * Builds one ball cell in the shop. The constructor reads key and price from the row data, wires
 * the select button, puts the ball sprite on all five image layers, and sets the lock state from
 * the saved unlock record. ChangeItemState then shows or hides the lock overlay and ball preview
 * to match. Tapping a locked cell buys the ball when the coins cover the price. Tapping an
 * unlocked cell marks it selected in ShopPanel and stores its key as the current ball. In
 * show-only mode the cell is a static preview with no button or lock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ChangeItemState tests only for isLocked, so any other value is treated as unlocked.
/// </summary>
public enum ShopState
{
    isLocked = 0,
    unLocked = 1,
}

public class ItemShopComponent : WUIComponent 
{     
    private Button _select_btn;

    public Image _locked_img;
    public Image _ball_img_1;
    public Image _ball_img_2;
    public Image _ball_img_3;
    public Image _ball_img_4;
    public Image _ball_img_5;

    private RectTransform _ball_rect;
    private Text _coin_text;



    public ShopState itemShopState;

    private BallRowData _ballRowData;
    private ShopPanel _shopPanel;

    private int _key;
    private int _price;

    private List<Image> _ball_img_List = new List<Image>();

    public ItemShopComponent(RectTransform rectTf_parent, BallRowData ballRowData,bool showOnly = false) : base("item_shop_component", rectTf_parent)
    {
        _shopPanel = WEntry.instance.GetManager<SnakeUIManager>().GetPanel<ShopPanel>();
        _ballRowData = ballRowData;
        _key = _ballRowData.key;
        _price = _ballRowData.price;

        InitComponent();
        InitSpriteAndState(_ballRowData);

        // Show-only cells return before the saved-selection check, so they never call
        // SelectedItem.
        if (showOnly)
        {
            _select_btn.gameObject.SetActive(false);
            _locked_img.gameObject.SetActive(false);
            _ball_rect.gameObject.SetActive(true);
            return;
        }

        // When no ball key has been saved, 10001 is assumed, so the cell with that key is
        // highlighted on first open.
        if(_key == PlayerPrefs.GetInt(PlayerPrefsKey.PresentBallKey.ToString(), 10001))
        {
            _shopPanel.SelectedItem(rectTf);
        }
    }

    private void OnSelected()
    {
        if(itemShopState == ShopState.isLocked)
        {
            if (DataRecord.Coins >= _price)
            {
              // Coins are deducted only after UnLockedBall reports success; if it returns false
              // the cell stays locked and nothing is charged.
              if (DataRecord.UnLockedBall(_key))
                {
                    itemShopState = ShopState.unLocked;
                    DataRecord.Coins -= _price;
                    MagicSingleton<MagicSdk>.Instance.onEvent("Shop_buy_theme", _key.ToString());
                    if(_ballRowData != null)
                    {
                        WEntry.instance.GetManager<WAudioManager>().Play(_ballRowData.buysound);
                    }
                }
            }
            else
            {
                Debug.Log("<color=green> 抱歉，你金币不够！ </color>");
            }
        }

        // Runs on every tap, including one with too few coins, so the overlay and price text are
        // refreshed either way.
        ChangeItemState();

        // Covers both a purchase that just succeeded and a tap on a ball already owned; either way
        // the choice is stored under PresentBallKey.
        if(itemShopState == ShopState.unLocked)
        {
            _shopPanel.SelectedItem(rectTf);
            PlayerPrefs.SetInt(PlayerPrefsKey.PresentBallKey.ToString(), _key);
        }
    }

    public override void DoDestroy()
    {
        // The constructor recomputes the state from the unlock record, so this only leaves the
        // cell locked and centre-anchored until then.
        itemShopState = ShopState.isLocked;

        rectTf.anchorMin = new Vector2(0.5f, 0.5f);
        rectTf.anchorMax = new Vector2(0.5f, 0.5f);

        base.DoDestroy();
    }

    private void InitComponent()
    {
        _select_btn = GetComponentInNode<Button>("Button_selected");
        // Clearing first leaves OnSelected as the only listener on the button.
        _select_btn.onClick.RemoveAllListeners();
        _select_btn.onClick.AddListener(OnSelected);

        _locked_img = GetComponentInNode<Image>("Image_Lock");
        _coin_text = GetComponentInNode<Text>("Text_coins");

        _ball_rect = GetComponentInNode<RectTransform>("Object_ball");
        // Scales the preview by its height relative to the cell; e.g. a 200-high ball in a
        // 400-high cell is drawn at 0.5.
        _ball_rect.transform.localScale = Vector3.one * (_ball_rect.sizeDelta.y / rectTf.sizeDelta.y);
        // Listed from layer 5 down to 1; InitSpriteAndState gives every entry the same sprite.
        _ball_img_List.Add(GetComponentInNode<Image>("Image_ball_5"));
        _ball_img_List.Add(GetComponentInNode<Image>("Image_ball_4"));
        _ball_img_List.Add(GetComponentInNode<Image>("Image_ball_3"));
        _ball_img_List.Add(GetComponentInNode<Image>("Image_ball_2"));
        _ball_img_List.Add(GetComponentInNode<Image>("Image_ball_1"));
    }

    private void InitSpriteAndState(BallRowData ballRowDate)
    {
        ///从路径中截取文件名字符串, e.g.:"bundle_resources/assets/wmodels/balls/ball_0.prefab.bundle"  ===》 ball_0.prefab.bundle
        string fileName = ballRowDate.resPath.Replace("bundle_resources/assets/wmodels/balls/",string.Empty); //  ===》 ball_0.prefab.bundle 
        ///剥离掉 .prefab.bundle 之后 剩余 ball_0 这样的键值 用于读取alt文件的小球图片
        fileName = fileName.Replace(".prefab.bundle",string.Empty);                    //  ===》 ball_0

        // The atlas key is the bare prefab name derived above, e.g. ball_0; a resPath with another
        // folder prefix would keep that prefix in the key.
        Sprite sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.store_ball, fileName);
        for (int i =0;i < _ball_img_List.Count;i++)
        {
            _ball_img_List[i].sprite = sprite;
        }

        if(DataRecord.IsUnLockBall(_key))
        {
            itemShopState = ShopState.unLocked;
        }
        else
        {
            itemShopState = ShopState.isLocked;
        }

        ChangeItemState();
    }

    private void ChangeItemState()
    {
        if (itemShopState == ShopState.isLocked)
        {
            _locked_img.gameObject.SetActive(true);
            // The price text is written only in the locked branch; the unlocked branch just hides
            // the overlay and shows the ball.
            _coin_text.text = _price.ToString();
            _ball_rect.gameObject.SetActive(false);
        }
        else
        {
            _locked_img.gameObject.SetActive(false);
            _ball_rect.gameObject.SetActive(true);
        }
    }
}
