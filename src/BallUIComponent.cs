/*
 * Puts the shared block_info_component UI under a ball and styles its Text child as a white count
 * of nodeLength, scaled down to world size and raised 0.344 above the ball.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallUIComponent : WUIComponent
{
    private Text _num_text;
    /// <summary>
    /// 小球
    /// </summary>
    public Text num_text {
        get {
            return _num_text;
        }
    }

    public BallUIComponent(Ball ball): base("block_info_component", ball.transform) {
        _num_text = this.GetComponentInNode<Text>("Text");
        _num_text.text = ball.nodeLength.ToString();
        _num_text.color= Color.white;
        _num_text.fontSize = 30;
        _num_text.transform.localScale = Vector3.one * 0.009024139f;
        this.gameObject.transform.localPosition = Vector3.up*0.344f;
    }
}
