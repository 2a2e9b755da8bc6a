/*
 * Block type with no behaviour beyond Block's.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScatteredBlock : Block
{
    public ScatteredBlock(int row, int column,SnakeScene pass) : base( row, column, pass) { 
    }
}
