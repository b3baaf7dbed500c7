/*
 * Builds the 8 by 8 game board in the scene and keeps it in step with game state. A text layout is
 * parsed into tiles, and initialize turns each tile into a scene object and registers the starting
 * characters with the Game component. Start must run before initialize, because it creates the
 * pooled Character for every cell and the UI instances that initialize places and shows. Other
 * code writes a per-cell AnimationParam through the small setter methods. Each frame, Update reads
 * those entries to set ground ownership, drive teleporters and fixings, and pass the entry by
 * reference to that cell's Character. hide stops Update and deactivates everything until the next
 * initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class Board : MonoBehaviour {
    /// <summary>
    /// Both dimensions are fixed at 8; the flat tile array, every [row, column] component array and
    /// the -4.0f centering in getTilePosition depend on this size.
    /// </summary>
    [HideInInspector] public const int c_width = 8;
    [HideInInspector] public const int c_height = 8;

    /// <summary>
    /// Added to every tile's world y and to the board top and bottom in meters; getYOffsetInPixel
    /// converts it to screen pixels.
    /// </summary>
    public float m_yOffset = 0;                   // Vertical offset of the board center

    /// <summary>
    /// These five fields start as prefab references, and Start replaces each with its own scene
    /// instance, so after Start they point at the live objects parented to the board.
    /// </summary>
    public GameObject m_scoreBar;
    public GameObject m_skillBarPlayer_1;
    public GameObject m_skillBarPlayer_2;
    public GameObject m_heroPlayer_1;
    public Animator m_heroAnimatorP1;
    public GameObject m_heroPlayer_2;
    public Animator m_heroAnimatorP2;
    private Game m_game;
    /// <summary>
    /// Set at the end of initialize and cleared by hide; Update does nothing while it is false, so
    /// it never reads the component arrays before initialize has built them.
    /// </summary>
    private bool m_isInitialized = false;

    /// <summary>
    /// Fields are used as x = first non-empty column, y = last non-empty column, z = first
    /// non-empty row and w = last non-empty row, as filled by findBoardLimits.
    /// </summary>
    public Vec4i m_boardLimits = new Vec4i();     // Represent the limits of the board once no empty space are present in the columns and lines

    /// <summary>
    /// Row-major tile grid: the tile at column x, row y is at y * c_width + x, so x = 3, y = 2 is
    /// index 19. initialize replaces this array with the BoardFile's own array.
    /// </summary>
    [HideInInspector] public Tile[] m_board = new Tile[c_width * c_height];
    /// <summary>
    /// Filled by initialize with paired teleporters, two consecutive entries per pair; a leftover
    /// unpaired teleporter is not listed.
    /// </summary>
    [HideInInspector] public List<Position> m_teleporters;

    public GameObject m_groundPrefab;
    public GameObject m_obstaclePrefab;
    public GameObject m_fixingPrefab;
    public GameObject m_teleporterPrefab;
    public GameObject m_characterPrefab;

    /// <summary>
    /// One scene object per cell, indexed [row, column]; initialize and addObstacle destroy the
    /// previous object in a cell before putting a new one there.
    /// </summary>
    private GameObject[,] m_boardGO;
    private Character[,] m_characters;
    /// <summary>
    /// Only cells of the matching tile kind hold a component in these arrays; the other cells stay
    /// null, and Update checks for null before calling into them.
    /// </summary>
    private TileFixing[,] m_fixingComponents;
    private Teleporter[,] m_teleporterComponents;
    private Ground[,] m_groundComponents;
    /// <summary>
    /// The elements are initialized in place without allocation and passed by ref, so any change
    /// Character.update makes to an entry stays in the array for the next frame.
    /// </summary>
    private AnimationParam[,] m_animations;

    // Use this for initialization
    public void Start() {
        // Creates one hidden Character per cell before any board is loaded, so initialize and the
        // setters can address m_characters[y, x] for every cell. Characters are placed here with
        // the default m_boardLimits; initialize moves them again once the real limits are known.
        m_game = GetComponent<Game>();

        m_boardGO = new GameObject[c_height, c_width];

        m_characters = new Character[c_height, c_width];
        m_animations = new AnimationParam[c_height, c_width];
        for (int i = 0; i < c_height; ++i) {
            for (int j = 0; j < c_width; ++j) {
                // Create the character listed here
                int orderInLayer = 72 - 10 * i;
                // orderInLayer falls by 10 per row: row 0 gives 72 and row 7 gives 2, so lower
                // rows draw over higher ones. A character's back sprite sits one below it (71 for
                // row 0) and its front sits ten above (82), both above the ground order 70 - 10 *
                // i used for the same row.
                GameObject go = Instantiate(m_characterPrefab);
                m_characters[i, j] = go.GetComponent<Character>();
                // initialize receives column then row (j, i), the x, y order used everywhere
                // outside the [row, column] arrays.
                m_characters[i, j].initialize(j, i, orderInLayer);
                m_characters[i, j].gameObject.transform.position = getTilePosition(j, i) + new Vector3(0.0f, -0.375f, -1.0f);
                m_characters[i, j].transform.parent = transform;
                // Inactive characters are skipped by startTurn and endTurn through
                // isActiveAndEnabled.
                m_characters[i, j].gameObject.SetActive(false);

                m_characters[i, j].m_front.GetComponent<SpriteRenderer>().sortingOrder = orderInLayer + 10;
                m_characters[i, j].m_back.GetComponent<SpriteRenderer>().sortingOrder = orderInLayer - 1;

                m_animations[i, j].initialize();
            }
        }

        // Each UI prefab is cloned, parented to the board and hidden; initialize positions and
        // shows the clones once the players' heroes are known.
        m_scoreBar = Instantiate(m_scoreBar);
        m_scoreBar.transform.parent = transform; m_scoreBar.SetActive(false);
        m_skillBarPlayer_1 = Instantiate(m_skillBarPlayer_1);
        m_skillBarPlayer_1.transform.parent = transform; m_skillBarPlayer_1.SetActive(false);
        m_skillBarPlayer_2 = Instantiate(m_skillBarPlayer_2);
        m_skillBarPlayer_2.transform.parent = transform; m_skillBarPlayer_2.SetActive(false);
        m_heroPlayer_1 = Instantiate(m_heroPlayer_1);
        m_heroPlayer_1.transform.parent = transform;
        // Animator handles are taken from the clones so that initialize can start each hero's idle
        // clip.
        m_heroAnimatorP1 = m_heroPlayer_1.GetComponent<Animator>();
        m_heroPlayer_1.SetActive(false);
        m_heroPlayer_2 = Instantiate(m_heroPlayer_2);
        m_heroPlayer_2.transform.parent = transform;
        m_heroAnimatorP2 = m_heroPlayer_2.GetComponent<Animator>();
        m_heroPlayer_2.SetActive(false);
    }

    /// <summary>
    /// Loads a parsed board into the scene. It adopts the file's tile array, recomputes the trimmed
    /// limits, rebuilds one tile object per cell, registers starting characters with Game, pairs
    /// teleporters and places the UI. m_board now refers to file.m_tiles itself, so setTile,
    /// teleporter re-typing and fixing changes also alter the BoardFile's array.
    /// </summary>
    public void initialize(BoardFile file) {
        // Initialize the tiles
        m_board = file.m_tiles;
        // Limits must be found before the loop, because getTilePosition reads them for every tile
        // and character placed below.
        m_boardLimits = findBoardLimits();

        // Fill the arrays of specific tiles components
        m_fixingComponents = new TileFixing[c_height, c_width];
        m_teleporterComponents = new Teleporter[c_height, c_width];
        m_groundComponents = new Ground[c_height, c_width];

        // Initialize the map
        List<Position> teleportersToFind = new List<Position>();    // Keep track of the teleporters so as to list them at the end
        // For each cell, the previous character state and tile object are cleared first, so a
        // board can be loaded over an earlier one.
        for (int i = 0; i < c_height; ++i) {
            for (int j = 0; j < c_width; ++j) {
                // Initialize the character height
                m_characters[i, j].gameObject.transform.position = getTilePosition(j, i) + new Vector3(0.0f, -0.375f, -1.0f);

                // Initialize animations
                m_animations[i, j].initialize();
                // clear(true) empties the character left from the previous board before this
                // cell's tile decides whether it gets a new one.
                m_characters[i, j].clear(true);

                // Initialize the stage
                if (m_boardGO[i, j] != null) {
                    // Without this, objects from the last board would stay in the scene under the
                    // new ones.
                    Destroy(m_boardGO[i, j]);
                }

                // Tiles use 70 - 10 * i, two below the characters of the same row; the ground's
                // two children take +1 and +2, so row 0 gives 70, 71 and 72.
                int orderInLayer = 70 - 10 * i;

                // Instantiate a tile corresponding to the tile type
                switch (m_board[i * c_width + j]) {
                    case Tile.ground:
                        m_boardGO[i, j] = Instantiate(m_groundPrefab);
                        m_boardGO[i, j].GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;
                        m_boardGO[i, j].transform.GetChild(0).GetComponent<Renderer>().sortingOrder = orderInLayer + 1;
                        m_boardGO[i, j].transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = orderInLayer + 2;
                        m_groundComponents[i, j] = m_boardGO[i, j].GetComponent<Ground>();
                        break;
                    case Tile.obstacle:
                        m_boardGO[i, j] = Instantiate(m_obstaclePrefab);
                        break;
                    // Starting cell for owner index 0: the character is registered with Game at
                    // column j, row i, the ground is owned by that player's hero at once, and an
                    // appear animation is queued and applied to the character immediately.
                    case Tile.player_1:
                        m_game.addCharacter(j, i, 0);
                        m_boardGO[i, j] = Instantiate(m_groundPrefab);
                        m_boardGO[i, j].GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;
                        m_boardGO[i, j].transform.GetChild(0).GetComponent<Renderer>().sortingOrder = orderInLayer + 1;
                        m_boardGO[i, j].transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = orderInLayer + 2;
                        m_boardGO[i, j].GetComponent<Ground>().setOwner(m_game.getPlayerHero(0), 0.0f);
                        m_boardGO[i, j].GetComponent<Ground>().update();
                        m_animations[i, j].initialize(m_game.getPlayerHero(0), AnimationID.appear, Skill.count, 0.0f, 0.0f);
                        m_characters[i, j].update(ref m_animations[i, j]);
                        m_groundComponents[i, j] = m_boardGO[i, j].GetComponent<Ground>();
                        break;
                    // Same steps as player_1, with owner index 1.
                    case Tile.player_2:
                        m_game.addCharacter(j, i, 1);
                        m_boardGO[i, j] = Instantiate(m_groundPrefab);
                        m_boardGO[i, j].GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;
                        m_boardGO[i, j].transform.GetChild(0).GetComponent<Renderer>().sortingOrder = orderInLayer + 1;
                        m_boardGO[i, j].transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = orderInLayer + 2;
                        m_boardGO[i, j].GetComponent<Ground>().setOwner(m_game.getPlayerHero(1), 0.0f);
                        m_boardGO[i, j].GetComponent<Ground>().update();
                        m_animations[i, j].initialize(m_game.getPlayerHero(1), AnimationID.appear, Skill.count, 0.0f, 0.0f);
                        m_characters[i, j].update(ref m_animations[i, j]);
                        m_groundComponents[i, j] = m_boardGO[i, j].GetComponent<Ground>();
                        break;
                    // Neutral cells register owner index 2 and queue a neutral appear, but the
                    // ground gets no owner here and the character is not updated now; the entry is
                    // applied when Update runs.
                    case Tile.neutral:
                        m_game.addCharacter(j, i, 2);
                        m_boardGO[i, j] = Instantiate(m_groundPrefab);
                        m_boardGO[i, j].GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;
                        m_boardGO[i, j].transform.GetChild(0).GetComponent<Renderer>().sortingOrder = orderInLayer + 1;
                        m_boardGO[i, j].transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = orderInLayer + 2;
                        m_animations[i, j].initialize(Skill.neutral, AnimationID.appear, Skill.count, 0.0f, 0.0f);
                        m_groundComponents[i, j] = m_boardGO[i, j].GetComponent<Ground>();
                        break;
                    // Fixing and teleporter cells keep their components in the lookup arrays so
                    // Update can drive them every frame.
                    case Tile.fixing:
                        m_boardGO[i, j] = Instantiate(m_fixingPrefab);
                        m_boardGO[i, j].GetComponent<TileFixing>().initialize(orderInLayer);
                        m_fixingComponents[i, j] = m_boardGO[i, j].GetComponent<TileFixing>();
                        break;
                    // Every teleporter is collected whatever tp type the file gave it; the pairing
                    // below rewrites the types of the paired ones.
                    case Tile.tp_1:
                    case Tile.tp_2:
                    case Tile.tp_3:
                    case Tile.tp_4:
                        m_boardGO[i, j] = Instantiate(m_teleporterPrefab);
                        m_boardGO[i, j].GetComponent<Teleporter>().initialize(orderInLayer);
                        teleportersToFind.Add(new Position(j, i));
                        m_teleporterComponents[i, j] = m_boardGO[i, j].GetComponent<Teleporter>();
                        break;
                    default:
                        break;
                }

                // Place the tile
                m_boardGO[i, j].transform.parent = transform;
                // Positions come from getTilePosition, which uses the limits computed above.
                m_boardGO[i, j].transform.position = getTilePosition(j, i);
            }
        }
        // List all board teleporters
        m_teleporters = new List<Position>();
        // type counts pairs, and pair n is written as Tile.tp_1 + n.
        int type = 0;
        // Teleporters are paired at random: the first one left is matched with a random other one,
        // and the pair is given the next type from tp_1 upward. With an odd count, the last one
        // is left unpaired.
        while (teleportersToFind.Count > 1) {
            // Random.Range with int arguments excludes the upper bound, so index runs from 1 to
            // Count - 1 and the first entry is never paired with itself; with 3 left, index is 1
            // or 2.
            int index = Random.Range(1, teleportersToFind.Count);

            m_board[teleportersToFind[0].y * c_width + teleportersToFind[0].x] = Tile.tp_1 + type;
            m_board[teleportersToFind[index].y * c_width + teleportersToFind[index].x] = Tile.tp_1 + type;
            m_teleporters.Add(teleportersToFind[0]);
            m_teleporters.Add(teleportersToFind[index]);
            // index is at least 1, so removing it before index 0 keeps both positions valid;
            // removing 0 first would shift the partner down by one.
            teleportersToFind.RemoveAt(index);
            teleportersToFind.RemoveAt(0);
            ++type;
        }

        // The score bar sits at half the screen width minus 0.5 in x and half a meter above the
        // board top; both skill bars sit 2.5 below the screen top, at x = -2 and x = 2.
        float screenWidthMeters = ApplicationManager.ms_widthInMeters;
        m_scoreBar.GetComponent<ScoreBar>().initialize(m_game.getPlayer(0).m_hero, m_game.getPlayer(1).m_hero, screenWidthMeters * 0.5f - 0.5f, getBoardTopInMeters() + 0.5f);
        m_scoreBar.SetActive(true);
        m_skillBarPlayer_1.GetComponent<SkillBar>().initialize(new Vector3(-2, getScreenTopInMeters() - 2.5f), m_game.getPlayer(0).m_hero);
        m_skillBarPlayer_1.SetActive(true);
        m_skillBarPlayer_2.GetComponent<SkillBar>().initialize(new Vector3(2, getScreenTopInMeters() - 2.5f), m_game.getPlayer(1).m_hero);
        m_skillBarPlayer_2.SetActive(true);

        // Hero portraits default to x = -2 or 2, 0.75 above the board top, at scale 0.65; a ninja
        // hero is raised to 1.0 and scaled to 0.85, and a priest is shifted in x (-1.85 on the
        // left, 2.165 on the right).
        Vector2 heroPos = new Vector2(-2.0f, 0.75f);
        Vector3 heroScale = new Vector3(0.65f, 0.65f, 1.0f);
        if (m_game.getPlayerHero(0) == Skill.ninja) {
            heroPos.y = 1.0f;
            heroScale.x = 0.85f;
            heroScale.y = 0.85f;
        }
        if (m_game.getPlayerHero(0) == Skill.priest) {
            heroPos.x = -1.85f;
        }
        m_heroPlayer_1.transform.position = new Vector3(heroPos.x, getBoardTopInMeters() + heroPos.y, 2.0f);
        m_heroPlayer_1.transform.localScale = heroScale;
        m_heroPlayer_1.SetActive(true);
        // The clip name is built from the hero enum name, so the Animator needs a state named
        // after each hero followed by _hero_idle.
        m_heroAnimatorP1.Play(m_game.getPlayerHero(0).ToString() + "_hero_idle");

        heroPos = new Vector2(2.0f, 0.75f);
        heroScale = new Vector3(0.65f, 0.65f, 1.0f);
        if (m_game.getPlayerHero(1) == Skill.ninja) {
            heroPos.y = 1.0f;
            heroScale.x = 0.85f;
            heroScale.y = 0.85f;
        }
        if (m_game.getPlayerHero(1) == Skill.priest) {
            heroPos.x = 2.165f;
        }
        m_heroPlayer_2.transform.position = new Vector3(heroPos.x, getBoardTopInMeters() + heroPos.y, 2.0f);
        m_heroPlayer_2.transform.localScale = heroScale;
        m_heroPlayer_2.SetActive(true);
        m_heroAnimatorP2.Play(m_game.getPlayerHero(1).ToString() + "_hero_idle");

        // Set last, so Update never runs on a half-built board.
        m_isInitialized = true;
    }

    /// <summary>
    /// Only active characters receive the turn calls; hidden pooled ones are skipped.
    /// </summary>
    public void startTurn() {
        for (int i = 0; i < c_height; ++i) {
            for (int j = 0; j < c_width; ++j) {
                if (m_characters[i, j].isActiveAndEnabled) {
                    m_characters[i, j].startTurn();
                }
            }
        }
    }

    public void endTurn() {
        for (int i = 0; i < c_height; ++i) {
            for (int j = 0; j < c_width; ++j) {
                if (m_characters[i, j].isActiveAndEnabled) {
                    m_characters[i, j].endTurn();
                }
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // In the first pass, for each cell, the pending animation or the occupying character
        // decides the ground owner, fixing and teleporter components advance, and the entry is
        // handed to the character; the second pass marks teleporter exits as taken.
        if (m_isInitialized) {
            // Update board components
            for (int i = 0; i < c_height; ++i) {
                for (int j = 0; j < c_width; ++j) {
                    Ground groundComponent = m_groundComponents[i, j];
                    // Skill.count serves as the no-hero marker: a cell whose animation carries a
                    // hero takes its ground owner from the animation, otherwise from whoever
                    // stands on it.
                    if (m_animations[i, j].start != Skill.count) {
                        // Only changes the owner if it is a Ground type tile
                        if (groundComponent != null) {
                            groundComponent.setOwner(m_animations[i, j]);
                        }
                    } else {
                        // With no animation the ground follows Game's occupant; on an empty
                        // fixing_p1 or fixing_p2 tile the owner comes from Player.player_1 or
                        // Player.player_2 instead of the empty occupant.
                        int characterType = m_game.getCharacter(j, i);
                        // It is a free tile and if it is a ground tile
                        if (characterType == Player.none && groundComponent != null) {
                            if (getTile(j, i) == Tile.fixing_p1) {
                                characterType = Player.player_1;
                            } else if (getTile(j, i) == Tile.fixing_p2) {
                                characterType = Player.player_2;
                            }
                            groundComponent.setOwner(m_game.getPlayerHero(characterType), 0.0f);
                        }
                        // Fixing tiles get their fixing display and glow on every frame without an
                        // animation, whether or not a character stands there.
                        if (getTile(j, i) == Tile.fixing_p1 || getTile(j, i) == Tile.fixing_p2) {
                            groundComponent.displayFixingFree();
                            groundComponent.startFixingGlow();
                        }
                    }
                    if (groundComponent != null) {
                        groundComponent.update();
                    }

                    TileFixing fixingComponent = m_fixingComponents[i, j];
                    if (fixingComponent != null) {
                        fixingComponent.update();
                    }

                    Teleporter teleporterComponent = m_teleporterComponents[i, j];
                    if (teleporterComponent != null) {
                        // The teleporter is given the cell's animation, the occupant here and the
                        // occupant at its paired exit.
                        teleporterComponent.update(m_animations[i, j], m_game.getCharacter(j, i), m_game.getCharacter(getTeleporterExit(j, i)));
                        // tpDisappearAppear is reset right after the teleporter has seen it, so
                        // the effect is handed over for a single frame.
                        if (m_animations[i, j].animation == AnimationID.tpDisappearAppear) {
                            m_animations[i, j].animation = AnimationID.none;
                        }
                    }
                    // Called for every cell, active or not, with the entry passed by ref.
                    m_characters[i, j].update(ref m_animations[i, j]);
                }
            }

            // This loop is separated from the previous one so that it applies the right changes even
            // if some characters are dying at the same time
            for (int i = 0; i < c_height; ++i) {
                for (int j = 0; j < c_width; ++j) {
                    // An occupied teleporter marks its paired exit as taken, not itself.
                    if (m_game.getCharacter(j, i) != Player.none) {
                        Teleporter teleporterComponent = m_teleporterComponents[i, j];

                        if (teleporterComponent != null) {
                            Position teleporterExit = getTeleporterExit(j, i);
                            teleporterComponent = m_teleporterComponents[teleporterExit.y, teleporterExit.x];
                            teleporterComponent.setTaken();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears m_isInitialized first so Update stops, then empties and hides every cell and UI
    /// element; the tile objects are kept until the next initialize destroys them.
    /// </summary>
    public void hide() {
        if (m_isInitialized) {
            m_isInitialized = false;

            for (int i = 0; i < c_height; ++i) {
                for (int j = 0; j < c_width; ++j) {
                    m_characters[i, j].clear(true);
                    m_characters[i, j].endTurn();
                    m_boardGO[i, j].SetActive(false);
                }
            }
            m_scoreBar.SetActive(false);
            m_skillBarPlayer_1.SetActive(false);
            m_skillBarPlayer_2.SetActive(false);
            m_heroPlayer_1.SetActive(false);
            m_heroPlayer_2.SetActive(false);
        }
    }

    /// <summary>
    /// Queues the active animation on each listed position with the same delay.
    /// </summary>
    public void displayPlayableCharacters(int playerID, List<Position> characters, float delay = 0.0f) {
        for (int i = 0; i < characters.Count; ++i) {
            playable(characters[i], playerID, delay);
        }
    }

    /// <summary>
    /// Sets the hint on each position that Game.getPlayableCharacters returns for this player with
    /// the flags false, true; hidePriestHint clears the same query's result, so both calls must see
    /// the same list for every hint to be removed.
    /// </summary>
    public void showPriestHint(int playerID) {
        List<Position> characters = m_game.getPlayableCharacters(playerID, false, true);
        for (int i = 0; i < characters.Count; ++i) {
            Position position = characters[i];
            setHint(position, true);
        }
    }

    public void hidePriestHint(int playerID) {
        List<Position> characters = m_game.getPlayableCharacters(playerID, false, true);
        for (int i = 0; i < characters.Count; ++i) {
            Position position = characters[i];
            setHint(position, false);
        }
    }

    /// <summary>
    /// The Position overloads below only unpack x and y; the int overloads index the [row, column]
    /// arrays as [y, x].
    /// </summary>
    public void setUseSkill(Position position, bool useSkill) {
        setUseSkill(position.x, position.y, useSkill);
    }
    public void setUseSkill(int x, int y, bool useSkill) {
        m_characters[y, x].setUseSkill(useSkill);
    }
    public void setHint(Position position, bool hint) {
        setHint(position.x, position.y, hint);
    }
    public void setHint(int x, int y, bool hint) {
        m_characters[y, x].setHint(hint);
    }

    public void clearCharacter(Position position) {
        clearCharacter(position.x, position.y);
    }
    public void clearCharacter(int x, int y) {
        m_characters[y, x].clear(false);
    }
    /// <summary>
    /// Changes only the tile value; the scene object in the cell stays as it is, unlike
    /// addObstacle.
    /// </summary>
    public void setTile(int x, int y, Tile t) {
        m_board[y * c_width + x] = t;
    }

    public void select(Position position, int playerID) {
        select(position.x, position.y, playerID);
    }
    /// <summary>
    /// Each setter re-initializes the cell's animation entry with an acting hero, an AnimationID
    /// and a third value that is Skill.count unless a second hero is involved.
    /// </summary>
    public void select(int x, int y, int playerID) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.select, Skill.count, 0.0f, 0.0f);
    }
    public void playable(Position position, int playerID, float delay = 0.0f) {
        playable(position.x, position.y, playerID, delay);
    }
    public void playable(int x, int y, int playerID, float delay = 0.0f) {
        // playable is the only setter passing 2.0f as the last value; the others pass 0.0f.
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.active, Skill.count, delay, 2.0f);
    }
    public void appear(Position position, int playerID, float delay = 0.0f) {
        appear(position.x, position.y, playerID, delay);
    }
    public void appear(int x, int y, int playerID, float delay = 0.0f) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.appear, Skill.count, delay, 0.0f);
    }
    public void neutralAppear(Position position, int playerID, float delay = 0.0f) {
        neutralAppear(position.x, position.y, playerID, delay);
    }
    public void neutralAppear(int x, int y, int playerID, float delay = 0.0f) {
        // Neutral animations put Skill.neutral first and the acting player's hero third.
        m_animations[y, x].initialize(Skill.neutral, AnimationID.appear, m_game.getPlayerHero(playerID), delay, 0.0f);
    }
    public void disappear(Position position, int playerID) {
        disappear(position.x, position.y, playerID);
    }
    public void disappear(int x, int y, int playerID) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.disappear, Skill.count, 0.0f, 0.0f);
    }
    public void neutralDisappear(Position position, int playerID) {
        neutralDisappear(position.x, position.y, playerID);
    }
    public void neutralDisappear(int x, int y, int playerID) {
        m_animations[y, x].initialize(Skill.neutral, AnimationID.disappear, m_game.getPlayerHero(playerID), 0.0f, 0.0f);
    }
    public void capture(Position position, int fromID, int toID, float delay = 0.0f) {
        capture(position.x, position.y, fromID, toID, delay);
    }
    public void capture(int x, int y, int fromID, int toID, float delay = 0.0f) {
        // capture puts the receiving player's hero first and the previous owner's hero third.
        m_animations[y, x].initialize(m_game.getPlayerHero(toID), AnimationID.capture, m_game.getPlayerHero(fromID), delay, 0.0f);
    }
    public void enterTp(Position position, int playerID) {
        enterTp(position.x, position.y, playerID);
    }
    public void enterTp(int x, int y, int playerID) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.enterTp, Skill.count, 0.0f, 0.0f);
    }
    public void exitTp(Position playerPosition, Position teleporterExit, int playerID) {
        exitTp(playerPosition.x, playerPosition.y, teleporterExit.x, teleporterExit.y, playerID);
    }
    /// <summary>
    /// Both the mover's exitTp animation and, when the exit is a different cell, a hero-less
    /// tpDisappearAppear on the exit cell start after 0.75; Update clears the exit cell's entry
    /// once its teleporter has used it.
    /// </summary>
    public void exitTp(int x, int y, int tpExitX, int tpExitY, int playerID) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.exitTp, Skill.count, 0.75f, 0.0f);
        if (tpExitX != x || tpExitY != y) {
            m_animations[tpExitY, tpExitX].initialize(Skill.count, AnimationID.tpDisappearAppear, Skill.count, 0.75f, 0.0f);
        }
    }
    public void enterFixing(Position position, int playerID) {
        enterFixing(position.x, position.y, playerID);
    }
    public void enterFixing(int x, int y, int playerID) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.enterFixing, Skill.count, 0.0f, 0.0f);
        // The cell must hold a fixing tile object, since GetComponent returns null for other
        // tiles.
        m_boardGO[y, x].GetComponent<TileFixing>().activate();
    }
    public void idle(Position position, int playerID) {
        idle(position.x, position.y, playerID);
    }
    public void idle(int x, int y, int playerID) {
        m_animations[y, x].initialize(m_game.getPlayerHero(playerID), AnimationID.idle, Skill.count, 0.0f, 0.0f);
    }

    //// Public methods dealing withe the board contents
    public Tile getTile(int x, int y) {
        // No bounds check here; isFreeTile and activateFixing check isInBoard before reading.
        return m_board[y * c_width + x];
    }
    public Tile incrementTileType(int x, int y) {
        // Cycles forward through Tile values and wraps at Tile.count, so the value Tile.count - 1
        // becomes 0; scene objects are not touched.
        int next = (int)m_board[y * c_width + x] + 1;
        next %= (int)Tile.count;
        m_board[y * c_width + x] = ((Tile)next);
        return m_board[y * c_width + x];
    }
    public Tile decrementTileType(int x, int y) {
        // Wraps backward, so 0 becomes Tile.count - 1.
        int next = (int)m_board[y * c_width + x] - 1;
        if (next < 0) {
            next = (int)Tile.count - 1;
        }
        m_board[y * c_width + x] = ((Tile)next);
        return m_board[y * c_width + x];
    }

    public Vector2 getBoardSizeInPixel() {
        Vector2 size = Vector2.zero;

        // Uses the trimmed size in tiles: with minX = 1 and maxX = 6, the width is 1 + 6 - 1 = 6
        // columns, not 8.
        int width = 1 + m_boardLimits.y - m_boardLimits.x;
        int height = 1 + m_boardLimits.w - m_boardLimits.z;
        size.x = Screen.width * (width / ApplicationManager.ms_widthInMeters);
        size.y = Screen.height * ((height / ApplicationManager.ms_heightInMeters));

        return size;
    }

    public float getYOffsetInPixel() {
        // Uses the same meters-to-pixels scale as getBoardSizeInPixel.
        float yOffset = Screen.height * ((m_yOffset / ApplicationManager.ms_heightInMeters));
        return yOffset;
    }

    public float getBoardTopScreenPosition() {
        // Centers the trimmed board vertically: for a 1080-pixel-high screen and a 720-pixel
        // board, the top is 180 and getBoardBottomScreenPosition gives 900.
        return (Screen.height - getBoardSizeInPixel().y) * 0.5f;
    }

    public float getBoardBottomScreenPosition() {
        Vector2 size = getBoardSizeInPixel();
        return ((Screen.height - size.y) * 0.5f) + size.y;
    }

    public float getBoardTopInMeters() {
        // Uses the full c_height, not the trimmed limits: the top is m_yOffset + 4 and the bottom
        // m_yOffset - 4.
        return m_yOffset + c_height * 0.5f;
    }

    public float getBoardBottomInMeters() {
        return m_yOffset - c_height * 0.5f;
    }

    public float getScreenTopInMeters() {
        // The screen is treated as centered on y = 0, so its top is half its height in meters.
        return ApplicationManager.ms_heightInMeters * 0.5f;
    }

    public bool isInBoard(int x, int y) {
        // x is the column and y the row; both must lie in 0 to 7.
        return x >= 0 && x < c_width && y >= 0 && y < c_height;
    }

    public bool isFreeTile(int x, int y) {
        // Only obstacles block; teleporter, fixing and player tiles all count as free.
        return isInBoard(x, y) && getTile(x, y) != Tile.obstacle;
    }

    public void addObstacle(int x, int y) {
        // Replaces the cell's object and tile value together, destroying the previous object
        // first.
        if (m_boardGO[y, x] != null) {
            Destroy(m_boardGO[y, x]);
        }

        m_board[y * c_width + x] = Tile.obstacle;
        m_boardGO[y, x] = Instantiate(m_obstaclePrefab);
        m_boardGO[y, x].transform.parent = transform;
        m_boardGO[y, x].transform.position = getTilePosition(x, y);
    }

    public Vector3 getTilePosition(Position position) {
        return getTilePosition(position.x, position.y);
    }
    public Vector3 getTilePosition(int x, int y) {
        // Centers the 8-wide grid on x = 0 and the 8-high grid on m_yOffset; an odd trimmed size
        // grows the half-tile shift to a full tile. With an even width, x = 0 maps to -3.5 and x =
        // 7 to 3.5; with an odd width, x = 0 maps to -3.
        int boardWidth = 1 + m_boardLimits.y - m_boardLimits.x;
        int boardHeight = 1 + m_boardLimits.w - m_boardLimits.z;

        float offsetX = 0.5f;
        float offsetY = 0.5f;
        if (boardWidth % 2 != 0) {
            offsetX = 1.0f;
        }
        if (boardHeight % 2 != 0) {
            offsetY = 1.0f;
        }

        return new Vector3((x - 4.0f + offsetX), m_yOffset + (y - 4.0f + offsetY));
    }

    // Evaluate the minimum and maximum positions of the board once the empty lines around it
    // are removed, from those the size of the board in the UI is deduced
    public Vec4i findBoardLimits() {
        // Each scan counts fully obstructed lines from one edge. Finding a non-obstacle sets the
        // loop variables past their bounds, which ends both loops and skips the count for that
        // line. If columns 0 and 1 are all obstacles and column 2 is not, minX ends at 2; on a
        // board of only obstacles the min limits reach 8 and the max limits -1.
        Vec4i limits = new Vec4i();

        // Find the X minimum limit
        int minX = 0;
        for (int width = 0; width < c_width; ++width) {
            for (int height = 0; height < c_height; ++height) {
                if (getTile(width, height) != Tile.obstacle) {       // If it is not an empty line, go outside both loops
                    width = c_width;
                    height = c_height;
                }
            }
            if (width != c_width) {          // And increment the minimum X limit if the line was full of obstacles
                ++minX;
            }
        }
        limits.x = minX;

        // Find the X maximum limit
        int maxX = c_width - 1;
        // Same scan from the right edge; here -1 marks the exit, so the check against -1 skips the
        // decrement for the first column holding a non-obstacle.
        for (int width = c_width - 1; width >= 0; --width) {
            for (int height = 0; height < c_height; ++height) {
                if (getTile(width, height) != Tile.obstacle) {       // If it is not an empty line, go outside both loops
                    width = -1;
                    height = c_height;
                }
            }
            if (width != -1) {          // And decrement the maximum X limit if the line was full of obstacles
                --maxX;
            }
        }
        limits.y = maxX;

        // Find the Y minimum limit
        int minY = 0;
        for (int height = 0; height < c_height; ++height) {
            for (int width = 0; width < c_width; ++width) {
                if (getTile(width, height) != Tile.obstacle) {       // If it is not an empty line, go outside both loops
                    width = c_width;
                    height = c_height;
                }
            }
            if (height != c_height) {          // And increment the minimum Y limit if the line was full of obstacles
                ++minY;
            }
        }
        limits.z = minY;

        // Find the Y maximum limit
        int maxY = c_height - 1;
        for (int height = c_height - 1; height >= 0; --height) {
            for (int width = 0; width < c_width; ++width) {
                if (getTile(width, height) != Tile.obstacle) {       // If it is not an empty line, go outside both loops
                    width = c_width;
                    height = -1;
                }
            }
            if (height != -1) {          // And decrement the maximum Y limit if the line was full of obstacles
                --maxY;
            }
        }
        limits.w = maxY;

        return limits;
    }

    public Position getTeleporterExit(int entranceX, int entranceY) {
        // Returns the other entry in m_teleporters with the same tile type as the entrance; (-1,
        // -1) comes back only when no teleporters are listed.
        Position exit = new Position(-1, -1);
        Tile tpType = m_board[entranceY * c_width + entranceX];
        for (int i = 0; i < m_teleporters.Count; ++i) {
            exit = m_teleporters[i];
            if (m_board[exit.y * c_width + exit.x] == tpType && !(exit.x == entranceX && exit.y == entranceY)) {
                break;
            }
        }
        return exit;
    }

    public List<Position> getTeleporterPossibleExits(int entranceX, int entranceY) {
        // Lists every paired teleporter except the entrance, whatever its type, as new Position
        // values.
        List<Position> possibleExits = new List<Position>();
        for (int i = 0; i < m_teleporters.Count; ++i) {
            Position exit = m_teleporters[i];
            if (exit.x != entranceX || exit.y != entranceY) {
                possibleExits.Add(new Position(exit.x, exit.y));
            }
        }
        return possibleExits;
    }

    public List<Position> getAllTeleporters() {
        // Returns the board's own list, so changes made by the caller change m_teleporters.
        return m_teleporters;
    }

    public Vector3 getSkillBarPosition(int playerID) {
        // Any playerID other than 0 gets player 2's skill bar.
        Vector3 skillBarPosition = Vector3.zero;
        if (playerID == 0) {
            skillBarPosition = m_skillBarPlayer_1.transform.position;
        } else {
            skillBarPosition = m_skillBarPlayer_2.transform.position;
        }
        return skillBarPosition;
    }

    /// <summary>
    /// Parses a board from the Resources text asset named boardName, or from text when given. The
    /// text needs at least 8 tokens of at least 8 characters each; extra ones are ignored. Text is
    /// read top-down, so the first token becomes row 7 and the eighth becomes row 0.
    /// </summary>
    public static BoardFile loadBoard(string boardName, string text = null) {
        BoardFile boardFile = new BoardFile();
        boardFile.name = boardName;
        if (text == null) {
            TextAsset asset = Resources.Load(boardName, typeof(TextAsset)) as TextAsset;
            text = asset.text;
        }
        // A null separator array splits on whitespace and empty entries are dropped, so blank
        // lines and extra spaces do not count as rows.
        string[] textLines = text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
        for (int j = 0; j < c_height; ++j) {
            for (int k = 0; k < c_width; ++k) {
                // 'h' and '_' both become ground, and every 't' becomes tp_1 until initialize
                // pairs them; any other character leaves the tile as BoardFile created it. For j =
                // 0, k = 3 the index is (8 - 1 - 0) * 8 + 3 = 59.
                switch (textLines[j][k]) {
                    case 'h':
                    case '_':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.ground;
                        break;
                    case 'x':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.obstacle;
                        break;
                    case '1':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.player_1;
                        break;
                    case '2':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.player_2;
                        break;
                    case 't':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.tp_1;
                        break;
                    case 'n':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.neutral;
                        break;
                    case 'f':
                        boardFile.m_tiles[(c_height - 1 - j) * c_width + (k)] = Tile.fixing;
                        break;
                    default:
                        break;
                }
            }
        }
        return boardFile;
    }

    /// <summary>
    /// Stamps the player's fixing onto tiles offset from (x, y) by the fixing actions of
    /// m_game.m_fixing. Only in-board tiles that isFixingFreeTile accepts change, so obstacles,
    /// teleporters and fixings already placed are kept; playerID 0 writes fixing_p1 and playerID 1
    /// the next Tile value.
    /// </summary>
    public void activateFixing(int x, int y, int playerID) {
        Pattern fixing = m_game.m_fixing;
        for (int i = 0; i < fixing.m_actions.Length; ++i) {
            Action action = fixing.m_actions[i];
            if (action.m_type == ActionType.fixing) {
                int newX = x + action.m_xOffset;
                int newY = y + action.m_yOffset;

                if (isInBoard(newX, newY) && isFixingFreeTile(newX, newY)) {
                    m_board[newY * c_width + newX] = Tile.fixing_p1 + playerID;
                }
            }
        }
    }

    public bool isFixedByTile(int x, int y) {
        // True only when a player's character stands on that player's own fixing tile; an opponent
        // standing on it gives false.
        bool fixedByTile = false;
        Tile tile = getTile(x, y);
        int characterType = m_game.getCharacter(x, y);
        fixedByTile = (tile == Tile.fixing_p1 && characterType == Player.player_1) || (tile == Tile.fixing_p2 && characterType == Player.player_2);
        return fixedByTile;
    }

    public bool isFixingFreeTile(int x, int y) {
        Tile tile = getTile(x, y);
        // Only plain ground, neutral and player start tiles can be taken by a fixing.
        bool freeTile = (tile == Tile.ground || tile == Tile.neutral || tile == Tile.player_1 || tile == Tile.player_2);
        return freeTile;
    }

    public bool isSpecialTile(int x, int y) {
        Tile tile = getTile(x, y);
        // Special means a fixing pickup tile or any of the four teleporter types; fixing_p1 and
        // fixing_p2 are reported by isFixingTile instead.
        bool special = tile == Tile.fixing || tile == Tile.tp_1 || tile == Tile.tp_2 || tile == Tile.tp_3 || tile == Tile.tp_4;
        return special;
    }
    public bool isFixingTile(int x, int y) {
        Tile tile = getTile(x, y);
        bool isFixingTile = tile == Tile.fixing_p1 || tile == Tile.fixing_p2;
        return isFixingTile;
    }

    public void OnDrawGizmos() {
        float height = 8.0f;
        float width = 8.0f;

        float riversHeight = 1.0f;
        float heroHeight = 5.0f;
        float safeZonesHeight = (riversHeight + heroHeight + width) / 2.0f;

        Gizmos.color = Color.white;
        // For 16:9, dimensionSize is 8 * 16 / 9 / 2, about 7.11, which beats 7, so the frame is
        // about 14.22 high and 8 wide, and the first line sits at -7.11 + 1 + 8, about 1.89.
        float ratio = 16.0f / 9.0f;
        float dimensionSize = height * ratio / 2.0f;
        float currentHeight = (safeZonesHeight > dimensionSize ? safeZonesHeight : dimensionSize);
        float totalHeight = currentHeight * 2.0f;
        float currentWidth = (totalHeight / ratio);
        Vector3 size = new Vector3(currentWidth, totalHeight, 0.0f);
        Gizmos.DrawWireCube(Vector3.zero, size);

        float riverTopHeight = -currentHeight + riversHeight + width;
        Gizmos.DrawLine(new Vector3(-currentWidth * 0.5f, riverTopHeight), new Vector3(currentWidth * 0.5f, riverTopHeight));
        Gizmos.DrawLine(new Vector3(-currentWidth * 0.5f, riverTopHeight + 0.75f), new Vector3(currentWidth * 0.5f, riverTopHeight + 0.75f));

        Gizmos.color = Color.yellow;
        // For 4:3, dimensionSize is about 5.33, so safeZonesHeight wins: the frame is 14 high and
        // 10.5 wide, with the first line at -7 + 1 + 8 = 2.
        ratio = 4.0f / 3.0f;
        dimensionSize = height * ratio / 2.0f;
        currentHeight = (safeZonesHeight > dimensionSize ? safeZonesHeight : dimensionSize);
        totalHeight = currentHeight * 2.0f;
        currentWidth = (totalHeight / ratio);
        size = new Vector3(currentWidth, totalHeight, 0.0f);
        Gizmos.DrawWireCube(Vector3.zero, size);

        riverTopHeight = -currentHeight + riversHeight + width;
        Gizmos.DrawLine(new Vector3(-currentWidth * 0.5f, riverTopHeight), new Vector3(currentWidth * 0.5f, riverTopHeight));
        Gizmos.DrawLine(new Vector3(-currentWidth * 0.5f, riverTopHeight + 0.75f), new Vector3(currentWidth * 0.5f, riverTopHeight + 0.75f));

    }
}
