/*
 * Drives a loading bar from the scene loader's progress each frame and closes itself when loading
 * is done. DoStart caches the slider and its label from the loaded prefab, Open resets both to
 * zero, and DoUpdate copies the loader's progress into the bar and asks WUIManager to close the
 * panel once it is full.
 */
using UnityEngine;
using UnityEngine.UI;


public class LoadingPanel : WPanel
{
    private Slider _progress_bar;
    private Text _progress_text;
    private Texture _default_loading_bg_tex;

    private float _currentRate = 0;
    private float _targetRate = 0;
    public LoadingPanel() : base("loading_panel",1000, true)
    {
 
    }

    public float showRate
    { get {
            // Values above 0.99999 count as exactly 1, so the equality test in DoUpdate still
            // passes when float progress stops just short of 1 (0.999995 gives 1).
            if (_currentRate > 0.99999f) return 1;
            else
                return _currentRate;
        } }

    public override void DoStart()
    {
        base.DoStart();

        _progress_bar = gameobject.transform.Find("progress_bar").GetComponent<Slider>();
        _progress_text = _progress_bar.fillRect.transform.Find("Text").GetComponent<Text>();
    }


    public override void Open(params object[] args)
    {
        base.Open(args);

        _progress_bar.value = 0;
        _progress_text.text = "00%";
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        // A factor of 1 returns _targetRate unchanged, so the bar shows the target read on the
        // previous frame. With no active loader that target is 1.
        _currentRate = Mathf.Lerp(_currentRate, _targetRate, 1f);

        if (WEntry.instance.GetManager<WSceneLoaderManager>().currentLoader != null)
            _targetRate = WEntry.instance.GetManager<WSceneLoaderManager>().currentLoader.progress;
        else
            _targetRate = 1;

        // The bar is rounded to whole percent: 0.456 becomes 46, then 0.46, and the label reads
        // "46%".
        _progress_bar.value = Mathf.RoundToInt( _currentRate*100 )/100f;
        _progress_text.text = (_progress_bar.value * 100).ToString() + "%";

        // 进度100%后,在每20帧的检查点上关闭
        if (Time.frameCount % 20 == 0 && showRate == 1 && !(WEntry.instance.gameMachine.currentTrunkState is WLoadingState))
        {
            WEntry.instance.GetManager<WUIManager>().ClosePanel<LoadingPanel>();
        }
    }
}
