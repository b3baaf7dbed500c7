// The start: does the Unity player's part. Builds the scene, runs frames and takes one command a
// line from standard input (press, tap, drag, slide, key, wait, look); end of input quits.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        // Making the invariant culture the default means float.Parse and Convert.ChangeType read
        // the dot as the decimal point in the commands.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Scene.build();
        // Two frames run before the first command is read, so the first look already shows the
        // scene after its first updates.
        Commands.frames(2);
        string line;
        // The loop stops at end of input, or once EngineHost.quitRequested is set; the flag is
        // checked before each read.
        while (!EngineHost.quitRequested && (line = System.Console.ReadLine()) != null)
        {
            try
            {
                System.Console.Write(Commands.run(line));
            }
            catch (Exception e)
            {
                // press calls through MethodInfo.Invoke, which wraps a thrown exception, so the
                // inner exception is printed when there is one. An error does not end the loop.
                System.Console.WriteLine("error: " + (e.InnerException ?? e));
            }
        }
        return 0;
    }
}

public static class Commands
{
    public static void frames(int count)
    {
        for (int i = 0; i < count; ++i) EngineHost.RunFrame();
    }

    /// <summary>
    /// Runs one command line and returns what it prints.
    /// </summary>
    public static string run(string line)
    {
        // Words are split on spaces with empty entries dropped. A command with too few words
        // throws an index error, which Main prints.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are treated as comments and print nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        switch (words[0])
        {
            case "press":
                // The optional third word becomes the single argument of the called method.
                press(words[1], words.Length > 2 ? words[2] : null);
                frames(1);
                return "";
            case "tap":
                // "tap tile X Y" and "tap level N" project world positions to the screen through
                // the game camera; level numbers are 1-based. Any other first word is read as raw
                // screen coordinates X Y.
                if (words[1] == "tile") tapWorld(ApplicationManager.get().getBoard().getTilePosition(int.Parse(words[2]), int.Parse(words[3])));
                else if (words[1] == "level") tapWorld(Scene.map.getButton(int.Parse(words[2]) - 1).transform.position);
                else if (words[1] == "bubble") tapWorld(bubble(words[2]).m_button.position);
                else tap(new Vector2(float.Parse(words[1]), float.Parse(words[2])));
                return "";
            case "drag":
                drag(new Vector2(float.Parse(words[1]), float.Parse(words[2])), new Vector2(float.Parse(words[3]), float.Parse(words[4])));
                return "";
            case "slide":
                var app = ApplicationManager.get();
                (words[1] == "music" ? app.m_musicVolumeSlider : app.m_sfxVolumeSlider).value = float.Parse(words[2]);
                frames(1);
                return "";
            case "key":
                // The command always presses Escape; any further words are ignored.
                EngineHost.PressKey(KeyCode.Escape);
                frames(1);
                return "";
            case "wait":
                // Seconds are converted to frames at 30 per second, rounded. "wait 0.5" runs 15
                // frames, while "wait 0.01" rounds 0.3 to 0 and runs none.
                frames((int)Math.Round(float.Parse(words[1]) * 30));
                return "";
            case "look":
                return Look.screen();
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }

    static HelpBubble bubble(string name)
    {
        // Appends "_bubble" to match the names given in Scene.buildMap. First throws when no
        // bubble has that name.
        return Scene.map.m_heroBubble.Concat(Scene.map.m_tipBubble).First(b => b.name == name + "_bubble");
    }

    /// <summary>
    /// Calls the public method a scene button calls: ApplicationManager's first, else Component.NAME.
    /// </summary>
    static void press(string name, string argument)
    {
        // The method is looked up on ApplicationManager unless the name has the form Type.Method.
        // In that case the first component in the scene, inactive ones included, whose short type
        // name matches becomes the target. A dot at index 0 is not split.
        object target = ApplicationManager.get();
        int dot = name.IndexOf('.');
        if (dot > 0)
        {
            string typeName = name.Substring(0, dot);
            name = name.Substring(dot + 1);
            target = Scene.root.GetComponentsInChildren<MonoBehaviour>(true).First(c => c.GetType().Name == typeName);
        }
        // A button that is not interactable, or not shown, does not call its method.
        var app = ApplicationManager.get();
        // Only these five method names are tied to a button. Every other name is never blocked by
        // this check.
        Button button = name switch {
            "TutorialUI_continueButtonClick" => app.m_continueTutorial, "GameUI_skillButtonClick" => app.m_skillButton,
            "GameUI_nextLevelButtonClick" => app.m_nextLevel, "MultiUI_resultNextButtonClick" => app.m_multiNextLevel,
            "IAP_close" => app.m_IAPCloseButton, _ => null };
        if (button != null && (!button.interactable || !button.gameObject.activeInHierarchy)) return;
        // The Remove-ads offer stands on the main menu, the pause window and the result window.
        if (name == "IAP_show")
        {
            var translation = Scene.root.GetComponentsInChildren<MenuTranslation>(true)[0];
            // IAP_show goes ahead only while at least one of the three offers is active in the
            // hierarchy.
            if (!new Component[] { app.m_IAPShowButton, translation.PauseMenu_iap, translation.ResultMenu_iap }.Any(offer => offer.gameObject.activeInHierarchy)) return;
        }
        int count = argument == null ? 0 : 1;
        // Picks the first public method with that name whose required parameter count is at most
        // the argument count, and whose total parameter count is at least that. With one argument,
        // (int a, bool b = false) matches, but (int a, int b) does not.
        var method = target.GetType().GetMethods().First(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= count && m.GetParameters().Length >= count);
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; ++i)
        {
            // The argument is converted to the first parameter's type in the invariant culture.
            // Every remaining parameter gets its declared default.
            values[i] = i < count ? Convert.ChangeType(argument, parameters[i].ParameterType, CultureInfo.InvariantCulture) : parameters[i].DefaultValue;
        }
        method.Invoke(target, values);
    }

    static void tapWorld(Vector3 position)
    {
        var screen = ApplicationManager.get().getCamera().WorldToScreenPoint(position);
        tap(new Vector2(screen.x, screen.y));
    }

    /// <summary>
    /// Replaces the touch list with a single touch for finger 0, then runs one frame so the game
    /// reads it.
    /// </summary>
    static void touch(Vector2 position, TouchPhase phase)
    {
        EngineHost.touches.Clear();
        EngineHost.touches.Add(new Touch { fingerId = 0, position = position, phase = phase });
        frames(1);
    }

    /// <summary>
    /// Three frames in all: one with Began, one with Ended, and a last one with no touch at all.
    /// </summary>
    static void tap(Vector2 position)
    {
        touch(position, TouchPhase.Began);
        touch(position, TouchPhase.Ended);
        EngineHost.touches.Clear();
        frames(1);
    }

    static void drag(Vector2 from, Vector2 to)
    {
        touch(from, TouchPhase.Began);
        // Six Moved steps at 1/6 through 6/6 of the way, so the last one is already at `to`. From
        // (0,0) to (60,0) the steps land at x = 10, 20 and so on up to 60. The whole drag takes
        // nine frames.
        for (int i = 1; i <= 6; ++i) touch(from + (to - from) * (i / 6f), TouchPhase.Moved);
        touch(to, TouchPhase.Ended);
        EngineHost.touches.Clear();
        frames(1);
    }
}
