/*
 * Holds one side's settings and skill charge during play, and defines the integer codes used for
 * board cells. Charge grows through addCapture. A skill can be armed with setUseSkill or
 * toggleSkill only once charge reaches skillLoadedValue, and useSkill empties it. toPlayerID folds
 * fixed and neutral-owned codes back to the owning player.
 */
using UnityEngine;

public class Player
{
    public const int player_1 = 0;
    public const int player_2 = 1;
    public const int neutral = 2;
    public const int player_1_fixed = 3;
    public const int player_2_fixed = 4;
    public const int player_1_neutral = 5;
    public const int player_2_neutral = 6;
    public const int none = 7;
    public const int skillLoadedValue = 10;

    public int m_ID;
    public Skill m_hero;
    public bool m_isAI;

    private bool m_useSkill = false;
    private int m_skillLoading = 0;
    public bool m_neutralCaptured = false;

    public Skill m_skill = Skill.ninja;

    public Player(int ID, bool isAI, Skill hero, Skill skill)
    {
        m_ID = ID;
        m_hero = hero;
        m_isAI = isAI;
        m_skill = skill;
    }

    /// <summary>
    /// Arming needs full charge; if charge is short or use is false, the flag is cleared. The
    /// activation sound plays only when arming succeeds.
    /// </summary>
    public void setUseSkill(bool use)
    {
        if (use && isSkillLoaded())
        {
            m_useSkill = true;
            Audio.play(Audio.getClips(m_hero).hero_activate, 1f);
        }
        else
        {
            m_useSkill = false;
        }
    }

    public bool getUseSkill()
    {
        return m_useSkill;
    }

    public bool isSkillLoaded()
    {
        return m_skillLoading >= skillLoadedValue;
    }

    public void toggleSkill()
    {
        setUseSkill(!m_useSkill);
    }

    public void useSkill()
    {
        m_skillLoading = 0;
        m_useSkill = false;
    }

    public int getSkillLoading()
    {
        return m_skillLoading;
    }

    public void setSkillLoading(int skillLoading)
    {
        m_skillLoading = skillLoading;
    }

    public float getSkillLoadingPercentage()
    {
        return Mathf.Clamp01(m_skillLoading / (float)skillLoadedValue);
    }

    /// <summary>
    /// Sound choice: 1 capture plays the single sound unless a neutral was captured, 2 to 4
    /// captures play the multiple sound, and 5 or more play the large one. The neutral sound plays
    /// first whenever m_neutralCaptured is set.
    /// </summary>
    public void addCapture(int captureCount)
    {
        if (m_neutralCaptured)
        {
            Audio.play(Audio.get().m_neutral_captured, 1f);
        }

        if (captureCount == 1)
        {
            if (!m_neutralCaptured)
            {
                Audio.play(Audio.get().m_capture_single, 1f);
            }
        }
        else if (captureCount > 4)
        {
            Audio.play(Audio.get().m_capture_lots, 1f);
        }
        else if (captureCount > 1)
        {
            Audio.play(Audio.get().m_capture_multiple, 1f);
        }

        var skillLoading = m_skillLoading + captureCount;

        // Only the call that crosses the threshold plays the power sound and notifies the
        // tutorial. Charge 8 plus 3 captures gives 11 and fires once, while a later 11 plus 1 does
        // not.
        if (m_skillLoading < skillLoadedValue &&
            skillLoading >= skillLoadedValue)
        {
            Audio.play(Audio.getClips(m_hero).hero_power, 1f);
            ApplicationManager.get().getGame().getTutorial().handleEvent(TutorialEvent.skillLoaded);
        }

        m_skillLoading = skillLoading;
    }

    /// <summary>
    /// Codes 3 and 5 map to 0, and 4 and 6 map to 1; neutral, none and any other value come back
    /// unchanged.
    /// </summary>
    public static int toPlayerID(int originalID)
    {
        var ID = originalID;

        switch (ID)
        {
            case player_1:
            case player_1_fixed:
            case player_1_neutral:
                ID = player_1;
                break;
            case player_2:
            case player_2_fixed:
            case player_2_neutral:
                ID = player_2;
                break;
            default:
                break;
        }

        return ID;
    }
}
