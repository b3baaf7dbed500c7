using UnityEngine;

/// <summary>
/// Progress and settings, kept in PlayerPrefs so they survive a restart. Arrays are stored as one
/// comma-joined string each. setLevelCount must run before load, since it sizes the level arrays.
/// </summary>
public class PersistentData
{
    public int[] m_enemies = new int[Map.c_universeCount]; // Hero of each universe, -1 until drawn
    public bool[] m_unlockedLevels = new bool[0];
    public bool m_removeAdPurchased;

    public bool m_muted;
    public float m_musicVolume;
    public float m_sfxVolume;
    public float m_previousMusicVolume;                 // Volumes to restore when unmuting, 0 when none
    public float m_previousSfxVolume;
    public float m_aiSpeed;                             // Scales the AI's waits
    public int m_quality;                               // 0 low, 1 high, -1 before the first launch
    public Language m_language;                         // none until chosen
    public int m_selectedHero;                          // -1 until the tutorial is done

    public int m_multiCurrentLevel;                     // Matches played in the two-player series
    public int m_multiLevelCount;
    public int[] m_multiLevels = new int[0];            // Board index of each match
    public int m_multiPlayer1Hero;
    public int m_multiPlayer2Hero;
    public int m_multiPlayer1Score;
    public int m_multiPlayer2Score;
    public int m_multiStartingPlayer;

    public PersistentData()
    {
        clear();
    }

    /// <summary>
    /// A series never holds more matches than there are boards, so both arrays take the level count.
    /// </summary>
    public void setLevelCount(int levelCount)
    {
        m_unlockedLevels = new bool[levelCount];
        m_multiLevels = new int[levelCount];
    }

    /// <summary>
    /// Back to a new save: nothing unlocked, no hero, default settings. The array sizes are kept.
    /// </summary>
    public void clear()
    {
        for (int i = 0; i < m_enemies.Length; ++i)
        {
            m_enemies[i] = -1;
        }

        for (int i = 0; i < m_unlockedLevels.Length; ++i)
        {
            m_unlockedLevels[i] = false;
        }

        m_removeAdPurchased = false;
        m_muted = false;
        m_musicVolume = 1.0f;
        m_sfxVolume = 1.0f;
        m_previousMusicVolume = 0.0f;
        m_previousSfxVolume = 0.0f;
        m_aiSpeed = 1.0f;
        m_quality = -1;
        m_language = Language.none;
        m_selectedHero = -1;

        m_multiCurrentLevel = 0;
        m_multiLevelCount = 0;
        for (int i = 0; i < m_multiLevels.Length; ++i)
        {
            m_multiLevels[i] = 0;
        }
        m_multiPlayer1Hero = 0;
        m_multiPlayer2Hero = 0;
        m_multiPlayer1Score = 0;
        m_multiPlayer2Score = 0;
        m_multiStartingPlayer = 0;
    }

    /// <summary>
    /// Keys never saved leave their field as it is.
    /// </summary>
    public void load()
    {
        loadInts("enemies", m_enemies);
        loadBools("unlockedLevels", m_unlockedLevels);
        m_removeAdPurchased = loadBool("removeAdPurchased", m_removeAdPurchased);

        m_muted = loadBool("muted", m_muted);
        m_musicVolume = loadFloat("musicVolume", m_musicVolume);
        m_sfxVolume = loadFloat("sfxVolume", m_sfxVolume);
        m_previousMusicVolume = loadFloat("previousMusicVolume", m_previousMusicVolume);
        m_previousSfxVolume = loadFloat("previousSfxVolume", m_previousSfxVolume);
        m_aiSpeed = loadFloat("aiSpeed", m_aiSpeed);
        m_quality = loadInt("quality", m_quality);
        m_language = (Language)loadInt("language", (int)m_language);
        m_selectedHero = loadInt("selectedHero", m_selectedHero);

        m_multiCurrentLevel = loadInt("multiCurrentLevel", m_multiCurrentLevel);
        m_multiLevelCount = loadInt("multiLevelCount", m_multiLevelCount);
        loadInts("multiLevels", m_multiLevels);
        m_multiPlayer1Hero = loadInt("multiPlayer1Hero", m_multiPlayer1Hero);
        m_multiPlayer2Hero = loadInt("multiPlayer2Hero", m_multiPlayer2Hero);
        m_multiPlayer1Score = loadInt("multiPlayer1Score", m_multiPlayer1Score);
        m_multiPlayer2Score = loadInt("multiPlayer2Score", m_multiPlayer2Score);
        m_multiStartingPlayer = loadInt("multiStartingPlayer", m_multiStartingPlayer);
    }

    public void save()
    {
        PlayerPrefs.SetString("enemies", string.Join(",", m_enemies));
        PlayerPrefs.SetString("unlockedLevels", joinBools(m_unlockedLevels));
        PlayerPrefs.SetInt("removeAdPurchased", m_removeAdPurchased ? 1 : 0);

        PlayerPrefs.SetInt("muted", m_muted ? 1 : 0);
        PlayerPrefs.SetFloat("musicVolume", m_musicVolume);
        PlayerPrefs.SetFloat("sfxVolume", m_sfxVolume);
        PlayerPrefs.SetFloat("previousMusicVolume", m_previousMusicVolume);
        PlayerPrefs.SetFloat("previousSfxVolume", m_previousSfxVolume);
        PlayerPrefs.SetFloat("aiSpeed", m_aiSpeed);
        PlayerPrefs.SetInt("quality", m_quality);
        PlayerPrefs.SetInt("language", (int)m_language);
        PlayerPrefs.SetInt("selectedHero", m_selectedHero);

        PlayerPrefs.SetInt("multiCurrentLevel", m_multiCurrentLevel);
        PlayerPrefs.SetInt("multiLevelCount", m_multiLevelCount);
        PlayerPrefs.SetString("multiLevels", string.Join(",", m_multiLevels));
        PlayerPrefs.SetInt("multiPlayer1Hero", m_multiPlayer1Hero);
        PlayerPrefs.SetInt("multiPlayer2Hero", m_multiPlayer2Hero);
        PlayerPrefs.SetInt("multiPlayer1Score", m_multiPlayer1Score);
        PlayerPrefs.SetInt("multiPlayer2Score", m_multiPlayer2Score);
        PlayerPrefs.SetInt("multiStartingPlayer", m_multiStartingPlayer);

        PlayerPrefs.Save();
    }

    private static int loadInt(string key, int value)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : value;
    }

    private static float loadFloat(string key, float value)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : value;
    }

    private static bool loadBool(string key, bool value)
    {
        return loadInt(key, value ? 1 : 0) != 0;
    }

    /// <summary>
    /// Fills as many entries as both the array and the saved list hold, so a save made with
    /// another level count still loads.
    /// </summary>
    private static void loadInts(string key, int[] values)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] items = PlayerPrefs.GetString(key).Split(',');
            for (int i = 0; i < values.Length && i < items.Length; ++i)
            {
                int value;
                if (int.TryParse(items[i], out value))
                {
                    values[i] = value;
                }
            }
        }
    }

    private static void loadBools(string key, bool[] values)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string items = PlayerPrefs.GetString(key);
            for (int i = 0; i < values.Length && i < items.Length; ++i)
            {
                values[i] = items[i] == '1';
            }
        }
    }

    private static string joinBools(bool[] values)
    {
        char[] items = new char[values.Length];
        for (int i = 0; i < values.Length; ++i)
        {
            items[i] = values[i] ? '1' : '0';
        }
        return new string(items);
    }
}
