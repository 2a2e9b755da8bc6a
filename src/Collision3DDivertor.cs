/*
 * Turns the 3D collision messages Unity sends to this component's GameObject into C# events, so
 * other code can react to that object's collisions by subscribing instead of adding its own
 * MonoBehaviour there.
 */
using UnityEngine;

public class Collision3DDivertor : MonoBehaviour
{
    public event System.Action<Collision> onCollision3DEnter;
    public event System.Action<Collision> onCollision3DStay;
    public event System.Action<Collision> onCollision3DExit;

    void OnCollisionEnter(Collision c)
    {
        // With no subscriber the message is ignored.
        if (onCollision3DEnter != null)
        {
            onCollision3DEnter(c);
        }
    }
    void OnCollisionStay(Collision c)
    {
        if (onCollision3DStay != null)
        {
            onCollision3DStay(c);
        }
    }
    void OnCollisionExit(Collision c)
    {
        if (onCollision3DExit != null)
        {
            onCollision3DExit(c);
        }
    }
}
