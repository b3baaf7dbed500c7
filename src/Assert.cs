using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Class used to verify if a certain assumption we made in our code
/// is correct.
/// </summary>
public class Assert
{
    /// <summary>
    /// The Conditional attribute removes calls and their argument evaluation outside the editor. A
    /// false expression pauses the editor.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void isTrue(bool expression)
    {
        if (!expression)
        {
            Debug.Break();
        }
    }

    [Conditional("UNITY_EDITOR")]
    public static void isTrue(bool expression, string message)
    {
        if (!expression)
        {
            Debug.Break();
        }
    }

    /// <summary>
    /// This method verifies if the flow of our code is correct.
    /// There are some situations were the compiler (or a huge switch/case) needs a default
    /// case, but the programmer knows that the default branch will not be used by the program
    /// for a certain state/variable (very common for enums).
    /// For this cases, we use this method to verify the flow, so that we will know if we're
    /// mislead.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void invalidCodePath()
    {
        Debug.Break();
    }
}
