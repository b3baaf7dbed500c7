/*
 * Drives a scripted tutorial as a list of steps, each with arrows to show, an optional scripted AI
 * move and the event that ends it. Game code reports events through handleEvent, which advances
 * m_currentStep and restarts that step's arrow delay alarms. update ticks those alarms, and the
 * arrow getters read the current step for display. setActive must be called before arrows are
 * placed, since it fetches the board that getArrowPosition uses. Most getters index
 * m_steps[m_currentStep] directly, so they need an index below the step count.
 */
using UnityEngine;

[System.Serializable]
public class Tutorial
{
    [System.Serializable]
    public class Arrow
    {
        public Position position;
        public bool lastMoveOffset = false;
        public LineID text;
        public bool hero = false;
        public bool skillbar = false;
        public bool unitBar = false;
        public float delay = 0f;
        public bool reduceYOffset = false;
        public OffsetDirection contentOffset;

        /// <summary>
        /// Started with delay by setActive and whenever a step begins; getShowArrow waits until it
        /// finishes.
        /// </summary>
        public Alarm alarm = new Alarm();
    }

    [System.Serializable]
    public class Step
    {
        public TutorialEvent endEvent;
        public bool waitForEvent = false;
        public Move aiMove;
        public bool playerTurnOnlyArrow = false;
        public Arrow[] arrows = null;
    }

    public Step[] m_steps = null;

    private int m_currentStep = 0;
    private bool m_isActive = false;

    private Board m_board = null;
    private bool m_hasStepped = false;

    private Move m_playerLastMove = null;

    public int getArrowCount()
    {
        int arrowCount = m_steps[m_currentStep].arrows.Length;
        return arrowCount;
    }

    /// <summary>
    /// The arrow shows once its delay alarm is done and, for steps marked playerTurnOnlyArrow, only
    /// on the player's turn.
    /// </summary>
    public bool getShowArrow(int index, bool playerTurn)
    {
        bool showArrow = false;

        var step = m_steps[m_currentStep];

        if (!step.playerTurnOnlyArrow || playerTurn)
        {
            if (step.arrows[index].alarm.isFinished())
            {
                showArrow = true;
            }
        }

        return showArrow;
    }

    public bool isHeroArrow(int index)
    {
        bool isHero = m_steps[m_currentStep].arrows[index].hero;
        return isHero;
    }

    public bool isSkillbarArrow(int index)
    {
        bool isSkillbar = m_steps[m_currentStep].arrows[index].skillbar;
        return isSkillbar;
    }

    public string getArrowText(int index)
    {
        var text = Localization.getLine(m_steps[m_currentStep].arrows[index].text);
        return text;
    }

    /// <summary>
    /// Placement is checked in this order: hero, skill bar, unit bar, an offset from the player's
    /// last move target, then a fixed tile. A lastMoveOffset arrow falls back to the fixed tile
    /// while no move is recorded, such as before the first move.
    /// </summary>
    public Vector3 getArrowPosition(int index)
    {
        var step = m_steps[m_currentStep];
        var arrow = step.arrows[index];

        Vector3 position = Vector3.zero;

        if (arrow.hero)
        {
            position = m_board.m_heroPlayer_1.transform.position;
        }
        else if (arrow.skillbar)
        {
            position = m_board.m_skillBarPlayer_1.transform.position;
        }
        else if (arrow.unitBar)
        {
            position = m_board.m_scoreBar.transform.position + new Vector3(0, -0.5f, 0);
        }
        else if (arrow.lastMoveOffset && m_playerLastMove != null)
        {
            position = m_board.getTilePosition(Position.add(m_playerLastMove.m_to, arrow.position));
        }
        else
        {
            position = m_board.getTilePosition(arrow.position);
        }

        if (arrow.reduceYOffset)
        {
            position.y = position.y - 0.5f;
        }

        return position;
    }

    public OffsetDirection getContentOffsetDirection(int index)
    {
        OffsetDirection contentOffset = m_steps[m_currentStep].arrows[index].contentOffset;
        return contentOffset;
    }

    /// <summary>
    /// A scripted move whose action is ActionType.none means the step has no AI move; aiMove must
    /// not be null.
    /// </summary>
    public bool hasAiMove()
    {
        bool hasAiMove = m_steps[m_currentStep].aiMove.m_action != ActionType.none;

        return hasAiMove;
    }

    public Move getAiMove()
    {
        var moveAi = m_steps[m_currentStep].aiMove;
        return moveAi;
    }

    private void resetArrowAllarms()
    {
        var step = m_steps[m_currentStep];
        for (int i = 0; i < step.arrows.Length; ++i)
        {
            step.arrows[i].alarm.start(step.arrows[i].delay);
        }
    }

    public void handleEvent(TutorialEvent tutorialEvent)
    {
        if (m_isActive)
        {
            TutorialEvent endEvent = m_steps[m_currentStep].endEvent;

            // An AI move during a step that does not end on aiPlayed stops the tutorial, unless
            // the step waits for its event, in which case its arrows start their delays again.
            if (endEvent != TutorialEvent.aiPlayed && tutorialEvent == TutorialEvent.aiPlayed)
            {
                if (!m_steps[m_currentStep].waitForEvent)
                {
                    m_isActive = false;
                }
                else
                {
                    resetArrowAllarms();
                }
            }

            // && binds tighter than ||, so the step ends on its own event, or on either cloned or
            // teleported when it ends on clonedOrTeleported.
            if (tutorialEvent == endEvent ||
                endEvent == TutorialEvent.clonedOrTeleported &&
                  (tutorialEvent == TutorialEvent.cloned ||
                   tutorialEvent == TutorialEvent.teleported))
            {
                ++m_currentStep;
                m_hasStepped = true;

                // Passing the last step deactivates the tutorial and leaves m_currentStep equal to
                // the step count, which isFinished reports.
                if (m_currentStep >= m_steps.Length)
                {
                    m_isActive = false;
                }
                else
                {
                    resetArrowAllarms();
                }
            }
        }
    }

    private bool isStarted()
    {
        return m_isActive &&
                m_steps != null &&
                m_currentStep >= 0 &&
                m_currentStep < m_steps.Length;
    }

    public bool isFinished()
    {
        return m_currentStep == m_steps.Length;
    }

    public bool isActive()
    {
        return m_isActive;
    }

    public void setActive(bool isActive)
    {
        m_isActive = isActive;

        m_board = ApplicationManager.get().getBoard();

        var step = m_steps[m_currentStep];
        for (int i = 0; i < step.arrows.Length; ++i)
        {
            step.arrows[i].alarm.start(step.arrows[i].delay);
        }
    }

    public void reset()
    {
        m_isActive = false;
        m_currentStep = 0;
        m_playerLastMove = null;
    }

    public void update()
    {
        var step = m_steps[m_currentStep];
        for (int i = 0; i < step.arrows.Length; ++i)
        {
            step.arrows[i].alarm.step();
        }
    }

    /// <summary>
    /// Reading clears the flag, so each step change is reported only once.
    /// </summary>
    public bool hasStepped()
    {
        bool hasStepped = m_hasStepped;
        m_hasStepped = false;

        return hasStepped;
    }

    /// <summary>
    /// Recorded only while active with a valid step; getArrowPosition uses its target for
    /// lastMoveOffset arrows.
    /// </summary>
    public void setPlayerMove(Move move)
    {
        if (isStarted())
        {
            m_playerLastMove = move;
        }
    }
}
