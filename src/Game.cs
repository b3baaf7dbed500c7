/*
 * Runs a two-player board match: it keeps the grid of cell codes and drives a per-frame state
 * machine. Each move's clone or jump, its captures, fixing tiles and teleporters are applied to
 * the grid first, then the Board component is told to animate them. initialize must run before
 * startGame, since it builds the grid, both Player objects and a fresh worker for the computer
 * side; startGame then switches to the playing state. In playing, humans act through pickCharacter
 * and the method for their skill, while a player flagged m_isAI (only player 1 can be, as
 * initialize creates them) goes through playAI, which polls a background thread. Every completed
 * move ends in switchToNextPlayer, which swaps the two players and enters neutralPlay, where the
 * neutral-owned pieces of the player who just moved hop once each before play resumes. When no
 * free tile remains or either side cannot move, waitResults fills the leftover cells, shows the
 * outcome and reports the score.
 */
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Update switches on this value every frame. The initialize, paused and results branches do no
    /// work, so pause and clear stop play just by setting the state. count is never entered by play
    /// and only marks an empty m_savedState.
    /// </summary>
    public enum State
    {
        initialize,
        paused,
        playing,
        neutralPlay,
        waitResults,
        results,
        count
    }

    public GameObject m_clonePrefab;
    public GameObject m_teleportPrefab;
    /// <summary>
    /// Indexed by the int value of the current player's hero Skill each time a turn starts, in step
    /// with m_teleportSprites, so both arrays need an entry for every hero value a player can have.
    /// </summary>
    public Sprite[] m_cloneSprites;
    public Sprite[] m_teleportSprites;
    /// <summary>
    /// m_specialClone and m_specialTeleport are handed to the three visible patterns in Start, next
    /// to the two prefabs.
    /// </summary>
    public Sprite m_specialClone;
    public Sprite m_specialTeleport;
    /// <summary>
    /// Any inspector contents are replaced in Start by six fresh instances of
    /// m_captureIndicatorPrefab; getCaptureIndicator hands out idle ones from this pool.
    /// </summary>
    public CaptureIndicator[] m_captureIndicators;
    public GameObject m_captureIndicatorPrefab;
    public GameObject m_turnFeedback;
    /// <summary>
    /// Cached in Start from m_turnFeedback; initialize, Update, clear and switchToNextPlayer drive
    /// the turn banner through it.
    /// </summary>
    TurnFeedback m_turnFeedbackComponent;
    /// <summary>
    /// Holds a prefab in the inspector, but Start overwrites it with an instantiated copy parented
    /// here; after that it is the single live selection marker that showSelected moves and
    /// hideSelected switches off.
    /// </summary>
    public GameObject m_selectedFeedback;
    /// <summary>
    /// Pool of bottom arrows; the tutorial block in Update hands them out in order to arrows that
    /// are neither the hero arrow nor the skill-bar arrow.
    /// </summary>
    public GameObject[] m_tutorialArrowBottom;
    public GameObject m_tutorialHeroArrow;
    public GameObject m_tutorialSkillbarArrow;
    public GameObject m_tutorialUnitArrow;
    /// <summary>
    /// Set by initialize and startGame; the first playable highlight after it gets 1.0 of extra
    /// time instead of -0.5, then the flag is cleared.
    /// </summary>
    bool m_firstGameTurn;

    // Patterns
    [HideInInspector]
    public Pattern m_move = new Pattern();
    /// <summary>
    /// m_move, above, is the normal clone and jump reach, also tested by canMove. m_capture holds
    /// the default capture offsets used by captureAdjacent, captureOneAround and willCapture when
    /// no pattern is passed.
    /// </summary>
    [HideInInspector]
    public Pattern m_capture = new Pattern();
    [HideInInspector]
    public Pattern m_ninja = new Pattern();
    /// <summary>
    /// m_ninja is the wider reach of a loaded ninja skill, used by playNinja and canMove. Only
    /// m_move, m_ninja and this clone-only robot pattern get visuals in Start.
    /// </summary>
    [HideInInspector]
    public Pattern m_cloneOnly = new Pattern();
    [HideInInspector]
    public Pattern m_fixing = new Pattern();
    /// <summary>
    /// Offsets for the between-turn hops of neutral-owned pieces, read by canNeutralMove and
    /// playNeutral.
    /// </summary>
    [HideInInspector]
    public Pattern m_neutralMove = new Pattern();
    /// <summary>
    /// Capture offsets used around the piece a priest skill converts, by both the human and the
    /// computer priest.
    /// </summary>
    [HideInInspector]
    public Pattern m_priestCapture = new Pattern();

    /// <summary>
    /// One value per cell in row-major order, index y * c_width + x. The result fill in waitResults
    /// handles, on its n-th step, every cell whose value is n, for n from 0 to 15.
    /// </summary>
    [HideInInspector]
    public int[] m_fillOrder = new int[Board.c_width * Board.c_height];

    /// <summary>
    /// End-of-match banners; initialize hides both, and waitResults shows one once
    /// m_victoryDefeatDelay finishes.
    /// </summary>
    public VictoryDefeat m_defeat;
    public VictoryDefeat m_victory;

    /// <summary>
    /// Authoritative occupant code of every cell, indexed [y, x]. Moves write here first and then
    /// ask m_board to animate; canMove, the capture scans and getCharacterCount all read it.
    /// </summary>
    int[,] m_characters;
    /// <summary>
    /// Public, so other components can read or set it; the switch in Update is driven by this value
    /// alone.
    /// </summary>
    public State m_state;
    /// <summary>
    /// The state that pause interrupted; State.count means nothing is saved.
    /// </summary>
    State m_savedState = State.count;
    Player[] m_players;
    /// <summary>
    /// Index 0 or 1 of the player to move; initialize and switchToNextPlayer keep m_otherPlayer as
    /// the opposite index.
    /// </summary>
    int m_currentPlayer;
    int m_otherPlayer = 1;
    /// <summary>
    /// Cell of the selected piece. The code writes (-1, -1) to clear it and tests it with isNone;
    /// pickCharacter, selectCharacter and unselectCharacater change its fields in place.
    /// </summary>
    Position m_selected = new Position(-1, -1);
    /// <summary>
    /// Delays the highlight of playable pieces: started at 0 by startGame and at 0.75 by
    /// switchToNextPlayer, and stepped in the playing state.
    /// </summary>
    public Alarm m_showPlayableAlarm = new Alarm();

    // Tutorial
    public Tutorial m_basicsTutorial = new Tutorial();
    /// <summary>
    /// One configured Tutorial per board. initialize resets all five and, in tutorial matches,
    /// points m_tutorial at one of them.
    /// </summary>
    public Tutorial m_warriorTutorial = new Tutorial();
    public Tutorial m_ninjaTutorial = new Tutorial();
    public Tutorial m_priestTutorial = new Tutorial();
    public Tutorial m_robotTutorial = new Tutorial();
    /// <summary>
    /// initialize always sets this, either to one of the five above or to a fresh Tutorial, so the
    /// many handleEvent and isActive calls never meet null once a match is set up.
    /// </summary>
    Tutorial m_tutorial;

    /// <summary>
    /// Paces the leftover-cell fill in waitResults at 0.05 per step; m_currentWaitResultDisplay
    /// counts the steps and is compared with m_fillOrder.
    /// </summary>
    Alarm m_waitResultAlarm = new Alarm();
    int m_currentWaitResultDisplay;
    /// <summary>
    /// Pieces the current player may pick, built once at turn start. switchToNextPlayer sets it to
    /// null, which makes isInPlayableList reject every touch until the next turn start.
    /// </summary>
    List<Position> m_turnPlayable;
    /// <summary>
    /// In tutorial matches, holds each turn start back by 0.5.
    /// </summary>
    Alarm m_tutorialWait = new Alarm();
    /// <summary>
    /// Player index, 0 or 1, that receives the empty cells and the plain neutral pieces during the
    /// result fill.
    /// </summary>
    int m_waitResultCapture = 0;
    /// <summary>
    /// True from initialize or switchToNextPlayer until the once-per-turn setup in the playing
    /// state has run.
    /// </summary>
    bool m_turnStart = true;

    // AI vars
    float m_aiWaitDuration = 3f;
    /// <summary>
    /// Seconds counted during player 1's turn in playAI; 0 marks the first frame of that turn and
    /// triggers the move request. m_aiWaitDuration, above, is the base pause before selecting: 2.5
    /// from initialize, 1.5 from startGame and after each computer move, plus 1 for every teleport
    /// in handleTeleport.
    /// </summary>
    float m_aiWaitAge;
    /// <summary>
    /// Extra pause between showing the selected piece and applying the move, scaled by m_aiSpeed
    /// like the other waits.
    /// </summary>
    float m_aiShowMoveDuration = 1f;
    /// <summary>
    /// Keeps selectCharacter and the skill toggle from being redone every frame while the chosen
    /// move is on show.
    /// </summary>
    bool m_aiShowSelected;
    /// <summary>
    /// Move to play this turn: a scripted tutorial move or the one read from m_aiThread.ai.m_move;
    /// null until one is available.
    /// </summary>
    Move m_aiChosedMove;
    /// <summary>
    /// Worker thread and ai object of the current match; m_aiThreadAborted keeps the previous
    /// match's pair after initialize replaces it.
    /// </summary>
    AIThread m_aiThread;
    AIThread m_aiThreadAborted;

    // Results To Menu
    Alarm m_waitForResultBoard = new Alarm();
    /// <summary>
    /// How long the result phase lasts before the score screen. A touch cuts what is left to 0.5,
    /// and two-human games restart the wait at 1.5.
    /// </summary>
    float m_waitResultsDuration = 5f;

    // Robot
    bool m_robotSecondTurn = false;
    /// <summary>
    /// Cell of the robot's first skill clone while m_robotSecondTurn waits for the second touch;
    /// (-1, -1) otherwise.
    /// </summary>
    Position m_robotFirstClone = new Position(-1, -1);

    /// <summary>
    /// One-second wait before the victory or defeat banner in the result phase.
    /// </summary>
    Alarm m_victoryDefeatDelay = new Alarm();

    // Neutral play
    bool m_neutralStarted = false;
    /// <summary>
    /// Time spent so far on the head of m_neutralPositions; m_neutralStarted, above, tells whether
    /// the queue for this neutral phase has been built.
    /// </summary>
    float m_neutralWaitAge = 0f;
    /// <summary>
    /// Queue of neutral-owned cells still to hop in the current neutral phase, processed from index
    /// 0.
    /// </summary>
    List<Position> m_neutralPositions;

    /// <summary>
    /// Both are fetched in Start from this same GameObject.
    /// </summary>
    ApplicationManager m_applicationManager;
    Board m_board;

    /// <summary>
    /// Runs once. Fetches the sibling components, gives the three visible move patterns their
    /// prefabs and sprites, builds six hidden capture indicators and instantiates the selection
    /// marker. initialize, Update and the play methods all rely on these.
    /// </summary>
    void Start()
    {
        m_applicationManager = GetComponent<ApplicationManager>();
        m_board = GetComponent<Board>();

        m_move.initialize(transform, m_clonePrefab, m_teleportPrefab, m_specialClone, m_specialTeleport);
        m_ninja.initialize(transform, m_clonePrefab, m_teleportPrefab, m_specialClone, m_specialTeleport);
        m_cloneOnly.initialize(transform, m_clonePrefab, m_teleportPrefab, m_specialClone, m_specialTeleport);

        // Six indicators is the most that can fly at once; addCapture still credits captures when
        // getCaptureIndicator finds none idle, just without the floating number.
        m_captureIndicators = new CaptureIndicator[6];

        for (int i = 0; i < 6; i++)
        {
            GameObject obj = Instantiate(m_captureIndicatorPrefab);
            obj.transform.parent = transform;
            // Order 100 exceeds the highest orders that showSelected and displayActionPattern
            // assign, 70 and 75.
            obj.GetComponent<Renderer>().sortingOrder = 100;
            m_captureIndicators[i] = obj.GetComponent<CaptureIndicator>();
            // The indicator's m_textMesh is filled here with the TextMesh on the same object.
            m_captureIndicators[i].m_textMesh = obj.GetComponent<TextMesh>();
            obj.SetActive(false);
        }

        m_turnFeedbackComponent = m_turnFeedback.GetComponent<TurnFeedback>();
        // Overwrites the prefab reference with the instance, so from here on m_selectedFeedback
        // names the live marker.
        m_selectedFeedback = Instantiate(m_selectedFeedback);
        m_selectedFeedback.transform.parent = transform;
    }

    /// <summary>
    /// Prepares a new match on the existing objects. It empties the grid, creates both players,
    /// retires any running worker and makes a new one, applies the difficulty, hides visuals,
    /// resets tutorials, picks who starts and chooses the tutorial. m_state is left at initialize,
    /// so Update does nothing until startGame.
    /// </summary>
    public void initialize(GameParameters parameters)
    {
        // Board cells are indexed [y, x]. Player.none (7) is an empty cell. Players are 0 and 1, 2 is
        // neutral, 3 + id is fixed and 5 + id is neutral-owned.
        m_characters = new int[Board.c_height, Board.c_width];

        // Every cell starts as Player.none; the board's tiles are not touched here.
        for (int y = 0; y < Board.c_height; y++)
        {
            for (int x = 0; x < Board.c_width; x++)
            {
                m_characters[y, x] = Player.none;
            }
        }

        // Array index equals player ID; ID 0 is always created as a human player here.
        m_players = new Player[2];
        addPlayer(0, false, parameters.m_player_1_hero, parameters.m_player_1_skill);
        addPlayer(1, parameters.m_singlePlayer, parameters.m_player_2_hero, parameters.m_player_2_hero); // ID 1 is always the AI

        // A worker may still be running from an earlier match. It is asked to abort and its
        // thread's priority is dropped, with no join, so this call does not wait for it; the old
        // pair stays in m_aiThreadAborted.
        if (m_aiThread != null)
        {
            m_aiThreadAborted = m_aiThread;

            if (m_aiThreadAborted.ai != null)
            {
                m_aiThreadAborted.ai.abortThread();
            }

            if (m_aiThreadAborted.thread != null && m_aiThreadAborted.thread.IsAlive)
            {
                m_aiThreadAborted.thread.Priority = ThreadPriority.Lowest;
            }
        }

        // Each match gets a new worker with its own System.Random; the ai object receives this
        // Game, the Board and that Random.
        m_aiThread = new AIThread();
        m_aiThread.random = new System.Random();
        m_aiThread.ai = new AI(this, m_board, m_aiThread.random);

        // Difficulty 9 selects the hard setting. Any other positive value selects easy with that
        // value as the target capture and the fixed-target flag off. Zero or below selects easy
        // with target 1 and the flag on.
        if (parameters.m_difficulty == 9)
        {
            m_aiThread.ai.setDifficulty(AI.Difficulty.hard);
        }
        else if (parameters.m_difficulty > 0)
        {
            m_aiThread.ai.setDifficulty(AI.Difficulty.easy); // Must set the diff before
            m_aiThread.ai.setTargetCapture(parameters.m_difficulty);
            m_aiThread.ai.setFixedTargetCapture(false);
        }
        else
        {
            m_aiThread.ai.setDifficulty(AI.Difficulty.easy);
            m_aiThread.ai.setTargetCapture(1);
            m_aiThread.ai.setFixedTargetCapture(true);
        }

        // Markers are hidden with the argument true, as clear and switchToNextPlayer do; the play
        // code passes false.
        m_move.hideVisuals(true);
        m_ninja.hideVisuals(true);
        m_cloneOnly.hideVisuals(true);

        m_selectedFeedback.SetActive(false);

        // All five tutorials are reset even though at most one is used, so none keeps progress
        // from an earlier match.
        m_basicsTutorial.reset();
        m_warriorTutorial.reset();
        m_ninjaTutorial.reset();
        m_priestTutorial.reset();
        m_robotTutorial.reset();

        // Play waits for startGame.
        m_state = State.initialize;

        if (parameters.m_startingPlayer == StartingPlayer.random)
        {
            // UnityEngine.Random.Range with int bounds excludes the upper one, so this yields 0 or
            // 1.
            m_currentPlayer = Random.Range(0, 2);
        }
        else
        {
            // Otherwise the StartingPlayer value is cast straight to the player index.
            m_currentPlayer = (int)parameters.m_startingPlayer;
        }

        // E.g., starting player 1 gives other player 0.
        m_otherPlayer = (m_currentPlayer + 1) % 2;
        m_selected = new Position(-1, -1);
        m_aiWaitAge = 0f;
        m_aiChosedMove = null;
        m_turnStart = true;
        m_robotSecondTurn = false;
        m_robotFirstClone = new Position(-1, -1);
        m_neutralWaitAge = 0f;
        m_neutralStarted = false;
        m_currentWaitResultDisplay = 0;
        m_firstGameTurn = true;

        // Puts the turn banner 0.5 below the board's bottom edge, keeping its x and z.
        m_turnFeedback.transform.position = new Vector3(m_turnFeedback.transform.position.x, m_board.getBoardBottomInMeters() - 0.5f, m_turnFeedback.transform.position.z);

        // startGame lowers this to 1.5.
        m_aiWaitDuration = 2.5f;

        // Arrows are initialized every match, even when no tutorial runs.
        for (int i = 0; i < m_tutorialArrowBottom.Length; ++i)
        {
            m_tutorialArrowBottom[i].GetComponent<TutorialArrow>().initialize();
        }

        m_tutorialHeroArrow.GetComponent<TutorialArrow>().initialize();
        m_tutorialSkillbarArrow.GetComponent<TutorialArrow>().initialize();

        // Default for ordinary matches; replaced below in tutorial matches.
        m_tutorial = new Tutorial();

        if (parameters.m_isBasicsTutorial || parameters.m_isSkillTutorial)
        {
            // Arrows are switched on and snapped to their hidden animator state, ready for the
            // tutorial to make them appear.
            setTutorialArrowActive(true);
            hideTutorialArrows(true);

            // The basics flag wins. Otherwise the board name picks the skill tutorial, and an
            // unknown name keeps the fresh Tutorial, which is then activated.
            if (parameters.m_isBasicsTutorial)
            {
                m_tutorial = m_basicsTutorial;
            }
            else if (parameters.m_board == "tutorial_warrior")
            {
                m_tutorial = m_warriorTutorial;
            }
            else if (parameters.m_board == "tutorial_ninja")
            {
                m_tutorial = m_ninjaTutorial;
            }
            else if (parameters.m_board == "tutorial_priest")
            {
                m_tutorial = m_priestTutorial;
            }
            else if (parameters.m_board == "tutorial_robot")
            {
                m_tutorial = m_robotTutorial;
            }

            m_tutorial.setActive(true);
        }

        // The banner is told whether both players are human.
        m_turnFeedbackComponent.initialize(!parameters.m_singlePlayer);

        m_defeat.initialize();
        m_victory.initialize();

        // Banners start hidden; waitResults shows one of them.
        m_defeat.gameObject.SetActive(false);
        m_victory.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts play. The first turn start runs on the next playing frame, the playable alarm is due
    /// at once, and the first computer pause is 1.5.
    /// </summary>
    public void startGame()
    {
        m_firstGameTurn = true;
        m_aiWaitDuration = 1.5f;
        m_state = State.playing;
        m_showPlayableAlarm.start(0f);
    }

    /// <summary>
    /// Hides every marker, indicator and arrow and returns to the initialize state, where Update
    /// does nothing. The grid and players are left as they are.
    /// </summary>
    public void clear()
    {
        m_move.hideVisuals(true);
        m_ninja.hideVisuals(true);
        m_cloneOnly.hideVisuals(true);
        m_turnFeedbackComponent.clear();
        m_selectedFeedback.SetActive(false);

        for (int i = 0; i < m_captureIndicators.Length; i++)
        {
            m_captureIndicators[i].gameObject.SetActive(false);
        }

        m_state = State.initialize;

        // Arrows are snapped hidden before being switched off.
        hideTutorialArrows(true);
        setTutorialArrowActive(false);
    }

    /// <summary>
    /// Turns every tutorial arrow object on or off; hideTutorialArrows only touches arrows that are
    /// active.
    /// </summary>
    public void setTutorialArrowActive(bool active)
    {
        for (int i = 0; i < m_tutorialArrowBottom.Length; ++i)
        {
            m_tutorialArrowBottom[i].SetActive(active);
        }

        m_tutorialHeroArrow.SetActive(active);
        m_tutorialSkillbarArrow.SetActive(active);
    }

    /// <summary>
    /// With immediate, each active arrow jumps to the hidden animator state. Otherwise each active
    /// arrow plays disappear unless it is already in hidden or disappear, so calling this every
    /// frame, as waitResults does, does not restart the fade.
    /// </summary>
    public void hideTutorialArrows(bool immediate)
    {
        for (int i = 0; i < m_tutorialArrowBottom.Length; ++i)
        {
            if (m_tutorialArrowBottom[i].activeInHierarchy)
            {
                Animator animator = m_tutorialArrowBottom[i].GetComponent<Animator>();

                AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(0);

                if (immediate)
                {
                    animator.Play("hidden");
                }
                else
                {
                    if (!current.IsName("hidden") && !current.IsName("disappear"))
                    {
                        animator.Play("disappear");
                    }
                }
            }
        }

        // The hero and skill-bar arrows follow the same two rules.
        if (immediate)
        {
            if (m_tutorialHeroArrow.activeInHierarchy)
            {
                Animator animator = m_tutorialHeroArrow.GetComponent<Animator>();
                animator.Play("hidden");
            }

            if (m_tutorialSkillbarArrow.activeInHierarchy)
            {
                Animator animator = m_tutorialSkillbarArrow.GetComponent<Animator>();
                animator.Play("hidden");
            }
        }
        else
        {
            if (m_tutorialHeroArrow.activeInHierarchy)
            {
                Animator animator = m_tutorialHeroArrow.GetComponent<Animator>();

                AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(0);

                if (!current.IsName("hidden") && !current.IsName("disappear"))
                {
                    animator.Play("disappear");
                }
            }

            if (m_tutorialSkillbarArrow.activeInHierarchy)
            {
                Animator animator = m_tutorialSkillbarArrow.GetComponent<Animator>();

                AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(0);

                if (!current.IsName("hidden") && !current.IsName("disappear"))
                {
                    animator.Play("disappear");
                }
            }
        }
    }

    /// <summary>
    /// Replaces the slot at ID; m_players must already be the two-element array made in initialize.
    /// </summary>
    public void addPlayer(int ID, bool isAI, Skill hero, Skill skill)
    {
        m_players[ID] = new Player(ID, isAI, hero, skill);
    }

    /// <summary>
    /// Forwards to the current match's ai object, which exists only once initialize has run.
    /// </summary>
    public void setDifficulty(AI.Difficulty difficulty)
    {
        m_aiThread.ai.setDifficulty(difficulty);
    }

    /// <summary>
    /// Turns the fixed-target flag off and then sets the new target on the current ai object.
    /// </summary>
    public void setAITargetCapture(int targetCapture)
    {
        m_aiThread.ai.setFixedTargetCapture(false);
        m_aiThread.ai.setTargetCapture(targetCapture);
    }

    public void addCharacter(Position position, int playerID)
    {
        addCharacter(position.x, position.y, playerID);
    }

    /// <summary>
    /// Writes the code at [y, x] (note the swapped index order) and clears the board's visual for
    /// the cell; callers then play appear or capture to show the new occupant. Any code can be
    /// written, including the neutral-owned ones moved by playNeutral.
    /// </summary>
    public void addCharacter(int x, int y, int playerID)
    {
        m_characters[y, x] = playerID;
        m_board.clearCharacter(x, y);
    }

    public void removeCharacter(Position position)
    {
        removeCharacter(position.x, position.y);
    }

    /// <summary>
    /// Empties the cell and clears its visual; callers play disappear afterwards.
    /// </summary>
    public void removeCharacter(int x, int y)
    {
        m_characters[y, x] = Player.none;
        m_board.clearCharacter(x, y);
    }

    /// <summary>
    /// Per-frame state machine. The initialize, paused and results branches are empty, which is how
    /// pause and clear freeze the match.
    /// </summary>
    void Update()
    {
        switch (m_state)
        {
            case State.initialize:
                {

                    break;
                }
            case State.paused:
                {

                    break;
                }
            case State.playing:
                {
                    // Tutorial arrows: when the tutorial advances a step, the shown arrows fade
                    // out, then the arrows for the current step are placed and made to appear.
                    if (m_tutorial.isActive())
                    {
                        m_tutorial.update();

                        if (m_tutorial.hasStepped())
                        {
                            hideTutorialArrows(false);
                        }

                        int arrowCount = m_tutorial.getArrowCount();

                        if (arrowCount != 0)
                        {
                            int currentArrow = 0;

                            // Skips the leading bottom arrows that are already in their appear
                            // state, so a new arrow takes the first one that is not.
                            while (currentArrow < m_tutorialArrowBottom.Length && m_tutorialArrowBottom[currentArrow].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("appear"))
                                ++currentArrow;

                            for (int i = 0; i < arrowCount; ++i)
                            {
                                // The flag tells the tutorial whether player 0, always created as
                                // human, is the one to move.
                                if (m_tutorial.getShowArrow(i, m_currentPlayer == 0))
                                {
                                    Vector3 in_vPosition = m_tutorial.getArrowPosition(i);
                                    GameObject p_arrow = null;

                                    float contentOffset = 0.0f;

                                    // Hero and skill-bar arrows use their own objects with fixed
                                    // offsets; e.g., the hero arrow is raised 0.5 and moved -3 on
                                    // z.
                                    if (m_tutorial.isHeroArrow(i))
                                    {
                                        p_arrow = m_tutorialHeroArrow;

                                        in_vPosition += new Vector3(0.0f, 0.5f, -3.0f);
                                    }
                                    else if (m_tutorial.isSkillbarArrow(i))
                                    {
                                        p_arrow = m_tutorialSkillbarArrow;

                                        in_vPosition += new Vector3(0.0f, 1.25f, -3.0f);
                                    }
                                    else
                                    {
                                        // Every other arrow takes the next bottom arrow of the
                                        // pool and sits 1 above its target.
                                        p_arrow = m_tutorialArrowBottom[currentArrow++];

                                        in_vPosition += new Vector3(0.0f, 1.0f, 0.0f);

                                        OffsetDirection offsetDirection = m_tutorial.getContentOffsetDirection(i);

                                        // Content offset: x below -3 or a right offset direction
                                        // gives +0.55, x above 3 or a left direction gives -0.55,
                                        // otherwise 0. The left-edge test comes first, so x = -3.5
                                        // gives +0.55 even when the direction says left.
                                        if (in_vPosition.x < -3.0f || offsetDirection == OffsetDirection.right)
                                            contentOffset = 0.55f;
                                        else if (in_vPosition.x > 3.0f || offsetDirection == OffsetDirection.left)
                                            contentOffset = -0.55f;
                                    }

                                    p_arrow.GetComponent<TutorialArrow>().setText(m_tutorial.getArrowText(i).ToUpper());

                                    p_arrow.GetComponent<TutorialArrow>().setContentOffset(contentOffset);
                                    // Arrows are placed in screen pixels, converted from the world
                                    // point through the application camera.
                                    p_arrow.transform.position = m_applicationManager.getCamera().WorldToScreenPoint(in_vPosition);

                                    p_arrow.GetComponent<Animator>().Play("appear");

                                    // The tutorial sound plays once for each arrow shown this
                                    // frame.
                                    Audio.play(Audio.get().m_tutorial);
                                }
                            }
                        }
                    }

                    // Runs once per turn. In tutorials a 0.5 wait runs first, and each frame of it
                    // leaves the switch early so only the capture indicators animate. Afterwards
                    // the board and banner start the turn, the visible patterns take the current
                    // hero's sprites and the playable list is cached.
                    if (m_turnStart)
                    {
                        if (m_tutorial.isActive() && !m_tutorialWait.m_isActive)
                            m_tutorialWait.start(0.5f);

                        m_tutorialWait.step();

                        // The break leaves the whole playing branch for this frame, so no input is
                        // read during the wait.
                        if (m_tutorialWait.m_isActive && !m_tutorialWait.isFinished())
                        {
                            updateCaptureIndicators();

                            break;
                        }

                        m_turnFeedbackComponent.turnStart(m_currentPlayer);
                        m_board.startTurn();

                        Skill hero = getCurrentPlayer().m_hero;
                        // Sprites are taken from the arrays by the hero's enum index.
                        m_move.setSprites(m_cloneSprites[(int)hero], m_teleportSprites[(int)hero]);
                        m_ninja.setSprites(m_cloneSprites[(int)hero], m_teleportSprites[(int)hero]);
                        m_cloneOnly.setSprites(m_cloneSprites[(int)hero], m_teleportSprites[(int)hero]);

                        // Built with a loaded ninja skill counted, since getPlayableCharacters
                        // defaults withSkill to true.
                        m_turnPlayable = getPlayableCharacters(m_currentPlayer);

                        m_turnStart = false;
                    }

                    
                    m_showPlayableAlarm.step();

                    // The highlight gets -0.5 of extra time normally and 1.0 on the first turn
                    // after startGame.
                    if (m_showPlayableAlarm.isFinished())
                    {
                        float additionalTime = -0.5f;

                        if (m_firstGameTurn)
                        {
                            additionalTime = 1.0f;
                            m_firstGameTurn = false;
                        }

                        m_board.displayPlayableCharacters(m_currentPlayer, m_turnPlayable, additionalTime);
                    }

                    Player player = getCurrentPlayer();

                    // Hero animators: the mover's hero plays its skill clip while the skill is
                    // toggled on, and every other hero idles. Each Play passes the current
                    // normalizedTime, so a switch keeps the clip's phase. Clip names come from the
                    // hero's Skill name, e.g. ninja_hero_idle.
                    AnimatorStateInfo tempAnimatorStateInfoP1 = m_board.m_heroAnimatorP1.GetCurrentAnimatorStateInfo(0);
                    AnimatorStateInfo tempAnimatorStateInfoP2 = m_board.m_heroAnimatorP2.GetCurrentAnimatorStateInfo(0);

                    float fTempCurrentClipTimeP1 = tempAnimatorStateInfoP1.normalizedTime;
                    float fTempCurrentClipTimeP2 = tempAnimatorStateInfoP2.normalizedTime;

                    string p1Idle = getPlayerHero(0).ToString() + "_hero_idle";
                    string p1Skill = getPlayerHero(0).ToString() + "_hero_skill";

                    string p2Idle = getPlayerHero(1).ToString() + "_hero_idle";
                    string p2Skill = getPlayerHero(1).ToString() + "_hero_skill";

                    if (player.getUseSkill())
                    {
                        if (m_currentPlayer == 0)
                        {
                            if (!tempAnimatorStateInfoP1.IsName(p1Skill))
                            {
                                m_board.m_heroAnimatorP1.Play(p1Skill, -1, fTempCurrentClipTimeP1);
                            }

                            if (!tempAnimatorStateInfoP2.IsName(p2Idle))
                            {
                                m_board.m_heroAnimatorP2.Play(p2Idle, -1, fTempCurrentClipTimeP2);
                            }
                        }
                        else
                        {
                            if (!tempAnimatorStateInfoP1.IsName(p1Idle))
                            {
                                m_board.m_heroAnimatorP1.Play(p1Idle, -1, fTempCurrentClipTimeP1);
                            }

                            if (!tempAnimatorStateInfoP2.IsName(p2Skill))
                            {
                                m_board.m_heroAnimatorP2.Play(p2Skill, -1, fTempCurrentClipTimeP2);
                            }
                        }
                    }
                    else
                    {
                        if (!tempAnimatorStateInfoP1.IsName(p1Idle))
                        {
                            m_board.m_heroAnimatorP1.Play(p1Idle, -1, fTempCurrentClipTimeP1);
                        }

                        if (!tempAnimatorStateInfoP2.IsName(p2Idle))
                        {
                            m_board.m_heroAnimatorP2.Play(p2Idle, -1, fTempCurrentClipTimeP2);
                        }
                    }

                    // Humans go to the method for their skill; each reads touches itself and calls
                    // switchToNextPlayer once a move is complete.
                    if (!player.m_isAI)
                    {
                        switch (player.m_skill)
                        {
                            case Skill.ninja:
                                {
                                    playNinja();
                                    break;
                                }
                            case Skill.priest:
                                {
                                    playPriest();
                                    break;
                                }
                            case Skill.warrior:
                                {
                                    playWarrior();
                                    break;
                                }
                            case Skill.robot:
                                {
                                    playRobot();
                                    break;
                                }
                        }
                    }
                    else
                    {
                        playAI();
                    }

                    updateCaptureIndicators();

                    // Both skill bars are refreshed every frame from the players' loading
                    // percentages.
                    updateSkillLoading(0, getPlayer(0).getSkillLoadingPercentage());
                    updateSkillLoading(1, getPlayer(1).getSkillLoadingPercentage());

                    // End check on every frame, after the move: the match ends when no free empty
                    // tile is left or either player has no movable plain piece, a loaded ninja
                    // skill included. The tutorial is told and the result phase starts with a 5
                    // wait.
                    if (!isThereAFreeTile() || isOutOfMoves(0, true) || isOutOfMoves(1, true))
                    {
                        m_tutorial.handleEvent(TutorialEvent.gameEnd);

                        m_state = State.waitResults;
                        m_waitForResultBoard.start(m_waitResultsDuration);
                    }

                    break;
                }
            // Runs after each turn switch. The neutral-owned pieces of the player who just moved
            // (code 5 + that ID) hop one at a time in random order, paced by m_aiSpeed; when none
            // are left, play returns to the playing state.
            case State.neutralPlay:
                {
                    // After switchToNextPlayer, m_otherPlayer is the player who just moved.
                    int neutralID = m_otherPlayer;

                    if (!m_neutralStarted)
                    {
                        // Runs once per neutral phase: the turn banner is hidden and every
                        // neutral-owned cell of that player is queued in row order.
                        m_turnFeedbackComponent.hide(true);

                        m_neutralPositions = new List<Position>();

                        for (int y = 0; y < Board.c_height; y++)
                        {
                            for (int x = 0; x < Board.c_width; x++)
                            {
                                if (getCharacter(x, y) - Player.player_1_neutral == neutralID) // When neutral, 5 + playerID
                                {
                                    m_neutralPositions.Add(new Position(x, y));
                                }
                            }
                        }

                        // Random reorder: each slot i, while i < Count - 2, is swapped with a
                        // random slot from i to the end of the list.
                        for (int i = 0; i < m_neutralPositions.Count - 2; ++i)
                        {
                            int randomIndex = Random.Range(i, m_neutralPositions.Count);

                            if (i != randomIndex)
                            {
                                Position temp = m_neutralPositions[randomIndex];
                                m_neutralPositions[randomIndex] = m_neutralPositions[i];
                                m_neutralPositions[i] = temp;
                            }
                        }

                        m_neutralWaitAge = 0f;
                        m_neutralStarted = true;
                    }

                    // Head of the queue: if it can hop, the marker appears at 0.5 × m_aiSpeed and
                    // the hop happens at 0.85 × m_aiSpeed, after which it is dequeued. A piece
                    // that cannot hop is dequeued on the same frame without a wait. E.g., speed 2
                    // shows the marker after 1 and hops after 1.7.
                    if (m_neutralPositions.Count > 0)
                    {
                        Position selected = m_neutralPositions[0];

                        if (canNeutralMove(neutralID, selected.x, selected.y))
                        {
                            m_neutralWaitAge += Time.deltaTime;
                            float fNeutralSpeed = m_applicationManager.m_datas.m_aiSpeed;

                            // The activeInHierarchy test places the marker only once per piece.
                            if (m_neutralWaitAge >= 0.5f * fNeutralSpeed && !m_selectedFeedback.activeInHierarchy)
                            {
                                showSelected(selected.x, selected.y);
                            }

                            if (m_neutralWaitAge >= 0.85f * fNeutralSpeed)
                            {
                                playNeutral(selected.x, selected.y);
                                m_neutralPositions.RemoveAt(0);
                                m_neutralWaitAge = 0f;

                                hideSelected();
                            }
                        }
                        else
                        {
                            m_neutralPositions.RemoveAt(0);
                        }
                    }
                    else
                    {
                        // Queue empty: the next playing frame runs the turn start, since
                        // switchToNextPlayer set m_turnStart.
                        m_state = State.playing;
                        m_neutralStarted = false;
                    }

                    // Indicators and skill bars keep updating during the hops, since hops can
                    // capture.
                    updateCaptureIndicators();

                    updateSkillLoading(0, getPlayer(0).getSkillLoadingPercentage());
                    updateSkillLoading(1, getPlayer(1).getSkillLoadingPercentage());

                    break;
                }
            // Result phase: fades tutorial arrows, fills the leftover cells in 16 timed steps,
            // shows the banner against the computer, waits, then reports the score.
            case State.waitResults:
                {
                    hideTutorialArrows(false);

                    updateCaptureIndicators();

                    // An m_age of 0 is taken as the first frame of this phase, before the board
                    // wait is stepped below; the banner delay, the fill alarm and the fill owner
                    // are set up here.
                    if (m_waitForResultBoard.m_age == 0f)
                    {
                        m_victoryDefeatDelay.start(1f);

                        m_waitResultAlarm.start(0.05f);

                        m_waitResultCapture = 0;

                        // If player 0 is out of moves, ninja skill included as in the end
                        // check, the empty tiles are filled for player 1 (m_waitResultCapture =
                        // 1). Otherwise they are filled for player 0.
                        if (isOutOfMoves(0, true))
                        {
                            m_waitResultCapture = 1;
                        }
                    }

                    // Against a human second player, the banner delay is stopped on its first
                    // frame and the board wait is restarted at 1.5.
                    m_victoryDefeatDelay.step();

                    if (!getPlayer(1).m_isAI && m_victoryDefeatDelay.m_isActive)
                    {
                        m_victoryDefeatDelay.stop();
                        m_waitForResultBoard.start(1.5f);
                    }

                    if (m_victoryDefeatDelay.isFinished())
                    {
                        // Player 0 wins only with strictly more pieces, fixed ones counted; a tie
                        // is a defeat, e.g. 20 against 20 gives 0. The 16 fill steps of 0.05 add
                        // up to 0.8, less than the banner's delay of 1.
                        int result = getCharacterCount(0) - getCharacterCount(1);

                        if (result <= 0)
                        {
                            m_defeat.show(Localization.getLine(LineID.ResultMenu_defeat));
                            Audio.play(Audio.get().m_defeat);
                        }
                        else
                        {
                            m_victory.show(Localization.getLine(LineID.ResultMenu_victory));
                            Audio.play(Audio.get().m_victory);
                        }
                    }

                    m_waitResultAlarm.step();

                    // Each fill step handles the cells whose m_fillOrder equals the step. An empty
                    // free cell goes to player 0 on fixing_p1, to player 1 on fixing_p2, and
                    // otherwise to m_waitResultCapture; a plain neutral piece is captured by
                    // m_waitResultCapture. Player, fixed and neutral-owned pieces stay as they
                    // are.
                    if (m_waitResultAlarm.isFinished())
                    {
                        for (int y = 0; y < Board.c_height; ++y)
                        {
                            for (int x = 0; x < Board.c_width; ++x)
                            {
                                if (m_fillOrder[y * Board.c_width + x] == m_currentWaitResultDisplay)
                                {
                                    if (m_board.isFreeTile(x, y))
                                    {
                                        int characterType = m_characters[y, x];
                                        
                                        Tile tile = m_board.getTile(x, y);

                                        if (characterType == Player.none)
                                        {
                                            if (tile == Tile.fixing_p1)
                                            {
                                                addCharacter(x, y, 0);
                                                m_board.appear(x, y, 0, 0f);
                                            }
                                            else if (tile == Tile.fixing_p2)
                                            {
                                                addCharacter(x, y, 1);
                                                m_board.appear(x, y, 1, 0f);
                                            }
                                            else
                                            {
                                                addCharacter(x, y, m_waitResultCapture);
                                                m_board.appear(x, y, m_waitResultCapture, 0f);
                                            }
                                        }
                                        else if (characterType == Player.neutral) // neutral
                                        {
                                            addCharacter(x, y, m_waitResultCapture);
                                            m_board.capture(x, y, Player.neutral, m_waitResultCapture, 0f);
                                        }
                                    }
                                }
                            }
                        }

                        // Steps 0 to 15 run. After the 16th the alarm is not restarted, so cells
                        // with an m_fillOrder of 16 or more are never filled.
                        m_currentWaitResultDisplay++;

                        if (m_currentWaitResultDisplay < 16)
                        {
                            m_waitResultAlarm.start(0.05f);
                        }
                    }

                    // Any touch closes the banner on show and leaves 0.5 of the board wait, by
                    // setting the age to duration - 0.5.
                    if (InputManager.getTouchCount() > 0)
                    {
                        if (m_defeat.isActive())
                        {
                            m_defeat.hide();
                            m_waitForResultBoard.m_age = m_waitForResultBoard.m_duration - 0.5f;
                        }

                        if (m_victory.isActive())
                        {
                            m_victory.hide();
                            m_waitForResultBoard.m_age = m_waitForResultBoard.m_duration - 0.5f;
                        }
                    }

                    m_waitForResultBoard.step();

                    // Board wait over. Against the computer, the banner object is switched off and
                    // a win advances the level or the tutorial; the result of winCurrentLevel
                    // decides whether the score screen appears. Two-human games always show it.
                    // Then the state parks in results.
                    if (m_waitForResultBoard.isFinished())
                    {
                        int blueCount = getCharacterCount(0);
                        int redCount = getCharacterCount(1);

                        bool isWin = true;

                        if (getPlayer(1).m_isAI)
                        {
                            int result = blueCount - redCount;

                            if (result <= 0)
                            {
                                m_defeat.gameObject.SetActive(false);
                            }
                            else
                            {
                                m_victory.gameObject.SetActive(false);

                                if (!m_applicationManager.isTutorial())
                                    isWin = m_applicationManager.winCurrentLevel();
                                else
                                    m_applicationManager.winTutorial();
                            }
                        }

                        if (isWin)
                            m_applicationManager.GameUI_showResult(blueCount, redCount);

                        m_state = State.results;
                    }

                    break;
                }
            case State.results:
                {

                    break;
                }
        }
    }

    /// <summary>
    /// The loop condition fails at once when no list is cached, so nothing is playable between
    /// switchToNextPlayer and the next turn start.
    /// </summary>
    private bool isInPlayableList(Position p)
    {
        for (int i = 0; m_turnPlayable != null && i < m_turnPlayable.Count; i++)
        {
            if (p.equals(m_turnPlayable[i])) return true;
        }

        return false;
    }

    /// <summary>
    /// Selects only on a new touch this frame that hits one of the player's own plain pieces listed
    /// in m_turnPlayable. Other touches leave the selection alone, so the play methods can read the
    /// same touch as a target.
    /// </summary>
    void pickCharacter(int playerID)
    {
        if (InputManager.getTouchCount() > 0 && InputManager.isNewTouch(0))
        {
            Position position = getTouchCoordinates();

            if (m_board.isInBoard(position.x, position.y) && m_characters[position.y, position.x] == playerID
                && isInPlayableList(position))
            {
                m_tutorial.handleEvent(TutorialEvent.anyCharacterSelected);
                selectCharacter(position.x, position.y);
            }
        }
    }

    /// <summary>
    /// Returns the previously selected piece to its playable look, records the new cell, marks it
    /// on the board and plays a select clip for the current hero. playAI uses it to show the
    /// computer's choice.
    /// </summary>
    void selectCharacter(int xInd, int yInd)
    {
        if (!m_selected.isNone())
        {
            m_board.playable(m_selected, m_currentPlayer, 0f);
        }

        m_selected.x = xInd;
        m_selected.y = yInd;

        m_board.select(xInd, yInd, m_currentPlayer);

        showSelected(xInd, yInd);

        Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_select));
    }


    public void unselectCharacater()
    {
        m_selected.x = -1;
        m_selected.y = -1;

        hideSelected();
    }

    /// <summary>
    /// Places the marker half a unit in front of the tile, with a child sorting order of 70 - y *
    /// 10, e.g. 50 on row 2.
    /// </summary>
    public void showSelected(int xInd, int yInd)
    {
        m_selectedFeedback.SetActive(true);
        m_selectedFeedback.transform.position = m_board.getTilePosition(xInd, yInd) + new Vector3(0.0f, 0.0f, -0.5f);
        m_selectedFeedback.transform.GetChild(0).GetComponent<Renderer>().sortingOrder = 70 - yInd * 10;
    }

    public void hideSelected()
    {
        m_selectedFeedback.SetActive(false);
    }

    /// <summary>
    /// Shows the pattern's markers around position on free, empty tiles and hides those whose
    /// target is blocked; actions of type none are left untouched. With hideOthers, the other two
    /// visible patterns are hidden first. isSpecial is passed to each shown action's setSpecial.
    /// </summary>
    void displayActionPattern(Pattern pattern, Position position, bool hideOthers = true, bool isSpecial = false)
    {
        if (hideOthers)
        {
            if (pattern != m_move)
            {
                m_move.hideVisuals(false);
            }

            if (pattern != m_ninja)
            {
                m_ninja.hideVisuals(false);
            }


            if (pattern != m_cloneOnly)
            {
                m_cloneOnly.hideVisuals(false);
            }
        }

        if (!position.isNone())
        {
            for (int i = 0; i < pattern.m_actions.Length; i++)
            {
                if (pattern.m_actions[i].m_type != ActionType.none)
                {
                    Action action = pattern.m_actions[i];
                    int nextX = position.x + action.m_xOffset;
                    int nextY = position.y + action.m_yOffset;

                    // isFreeTile is tested first, and && stops on false, so m_characters is
                    // indexed only after that test passes.
                    if (m_board.isFreeTile(nextX, nextY) && m_characters[nextY, nextX] == Player.none)
                    {
                        action.m_visual.SetActive(true);
                        action.m_visual.transform.position = m_board.getTilePosition(nextX, nextY) + new Vector3(0.0f, 0.0f, -1.0f);
                        action.setSpecial(isSpecial);
                        // An order of 75 - y * 10 puts a marker 5 above a selection marker on the
                        // same row, e.g. 55 against 50 on row 2.
                        action.m_spriteRenderer.sortingOrder = 75 - nextY * 10;
	                }
                    else
                    {
                        action.m_visual.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when the tile is the opponent's fixing tile for playerID: player 1 on fixing_p1 or
    /// player 0 on fixing_p2. Callers then give the piece on it to the other player.
    /// </summary>
    bool isOnFixingTile(int x, int y, int playerID)
    {
        Tile fixingTile = m_board.getTile(x, y);

        bool isOnFixing = (fixingTile == Tile.fixing_p1 && playerID == 1) || (fixingTile == Tile.fixing_p2 && playerID == 0);

        return isOnFixing;
    }

    /// <summary>
    /// Returns the first indicator that is neither running nor waiting on its delay, or null when
    /// all six are busy.
    /// </summary>
    CaptureIndicator getCaptureIndicator()
    {
        for (int i = 0; i < m_captureIndicators.Length; i++)
        {
            if (!m_captureIndicators[i].m_started && !m_captureIndicators[i].m_delay.m_isActive)
            {
                return m_captureIndicators[i];
            }
        }

        return null;
    }

    void updateCaptureIndicators()
    {
        for (int i = 0; i < m_captureIndicators.Length; i++)
        {
            m_captureIndicators[i].update();
        }
    }

    /// <summary>
    /// Credits count captures to playerID and, when an indicator is free, flies the number from the
    /// tile to that player's skill bar after delay. A count of zero or less does nothing.
    /// </summary>
    void addCapture(int playerID, int count, int x, int y, float delay = 0f)
    {
        if (count > 0)
        {
            m_players[playerID].addCapture(count);

            CaptureIndicator indicator = getCaptureIndicator();

            if (indicator != null)
            {
                Vector3 from = m_board.getTilePosition(x, y);
                Vector3 to = m_board.getSkillBarPosition(playerID);
                indicator.start(count, from, to, delay);
            }
        }
    }

    /// <summary>
    /// Human ninja turn. With the skill toggled on, m_ninja is shown as a special pattern on top of
    /// m_move and becomes the reach for the touch. A target inside the skill radius whose offset is
    /// not a move in m_ninja but is one in m_move falls back to the normal action and turns the
    /// toggle off, so the skill is not spent. After the move come captures, fixing, the teleporter,
    /// the opponent's fixing tile, the tutorial record and the turn switch.
    /// </summary>
    void playNinja()
    {
        Player player = getCurrentPlayer();

        pickCharacter(m_currentPlayer);

        if (!m_selected.isNone())
        {
            Pattern normalMove = m_move;
            // While the skill is off, skillMove stays m_move, so the fallback below reads the same
            // pattern again.
            Pattern skillMove = m_move;

            displayActionPattern(normalMove, m_selected, false);

            if (player.getUseSkill())
            {
                skillMove = m_ninja;
                displayActionPattern(skillMove, m_selected, false, true);

                m_board.setUseSkill(m_selected, true);

                m_cloneOnly.hideVisuals(false);
            }
            else
            {
                m_board.setUseSkill(m_selected, false);

                m_cloneOnly.hideVisuals(false);
                m_ninja.hideVisuals(false);
            }

            if (InputManager.getTouchCount() > 0 && InputManager.isNewTouch(0))
            {
                Position touchPosition = getTouchCoordinates();

                if (m_board.isFreeTile(touchPosition.x, touchPosition.y) && m_characters[touchPosition.y, touchPosition.x] == Player.none)
                {
                    int xDiff = touchPosition.x - m_selected.x;
                    int yDiff = touchPosition.y - m_selected.y;

                    if (xDiff != 0 || yDiff != 0)
                    {
                        // The radius is a square reach: radius 2 accepts offsets of up to 2 on
                        // each axis, diagonals included.
                        if ((Mathf.Abs(xDiff) <= skillMove.m_radius && Mathf.Abs(yDiff) <= skillMove.m_radius))
                        {
                            Action action = skillMove.getAction(xDiff, yDiff);

                            if (!action.isAMove() && (Mathf.Abs(xDiff) <= normalMove.m_radius && Mathf.Abs(yDiff) <= normalMove.m_radius))
                            {
                                action = normalMove.getAction(xDiff, yDiff);

                                if (action.isAMove())
                                {
                                    player.setUseSkill(false);
                                }
                            }

                            if (action.isAMove())
                            {
                                // Recorded after the fallback, so the skill flag shows whether the
                                // skill is really used.
                                Move generatedMove = new Move(action.m_type, player.getUseSkill(), m_selected.x, m_selected.y, touchPosition.x, touchPosition.y);

                                if (action.m_type == ActionType.clone)
                                {
                                    addCharacter(touchPosition, m_currentPlayer);
                                    m_board.appear(touchPosition, m_currentPlayer, 0f);

                                    m_tutorial.handleEvent(TutorialEvent.cloned);
                                }
                                else if (action.m_type == ActionType.teleport)
                                {
                                    addCharacter(touchPosition, m_currentPlayer);
                                    m_board.appear(touchPosition, m_currentPlayer, 0f);

                                    removeCharacter(m_selected);
                                    m_board.disappear(m_selected, m_currentPlayer);

                                    m_tutorial.handleEvent(TutorialEvent.teleported);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                                // The skill is spent only now, once the move has been applied.
                                if (player.getUseSkill())
                                {
                                    player.useSkill();

                                    m_board.setHint(touchPosition, true);

                                    m_tutorial.handleEvent(TutorialEvent.skillUsed);
                                }

                                // Captures around the landing come first and are credited at once;
                                // then the fixing tile, then the teleporter, whose captures
                                // handleTeleport credits itself and which are added here only for
                                // the tutorial event.
                                int capture = captureAdjacent(touchPosition).Count;
                                addCapture(m_currentPlayer, capture, touchPosition.x, touchPosition.y);

                                handleFixing(touchPosition.x, touchPosition.y);

                                capture += handleTeleport(touchPosition.x, touchPosition.y, m_selected.x, m_selected.y).Count;

                                if (capture > 0)
                                {
                                    m_tutorial.handleEvent(TutorialEvent.captured);
                                }

                                // Landing on the opponent's fixing tile hands the new piece to the
                                // opponent.
                                if (isOnFixingTile(touchPosition.x, touchPosition.y, m_currentPlayer))
                                {
                                    removeCharacter(touchPosition);
                                    addCharacter(touchPosition, m_otherPlayer);
                                    m_board.appear(touchPosition, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }

                                // The tutorial receives the completed move before the turn
                                // switches.
                                m_tutorial.setPlayerMove(generatedMove);

                                switchToNextPlayer();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Human priest turn. With the skill on and the opponent having playable pieces off fixing
    /// tiles, selecting one of one's own playable pieces sacrifices it and turns a random such
    /// opponent piece into one's own, capturing around it with m_priestCapture. With no opponent
    /// target, the toggle is turned off. With the skill off, it plays an ordinary m_move move.
    /// </summary>
    void playPriest()
    {
        Player player = getCurrentPlayer();

        Pattern normal = m_move;

        pickCharacter(m_currentPlayer);

        // Opponent targets ignore the ninja skill and leave out pieces standing on fixing tiles;
        // the player's own candidates only ignore the ninja skill.
        List<Position> opponentCharacters = getPlayableCharacters(m_otherPlayer, false, false);
        List<Position> playableCharacterList = getPlayableCharacters(m_currentPlayer, false);

        // The hint is hidden every frame and shown again only while the skill can apply.
        m_board.hidePriestHint(m_currentPlayer);

        if (player.getUseSkill())
        {
            m_move.hideVisuals(true);

            if (opponentCharacters.Count > 0)
            {
                m_board.showPriestHint(m_currentPlayer);

                if (!m_selected.isNone())
                {
                    // A selection that is not in the player's own playable list is dropped instead
                    // of being sacrificed.
                    if (!playableCharacterList.Contains(m_selected))
                    {
                        unselectCharacater();
                    }
                    else
                    {
                        player.useSkill();

                        Position sacrificed = m_selected;
                        removeCharacter(m_selected);
                        m_board.disappear(m_selected, m_currentPlayer);
                        unselectCharacater();
                        Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                        // The converted piece is chosen at random among the targets, not by touch.
                        Position position = opponentCharacters[Random.Range(0, opponentCharacters.Count)];

                        addCharacter(position, m_currentPlayer);
                        m_board.capture(position.x, position.y, m_otherPlayer, m_currentPlayer);

                        m_board.setHint(position, true);

                        // Captures around the converted piece play with a 0.5 delay.
                        int capture = captureAdjacent(position, 0.5f, m_priestCapture).Count;
                        addCapture(m_currentPlayer, capture, position.x, position.y);

                        if (isOnFixingTile(position.x, position.y, m_currentPlayer))
                        {
                            removeCharacter(position);
                            addCharacter(position, m_otherPlayer);
                            m_board.appear(position, m_otherPlayer, 0f);
                        }

                        if (capture > 0)
                        {
                            m_tutorial.handleEvent(TutorialEvent.captured);
                        }

                        // Recorded with ActionType.none, from the sacrificed cell to the converted
                        // one.
                        Move generatedMove = new Move(ActionType.none, true, sacrificed.x, sacrificed.y, position.x, position.y);

                        m_tutorial.setPlayerMove(generatedMove);

                        switchToNextPlayer();

                        m_board.hidePriestHint(m_currentPlayer);
                    }
                }
            }
            else
            {
                player.setUseSkill(false);
            }
        }
        else
        {
            if (!m_selected.isNone())
            {
                displayActionPattern(normal, m_selected, true);

                if (InputManager.getTouchCount() > 0 && InputManager.isNewTouch(0))
                {
                    Position touchPosition = getTouchCoordinates();

                    if (m_board.isFreeTile(touchPosition.x, touchPosition.y) && m_characters[touchPosition.y, touchPosition.x] == Player.none)
                    {
                        int xDiff = touchPosition.x - m_selected.x;
                        int yDiff = touchPosition.y - m_selected.y;

                        if (xDiff != 0 || yDiff != 0)
                        {
                            if ((Mathf.Abs(xDiff) <= normal.m_radius && Mathf.Abs(yDiff) <= normal.m_radius))
                            {
                                Action action = normal.getAction(xDiff, yDiff);

                                if (action.isAMove())
                                {
                                    Move generatedMove = new Move(action.m_type, false, m_selected.x, m_selected.y, touchPosition.x, touchPosition.y);

                                    if (action.m_type == ActionType.clone)
                                    {
                                        addCharacter(touchPosition, m_currentPlayer);
                                        m_board.appear(touchPosition, m_currentPlayer, 0f);

                                        m_tutorial.handleEvent(TutorialEvent.cloned);
                                    }
                                    else if (action.m_type == ActionType.teleport)
                                    {
                                        addCharacter(touchPosition, m_currentPlayer);
                                        m_board.appear(touchPosition, m_currentPlayer, 0f);

                                        removeCharacter(m_selected);
                                        m_board.disappear(m_selected, m_currentPlayer);

                                        m_tutorial.handleEvent(TutorialEvent.teleported);
                                    }

                                    Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                                    int capture = captureAdjacent(touchPosition).Count;
                                    addCapture(m_currentPlayer, capture, touchPosition.x, touchPosition.y);

                                    handleFixing(touchPosition.x, touchPosition.y);

                                    capture += handleTeleport(touchPosition.x, touchPosition.y, m_selected.x, m_selected.y).Count;

                                    if (capture > 0)
                                    {
                                        m_tutorial.handleEvent(TutorialEvent.captured);
                                    }

                                    if (isOnFixingTile(touchPosition.x, touchPosition.y, m_currentPlayer))
                                    {
                                        removeCharacter(touchPosition);
                                        addCharacter(touchPosition, m_otherPlayer);
                                        m_board.appear(touchPosition, m_otherPlayer, 0f);

                                        Audio.play(Audio.get().m_fixing_pawn);
                                    }

                                    m_tutorial.setPlayerMove(generatedMove);

                                    switchToNextPlayer();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Human warrior turn; moves follow m_move only. With the skill toggled on, a move that
    /// captured anything, directly or through a teleporter, also takes one extra piece next to a
    /// captured one through captureOneAround, which spends the skill. If no extra piece qualifies,
    /// the toggle is turned off and the skill is not spent.
    /// </summary>
    void playWarrior()
    {
        Player player = getCurrentPlayer();

        Pattern normal = m_move;

        pickCharacter(m_currentPlayer);

        if (!m_selected.isNone())
        {
            if (player.getUseSkill())
            {
                displayActionPattern(normal, m_selected, true, true);
                m_board.setUseSkill(m_selected, true);
            }
            else
            {
                displayActionPattern(normal, m_selected);
                m_board.setUseSkill(m_selected, false);
            }

            if (InputManager.getTouchCount() > 0 && InputManager.isNewTouch(0))
            {
                Position touchPosition = getTouchCoordinates();

                if (m_board.isFreeTile(touchPosition.x, touchPosition.y) && m_characters[touchPosition.y, touchPosition.x] == Player.none)
                {
                    int xDiff = touchPosition.x - m_selected.x;
                    int yDiff = touchPosition.y - m_selected.y;

                    if (xDiff != 0 || yDiff != 0)
                    {
                        if ((Mathf.Abs(xDiff) <= normal.m_radius && Mathf.Abs(yDiff) <= normal.m_radius))
                        {
                            Action action = normal.getAction(xDiff, yDiff);

                            if (action.isAMove())
                            {
                                Move generatedMove = new Move(action.m_type, false, m_selected.x, m_selected.y, touchPosition.x, touchPosition.y);

                                if (action.m_type == ActionType.clone)
                                {
                                    addCharacter(touchPosition, m_currentPlayer);
                                    m_board.appear(touchPosition, m_currentPlayer, 0f);

                                    m_tutorial.handleEvent(TutorialEvent.cloned);
                                }
                                else if (action.m_type == ActionType.teleport)
                                {
                                    addCharacter(touchPosition, m_currentPlayer);
                                    m_board.appear(touchPosition, m_currentPlayer, 0f);

                                    removeCharacter(m_selected);
                                    m_board.disappear(m_selected, m_currentPlayer);

                                    m_tutorial.handleEvent(TutorialEvent.teleported);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                                List<Position> captureList = captureAdjacent(touchPosition, 0f);
                                // captureBeforeTP marks where teleporter captures begin in
                                // captureList; captureOneAround gives an extra capture next to
                                // those a longer delay.
                                int captureBeforeTP = captureList.Count;
                                addCapture(m_currentPlayer, captureList.Count, touchPosition.x, touchPosition.y);

                                captureList.AddRange(handleTeleport(touchPosition.x, touchPosition.y, m_selected.x, m_selected.y));
                                int captureAfterTP = captureList.Count;

                                if (player.getUseSkill() && captureAfterTP > 0)
                                {
                                    Position target = captureOneAround(captureList, captureBeforeTP);

                                    if (!target.isNone())
                                    {
                                        player.useSkill();

                                        m_board.setHint(target, true);
                                        m_board.setUseSkill(touchPosition, true);

                                        m_tutorial.handleEvent(TutorialEvent.skillUsed);

                                        player.addCapture(captureAfterTP + 1);

                                        // The recorded move becomes a skill move only when the
                                        // extra capture happened.
                                        generatedMove.m_isSkill = true;
                                    }
                                    else
                                    {
                                        player.setUseSkill(false);
                                    }
                                }

                                // Here the fixing tile is handled after the teleporter and after
                                // the extra capture.
                                handleFixing(touchPosition.x, touchPosition.y);

                                if (captureAfterTP > 0)
                                {
                                    m_tutorial.handleEvent(TutorialEvent.captured);
                                }

                                if (isOnFixingTile(touchPosition.x, touchPosition.y, m_currentPlayer))
                                {
                                    removeCharacter(touchPosition);
                                    addCharacter(touchPosition, m_otherPlayer);
                                    m_board.appear(touchPosition, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }
                                
                                m_tutorial.setPlayerMove(generatedMove);

                                switchToNextPlayer();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Human robot turn. With the skill on, the clone-only pattern is used, and the first touch
    /// only places a clone and remembers it. pickCharacter is skipped while m_robotSecondTurn is
    /// set, so the second touch is read as a target from the same piece. The second clone spends
    /// the skill and resolves captures, teleporters and fixing for both clones. Without the skill
    /// it is an ordinary move.
    /// </summary>
    void playRobot()
    {
        Player player = getCurrentPlayer();

        if (!m_robotSecondTurn)
            pickCharacter(m_currentPlayer);

        if (!m_selected.isNone())
        {
            Pattern pattern = m_move;

            if (player.getUseSkill())
            {
                pattern = m_cloneOnly;

                displayActionPattern(pattern, m_selected, true, true);
                m_board.setUseSkill(m_selected, true);
            }
            else
            {
                displayActionPattern(pattern, m_selected);
                m_board.setUseSkill(m_selected, false);

                if (m_robotSecondTurn) // Cancel the first clone
                {
                    // The first clone's captures had not been applied yet, so removing the piece
                    // and its visual is all that is undone.
                    removeCharacter(m_robotFirstClone);
                    m_board.disappear(m_robotFirstClone, m_currentPlayer);

                    m_robotSecondTurn = false;
                }
            }

            if (InputManager.getTouchCount() > 0 && InputManager.isNewTouch(0))
            {
                Position touchPosition = getTouchCoordinates();

                if (m_board.isFreeTile(touchPosition.x, touchPosition.y) && m_characters[touchPosition.y, touchPosition.x] == Player.none)
                {
                    int xDiff = touchPosition.x - m_selected.x;
                    int yDiff = touchPosition.y - m_selected.y;

                    if (xDiff != 0 || yDiff != 0)
                    {
                        if ((Mathf.Abs(xDiff) <= pattern.m_radius && Mathf.Abs(yDiff) <= pattern.m_radius))
                        {
                            Action action = pattern.getAction(xDiff, yDiff);

                            if (action.isAMove())
                            {
                                Move generatedMove = new Move(action.m_type, false, m_selected.x, m_selected.y, touchPosition.x, touchPosition.y);

                                if (action.m_type == ActionType.clone)
                                {
                                    addCharacter(touchPosition, m_currentPlayer);
                                    m_board.appear(touchPosition, m_currentPlayer, 0f);

                                    m_tutorial.handleEvent(TutorialEvent.cloned);
                                }
                                else if (action.m_type == ActionType.teleport)
                                {
                                    addCharacter(touchPosition, m_currentPlayer);
                                    m_board.appear(touchPosition, m_currentPlayer, 0f);

                                    removeCharacter(m_selected);
                                    m_board.disappear(m_selected, m_currentPlayer);

                                    m_tutorial.handleEvent(TutorialEvent.teleported);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                                if (player.getUseSkill())
                                {
                                    if (!m_robotSecondTurn)
                                    {
                                        // First clone: nothing is captured yet; the clone is only
                                        // marked with a hint.
                                        m_robotSecondTurn = true;
                                        m_robotFirstClone = touchPosition;

                                        m_board.setHint(touchPosition, true);
                                    }
                                    else
                                    {
                                        player.useSkill();

                                        // Captures around the first clone are resolved now, before
                                        // those around the second.
                                        int capture = captureAdjacent(m_robotFirstClone).Count;
                                        addCapture(m_currentPlayer, capture, m_robotFirstClone.x, m_robotFirstClone.y);

                                        int secondCapture = captureAdjacent(touchPosition).Count;
                                        capture += secondCapture;
                                        addCapture(m_currentPlayer, secondCapture, touchPosition.x, touchPosition.y);

                                        // Both teleporter checks use the selected piece as the
                                        // origin for the exit direction.
                                        capture += handleTeleport(m_robotFirstClone.x, m_robotFirstClone.y, m_selected.x, m_selected.y).Count;
                                        capture += handleTeleport(touchPosition.x, touchPosition.y, m_selected.x, m_selected.y).Count;

                                        handleFixing(m_robotFirstClone.x, m_robotFirstClone.y);
                                        handleFixing(touchPosition.x, touchPosition.y);

                                        m_board.setUseSkill(m_selected, true);
                                        m_board.setHint(touchPosition, true);

                                        m_tutorial.handleEvent(TutorialEvent.skillUsed);

                                        if (capture > 0)
                                        {
                                            m_tutorial.handleEvent(TutorialEvent.captured);
                                        }

                                        if (isOnFixingTile(m_robotFirstClone.x, m_robotFirstClone.y, m_currentPlayer))
                                        {
                                            removeCharacter(m_robotFirstClone);
                                            addCharacter(m_robotFirstClone, m_otherPlayer);
                                            m_board.appear(m_robotFirstClone, m_otherPlayer, 0f);

                                            Audio.play(Audio.get().m_fixing_pawn);
                                        }

                                        if (isOnFixingTile(touchPosition.x, touchPosition.y, m_currentPlayer))
                                        {
                                            removeCharacter(touchPosition);
                                            addCharacter(touchPosition, m_otherPlayer);
                                            m_board.appear(touchPosition, m_otherPlayer, 0f);

                                            Audio.play(Audio.get().m_fixing_pawn);
                                        }

                                        // m_to holds the first clone and m_to2 the second.
                                        generatedMove.m_isSkill = true;
                                        generatedMove.m_to = m_robotFirstClone;
                                        generatedMove.m_to2 = touchPosition;

                                        m_tutorial.setPlayerMove(generatedMove);

                                        switchToNextPlayer();

                                        m_robotSecondTurn = false;
                                    }
                                }
                                else
                                {
                                    int capture = captureAdjacent(touchPosition).Count;
                                    addCapture(m_currentPlayer, capture, touchPosition.x, touchPosition.y);

                                    handleFixing(touchPosition.x, touchPosition.y);

                                    capture += handleTeleport(touchPosition.x, touchPosition.y, m_selected.x, m_selected.y).Count;

                                    if (capture > 0)
                                    {
                                        m_tutorial.handleEvent(TutorialEvent.captured);
                                    }

                                    if (isOnFixingTile(touchPosition.x, touchPosition.y, m_currentPlayer))
                                    {
                                        removeCharacter(touchPosition);
                                        addCharacter(touchPosition, m_otherPlayer);
                                        m_board.appear(touchPosition, m_otherPlayer, 0f);

                                        Audio.play(Audio.get().m_fixing_pawn);
                                    }

                                    m_tutorial.setPlayerMove(generatedMove);

                                    switchToNextPlayer();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Computer turn, called every frame. On its first frame (m_aiWaitAge 0) it takes the
    /// tutorial's scripted move or starts a thread running getMove on the current ai object, whose
    /// m_move is then polled. Once a move exists and m_aiWaitDuration × m_aiSpeed has passed, the
    /// piece is selected; after (m_aiShowMoveDuration + m_aiWaitDuration) × m_aiSpeed the move is
    /// applied. E.g., 1.5, 1 and speed 1 select at 1.5 and play at 2.5.
    /// </summary>
    void playAI()
    {
        float fAIStepSpeed = m_applicationManager.m_datas.m_aiSpeed;

        Player player = getCurrentPlayer();

        if (m_aiWaitAge == 0f)
        {
            m_aiShowSelected = false;

            if (m_tutorial.isActive() && m_tutorial.hasAiMove())
            {
                m_aiChosedMove = m_tutorial.getAiMove();
            }
            else
            {
                // A new thread is made every computer turn, after initializeThread is called on
                // the ai object.
                m_aiChosedMove = null;

                m_aiThread.ai.initializeThread();

                m_aiThread.thread = new Thread(m_aiThread.ai.getMove);
                m_aiThread.thread.Start();
            }
        }

        // Reads the move the worker stored; until then, the age below keeps counting toward the
        // first threshold.
        if (m_aiChosedMove == null && m_aiThread.ai.m_move != null)
        {
            m_aiChosedMove = m_aiThread.ai.m_move;
        }
        
        if (m_aiChosedMove != null && m_aiWaitAge > m_aiWaitDuration * fAIStepSpeed)
        {
            if (m_aiThread.thread != null)
            {
                // Join waits for the worker to end before the move is applied; clearing the field
                // makes later frames skip this step.
                m_aiThread.thread.Join();
                m_aiThread.thread = null; // Should not block the game anymore
            }

            if (!m_aiShowSelected)
            {
                selectCharacter(m_aiChosedMove.m_from.x, m_aiChosedMove.m_from.y);

                // Toggling the skill on drives the hero's skill animation while the move is on
                // show.
                if (m_aiChosedMove.m_isSkill)
                {
                    player.setUseSkill(true);
                }

                m_aiShowSelected = true;
            }

            if (m_aiChosedMove.m_isSkill)
            {
                m_board.setUseSkill(m_aiChosedMove.m_from, true);
            }

            if (m_aiWaitAge >= (m_aiShowMoveDuration + m_aiWaitDuration) * fAIStepSpeed)
            {
                // Skill moves are applied per skill, with the player's skill spent first.
                if (m_aiChosedMove.m_isSkill)
                {
                    player.useSkill();

                    switch (player.m_skill)
                    {
                        case Skill.ninja:
                            {
                                // Ninja skill: always applied as a jump, emptying the origin,
                                // whatever action the move records.
                                addCharacter(m_aiChosedMove.m_to, m_currentPlayer);
                                m_board.appear(m_aiChosedMove.m_to, m_currentPlayer, 0f);

                                m_board.setHint(m_aiChosedMove.m_to, true);

                                removeCharacter(m_aiChosedMove.m_from);
                                m_board.disappear(m_aiChosedMove.m_from, m_currentPlayer);

                                int capture = captureAdjacent(m_aiChosedMove.m_to).Count;
                                addCapture(m_currentPlayer, capture, m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);

                                handleFixing(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);

                                handleTeleport(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_aiChosedMove.m_from.x, m_aiChosedMove.m_from.y);

                                if (isOnFixingTile(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_currentPlayer))
                                {
                                    removeCharacter(m_aiChosedMove.m_to);
                                    addCharacter(m_aiChosedMove.m_to, m_otherPlayer);
                                    m_board.appear(m_aiChosedMove.m_to, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));
                                
                                break;
                            }
                        case Skill.priest:
                            {
                                // Priest skill: the move's origin is sacrificed, and the converted
                                // piece is chosen here at random from the opponent's playable
                                // pieces off fixing tiles; the move's m_to is not used.
                                removeCharacter(m_aiChosedMove.m_from);
                                m_board.disappear(m_aiChosedMove.m_from, m_currentPlayer);

                                List<Position> opponentCharacters = getPlayableCharacters((m_currentPlayer + 1) % 2, false, false);
                                Position position = opponentCharacters[Random.Range(0, opponentCharacters.Count)];

                                addCharacter(position, m_currentPlayer);
                                m_board.capture(position, m_otherPlayer, m_currentPlayer);

                                m_board.setHint(position, true);

                                // Unlike for the human priest, the captures around it have no
                                // delay.
                                int capture = captureAdjacent(position.x, position.y, 0f, m_priestCapture).Count;
                                addCapture(m_currentPlayer, capture, position.x, position.y);

                                if (isOnFixingTile(position.x, position.y, m_currentPlayer))
                                {
                                    removeCharacter(position);
                                    addCharacter(position, m_otherPlayer);
                                    m_board.appear(position, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                                break;
                            }
                        case Skill.warrior:
                            {
                                // Warrior skill: the move is applied as a normal clone or jump,
                                // then an extra capture is tried next to the captured pieces.
                                if (m_aiChosedMove.m_action == ActionType.clone)
                                {
                                    addCharacter(m_aiChosedMove.m_to, m_currentPlayer);
                                    m_board.appear(m_aiChosedMove.m_to, m_currentPlayer, 0f);
                                }
                                else if (m_aiChosedMove.m_action == ActionType.teleport)
                                {
                                    addCharacter(m_aiChosedMove.m_to, m_currentPlayer);
                                    m_board.appear(m_aiChosedMove.m_to, m_currentPlayer, 0f);

                                    removeCharacter(m_aiChosedMove.m_from);
                                    m_board.disappear(m_aiChosedMove.m_from, m_currentPlayer);
                                }

                                List<Position> captureList = captureAdjacent(m_aiChosedMove.m_to);
                                int captureBeforeTP = captureList.Count;
                                addCapture(m_currentPlayer, captureList.Count, m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);
                                
                                captureList.AddRange(handleTeleport(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_aiChosedMove.m_from.x, m_aiChosedMove.m_from.y));

                                handleFixing(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);

                                // The warrior's extra capture is only attempted here, after a
                                // capture, as for a human warrior; a guessed teleporter exit may
                                // take nothing.
                                Position target = captureList.Count > 0 ? captureOneAround(captureList, captureBeforeTP) : new Position(-1, -1);

                                // The skill look is set on the landing cell even when no extra
                                // piece was taken.
                                m_board.setUseSkill(m_aiChosedMove.m_to, true);
                                if (!target.isNone())
                                {
                                    m_board.setHint(target, true);
                                }

                                if (isOnFixingTile(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_currentPlayer))
                                {
                                    removeCharacter(m_aiChosedMove.m_to);
                                    addCharacter(m_aiChosedMove.m_to, m_otherPlayer);
                                    m_board.appear(m_aiChosedMove.m_to, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));
                                
                                break;
                            }
                        case Skill.robot:
                            {
                                // Robot skill: both clones are placed before any capture.
                                // Captures, teleporters, fixing and the opponent's fixing tiles
                                // are then resolved for m_to and then for m_to2.
                                addCharacter(m_aiChosedMove.m_to, m_currentPlayer);
                                m_board.appear(m_aiChosedMove.m_to, m_currentPlayer, 0f);

                                m_board.setHint(m_aiChosedMove.m_to, true);

                                addCharacter(m_aiChosedMove.m_to2, m_currentPlayer);
                                m_board.appear(m_aiChosedMove.m_to2, m_currentPlayer, 0f);

                                m_board.setHint(m_aiChosedMove.m_to2, true);

                                m_board.setUseSkill(m_aiChosedMove.m_from, true);

                                int capture = captureAdjacent(m_aiChosedMove.m_to).Count;
                                addCapture(m_currentPlayer, capture, m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);

                                capture = captureAdjacent(m_aiChosedMove.m_to2).Count;
                                addCapture(m_currentPlayer, capture, m_aiChosedMove.m_to2.x, m_aiChosedMove.m_to2.y);

                                handleTeleport(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_aiChosedMove.m_from.x, m_aiChosedMove.m_from.y);
                                handleTeleport(m_aiChosedMove.m_to2.x, m_aiChosedMove.m_to2.y, m_aiChosedMove.m_from.x, m_aiChosedMove.m_from.y);


                                handleFixing(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);
                                handleFixing(m_aiChosedMove.m_to2.x, m_aiChosedMove.m_to2.y);

                                if (isOnFixingTile(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_currentPlayer))
                                {
                                    removeCharacter(m_aiChosedMove.m_to);
                                    addCharacter(m_aiChosedMove.m_to, m_otherPlayer);
                                    m_board.appear(m_aiChosedMove.m_to, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }

                                if (isOnFixingTile(m_aiChosedMove.m_to2.x, m_aiChosedMove.m_to2.y, m_currentPlayer))
                                {
                                    removeCharacter(m_aiChosedMove.m_to2);
                                    addCharacter(m_aiChosedMove.m_to2, m_otherPlayer);
                                    m_board.appear(m_aiChosedMove.m_to2, m_otherPlayer, 0f);

                                    Audio.play(Audio.get().m_fixing_pawn);
                                }

                                Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));
                                
                                break;
                            }
                    }

                    // The age restarts from 0 for the next computer turn.
                    m_aiWaitAge = 0f;
                    m_aiChosedMove = null;

                    switchToNextPlayer();
                }
                else
                {
                    // Plain move: clone or jump, then the same capture, fixing and teleporter
                    // steps as a human move.
                    if (m_aiChosedMove.m_action == ActionType.clone)
                    {
                        addCharacter(m_aiChosedMove.m_to, m_currentPlayer);
                        m_board.appear(m_aiChosedMove.m_to, m_currentPlayer, 0f);
                    }
                    else if (m_aiChosedMove.m_action == ActionType.teleport)
                    {
                        addCharacter(m_aiChosedMove.m_to, m_currentPlayer);
                        m_board.appear(m_aiChosedMove.m_to, m_currentPlayer, 0f);

                        removeCharacter(m_aiChosedMove.m_from);
                        m_board.disappear(m_aiChosedMove.m_from, m_currentPlayer);
                    }

                    Audio.play(Audio.getRandomClip(getPlayerHero(m_currentPlayer), RaceClipCategory.Pawn_move));

                    int capture = captureAdjacent(m_aiChosedMove.m_to).Count;
                    addCapture(m_currentPlayer, capture, m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);

                    handleFixing(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y);

                    handleTeleport(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_aiChosedMove.m_from.x, m_aiChosedMove.m_from.y);

                    if (isOnFixingTile(m_aiChosedMove.m_to.x, m_aiChosedMove.m_to.y, m_currentPlayer))
                    {
                        removeCharacter(m_aiChosedMove.m_to);
                        addCharacter(m_aiChosedMove.m_to, m_otherPlayer);
                        m_board.appear(m_aiChosedMove.m_to, m_otherPlayer, 0f);

                        Audio.play(Audio.get().m_fixing_pawn);
                    }

                    switchToNextPlayer();
                    m_aiWaitAge = 0f;
                }

                // Teleports made during this move raised m_aiWaitDuration, and it is reset here,
                // so only teleports from the human's turn lengthen the next computer pause.
                m_aiChosedMove = null;
                m_aiWaitDuration = 1.5f;
                m_tutorial.handleEvent(TutorialEvent.aiPlayed);
            }
        }

        // The age grows only while player 1 is to move, and it stops at the first threshold while
        // no move is available, so counting resumes only once a move exists.
        if (m_aiWaitAge <= m_aiWaitDuration * fAIStepSpeed || m_aiChosedMove != null)
        {
            if (m_currentPlayer == 1)
                m_aiWaitAge += Time.deltaTime;
        }
    }

    /// <summary>
    /// Hops the neutral-owned piece at (x, y). It picks a random teleport-type action of
    /// m_neutralMove whose target is a free, empty, non-fixing, non-special tile, discarding failed
    /// candidates until one fits or none remain. The piece keeps its code, and captures around the
    /// landing are credited to its owner. If no candidate fits, nothing changes.
    /// </summary>
    void playNeutral(int x, int y)
    {
        Action[] actions = m_neutralMove.m_actions;
        List<int> indexes = new List<int>();

        for (int i = 0; i < actions.Length; i++)
        {
            if (actions[i].m_type == ActionType.teleport)
            {
                indexes.Add(i);
            }
        }

        int selectedIndex = -1;
        Action selectedAction = null;
        int to_x = -1;
        int to_y = -1;

        while (indexes.Count > 0 && selectedAction == null)
        {
            // Each failed candidate is removed, so the loop ends after at most one try per action.
            selectedIndex = Random.Range(0, indexes.Count);
            selectedAction = actions[indexes[selectedIndex]];

            to_x = x + selectedAction.m_xOffset;
            to_y = y + selectedAction.m_yOffset;

            if (!m_board.isFreeTile(to_x, to_y) || 
                getCharacter(to_x, to_y) != Player.none ||
                m_board.isFixingTile(to_x, to_y) || 
                m_board.isSpecialTile(to_x, to_y))
            {
                indexes.RemoveAt(selectedIndex);
                selectedAction = null;
            }
        }

        if (selectedAction != null)
        {
            int characterType = getCharacter(x, y);
            // Neutral-owned codes are Player.player_1_neutral + owner, so subtracting it gives the
            // owner whose captures this move earns.
            int playerID = characterType - Player.player_1_neutral;

            removeCharacter(x, y);
            m_board.neutralDisappear(x, y, playerID);

            // The code moves unchanged, so the piece stays neutral-owned by the same player.
            addCharacter(to_x, to_y, characterType);
            m_board.neutralAppear(to_x, to_y, playerID, 0.5f);

            // Captures around the landing play with a 0.5 delay.
            int capture = captureAdjacent(to_x, to_y, 0.5f).Count;
            addCapture(playerID, capture, to_x, to_y);

            Audio.play(Audio.getRandomClip(Skill.neutral, RaceClipCategory.Pawn_move));
        }
    }
    
    List<Position> captureAdjacent(Position position, float delay = 0f, Pattern pattern = null)
    {
        return captureAdjacent(position.x, position.y, delay, pattern);
    }

    /// <summary>
    /// Captures, in random order, every opponent or plain neutral piece at the capture offsets of
    /// pattern (m_capture by default) that is on the board and not fixed by its tile. The capturing
    /// side is the occupant of (x, y) taken through Player.toPlayerID, so the mover must already be
    /// written into m_characters. Crediting and sound are left to callers; the captured cells are
    /// returned.
    /// </summary>
    List<Position> captureAdjacent(int x, int y, float delay = 0f, Pattern pattern = null)
    {
        List<Position> capturedList = new List<Position>();

        int currentPlayerID = m_characters[y, x];
        currentPlayerID = Player.toPlayerID(currentPlayerID);

        if (pattern == null)
        {
            pattern = m_capture;
        }
        
        List<Position> capturable = new List<Position>(8);

        for (int i = 0; i < pattern.m_actions.Length; i++)
        {
            Action tempAction = pattern.m_actions[i];

            if (tempAction.m_type == ActionType.capture)
            {
                int capture_x = x + tempAction.m_xOffset;
                int capture_y = y + tempAction.m_yOffset;

                if (m_board.isInBoard(capture_x, capture_y))
                {
                    // Only plain opponent codes and Player.neutral qualify; fixed pieces (3 + id)
                    // and neutral-owned ones (5 + id) are never taken.
                    if (m_characters[capture_y, capture_x] == (currentPlayerID + 1) % 2 || m_characters[capture_y, capture_x] == Player.neutral)
                    {
                        if (!m_board.isFixedByTile(capture_x, capture_y))
                        {
                            capturable.Add(new Position(capture_x, capture_y));
                        }
                    }
                }
            }
        }

        int count = capturable.Count;

        Player player = getPlayer(m_currentPlayer);

        // Each pass takes a random remaining candidate and removes it, so every candidate is
        // captured exactly once in shuffled order; e.g. three candidates give three captures.
        for (int i = 0; i < count; i++)
        {
            int index = Random.Range(0, capturable.Count);
            int capture_x = capturable[index].x;
            int capture_y = capturable[index].y;

            m_board.capture(capture_x, capture_y, m_characters[capture_y, capture_x], currentPlayerID, delay);

            if (m_characters[capture_y, capture_x] == Player.neutral)
            {
                // A captured neutral piece becomes neutral-owned by the capturer rather than a
                // plain piece of theirs.
                m_characters[capture_y, capture_x] = Player.player_1_neutral + currentPlayerID;
                player.m_neutralCaptured = true;
            }
            else
            {
                m_characters[capture_y, capture_x] = currentPlayerID;
            }

            capturedList.Add(new Position(capture_x, capture_y));
            capturable.RemoveAt(index);
        }

        return capturedList;
    }

    /// <summary>
    /// Warrior extra capture. It collects every capturable cell next to any captured cell, using
    /// the same rules as captureAdjacent with m_capture, removes duplicates and captures one at
    /// random. The side is read from the occupant of captured[0], so captured must hold at least
    /// one cell. Returns the taken cell, or (-1, -1) when none qualifies.
    /// </summary>
    Position captureOneAround(List<Position> captured, int beforeTp)
    {
        int playerID = m_characters[captured[0].y, captured[0].x];
        playerID = Player.toPlayerID(playerID);

        List<Position> captureablePositions = new List<Position>();
        List<bool> captureDelayed = new List<bool>();

        for (int i = 0; i < captured.Count; i++)
        {
            for (int j = 0; j < m_capture.m_actions.Length; j++)
            {
                Action tempAction = m_capture.m_actions[j];

                if (tempAction.m_type == ActionType.capture)
                {
                    int capture_x = captured[i].x + tempAction.m_xOffset;
                    int capture_y = captured[i].y + tempAction.m_yOffset;

                    if (m_board.isInBoard(capture_x, capture_y))
                    {
                        if (m_characters[capture_y, capture_x] == (playerID + 1) % 2  || m_characters[capture_y, capture_x] == Player.neutral)
                        {
                            if (!m_board.isFixedByTile(capture_x, capture_y))
                            {
                                captureablePositions.Add(new Position(capture_x, capture_y));
                                // A target found from index beforeTp onward, next to a teleporter
                                // capture, is flagged for the longer delay.
                                captureDelayed.Add(i >= beforeTp);
                            }
                        }
                    }
                }
            }
        }

        // Duplicates keep their first entry and its flag; direct captures come first in the list,
        // so a cell next to both kinds gets the short delay.
        for (int i = 0; i < captureablePositions.Count - 1; i++)
        {
            for (int j = i + 1; j < captureablePositions.Count; j++)
            {
                if (Position.equals(captureablePositions[i], captureablePositions[j]))
                {
                    captureablePositions.RemoveAt(j);
                    captureDelayed.RemoveAt(j);
                    // j is stepped back so the element moved into slot j is checked too.
                    j--;
                }
            }
        }

        Position chosedPosition = new Position(-1, -1);

        if (captureablePositions.Count > 0)
        {
            int index = Random.Range(0, captureablePositions.Count);
            Position position = captureablePositions[index];
            // The delay is 1.25 for targets next to teleporter captures, which themselves play at
            // 0.75, and 0.25 otherwise.
            float delay = captureDelayed[index] ? 1.25f : 0.25f;

            m_board.capture(position, m_characters[position.y, position.x], playerID, delay);
            addCapture(playerID, 1, position.x, position.y, delay);

            if (m_characters[position.y, position.x] == Player.neutral)
            {
                m_characters[position.y, position.x] = Player.player_1_neutral + playerID;

                Player player = getPlayer(m_currentPlayer);
                player.m_neutralCaptured = true;
            }
            else
            {
                m_characters[position.y, position.x] = playerID;
            }

            chosedPosition = position;
        }

        return chosedPosition;
    }
    
    /// <summary>
    /// On a plain fixing tile, the occupant's code is raised by Player.player_1_fixed, e.g. player
    /// 1 becomes 4 under the 3 + id rule. Fixed pieces are skipped by the capture scans and by
    /// canMove, but getCharacterCount still counts them.
    /// </summary>
    void handleFixing(int x, int y)
    {
        Tile tileType = m_board.getTile(x, y);

        if (tileType == Tile.fixing)
        {
            m_board.activateFixing(x, y, m_characters[y, x]);
            m_board.enterFixing(x, y, m_characters[y, x]);
            m_characters[y, x] += Player.player_1_fixed;

            Audio.play(Audio.get().m_fixing);
        }
    }

    /// <summary>
    /// If (x, y) is a teleporter tile with an empty paired exit, the piece leaves through it. It
    /// lands one step past the exit in the direction of travel, each axis clamped to -1..1, when
    /// that cell is free and empty, and otherwise on the exit itself. Captures around the final
    /// cell play at 0.75 and are credited here; fixing and the opponent's fixing tile are then
    /// applied there, and the pair is recorded for the ai object. Returns the captures, empty when
    /// nothing happened.
    /// </summary>
    List<Position> handleTeleport(int x, int y, int fromX, int fromY)
    {
        Tile tileType = m_board.getTile(x, y);
        int playerID = m_characters[y, x];

        List<Position> capturedList = new List<Position>();

        if (tileType == Tile.tp_1 || tileType == Tile.tp_2 || tileType == Tile.tp_3 || tileType == Tile.tp_4)
        {
            Position teleporterExit = m_board.getTeleporterExit(x, y);

            if (!teleporterExit.isNone() && m_characters[teleporterExit.y, teleporterExit.x] == Player.none)
            {
                // E.g., from (2, 2) onto a teleporter at (4, 3), the direction is (1, 1); an exit
                // at (6, 1) then leads to (7, 2) if that cell is free.
                int xDir = x - fromX;
                int yDir = y - fromY;
                xDir = Mathf.Clamp(xDir, -1, 1);
                yDir = Mathf.Clamp(yDir, -1, 1);

                int nextExitX = teleporterExit.x + xDir;
                int nextExitY = teleporterExit.y + yDir;

                Position teleportFinalPosition = teleporterExit;

                if (m_board.isFreeTile(nextExitX, nextExitY) && m_characters[nextExitY, nextExitX] == Player.none)
                {
                    teleportFinalPosition = new Position(teleporterExit.x + xDir, teleporterExit.y + yDir);
                    Tile nextExitTile = m_board.getTile(teleportFinalPosition.x, teleportFinalPosition.y);

                    // Landing beside the exit on another teleporter does not teleport again; that
                    // pair is only recorded.
                    if (nextExitTile == Tile.tp_1 || nextExitTile == Tile.tp_2 || nextExitTile == Tile.tp_3 || nextExitTile == Tile.tp_4)
                    {
                        Position exitNextExit = m_board.getTeleporterExit(teleportFinalPosition.x, teleportFinalPosition.y);
                        updateAITPKnowledge(teleportFinalPosition.x, teleportFinalPosition.y, exitNextExit.x, exitNextExit.y, nextExitTile);
                    }
                }

                // Each teleport adds 1 to the base computer pause, before the m_aiSpeed scaling.
                m_aiWaitDuration++;

                // The piece is added at its final cell before the entry is emptied; both steps use
                // the code read from the entry.
                addCharacter(teleportFinalPosition, playerID);
                m_board.exitTp(teleportFinalPosition, teleporterExit, playerID);

                removeCharacter(x, y);
                m_board.enterTp(x, y, playerID);

                capturedList = captureAdjacent(teleportFinalPosition, 0.75f);
                addCapture(playerID, capturedList.Count, teleportFinalPosition.x, teleportFinalPosition.y, 0.75f);

                Audio.play(Audio.get().m_teleporter);

                handleFixing(teleportFinalPosition.x, teleportFinalPosition.y);

                int otherPlayerID = (playerID + 1) % 2;

                if (isOnFixingTile(teleportFinalPosition.x, teleportFinalPosition.y, playerID))
                {
                    removeCharacter(teleportFinalPosition);
                    addCharacter(teleportFinalPosition, otherPlayerID);
                    m_board.appear(teleportFinalPosition, otherPlayerID, 0f);

                    Audio.play(Audio.get().m_fixing_pawn);
                }

                updateAITPKnowledge(x, y, teleporterExit.x, teleporterExit.y, tileType);
            }
        }

        return capturedList;
    }

    /// <summary>
    /// Records a teleporter pair in the ai object's m_tpExits grid, indexed [y, x], by writing the
    /// tile code at both ends. Only a cell whose stored value differs from the tile code counts as
    /// a new pair in m_tpKnownExits.
    /// </summary>
    public void updateAITPKnowledge(int x, int y, int exitX, int exitY, Tile tile)
    {
        AI ai = m_aiThread.ai;

        if (ai.m_tpExits[y, x] != (int)tile)
        {
            ai.m_tpExits[y, x] = (int)tile;
            ai.m_tpExits[exitY, exitX] = (int)tile;
            ai.m_tpKnownExits++;

            // When exactly one pair is still unknown, it can be deduced. The count is bumped, and
            // every pair gets a value of Tile.tp_1 + pair index.
            if (m_board.m_teleporters.Count / 2 == ai.m_tpKnownExits + 1)
            {
                ai.m_tpKnownExits++;

                // getAllTeleporters is read as consecutive pairs, entries i and i + 1; e.g. i = 4
                // writes tp_1 + 2 on both.
                List<Position> teleportersList = m_board.getAllTeleporters();

                for (int i = 0; i < teleportersList.Count; i += 2)
                {
                    ai.m_tpExits[teleportersList[i].y, teleportersList[i].x] = (int)Tile.tp_1 + i / 2;
                    ai.m_tpExits[teleportersList[i+1].y, teleportersList[i+1].x] = (int)Tile.tp_1 + i / 2;
                }
            }
        }
    }

    /// <summary>
    /// Ends the turn. It clears the selection, the cached playable list, the skill toggle, the
    /// robot state, the move markers and the mover's m_neutralCaptured. It then swaps current and
    /// other, notifies the board and banner, restarts the playable alarm at 0.75 and enters
    /// neutralPlay, so the neutral hops always run before the next turn start.
    /// </summary>
    void switchToNextPlayer()
    {
        unselectCharacater();
        m_turnPlayable = null;

        if (getPlayerSkill(m_currentPlayer) == Skill.priest && !getPlayer(m_currentPlayer).m_isAI)
        {
            m_board.hidePriestHint(m_currentPlayer);
        }

        getCurrentPlayer().setUseSkill(false);
        m_robotSecondTurn = false;
        m_robotFirstClone = new Position(-1, -1);

        m_move.hideVisuals(true);
        m_ninja.hideVisuals(true);
        m_cloneOnly.hideVisuals(true);
        m_turnStart = true;

        Player currentPlayer = getPlayer(m_currentPlayer);
        currentPlayer.m_neutralCaptured = false;

        // E.g., from current 0, other becomes 0 and current becomes 1.
        m_otherPlayer = m_currentPlayer;
        m_currentPlayer = (m_currentPlayer + 1) % 2;

        m_board.endTurn();

        hideTutorialArrows(false);

        m_showPlayableAlarm.start(0.75f);

        m_turnFeedbackComponent.turnEnd();

        m_state = State.neutralPlay;
    }

    /// <summary>
    /// Maps the touch pixel to a board cell. The board is taken as centred horizontally, centred
    /// vertically plus getYOffsetInPixel, and covering columns m_boardLimits.x..y and rows z..w.
    /// Touches left of or below the board keep -1; callers test the result with isInBoard or
    /// isFreeTile.
    /// </summary>
    Position getTouchCoordinates()
    {
        Position position = new Position(-1, -1);

        Vector2 touchPos = InputManager.getTouchPosition();

        Vector2 boardSizeInPixel = m_board.getBoardSizeInPixel();
        float xPixel = touchPos.x - (Screen.width - boardSizeInPixel.x) * 0.5f; // Get x position on board only
        float yPixel = touchPos.y - (Screen.height - boardSizeInPixel.y) * 0.5f - m_board.getYOffsetInPixel(); // Get y position on board only

        // Limits are inclusive, so x = 1 and y = 6 give 6 columns; with a 600-pixel-wide board,
        // xPixel 250 maps to 1 + (int)(250 / 100) = column 3.
        int xTileCount = 1 + m_board.m_boardLimits.y - m_board.m_boardLimits.x;
        int yTileCount = 1 + m_board.m_boardLimits.w - m_board.m_boardLimits.z;

        if (xPixel > 0f)
        {
            position.x = m_board.m_boardLimits.x + (int)(xPixel / (boardSizeInPixel.x / xTileCount));
        }

        if (yPixel > 0f)
        {
            position.y = m_board.m_boardLimits.z + (int)(yPixel / (boardSizeInPixel.y / yTileCount));
        }

        return position;
    }

    /// <summary>
    /// True when no plain piece with code playerID can move; fixed and neutral-owned pieces are
    /// ignored. withSkill adds the reach of a loaded ninja skill. The loops stop at the first
    /// movable piece.
    /// </summary>
    public bool isOutOfMoves(int playerID, bool withSkill = false)
    {
        bool outOfMoves = true;

        for (int i = 0; outOfMoves && i < Board.c_height; i++)
        {
            for (int j = 0; outOfMoves && j < Board.c_width; j++)
            {
                int characterType = m_characters[i, j];

                if (characterType == playerID && canMove(playerID, j, i, withSkill))
                {
                    outOfMoves = false;
                }
            }
        }

        return outOfMoves;
    }

    public bool canMove(int playerID, Position position, bool withSkill = true)
    {
        return canMove(playerID, position.x, position.y, withSkill);
    }

    /// <summary>
    /// True when the cell holds playerID's plain piece and some move action of m_move reaches a
    /// free, empty tile. With withSkill, a ninja whose skill is loaded also gets m_ninja's actions.
    /// withSkill defaults to true here but to false in isOutOfMoves.
    /// </summary>
    public bool canMove(int playerID, int x, int y, bool withSkill = true)
    {
        bool canMove = false;

        if (m_characters[y, x] == playerID)
        {
            for (int i = 0; i < m_move.m_actions.Length; i++)
            {
                Action ac = m_move.m_actions[i];
                int nextX = x + ac.m_xOffset;
                int nextY = y + ac.m_yOffset;

                if (ac.isAMove() && m_board.isFreeTile(nextX, nextY) && m_characters[nextY, nextX] == Player.none)
                {
                    canMove = true;
                    break;
                }
            }

            Player player = getPlayer(playerID);

            if (withSkill && player.m_skill == Skill.ninja && player.isSkillLoaded())
            {
                for (int i = 0; i < m_ninja.m_actions.Length; i++)
                {
                    Action ac = m_ninja.m_actions[i];
                    int nextX = x + ac.m_xOffset;
                    int nextY = y + ac.m_yOffset;

                    if (ac.isAMove() && m_board.isFreeTile(nextX, nextY) && m_characters[nextY, nextX] == Player.none)
                    {
                        canMove = true;
                        break;
                    }
                }
            }
        }

        return canMove;
    }

    /// <summary>
    /// True when some move action of m_neutralMove reaches a free, empty, non-special tile.
    /// </summary>
    public bool canNeutralMove(int neutralID, int x, int y)
    {
        Pattern neutral = m_neutralMove;

        for (int i = 0; i < neutral.m_actions.Length; i++)
        {
            Action ac = neutral.m_actions[i];
            int nextX = x + ac.m_xOffset;
            int nextY = y + ac.m_yOffset;

            if (ac.isAMove() && m_board.isFreeTile(nextX, nextY) && 
                m_characters[nextY, nextX] == Player.none && 
                !m_board.isSpecialTile(nextX, nextY))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs captureAdjacent's test with m_capture without changing anything: true at the first
    /// opponent or plain neutral neighbour that is not fixed by its tile.
    /// </summary>
    bool willCapture(int x, int y, int playerID)
    {
        bool capture = false;

        for (int j = 0; j < m_capture.m_actions.Length; j++)
        {
            Action captureAction = m_capture.m_actions[j];

            if (captureAction.m_type == ActionType.capture)
            {
                int capture_x = x + captureAction.m_xOffset;
                int capture_y = y + captureAction.m_yOffset;

                if (m_board.isInBoard(capture_x, capture_y))
                {
                    if (m_characters[capture_y, capture_x] == (playerID + 1) % 2 || m_characters[capture_y, capture_x] == Player.neutral)
                    {
                        if (!m_board.isFixedByTile(capture_x, capture_y))
                        {
                            capture = true;
                            break;
                        }
                    }
                }
            }
        }

        return capture;
    }

    /// <summary>
    /// True when some free tile has no occupant; the loops stop at the first one found.
    /// </summary>
    bool isThereAFreeTile()
    {
        bool freeTileFound = false;

        for (int i = 0; !freeTileFound && i < Board.c_height; i++)
        {
            for (int j = 0; !freeTileFound && j < Board.c_width; j++)
            {
                if (m_board.isFreeTile(j, i) && getCharacter(j, i) == Player.none)
                {
                    freeTileFound = true;
                }
            }
        }

        return freeTileFound;
    }

    /// <summary>
    /// Lists, row by row, the plain pieces of playerID that canMove with withSkill; with
    /// allowFixingTile false, pieces standing on any fixing tile are left out.
    /// </summary>
    public List<Position> getPlayableCharacters(int playerID, bool withSkill = true, bool allowFixingTile = true)
    {
        List<Position> playable = new List<Position>();

        for (int i = 0; i < Board.c_height; i++)
        {
            for (int j = 0; j < Board.c_width; j++)
            {
                if (m_characters[i, j] == playerID && canMove(playerID, j, i, withSkill))
                {
                    if (allowFixingTile || !m_board.isFixingTile(j, i))
                    {
                        playable.Add(new Position(j, i));
                    }
                }
            }
        }

        return playable;
    }

    public Player getPlayer(int ID)
    {
        return m_players[ID];
    }

    /// <summary>
    /// (ID + 1) % 2 gives the opposite index for 0 or 1.
    /// </summary>
    public Player getOtherPlayer(int ID)
    {
        return m_players[(ID + 1) % 2];
    }

    public Player getOtherPlayer()
    {
        return m_players[m_otherPlayer];
    }

    public Player getCurrentPlayer()
    {
        return m_players[m_currentPlayer];
    }

    public Player[] getPlayers()
    {
        return m_players;
    }

    /// <summary>
    /// Maps a cell code to a hero: plain player codes to their own hero, neutral-owned codes to the
    /// owner's hero through Player.player_1_neutral, and plain neutral to Skill.neutral. Any other
    /// code, empty and fixed included, gives Skill.count.
    /// </summary>
    public Skill getPlayerHero(int playerID)
    {
        Skill hero = Skill.count;

        if (playerID == Player.player_1 || playerID == Player.player_2)
        {
            hero = getPlayer(playerID).m_hero;
        }
        else if (playerID == Player.player_1_neutral || playerID == Player.player_2_neutral)
        {
            hero = getPlayer(playerID - Player.player_1_neutral).m_hero;
        }
        else if (playerID == Player.neutral)
        {
            hero = Skill.neutral;
        }

        return hero;
    }

    /// <summary>
    /// Same mapping as getPlayerHero, returning the skill instead.
    /// </summary>
    public Skill getPlayerSkill(int playerID)
    {
        Skill skill = Skill.count;

        if (playerID == Player.player_1 || playerID == Player.player_2)
        {
            skill = getPlayer(playerID).m_skill;
        }
        else if (playerID == Player.player_1_neutral || playerID == Player.player_2_neutral)
        {
            skill = getPlayer(playerID - Player.player_1_neutral).m_skill;
        }
        else if (playerID == Player.neutral)
        {
            skill = Skill.neutral;
        }

        return skill;
    }
    
    public Tutorial getTutorial()
    {
        return m_tutorial;
    }

    public bool isPaused()
    {
        return m_state == State.paused;
    }

    /// <summary>
    /// Saves the running state so unpause can restore it; Update does nothing while paused.
    /// </summary>
    public void pause()
    {
        m_savedState = m_state;
        m_state = State.paused;
    }

    public void unpause()
    {
        // Restores the saved state and marks nothing as saved again.
        m_state = m_savedState;
        m_savedState = State.count;
    }

    public Position getSelectedCharacter()
    {
        return m_selected;
    }

    public int getCharacter(Position position)
    {
        return getCharacter(position.x, position.y);
    }

    public int getCharacter(int x, int y)
    {
        return m_characters[y, x];
    }

    /// <summary>
    /// Counts plain and fixed pieces of playerID; neutral-owned pieces are not counted, so they do
    /// not decide the result.
    /// </summary>
    public int getCharacterCount(int playerID)
    {
        int charCount = 0;
        int fixingPlayerID = Player.player_1_fixed + playerID;

        for (int y = 0; y < Board.c_height; y++)
        {
            for (int x = 0; x < Board.c_width; x++)
            {
                if (m_characters[y, x] == playerID || m_characters[y, x] == fixingPlayerID)
                {
                    charCount++;
                }
            }
        }

        return charCount;
    }

    /// <summary>
    /// IDs other than 0 and 1 are ignored.
    /// </summary>
    public void updateSkillLoading(int ID, float loading)
    {
        if (ID == 0)
        {
            m_board.m_skillBarPlayer_1.GetComponent<SkillBar>().setSkillLoading(loading);
        }
        else if (ID == 1)
        {
            m_board.m_skillBarPlayer_2.GetComponent<SkillBar>().setSkillLoading(loading);
        }
    }
}
