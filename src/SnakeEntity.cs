/*
 * Base for every entity placed on the game grid: it stores row and column, looks up the scene's
 * GamingCamera and, when one exists, lets subclasses place themselves through CalculatePosition.
 * The SpriteRenderer of the loaded model is cached on init and cleared on clean, so it is null
 * whenever no model is loaded.
 */
using UnityEngine;

public abstract class SnakeEntity : WEntity
{
    private int _row;
    private int _column;
    private SnakeScene _ownerScene;
    private GamingCamera _gamingCamera;
    private SpriteRenderer _spriteRender;
    /// <summary>
    /// 行
    /// </summary>
    public virtual int row {
        get {
            return _row;
        }
    }
    /// <summary>
    /// 列
    /// </summary>
    public virtual int column
    {
        get
        {
            return _column;
        }
    }
    /// <summary>
    /// 拥有者场景
    /// </summary>
    public SnakeScene ownerScene {
        get {
            return _ownerScene;
        }
    }
    /// <summary>
    /// 游戏的相机
    /// </summary>
    public GamingCamera gamingCamera { 
        get { 
            return _gamingCamera;
        }
    }
    /// <summary>
    /// 精灵渲染器
    /// </summary>
    public SpriteRenderer spriteRender
    {
        get
        {
            return _spriteRender;
        }
    }
    private GamingCamera _mapCamera;
    public SnakeEntity(int row, int column, SnakeScene pass):base(WEntry.instance.GetLogic<WEntityPool>(),false)
    {
        _ownerScene = pass;
        _row = row;
        _column = column;
        if (pass != null)
        {
            _gamingCamera = pass.GetCamera< GamingCamera>();
        }
        if (_gamingCamera != null)
        {
            // This runs inside the base constructor, before any subclass constructor body, so
            // overrides can rely only on row, column, the scene and the camera.
            CalculatePosition();
        }
        // Names the object after type, row and column; subclasses set their own layer after this
        // default.
        transform.gameObject.name = GetType().ToString() + "_" + this.row + "_" + this.column;
        transform.gameObject.layer = WDefine.Layer_Default;

    }

    protected virtual void CalculatePosition() {
    }

    protected override void CleanGameObject()
    {
        _spriteRender = null;
        base.CleanGameObject();
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (loadGameobject != null)
        {
            _spriteRender = loadGameobject.GetComponent<SpriteRenderer>();
        }
    }

    protected override WEntityMachine CreateMachine()
    {
        return new SnakeEntityMachine(this);
    }
    public override void DoOnGUI()
    {
        base.DoOnGUI();
  
    }

}
