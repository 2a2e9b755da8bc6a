// Part of the engine stand-in: Canvas and the UI components (Text, Image, Button, Slider, CanvasScaler) and UnityEvent.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Listeners added at run time; they are not serialized, so a copy starts empty.</summary>
    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public float dynamicPixelsPerUnit = 1f;
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>Clicks on a pointer click while interactable, active and enabled.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Ignores the event data, so any pointer button clicks; Unity's Button reacts to the
            // left button only.
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public RectTransform fillRect;
        public float minValue = 0f;
        public float maxValue = 1f;
        [SerializeField] float m_Value;
        /// <summary>
        /// Only clamps; Unity's Slider also updates its fill and raises onValueChanged when the
        /// value changes.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
    }
}
