/*
 * Carries one game's setup as public fields with no logic of its own: the mode and tutorial flags,
 * the board and enemy choice, the difficulty, the starting player, and the heroes and skill for
 * each side.
 */
using UnityEngine;

public class GameParameters
{
    public bool         m_singlePlayer          = true;
    public string       m_board                 = string.Empty;
    public int          m_boardIndex            = 0;
    public int          m_enemyIndex            = 0;
    public StartingPlayer m_startingPlayer;
    public int          m_difficulty            = 1;
    public bool         m_isBasicsTutorial      = false;
    public bool         m_isSkillTutorial       = false;

    public Skill        m_player_1_hero         = Skill.count;
    public Skill        m_player_2_hero         = Skill.count;

    public Skill        m_player_1_skill        = Skill.count;

    public BoardFile    m_boardFile             = null;
}
