// Stand-in for Unity's immediate-mode GUI: GUI, Event and EventType. Nothing is drawn; DrawTexture is recorded in Host.drawn.
namespace UnityEngine
{
    public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7 }

    public class Event
    {
        public static Event current;

        public EventType type;
        public KeyCode keyCode;

        public Event(EventType type, KeyCode keyCode) { this.type = type; this.keyCode = keyCode; }

        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;

        public static void DrawTexture(Rect position, Texture image)
        {
            if (Event.current != null && Event.current.type == EventType.Repaint)
                Host.drawn.Add(new System.Collections.Generic.KeyValuePair<Rect, Color>(position, color));
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// An empty body, so this stub drives no input modules or selection, unlike Unity's
    /// EventSystem, which does so each frame.
    /// </summary>
    public class EventSystem : MonoBehaviour { }
}
