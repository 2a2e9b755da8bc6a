/*
 * Turns the 2D trigger messages Unity sends to this component's GameObject into C# events carrying
 * the other Collider2D, so other code can subscribe instead of adding its own MonoBehaviour there.
 */
using UnityEngine;

public class Trigger2DDivertor : MonoBehaviour 
{
    public event System.Action<Collider2D> onTriggerEnter2D;
    public event System.Action<Collider2D> onTriggerStay2D;
    public event System.Action<Collider2D> onTriggerExit2D;

    void OnTriggerEnter2D(Collider2D c)
    {
        // With no subscriber the message is ignored.
        if (onTriggerEnter2D != null)
        {
            onTriggerEnter2D(c);
        }
    }
    void OnTriggerStay2D(Collider2D c)
    {
        if (onTriggerStay2D != null)
        {
            onTriggerStay2D(c);
        }
    }
    void OnTriggerExit2D(Collider2D c)
    {
        if (onTriggerExit2D != null)
        {
            onTriggerExit2D(c);
        }
    }
}
