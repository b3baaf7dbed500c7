using UnityEngine;

/// <summary>
/// The game's only reader of UnityEngine.Input: touches and key presses.
/// </summary>
public static class InputManager
{
    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;    // Screen pixels, origin at the bottom left
    }

    public static int getTouchCount()
    {
        return Input.touchCount;
    }

    /// <summary>
    /// True only on the frame the finger went down.
    /// </summary>
    public static bool isNewTouch(int index)
    {
        return index < Input.touchCount && Input.GetTouch(index).phase == TouchPhase.Began;
    }

    public static Touch getTouch(int index)
    {
        UnityEngine.Touch unityTouch = Input.GetTouch(index);

        Touch touch;
        touch.phase = unityTouch.phase;
        touch.position = unityTouch.position;
        return touch;
    }

    /// <summary>
    /// The first touch's position, or zero when no finger is down.
    /// </summary>
    public static Vector2 getTouchPosition()
    {
        Vector2 position = Vector2.zero;

        if (Input.touchCount > 0)
        {
            position = Input.GetTouch(0).position;
        }

        return position;
    }

    public static bool isJustPressed(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }
}
