/*
 * An obstacle covering height rows of one column line, sized from wallSize and culled once its
 * whole length is below the view.
 */
using UnityEngine;

public class Wall : Obstacle
{
    private int _height;
    public Wall(int startRow, int column, int height,int key, SnakeScene pass) : base(startRow, column, key,pass){
        _height = height;
        // Taller walls are recentred on their span: wallSize.y 1, row 3 and height 4 give y 5,
        // covering 3 to 7. A one-row wall keeps the cell centre from CalculatePosition.
        if (_height > 1)
        {
            this.transform.position = new Vector3(this.transform.position.x, ownerScene.sceneLoader.sceneRowData.wallSize.y * height / 2 + ownerScene.sceneLoader.sceneRowData.wallSize.y * row, this.transform.position.z);
        }
        WTools.SetLayer(transform.gameObject, LDefine.Layer_Wall, true);
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (spriteRender != null) {
            // Sprite and box collider are stretched to height wall units.
            spriteRender.size = new Vector2(ownerScene.sceneLoader.sceneRowData.wallSize.x, ownerScene.sceneLoader.sceneRowData.wallSize.y * _height);
            if (boxCollider2D != null)
            {
                boxCollider2D.size = spriteRender.size;
            }
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Uses half the wall's full height, so a tall wall stays until its top edge leaves the
        // view.
        if (gamingCamera.transform.position.y - transform.position.y > gamingCamera.view_rect.height / 2 + ownerScene.sceneLoader.sceneRowData.wallSize.y * _height / 2)
        {
            DoDestroy();
        }
    }

    protected override void CalculatePosition()
    {
        base.CalculatePosition();
        Vector3 pos = new Vector3();
        // Unlike Block, x sits a whole block width in, on the line between this column and the
        // next; e.g. column 0 lands sideGap + blockSize.x from the view's left edge.
        pos.x= gamingCamera.view_rect.xMin+ ownerScene.sceneLoader.sceneRowData.sideGap + ownerScene.sceneLoader.sceneRowData.blockSize.x + column * ownerScene.sceneLoader.sceneRowData.blockSize.x;
        pos.y = ownerScene.sceneLoader.sceneRowData.blockSize.y / 2 + row * ownerScene.sceneLoader.sceneRowData.blockSize.y;
        pos.z = 0;
        this.transform.position = pos;
    }

}
