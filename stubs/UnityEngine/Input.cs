// Stand-in for the Unity engine: touch and key input, fed by EngineHost.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static int touchCount => EngineHost.touches.Count;
        public static Touch GetTouch(int index) => EngineHost.touches[index];
        public static Touch[] touches => EngineHost.touches.ToArray();
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }
}
