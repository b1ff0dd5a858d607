// Stand-in for Unity's UI and event system (namespaces UnityEngine.UI and UnityEngine.EventSystems),
// written from the calls of src/ and example/: the host presses buttons and sends the pointer events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action calls;

            public void AddListener(Action call)
            {
                calls += call;
            }

            public void Invoke()
            {
                calls?.Invoke();
            }
        }
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
        /// <summary>
        /// This field starts false here, unlike Unity, where a new Image has raycastTarget set to
        /// true.
        /// </summary>
        public bool raycastTarget;
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerUp
    }

    // Each entry calls its method, by name, on the behaviours of the trigger's own object
    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class Entry
        {
            public EventTriggerType eventID;
            public string callback;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Send(EventTriggerType.PointerEnter);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Send(EventTriggerType.PointerExit);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Send(EventTriggerType.PointerUp);
        }

        private void Send(EventTriggerType id)
        {
            // Each matching entry calls its method by name on every MonoBehaviour of this object,
            // whereas Unity's EventTrigger invokes the listeners held in the entry's callback
            // event.
            foreach (var entry in triggers.Where(e => e.eventID == id))
            {
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    Engine.Call(behaviour, entry.callback);
                }
            }
        }
    }
}
