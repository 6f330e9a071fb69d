// Stand-in for the Unity engine: rect transforms, UI components, UnityEvents, the event system
// and IMGUI events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Size is always sizeDelta here, whatever the anchors, while Unity's rect also depends on
        /// how far the anchors are spread; the defaults give (-50, -50, 100, 100).
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8
    }

    /// <summary>IMGUI events: each frame OnGUI gets the queued mouse events, then a Repaint.</summary>
    public class Event
    {
        static readonly Queue<(EventType, Vector3)> queued = new Queue<(EventType, Vector3)>();

        public static Event current { get; private set; }
        public EventType type { get; private set; }
        public Vector2 mousePosition { get; private set; }

        /// <summary>Stand-in only: a mouse event for the next frame's OnGUI, at this screen position.</summary>
        public static void Queue(EventType type, Vector3 position)
        {
            queued.Enqueue((type, position));
        }

        internal static void Dispatch()
        {
            while (queued.Count > 0)
            {
                var (type, position) = queued.Dequeue();
                Input.mousePosition = position;
                Send(new Event { type = type, mousePosition = new Vector2(position.x, Screen.height - position.y) });
            }
            // Unity also sends a Layout event before the events of each OnGUI pass; this stub
            // sends none, only the queued mouse events and then one Repaint per dispatch.
            Send(new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) });
            current = null;
        }

        static void Send(Event e)
        {
            current = e;
            Scene.Broadcast("OnGUI", b => b.started && b.enabledSelf && b.gameObject.activeInHierarchy);
        }

        internal static void Reset() => queued.Clear();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>Stand-in only: whether the pointer is over a UI object; no pointer here, so false until set.</summary>
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject() => pointerOverGameObject;

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted, Elastic, Clamped
        }

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        Vector3? lastContentPosition;

        public RectTransform content;
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 normalizedPosition { get; set; }
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        void LateUpdate()
        {
            if (content is null)
            {
                return;
            }
            Vector3 now = content.localPosition;
            if (lastContentPosition.HasValue && lastContentPosition.Value != now)
            {
                // Passes normalizedPosition as it was last set, which this stub never derives from
                // the content position, unlike Unity, which computes it from the content and
                // viewport bounds.
                onValueChanged.Invoke(normalizedPosition);
            }
            lastContentPosition = content.localPosition;
        }
    }
}
