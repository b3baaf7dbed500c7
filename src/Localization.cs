/*
 * Loads one language's text asset from Resources into a static table indexed by LineID, then
 * serves lines from it, optionally with one number spliced in. setLocale must run before either
 * getLine overload, since both read ms_lines directly, and calling it again replaces the whole
 * table.
 */
using UnityEngine;

public class Localization : MonoBehaviour
{
    private const int lineCount = (int)LineID.count;

    public static Language ms_language = Language.English;
    public static string[] ms_lines = null;

    public static void setLocale(Language language)
    {
        ms_language = language;

        // The asset name is the enum name in lower case, so Language.English loads "english".
        var file = Resources.Load(ms_language.ToString().ToLower(), typeof(TextAsset)) as TextAsset;

        ms_lines = new string[lineCount];

        string[] needles = new string[lineCount];
        for (int i = 0; i < lineCount; ++i)
        {
            needles[i] = ((LineID)i).ToString();
        }

        var lines = file.text.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);

        // The search below starts at this cursor, which only advances when an entry matches
        // exactly this ID. Keys in enum order therefore cost one comparison each, and a key naming
        // an ID below the cursor is never matched.
        int lineIDIndex = 0;
        for (int i = 0; i < lines.Length; ++i)
        {
            int eatLeft = 0;

            if (lines[i][0] == '\r' || lines[i][0] == '\n')
            {
                eatLeft++;
            }
            if (lines[i].Length > 1)
            {
                if (lines[i][1] == '\r' || lines[i][1] == '\n')
                {
                    eatLeft++;
                }
            }

            int equalsIndex = lines[i].IndexOf('=');
            if (equalsIndex == -1)
            {
                // The first piece without '=' ends parsing, so any later entries stay null.
                break;
            }

            // Example: "\r\nTitle=Play" gives eatLeft 2 and key "Title", and the value "Play" is
            // everything after the first '='.
            var needle = lines[i].Substring(eatLeft, equalsIndex - eatLeft);

            for (int j = lineIDIndex; j < needles.Length; ++j)
            {
                if (needles[j] == needle)
                {
                    ms_lines[j] = lines[i].Substring(equalsIndex + 1);
                    
                    if (j == lineIDIndex)
                    {
                        lineIDIndex++;
                    }

                    break;
                }
            }
        }
    }

    public static string getLine(LineID lineID)
    {
        var line = ms_lines[(int)lineID];
        return line;
    }

    /// <summary>
    /// Replaces the first {...} placeholder with value, so "Score {0} pts" with 12 gives "Score 12
    /// pts". Without any '{', the number is appended at the end.
    /// </summary>
    public static string getLine(LineID lineID, int value)
    {
        var line = ms_lines[(int)lineID];
        
        string filledLine = string.Empty;
        int i;
        for (i = 0; i < line.Length && line[i] != '{'; ++i)
        {
            filledLine += line[i];
        }

        filledLine += value.ToString();

        for (; i < line.Length && line[i] != '}'; ++i)
        {

        }
        i++;

        for (; i < line.Length; ++i)
        {
            filledLine += line[i];
        }

        return filledLine;
    }
}
