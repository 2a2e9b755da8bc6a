/*
 * Four-step how-to-play guide. Each press of the next button advances a step counter and swaps the
 * guide image and text, taken from the help atlas and the text sheet. The press after the last
 * step resumes GamingScene and closes the panel. Open resets the counter and shows step 1, and
 * Close resets it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPanel : WPanel
{
    /// <summary>
    /// 指导图片
    /// </summary>
    private Image _img_helpExample;
    /// <summary>
    /// 标题
    /// </summary>
    private Text _text_title;
    /// <summary>
    /// 指南文字内容
    /// </summary>
    private Text _text_content;
    /// <summary>
    /// 下一步按钮
    /// </summary>
    private Button _button_next;
    /// <summary>
    /// 文字表
    /// </summary>
    private TextSheetData _textSheetData;
    /// <summary>
    /// 指导批次
    /// </summary>
    private int _exampleIndex;

    public HelpPanel() : base("help_panel", int.MinValue, false) { }
    public override void DoStart()
    {
        base.DoStart();
        _textSheetData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<TextSheetData>();
        _img_helpExample = this.GetComponentInNode<Image>("Image_example");
        _text_title = this.GetComponentInNode<Text>("Text_helpTitle");
        _text_content = this.GetComponentInNode<Text>("Text_helpContent");
        _button_next = this.GetComponentInNode<Button>("Button_helpnext");
       
        // The title is set once at start; only the content text and the image change from step to
        // step.
        _text_title.text = ReadTextFromXML.getTextFromId(_textSheetData, 1000110001);
        _text_content.text = string.Empty;
        _button_next.onClick.AddListener(OnNextPic);      
    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        // Resetting to 0 and then calling OnNextPic lands on step 1, so every Open starts from the
        // first picture.
        _exampleIndex = 0;
        OnNextPic();
    }

    public override void Close()
    {
        base.Close();
        _exampleIndex = 0;
    }

    /// <summary>
    /// 下一个指导图
    /// </summary>
    private void OnNextPic()
    {
        // Trace: Open gives 1, and three presses give 2, 3 and 4. The fourth press gives 5, which
        // falls to the default case.
        _exampleIndex++;
        switch (_exampleIndex)
        {
            case 1:
                // Step 1 restores the Next label and the green colour, because step 4 changed them
                // to Close and a red tone.
                _button_next.GetComponentInChildren<Text>().text = "Next";
                _button_next.GetComponent<Image>().color = new Color(93f / 255, 193f / 255, 0 / 255, 1);
                _text_content.text = ReadTextFromXML.getTextFromId(_textSheetData, 1000110002);
                _img_helpExample.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.helppic_atlas, "img_novice_guide_a");
                break;
            case 2:
                _text_content.text = ReadTextFromXML.getTextFromId(_textSheetData, 1000110003);
                _img_helpExample.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.helppic_atlas, "img_novice_guide_b");
                break;
            case 3:
                _text_content.text = ReadTextFromXML.getTextFromId(_textSheetData, 1000110004);
                _img_helpExample.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.helppic_atlas, "img_novice_guide_c");
                break;
            case 4:
                _text_content.text = ReadTextFromXML.getTextFromId(_textSheetData, 1000110005);
                _img_helpExample.sprite = WEntry.instance.GetLogic<SnakeAtlasPool>().GetSprite(EAtlasType.helppic_atlas, "img_novice_guide_d");
                _button_next.GetComponentInChildren<Text>().text = "Close";
                _button_next.GetComponent<Image>().color = new Color(234f / 255, 35 / 255f, 94/ 255f, 1f);
                break;
            default:
                // GamingScene is resumed on every finish, which undoes the Pause that HomePanel
                // applies before showing this guide.
                WEntry.instance.GetLogic<GamingScene>().Resume();
                this.Close();
                break;
        }
    }

}
