/*
 * Base for panels whose prefab root carries an Animator. It looks that Animator up once the panel
 * starts. It also turns the Android back key into a call to OnPressBack, which subclasses
 * override.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AnimatorPanel : WPanel
{
    private Animator _animator_panel;

    public AnimatorPanel(string prefabName) : base(prefabName, int.MinValue, false) { }

    public Animator aimator_panel
    {
        get { return _animator_panel; }
    }
    public override void DoStart()
    {
        base.DoStart();
        _animator_panel = _gameobject.GetComponent<Animator>();
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        // Back is handled only on Android, and only when SnakeUIManager reports this panel as on
        // top.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (WEntry.instance.GetManager<SnakeUIManager>().IsPanelOnTop(this, true))
            {
                OnPressBack();
            }
        }
    }

    protected virtual void OnPressBack()
    {
        Debug.Log("响应返回事件按钮的panel是 " + this.prefabName);
    }

}
