/*
 * A pickup that, when a ball's collider enters it, adds its length to the root's coin total, plays
 * its sound and destroys itself.
 */
using UnityEngine;

public class CoinProp : Prop
{
    public CoinProp(int row, int column,int length,int key, SnakeScene pass) : base(row, column, length,key,pass) { 
    }
    protected override void OnTriggerEnter2D(Collider2D c)
    {
        base.OnTriggerEnter2D(c);
        Ball ball = ownerScene.GetEntityByChildren<Ball>(c.transform);
        if (ball != null)
        {
            ball.AddCoin(this.length);
            WEntry.instance.GetManager<WAudioManager>().Play(this.rowData.audio);
            this.DoDestroy();
        }
    }
}
