// Part of the engine stand-in: EventSystem, pointer events and handler interfaces, EventTrigger.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    /// <summary>The current event system; the host sends pointer events through it.</summary>
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;
        GameObject _over;
        public static EventSystem current { get { return s_Current; } set { s_Current = value; } }

        void Awake() { if (s_Current == null) s_Current = this; }

        /// <summary>True while a pointer is down on a UI object.</summary>
        public bool IsPointerOverGameObject() { return _over != null; }

        /// <summary>Pointer down, up and click on the object's handlers (the host's tap).</summary>
        public void Tap(GameObject target)
        {
            var data = new PointerEventData { position = Input.mousePosition };
            _over = target;
            foreach (var h in target.GetComponents<IPointerDownHandler>()) Send(h, () => h.OnPointerDown(data));
            foreach (var h in target.GetComponents<IPointerUpHandler>()) Send(h, () => h.OnPointerUp(data));
            _over = null;
            if (!target.activeInHierarchy) return;
            foreach (var h in target.GetComponents<IPointerClickHandler>()) Send(h, () => h.OnPointerClick(data));
        }
        /// <summary>A handler runs when its behaviour is active and enabled; its exception is logged.</summary>
        static void Send(object h, System.Action call)
        {
            var b = h as Behaviour;
            if (b != null && !b.isActiveAndEnabled) return;
            try { call(); } catch (System.Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>Receives every pointer event; subclasses override the ones they need.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
