using UnityEngine;

/// <summary>
/// The single-player hero choice: one page per hero side by side, slid one screen at a time by
/// m_dragSlide. Each page's choose button calls ApplicationManager.setPlayer1HeroAndStartTutorial
/// with its hero; the page texts are MenuTranslation's.
/// </summary>
public class HeroMenu : MonoBehaviour
{
    public DragSlide m_dragSlide = null;
    public Animator[] m_heroes = null;      // One per page, in Skill order, children of the slide's content

    /// <summary>
    /// Lays the pages out one screen width apart, hero 0 on the left. DragSlide starts on its last
    /// snap point, which shows the leftmost page.
    /// </summary>
    public void initialize()
    {
        float width = ApplicationManager.ms_widthInMeters;
        float height = ApplicationManager.ms_heightInMeters;
        int count = m_heroes.Length;

        for (int i = 0; i < count; ++i)
        {
            m_heroes[i].transform.localPosition = new Vector3((i - (count - 1) * 0.5f) * width, 0.0f);
        }

        Vector2 screen = new Vector2(width, height);
        m_dragSlide.m_onlyX = true;
        m_dragSlide.initialize(screen, new Vector2(width * count, height), screen, new Vector2(1.0f, 0.0f), count, 1);
    }

    public void playAnimations()
    {
        for (int i = 0; i < m_heroes.Length; ++i)
        {
            m_heroes[i].Play(((Skill)i).ToString() + "_hero_idle");
        }
    }
}
