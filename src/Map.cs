/*
 * Builds and drives the level map. initialize picks three of the four Universe entries using the
 * player's enemy order, lays them out left to right, scales the content to the screen height, and
 * joins each pair of neighbours with connector sprites and a portal. It also positions the help
 * bubbles and moves the camera slide to a level. After that, update refreshes the button and
 * bubble states from the unlocked-level flags. Unity's Update moves the camera and turns a short
 * tap near an unlocked button into a level selection. A global level index is split into a
 * universe slot and a level within it, and that slot is mapped through the enemy order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
    /// <summary>
    /// enemy is the universe slot (0 to 2) and level is the position within that universe (0 to
    /// 14).
    /// </summary>
    public struct LevelIndex
    {
        public int enemy;
        public int level;
    }

    /// <summary>
    /// Three universes of 15 levels each give 45 global level indices.
    /// </summary>
    public const int c_universeCount = 3;
    public const int c_levelCountPerUniverse = 15;

    public CameraSlide m_cs = null;

    public Transform m_content = null;
    /// <summary>
    /// Four universes exist, but initialize only shows the three named by m_datas.m_enemies.
    /// </summary>
    public Universe[] m_universes = new Universe[4];
    public float m_skyHeight = 0.0f;
    public float m_landHeight = 0.0f;
    public float m_undergroundHeight = 0.0f;

    public GameObject m_levelButtonPrefab = null;
    public GameObject m_linkPrefab = null;
    public GameObject m_wayPointPrefab = null;

    public HelpBubble[] m_heroBubble = null;
    public HelpBubble[] m_tipBubble = null;

    public Sprite[] m_corner_1 = null;
    public Sprite[] m_corner_2 = null;
    public Sprite[] m_corner_3 = null;
    public GameObject[] m_transitions = null;
    public Sprite[] m_transitionsSprites = null;
    public SpriteRenderer[] m_transitionsRenderer = null;

    /// <summary>
    /// Stored in map metres, with the camera's x offset added, when a touch begins.
    /// </summary>
    public Vector2 m_touchStartPosition = Vector2.zero;

    /// <summary>
    /// Sum of the three shown universes' widths, recomputed by initialize.
    /// </summary>
    [HideInInspector]
    public float m_width;

    [HideInInspector]
    public float m_height;

    [HideInInspector]
    public float m_yOffset;

    /// <summary>
    /// Set by initialize; every other method that reads it assumes initialize has already run.
    /// </summary>
    private ApplicationManager m_app = null;

    /// <summary>
    /// Pass -1 to centre the camera on the last unlocked level, or pass a global level index to
    /// centre on that level.
    /// </summary>
    public void initialize(int levelIndex = -1)
    {
        m_app = ApplicationManager.get();

        float height = ApplicationManager.ms_heightInMeters;
        float width = ApplicationManager.ms_widthInMeters;
        Vector2 viewport = new Vector2(width, height);

        // Hide all universes; only the required ones are enabled below.
        m_universes[0].m_gameObject.SetActive(false);
        m_universes[1].m_gameObject.SetActive(false);
        m_universes[2].m_gameObject.SetActive(false);
        m_universes[3].m_gameObject.SetActive(false);

        // Each of the three enemy entries chooses which of the four universes fills that slot in
        // the row.
        Universe u0 = m_universes[m_app.m_datas.m_enemies[0]];
        Universe u1 = m_universes[m_app.m_datas.m_enemies[1]];
        Universe u2 = m_universes[m_app.m_datas.m_enemies[2]];

        // Calculate the width and height the universes require.
        m_width = u0.m_width + u1.m_width + u2.m_width;

        // Reference height / screen height at last screenshot was taken.
        float scale = height / m_height;
        // Example: a screen height of 10 and an m_height of 20 give a scale of 0.5 and an
        // inverseScale of 2. inverseScale undoes the content scaling for the connector lengths.
        float inverseScale = m_height / height;

        m_content.localScale = new Vector3(scale, scale, 1.0f);

        // Calculate the base position of each universe, adding a "margin".
        float base0Pos = -m_width * 0.5f + u0.m_width * 0.5f - u0.m_offset;
        // Each centre sits half its own width past the widths before it, starting at -m_width/2,
        // so the row is centred on zero. With widths 10, 12 and 8 the centres are -10, 1 and 11
        // before their offsets are subtracted.
        float base1Pos = -m_width * 0.5f + u0.m_width + u1.m_width * 0.5f - u1.m_offset;
        float base2Pos = -m_width * 0.5f + u0.m_width + u1.m_width + u2.m_width * 0.5f - u2.m_offset;

        // Arrange the universes.
        u0.m_gameObject.transform.localPosition = new Vector3(base0Pos, m_yOffset);
        u1.m_gameObject.transform.localPosition = new Vector3(base1Pos, m_yOffset);
        u2.m_gameObject.transform.localPosition = new Vector3(base2Pos, m_yOffset);

        // Enable the required universes.
        u0.m_gameObject.SetActive(true);
        u1.m_gameObject.SetActive(true);
        u2.m_gameObject.SetActive(true);

        // Remove the default link connections (all are created in the editor to easily modify the base map image until we find a set of correct art assets).
        removeUniverseLink(m_universes[0], "link_universe_1", "link_universe_from_1");
        removeUniverseLink(m_universes[1], "link_universe_1", "link_universe_from_1");
        removeUniverseLink(m_universes[2], "link_universe_1", "link_universe_from_1");
        removeUniverseLink(m_universes[3], "link_universe_1", "link_universe_from_1");
        // The links added below use these same names, so calling initialize again first removes
        // the links from the previous call.
        removeUniverseLink(m_universes[0], "link_universe_2", "link_universe_from_2");
        removeUniverseLink(m_universes[1], "link_universe_2", "link_universe_from_2");
        removeUniverseLink(m_universes[2], "link_universe_2", "link_universe_from_2");
        removeUniverseLink(m_universes[3], "link_universe_2", "link_universe_from_2");

        // Add universe transitions.
        // Between U0 & U1.
        float r = 0.35f;
        // With r = 0.35, s is 1.4 times inverseScale.
        float s = r * 4.0f * inverseScale;
        // Two connectors are added to u0: the first uses the sprite for the first enemy slot and
        // the second uses the sprite for the second.
        GameObject link = Instantiate<GameObject>(m_linkPrefab);
        link.name = "link_universe_1";
        link.transform.parent = u0.m_gameObject.transform;
        link.GetComponent<SpriteRenderer>().sprite = m_corner_1[m_app.m_datas.m_enemies[0]];
        u0.m_links.Add(link);

        link = Instantiate<GameObject>(m_linkPrefab);
        link.name = "link_universe_from_1";
        link.transform.parent = u0.m_gameObject.transform;
        link.GetComponent<SpriteRenderer>().sprite = m_corner_1[m_app.m_datas.m_enemies[1]];
        u0.m_links.Add(link);

        // The connectors span from the last waypoint of u0 to the first waypoint of u1.
        Vector3 a = u0.m_wayPoints[u0.m_wayPoints.Count - 1].transform.position;
        Vector3 b = u1.m_wayPoints[0].transform.position;
        Vector3 dir = b - a;
        // The direction is kept flat so the length and rotation depend only on x and y.
        dir.z = 0.0f;
        // The first connector is centred 17.5% of the way along the gap and keeps the depth of the
        // starting waypoint.
        Vector3 l = a + dir * r * 0.5f;
        l.z = a.z;
        u0.m_links[u0.m_links.Count - 2].transform.position = l;
        // The length is scaled by the gap length times s; the y scale stays 1.
        u0.m_links[u0.m_links.Count - 2].transform.localScale = new Vector3(dir.magnitude * s, 1.0f);
        // The up vector is perpendicular to dir in the XY plane, which turns the sprite to lie
        // along the gap.
        u0.m_links[u0.m_links.Count - 2].transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.Cross(Vector3.forward, dir).normalized);

        // The second connector is centred 82.5% of the way along the gap and takes the depth of
        // the target waypoint.
        l = a + dir * (1.0f - r * 0.5f);
        l.z = b.z;
        u0.m_links[u0.m_links.Count - 1].transform.position = l;
        u0.m_links[u0.m_links.Count - 1].transform.localScale = new Vector3(dir.magnitude * s, 1.0f);
        u0.m_links[u0.m_links.Count - 1].transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.Cross(Vector3.forward, dir).normalized);

        // Positioning of the first portal.
        int base1 = m_app.m_datas.m_enemies[0] * 3;
        // The portal sits at the middle of the gap, at a fixed depth of -3.5.
        l = a + dir * 0.5f;
        l.z = -3.5f;
        m_transitions[0].transform.position = l;
        m_transitions[0].SetActive(true);

        // Each enemy owns three consecutive transition sprites starting at enemy*3. Renderers 0 to
        // 6 belong to the first portal and 7 to 13 to the second.
        m_transitionsRenderer[0].sprite = m_transitionsSprites[base1];
        m_transitionsRenderer[1].sprite = m_transitionsSprites[base1];
        m_transitionsRenderer[2].sprite = m_transitionsSprites[base1];
        m_transitionsRenderer[3].sprite = m_transitionsSprites[base1];
        m_transitionsRenderer[4].sprite = m_transitionsSprites[base1 + 1];
        m_transitionsRenderer[5].sprite = m_transitionsSprites[base1 + 2];
        m_transitionsRenderer[6].sprite = m_transitionsSprites[base1 + 2];

        // U1 & U2.
        link = Instantiate<GameObject>(m_linkPrefab);
        // Same construction as above, for the gap between u1 and u2, parented to u1.
        link.name = "link_universe_2";
        link.transform.parent = u1.m_gameObject.transform;
        link.GetComponent<SpriteRenderer>().sprite = m_corner_1[m_app.m_datas.m_enemies[1]];
        u1.m_links.Add(link);

        link = Instantiate<GameObject>(m_linkPrefab);
        link.name = "link_universe_from_2";
        link.transform.parent = u1.m_gameObject.transform;
        link.GetComponent<SpriteRenderer>().sprite = m_corner_1[m_app.m_datas.m_enemies[2]];
        u1.m_links.Add(link);

        // The gap runs from the last waypoint of u1 to the first waypoint of u2.
        Vector3 c = u1.m_wayPoints[u1.m_wayPoints.Count - 1].transform.position;
        Vector3 d = u2.m_wayPoints[0].transform.position;
        Vector3 dir2 = d - c;
        dir2.z = 0.0f;
        Vector3 l2 = c + dir2 * r * 0.5f;
        l2.z = c.z;
        u1.m_links[u1.m_links.Count - 2].transform.position = l2;
        u1.m_links[u1.m_links.Count - 2].transform.localScale = new Vector3(dir2.magnitude * s, 1.0f);
        u1.m_links[u1.m_links.Count - 2].transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.Cross(Vector3.forward, dir2).normalized);

        l2 = c + dir2 * (1.0f - r * 0.5f);
        l2.z = d.z;
        u1.m_links[u1.m_links.Count - 1].transform.position = l2;
        u1.m_links[u1.m_links.Count - 1].transform.localScale = new Vector3(dir2.magnitude * s, 1.0f);
        u1.m_links[u1.m_links.Count - 1].transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.Cross(Vector3.forward, dir2).normalized);

        // Positioning of the second portal.
        int base2 = m_app.m_datas.m_enemies[1] * 3;
        l2 = c + dir2 * 0.5f;
        l2.z = -3.5f;
        m_transitions[1].transform.position = l2;
        m_transitions[1].SetActive(true);

        // Same sprite layout as the first portal, based on the second enemy slot.
        m_transitionsRenderer[7].sprite = m_transitionsSprites[base2];
        m_transitionsRenderer[8].sprite = m_transitionsSprites[base2];
        m_transitionsRenderer[9].sprite = m_transitionsSprites[base2];
        m_transitionsRenderer[10].sprite = m_transitionsSprites[base2];
        m_transitionsRenderer[11].sprite = m_transitionsSprites[base2 + 1];
        m_transitionsRenderer[12].sprite = m_transitionsSprites[base2 + 2];
        m_transitionsRenderer[13].sprite = m_transitionsSprites[base2 + 2];

        // The camera slide receives the viewport width and the content width after scaling.
        m_cs.initialize(viewport.x, m_width * scale);

        // Position the bubbles.
        int levelCount = getLevelCount();
        // The selected hero's bubble is placed on global level 0.
        m_heroBubble[m_app.m_datas.m_selectedHero].initialize(getButton(0));
        for (int i = 0; i < levelCount; i++)
        {
            // m_boardInfos is indexed by global level, matching getButton.
            BoardInfo boardInfo = m_app.m_boardInfos[i];
            if (boardInfo.startEnemy != Enemy.none)
            {
                // Find next board with startEnemy != Enemy.none.
                int index = i + 1;
                // Scans forward to the next board that has a start enemy, then steps back one so
                // the bubble lands on the last level before it. Example: if board 15 starts an
                // enemy and the next such board is 30, the bubble goes on 29; with none after it,
                // the bubble goes on 44.
                while ((index < levelCount) && (m_app.m_boardInfos[index].startEnemy == Enemy.none))
                {
                    index++;
                }
                index--;

                // Get the type of the startEnemy.
                int enemyType = m_app.m_datas.m_enemies[(int)boardInfo.startEnemy - 1];
                // startEnemy minus one selects the enemy slot, and the enemy value at that slot
                // selects the bubble.
                m_heroBubble[enemyType].initialize(getButton(index));
            }

            if (boardInfo.boardTip != BoardTip.none)
            {
                // Tip values from fixing onward must map in order onto m_tipBubble.
                int tipIndex = boardInfo.boardTip - BoardTip.fixing;
                // Tip bubbles are placed on the board that carries the tip.
                m_tipBubble[tipIndex].initialize(getButton(i));
            }
        }

        // -1 is the only value that means "last unlocked"; any other value goes to showLevel,
        // which ignores it if out of range.
        if (levelIndex == -1)
        {
            showLastUnlockedLevel();
        }
        else
        {
            showLevel(levelIndex);
        }

        // With 45 flags this gives 15, the first level of the second universe; doubled it gives
        // 30, the first level of the third.
        int universeTransitionIndex = m_app.m_datas.m_unlockedLevels.Length / c_universeCount;

        // A portal plays its unlocked animation only if the first level beyond it is unlocked and
        // the portal is active.
        if (m_app.m_datas.m_unlockedLevels[universeTransitionIndex] && m_transitions[0].activeInHierarchy)
        {
            m_transitions[0].GetComponent<Animator>().Play("unlocked");
        }

        if (m_app.m_datas.m_unlockedLevels[universeTransitionIndex * 2] && m_transitions[1].activeInHierarchy)
        {
            m_transitions[1].GetComponent<Animator>().Play("unlocked");
        }
    }

    /// <summary>
    /// Checks only the last two entries of the list, and each is removed only if its name matches,
    /// so the list must hold at least two entries.
    /// </summary>
    private void removeUniverseLink(Universe universe, string name_1, string name_2)
    {
        GameObject go = universe.m_links[universe.m_links.Count - 2];
        if (go.name == name_1)
        {
            universe.m_links.RemoveAt(universe.m_links.Count - 2);
            Destroy(go);
        }

        // If the removal above took place, the last index now points at the entry that used to be
        // last.
        go = universe.m_links[universe.m_links.Count - 1];
        if (go.name == name_2)
        {
            universe.m_links.RemoveAt(universe.m_links.Count - 1);
            Destroy(go);
        }
    }

    /// <summary>
    /// Searches down from the highest flag; index 0 is shown even when it is locked.
    /// </summary>
    public void showLastUnlockedLevel()
    {
        bool[] unlockedLevels = m_app.m_datas.m_unlockedLevels;
        int index = unlockedLevels.Length - 1;
        while ((index > 0) && !unlockedLevels[index])
        {
            index--;
        }

        showLevel(index);
    }

    /// <summary>
    /// An out-of-range index does nothing; an in-range locked index falls back to the nearest
    /// unlocked level below it.
    /// </summary>
    public void showLevel(int levelIndex)
    {
        if ((levelIndex >= 0) && (levelIndex < getLevelCount()))
        {
            // find the last unlocked index.
            while ((levelIndex > 0) && !m_app.m_datas.m_unlockedLevels[levelIndex])
            {
                levelIndex--;
            }

            // The camera jumps to the button's world x.
            GameObject go = getButton(levelIndex);
            float p = go.transform.position.x;
            m_cs.moveTo(p);
        }
    }

    /// <summary>
    /// Unlike showLevel, this slides the camera over a duration and also plays the portal's
    /// activation animation.
    /// </summary>
    public void showPortal(int index, float duration)
    {
        float p = m_transitions[index].transform.position.x;
        m_cs.slideTo(p, duration);
        m_transitions[index].GetComponent<Animator>().Play("activation");
    }

    /// <summary>
    /// The index is not checked against unlock state or range here.
    /// </summary>
    public void slideToLevel(int index, float duration)
    {
        GameObject go = getButton(index);
        float p = go.transform.position.x;
        m_cs.slideTo(p, duration);
    }

    /// <summary>
    /// Always returns 3 * 15 = 45.
    /// </summary>
    public int getLevelCount()
    {
        int count = 0;
        for (int i = 1; i <= c_universeCount; i++)
        {
            count += c_levelCountPerUniverse;
        }

        return count;
    }

    /// <summary>
    /// Example: global index 32 gives enemy slot 2 and level 2.
    /// </summary>
    public LevelIndex globalIndexToLevelIndex(int globalIndex)
    {
        LevelIndex level;
        level.enemy = globalIndex / c_levelCountPerUniverse;
        level.level = globalIndex % c_levelCountPerUniverse;
        return level;
    }

    public GameObject getButton(int globalIndex)
    {
        LevelIndex index = globalIndexToLevelIndex(globalIndex);

        // The slot is mapped through the enemy order before picking the universe, so slot 0 may be
        // any of the four universes.
        GameObject levelButton = m_universes[m_app.m_datas.m_enemies[index.enemy]].m_levelButtons[index.level];

        return levelButton;
    }

    /// <summary>
    /// Refreshes each button from the unlocked flags; it hides every bubble first so that only the
    /// relevant ones are shown again.
    /// </summary>
    public void update()
    {
        bool[] unlockedLevels = m_app.m_datas.m_unlockedLevels;

        // Hide the help bubbles.
        hide();

        // Assumes the flag array is no longer than the number of level buttons and board infos.
        for (int i = 0; i < unlockedLevels.Length; i++)
        {
            GameObject button = getButton(i);

            LevelButton level = button.GetComponent<LevelButton>();
            // The content scale is passed so the button can account for the map's scaling.
            level.setActive(unlockedLevels[i], i, m_content.localScale.x);

            BoardInfo boardInfo = m_app.m_boardInfos[i];

            // A tip bubble is shown only once its board is unlocked.
            if (unlockedLevels[i] && boardInfo.boardTip != BoardTip.none)
            {
                int tipIndex = boardInfo.boardTip - BoardTip.fixing;
                m_tipBubble[tipIndex].display();
            }

            // A level counts as cleared when the next level is unlocked; the last level is never
            // marked cleared here.
            if (((i + 1) < unlockedLevels.Length) && unlockedLevels[i + 1])
            {
                level.setCleared(true);
            }
            else
            {
                level.setCleared(false);
            }
        }

        // All four hero bubbles get display; each bubble decides what it shows.
        m_heroBubble[0].display();
        m_heroBubble[1].display();
        m_heroBubble[2].display();
        m_heroBubble[3].display();
    }

    /// <summary>
    /// show and hide cover every bubble, whichever universes are in use.
    /// </summary>
    public void hide()
    {
        for (int i = 0; i < m_heroBubble.Length; i++)
        {
            m_heroBubble[i].hide();
        }

        for (int i = 0; i < m_tipBubble.Length; i++)
        {
            m_tipBubble[i].hide();
        }
    }

    public void show()
    {
        for (int i = 0; i < m_heroBubble.Length; i++)
        {
            m_heroBubble[i].display();
        }

        for (int i = 0; i < m_tipBubble.Length; i++)
        {
            m_tipBubble[i].display();
        }
    }

    // Update is called once per frame  
    void Update()
    {
        // The camera slide updates every frame, even while input is blocked.
        m_cs.update();

        // Taps are ignored while a window is open or while the camera slide is refusing input.
        if (!m_app.Map_hasWindowOpened() && !m_cs.m_noInput && InputManager.getTouchCount() > 0)
        {
            InputManager.Touch touch = InputManager.getTouch(0);

            // Converts screen pixels to metres relative to the screen centre, then adds the camera
            // x so the touch lines up with button world positions.
            Vector2 tp = touch.position;
            tp.x -= Screen.width * 0.5f;
            tp.y -= Screen.height * 0.5f;
            tp.x *= ApplicationManager.ms_pixelsToMeters;
            tp.y *= ApplicationManager.ms_pixelsToMeters;
            // Only x gets the camera offset, since the slide moves only horizontally.
            tp.x += m_cs.transform.position.x;

            // A tap counts only if the touch ends within 1 metre of where it began, so drags do
            // not select levels.
            if (touch.phase == TouchPhase.Began)
            {
                m_touchStartPosition = tp;
            }
            else if ((touch.phase == TouchPhase.Ended) && ((m_touchStartPosition - tp).sqrMagnitude < 1.0f))
            {
                // find candidates.
                bool[] unlockedLevels = m_app.m_datas.m_unlockedLevels;
                // Scans only the unbroken run of unlocked levels from index 0, stopping at the
                // first locked one.
                for (int i = 0; (i < unlockedLevels.Length) && unlockedLevels[i]; i++)
                {
                    GameObject go = getButton(i);
                    Vector2 lp = go.transform.position;

                    // The first button within 1 metre of the tap is selected.
                    if ((tp - lp).sqrMagnitude < 1.0f)
                    {
                        LevelButton level = go.GetComponent<LevelButton>();
                        level.setLevel();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forwards to the camera slide, which keeps the drag paused for the given duration.
    /// </summary>
    public void pauseDragSlide(float duration)
    {
        m_cs.pauseDragForDuration(duration);
    }

    /// <summary>
    /// True whenever the camera slide's m_noInput flag is clear.
    /// </summary>
    public bool acceptsInput()
    {
        return !m_cs.m_noInput;
    }
}

/// <summary>
/// Holds one universe's scene objects and layout data, set in the editor; Map positions it and
/// edits its links.
/// </summary>
[System.Serializable]
public class Universe
{
    public GameObject m_gameObject = null;

    /// <summary>
    /// m_width is the width the universe takes in the row; m_offset shifts its centre from the slot
    /// centre.
    /// </summary>
    public float m_width = 0.0f;
    public float m_offset = 0.0f;

    public Transform m_sky = null;
    public Transform m_land = null;
    public Transform m_underground = null;

    /// <summary>
    /// m_levelButtons is indexed by the level within the universe, and m_wayPoints runs from the
    /// first waypoint to the last; the connectors use both ends.
    /// </summary>
    public List<GameObject> m_levelButtons = null;
    public List<GameObject> m_wayPoints = null;
    public List<GameObject> m_links = null;
}
