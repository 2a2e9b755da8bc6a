/*
 * Puts the block_info_component UI under a prop and styles its Text child as a white label for the
 * prop's length, scaled down to world size and raised 0.344 above the prop.
 */
using UnityEngine;
using UnityEngine.UI;


public class PropUIComponent : WUIComponent
{
    private Text _num_text;
    /// <summary>
    /// 道具的文本
    /// </summary>
    public Text num_text
    {
        get
        {
            return _num_text;
        }
    }

    public PropUIComponent(Prop prop) : base("block_info_component", prop.transform)
    {
        _num_text = this.GetComponentInNode<Text>("Text");
        _num_text.text = prop.length.ToString();
        _num_text.color = Color.white;
        _num_text.fontSize = 30;
        _num_text.transform.localScale = Vector3.one * 0.009024139f;
        this.gameObject.transform.localPosition = Vector3.up * 0.344f;
    }
}
