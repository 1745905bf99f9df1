// Stand-in for UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, drag handler
// interfaces): no pointer raycasting; StandIn.Host delivers clicks and drags by object name.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        static EventSystem()
        {
            StandIn.Host.Resetting += () => enabledSystems.Clear();
        }

        // The most recently enabled event system.
        public static EventSystem current
        {
            // Unity's EventSystem returns the first system in its list, the earliest enabled,
            // where this stub returns the last one.
            get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; }
        }

        GameObject selected;

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object, whereas Unity's version also sends deselect and select
            // events to the old and new selection.
            this.selected = selected;
        }

        void OnEnable()
        {
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
        }

        void OnDisable()
        {
            enabledSystems.Remove(this);
        }
    }

    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }

        public EventSystem currentEventSystem { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }
}
