/*
 * Turns the 3D trigger messages Unity sends to this component's GameObject into C# events carrying
 * the other Collider, so subscribers can react without their own MonoBehaviour there.
 */
using UnityEngine;

public class Trigger3DDivertor : MonoBehaviour 
{
    public event System.Action<Collider> onTrigger3DEnter;
    public event System.Action<Collider> onTrigger3DStay;
    public event System.Action<Collider> onTrigger3DExit;

    void OnTriggerEnter(Collider c)
    {
        // With no subscriber the message is ignored.
        if (onTrigger3DEnter != null)
        {
            onTrigger3DEnter(c);
        }
    }
    void OnTriggerStay(Collider c)
    {
        if (onTrigger3DStay != null)
        {
            onTrigger3DStay(c);
        }
    }
    void OnTriggerExit(Collider c)
    {
        if (onTrigger3DExit != null)
        {
            onTrigger3DExit(c);
        }
    }
}
