/*
 * Puts the block_info_component UI under a block and styles its Text child as a large dark grey
 * label for num, scaled down to world size.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockUIComponent : WUIComponent
{
    private Text _num_text;
    /// <summary>
    /// 方块的数量文本
    /// </summary>
    public Text num_text {
        get {
            return _num_text;
        }
    }
    public BlockUIComponent(Block block): base("block_info_component", block.transform) {
        _num_text = this.GetComponentInNode<Text>("Text");
        _num_text.text = block.num.ToString();
        _num_text.color = new Color(50f / 255f, 50f / 255f, 50f / 255f);
        _num_text.fontSize = 90;
        _num_text.transform.localScale = Vector3.one * 0.009024139f;
    }
}
