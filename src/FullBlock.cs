using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 表示一整行的方块 自己为头部
/// </summary>
public class FullBlock : Block
{
    public FullBlock(int row, int column,SnakeScene pass) : base( row,column, pass) {
    }
}
