// Stand-in for Unity's UnityEngine.Input: keys the host presses (held, down and up this frame) and the legacy buttons and axes table.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
        }

        internal static void BeginFrame(List<KeyValuePair<KeyCode, bool>> changes, List<Event> events)
        {
            down.Clear();
            up.Clear();
            foreach (KeyValuePair<KeyCode, bool> change in changes)
            {
                if (change.Value && held.Add(change.Key))
                {
                    down.Add(change.Key);
                    events.Add(new Event(EventType.KeyDown, change.Key));
                }
                else if (!change.Value && held.Remove(change.Key))
                {
                    up.Add(change.Key);
                    events.Add(new Event(EventType.KeyUp, change.Key));
                }
            }
        }

        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }

        public static bool GetButtonDown(string buttonName)
        {
            // For an unknown button name Unity throws ArgumentException with this message, and
            // GetAxis does the same for an unknown axis. This stub throws UnityException in both
            // places instead, so a handler that catches ArgumentException will not see it.
            if (!Host.buttons.TryGetValue(buttonName, out KeyCode[] keys))
                throw new UnityException("Input Button " + buttonName + " is not setup.");
            foreach (KeyCode k in keys) if (down.Contains(k)) return true;
            return false;
        }

        /// <summary>Unsmoothed: -1, 0 or 1 from the axis's keys.</summary>
        public static float GetAxis(string axisName)
        {
            if (!Host.axes.TryGetValue(axisName, out KeyCode[] keys))
                throw new UnityException("Input Axis " + axisName + " is not setup.");
            return (held.Contains(keys[1]) ? 1f : 0f) - (held.Contains(keys[0]) ? 1f : 0f);
        }
    }
}
