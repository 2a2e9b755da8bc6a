/*
 * Base for grid obstacles: loads the obstacle sheet row for key and, when found, the model it
 * names; boxCollider2D gives the collider as a box, or null for any other shape.
 */
using UnityEngine;
using UnityEngine.UI;

public class Obstacle : SnakeEntity
{
    private ObstacleRowData _rowData;

    public ObstacleRowData rowData {
        get {
            return _rowData;
        }
    }

    public BoxCollider2D boxCollider2D
    {
        get
        {
            return collider2D as BoxCollider2D;
        }
    }
    public Obstacle(int row, int column, int key,SnakeScene pass) : base(row, column, pass){
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ObstacleSheetData>().GetRowData(key);
        if (_rowData != null) { 
            LoadGameObject(_rowData.resPath);
        }
    }
}
