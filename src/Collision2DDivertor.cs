/*
 * Turns the 2D collision messages Unity sends to this component's GameObject into C# events, so
 * other code can react to that object's collisions by subscribing instead of adding its own
 * MonoBehaviour there.
 */
using UnityEngine;

public class Collision2DDivertor : MonoBehaviour
{
    public event System.Action<Collision2D> onCollisionEnter2D;
    public event System.Action<Collision2D> onCollisionStay2D;
    public event System.Action<Collision2D> onCollisionExit2D;

    void OnCollisionEnter2D(Collision2D c)
    {
        // With no subscriber the message is ignored.
        if (onCollisionEnter2D != null)
        {
            onCollisionEnter2D(c);
        }
    }
    void OnCollisionStay2D(Collision2D c)
    {
        if (onCollisionStay2D != null)
        {
            onCollisionStay2D(c);
        }
    }
    void OnCollisionExit2D(Collision2D c)
    {
        if (onCollisionExit2D != null)
        {
            onCollisionExit2D(c);
        }
    }
}
