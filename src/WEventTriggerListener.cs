using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Pointer events of one object as delegates that get the object.
/// </summary>
public class WEventTriggerListener : EventTrigger
{
    public Action<GameObject> onUp;

    /// <summary>
    /// The object's listener, added when it has none.
    /// </summary>
    public static WEventTriggerListener Get(GameObject go)
    {
        WEventTriggerListener listener = go.GetComponent<WEventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<WEventTriggerListener>();
        }
        return listener;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (onUp != null) onUp(gameObject);
    }
}
