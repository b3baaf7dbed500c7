using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two-player hero choice. The hero buttons call ApplicationManager.setPlayer1Hero and
/// setPlayer2Hero, which keep the two picks different; this menu shows the picks and its start
/// button begins the series with them.
/// </summary>
public class HeroMenuMultiplayer : MonoBehaviour
{
    private const int c_heroCount = (int)Skill.neutral;

    public Image m_player1Hero = null;
    public Image m_player2Hero = null;
    public Button m_startButton = null;
    public Sprite[] m_heroSprites = null;   // Indexed by Skill, heroes only

    private ApplicationManager m_app = null;

    void Awake()
    {
        m_startButton.onClick.AddListener(startButtonClick);
    }

    /// <summary>
    /// At launch player 1 has no hero yet (Skill.count), so the picks start on the first heroes;
    /// player 1's campaign hero may equal player 2's pick, which then moves to the next hero.
    /// </summary>
    public void initialize()
    {
        m_app = ApplicationManager.get();
        GameParameters parameters = m_app.m_gameParameters;

        if ((int)parameters.m_player_1_hero >= c_heroCount)
        {
            m_app.setPlayer1Hero(0);
        }

        if ((int)parameters.m_player_2_hero >= c_heroCount || parameters.m_player_2_hero == parameters.m_player_1_hero)
        {
            m_app.setPlayer2Hero(((int)parameters.m_player_1_hero + 1) % c_heroCount);
        }

        showPicks();
    }

    void Update()
    {
        showPicks();
    }

    public void startButtonClick()
    {
        GameParameters parameters = m_app.m_gameParameters;
        m_app.Multi_start((int)parameters.m_player_1_hero, (int)parameters.m_player_2_hero);
    }

    private void showPicks()
    {
        GameParameters parameters = m_app.m_gameParameters;
        m_player1Hero.sprite = m_heroSprites[(int)parameters.m_player_1_hero];
        m_player2Hero.sprite = m_heroSprites[(int)parameters.m_player_2_hero];
    }
}
