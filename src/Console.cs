/*
 * Keeps an on-screen debug log in static state shared by all callers: log and error append lines
 * to the text and echo them to the Unity console, and OnGUI draws the text full-screen while
 * display is set. Every static method is conditional on TEMPORAL_DEBUG, so calls to them are
 * compiled out unless that symbol is defined.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class Console : MonoBehaviour {

    /// <summary>
    /// Set by create, which reuses an object named DebugHelper or makes one.
    /// </summary>
    public static Console instance;
    public static string text = string.Empty;
    public static bool display = false;

    /// <summary>
    /// Reuses an existing "DebugHelper" object, clearing its text, instead of creating a new one.
    /// </summary>
    [Conditional("TEMPORAL_DEBUG")]
    public static void create()
    {
        if (instance == null)
        {
            GameObject go = GameObject.Find("DebugHelper");
            if (go != null)
            {
                instance = go.GetComponent<Console>();
                // Text is cleared only when an existing object is reused; a newly created one
                // keeps whatever text has built up.
                text = string.Empty;
            }
            else
            {
                go = new GameObject("DebugHelper");
                instance = go.AddComponent<Console>();
            }
        }
    }

    [Conditional("TEMPORAL_DEBUG")]
    public static void log(string pText)
    {
        // Each entry ends with a newline, so the label shows one entry per line.
        text += pText + "\n";
        Debug.Log(pText);
    }

    [Conditional("TEMPORAL_DEBUG")]
    public static void error(string pText)
    {
        text += pText + "\n";
        Debug.LogError(pText);
    }

    [Conditional("TEMPORAL_DEBUG")]
    public static void clear()
    {
        text = string.Empty;
    }

    [Conditional("TEMPORAL_DEBUG")]
    public static void toggle()
    {
        display = !display;
    }

    [Conditional("TEMPORAL_DEBUG")]
    public static void show()
    {
        display = true;
    }

    [Conditional("TEMPORAL_DEBUG")]
    public static void hide()
    {
        display = false;
    }

    [Conditional("TEMPORAL_DEBUG")]
    public void OnGUI()
    {
        // The label covers the whole screen starting at the top-left corner.
        if (display)
        {
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), text);
        }
    }
}
