/*
 * A pickup that, when a ball's collider enters it, adds its length as new balls to the snake,
 * plays its sound and destroys itself.
 */
using UnityEngine;

public class GrowProp : Prop
{
    public GrowProp(int row, int column, int length, int key, SnakeScene pass) : base(row, column, length,key, pass) { 
    }

    protected override void OnTriggerEnter2D(Collider2D c)
    {
        base.OnTriggerEnter2D(c);
        Ball ball = ownerScene.GetEntityByChildren<Ball>(c.transform);
        if (ball != null)
        {
            ball.AddBall(this.length);
            WEntry.instance.GetManager<WAudioManager>().Play(this.rowData.audio);
            this.DoDestroy();
        }
    }
}
