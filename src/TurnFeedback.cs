/*
 * Shows a turn banner whose text and visibility follow Animator states named "off", "in" and
 * "out". turnStart only records which banner is wanted. Update applies it once the animator
 * reports "off", first sending a banner that is still shown to "out". turnEnd and hide clear the
 * pending request.
 */
using UnityEngine;

public class TurnFeedback : MonoBehaviour
{
    private Animator m_animator = null;

    public TextMesh m_text = null;

    private bool m_isMultiplayer = false;
    private int m_targetPlayer = -1;

    /// <summary>
    /// Must run before hide, or before Update with a pending target, since both read m_animator.
    /// </summary>
    public void initialize(bool multiplayer)
    {
        gameObject.SetActive(true);

        if (m_animator == null)
        {
            m_animator = GetComponent<Animator>();
        }

        m_text.GetComponent<Renderer>().sortingOrder = 101;

        m_isMultiplayer = multiplayer;
        m_animator.Play("off");
    }

    public void clear()
    {
        if (m_animator != null)
        {
            m_animator.Play("off");
        }

        m_targetPlayer = -1;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// A soft hide plays "out" unless the banner is already leaving or off; a hard hide jumps
    /// straight to "off".
    /// </summary>
    public void hide(bool soft = false)
    {
        var state = m_animator.GetCurrentAnimatorStateInfo(0);

        if (soft)
        {
            if (!state.IsName("out") &&
                !state.IsName("off"))
            {
                m_animator.Play("out");
            }
        }
        else
        {
            m_animator.Play("off");
        }

        m_targetPlayer = -1;
    }

    private void Update()
    {
        if (m_targetPlayer != -1)
        {
            var state = m_animator.GetCurrentAnimatorStateInfo(0);

            if (state.IsName("off"))
            {
                if (m_targetPlayer == 0)
                {
                    m_text.text = Localization.getLine(LineID.TurnFeedback_player_1).ToUpper();
                }
                else if (m_targetPlayer == 1)
                {
                    m_text.text = Localization.getLine(LineID.TurnFeedback_player_2).ToUpper();
                }
                else if (m_targetPlayer == 2)
                {
                    m_text.text = Localization.getLine(LineID.TurnFeedback_single_player).ToUpper();
                }

                m_animator.Play("in");
                m_targetPlayer = -1;
            }
            else if (state.IsName("in"))
            {
                m_animator.Play("out");
            }
        }
    }

    /// <summary>
    /// In multiplayer, each player's own banner is queued. In single player, only player 0's turns
    /// queue banner code 2, which Update shows as the single-player text, and other turns queue
    /// nothing.
    /// </summary>
    public void turnStart(int playerID)
    {
        if (m_isMultiplayer)
        {
            m_targetPlayer = playerID;
        }
        else if (playerID == 0)
        {
            m_targetPlayer = 2;
        }
    }

    public void turnEnd()
    {
        hide(true);
    }
}
