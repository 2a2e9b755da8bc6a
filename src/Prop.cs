/*
 * Base for pickups placed at grid cell centres with a label showing their value. InitGameObject
 * turns the model's collider into a trigger and wires a Trigger2DDivertor to the virtual
 * OnTriggerEnter2D, which subclasses override to act on a ball. CleanGameObject and DoDestroy
 * unhook and destroy that divertor, and props below the camera's view destroy themselves.
 */
using UnityEngine;

public abstract class Prop : SnakeEntity
{
    private PropRowData _rowData;
    /// <summary>
    /// Value the pickup grants; the subclass decides whether it counts coins or balls.
    /// </summary>
    private int _length;
    private PropUIComponent _info;
    private Trigger2DDivertor _trigger2DDivertor;
    public PropRowData rowData
    {
        get
        {
            return _rowData;
        }
    }
    /// <summary>
    /// 道具的数值
    /// </summary>
    public int length {
        get {
            return _length;
        }
    }
    public Prop(int row, int column, int length,int key, SnakeScene pass):base(row,column,pass) {
        WTools.SetLayer(transform.gameObject, LDefine.Layer_Prop, true);
        _length = length;
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<PropSheetData>().GetRowData(key);
        if (_rowData != null) { 
            LoadGameObject(_rowData.resPath);
        }


        _info = new PropUIComponent(this);
        _info.num_text.text = _length.ToString();
    }
    protected override void CalculatePosition()
    {
        base.CalculatePosition();
        Vector3 pos = new Vector3();
        // Same cell-centre placement as Block.
        pos.x = gamingCamera.view_rect.xMin + ownerScene.sceneLoader.sceneRowData.sideGap + ownerScene.sceneLoader.sceneRowData.blockSize.x / 2 + column * ownerScene.sceneLoader.sceneRowData.blockSize.x;
        pos.y = ownerScene.sceneLoader.sceneRowData.blockSize.y / 2 + row * ownerScene.sceneLoader.sceneRowData.blockSize.y;
        pos.z = 0;
        this.transform.position = pos;
    }

    protected override void CleanGameObject()
    {
        // Unhooks the handler before the model is cleaned so the divertor stops forwarding events.
        if (_trigger2DDivertor != null)
        {
            _trigger2DDivertor.onTriggerEnter2D -= OnTriggerEnter2D;
        }
        GameObject.Destroy(_trigger2DDivertor);
        base.CleanGameObject();
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
       
        if (collider2D != null)
        {
            collider2D.enabled = true;
            collider2D.isTrigger = true;
            _trigger2DDivertor = collider2D.gameObject.AddComponent<Trigger2DDivertor>();
            _trigger2DDivertor.onTriggerEnter2D += OnTriggerEnter2D;
        }
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        // Culled once entirely below the view, as in Block.
        if (gamingCamera.transform.position.y - transform.position.y > gamingCamera.view_rect.height / 2 + ownerScene.sceneLoader.sceneRowData.blockSize.y / 2)
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        _info.DoDestroy();
        _info = null;
        if (_trigger2DDivertor != null)
        {
            _trigger2DDivertor.onTriggerEnter2D -= OnTriggerEnter2D;
        }
        GameObject.Destroy(_trigger2DDivertor);
        _trigger2DDivertor = null;
        base.DoDestroy();
    }


    /// <summary>
    /// Empty hook; subclasses call base and then check whether the collider belongs to a Ball.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D c)
    { 

    }

}
