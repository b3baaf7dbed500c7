/*
 * Draws a looping beam ripple from three circles that each grow from m_startSize to m_endSize
 * while their alpha follows m_alpha. Each circle has its own Alarm, started together but offset in
 * age by a third of the duration, so the rings stay evenly spaced. The owner must call update each
 * frame, since nothing here runs it automatically. When a ring's alarm reaches its duration, that
 * alarm is restarted from age zero.
 */
using UnityEngine;

public class BeamRipple : MonoBehaviour 
{
    public float m_startSize;
    public float m_endSize = 1.0f;
    public float m_duration = 2.0f;

    public Transform m_circle_1 = null;
    public SpriteRenderer m_circle_1_renderer = null;
    public Transform m_circle_2 = null;
    public SpriteRenderer m_circle_2_renderer = null;
    public Transform m_circle_3 = null;
    public SpriteRenderer m_circle_3_renderer = null;

    public AnimationCurve m_alpha = new AnimationCurve();

    public Alarm m_ripple_1 = new Alarm();
    public Alarm m_ripple_2 = new Alarm();
    public Alarm m_ripple_3 = new Alarm();

    void Start()
    {
        // With a duration of 2 the three ages start at 0, about 0.667 and about 1.333, so one ring
        // is always a third of a cycle behind the next.
        float offset = m_duration / 3.0f;

        m_ripple_1.start(m_duration);
        m_ripple_2.start(m_duration);
        m_ripple_2.m_age = offset;
        m_ripple_3.start(m_duration);
        m_ripple_3.m_age = offset * 2.0f;
    }

    public void setVisible(bool visible)
    {
        m_circle_1_renderer.enabled = visible;
        m_circle_2_renderer.enabled = visible;
        m_circle_3_renderer.enabled = visible;
    }

    /// <summary>
    /// This lowercase update is not a Unity message, so the caller decides when it runs and whether
    /// the rings animate at all.
    /// </summary>
    public void update()
    {
        m_ripple_1.step();
        m_ripple_2.step();
        m_ripple_3.step();

        // circle 1.
        float p_1 = m_ripple_1.getPercentage();
        // Linear size by progress: with a start size of 0.5, an end size of 1 and p = 0.4, the
        // scale is 0.5 + 0.4 * 0.5 = 0.7.
        float s_1 = m_startSize + p_1 * (m_endSize - m_startSize);
        m_circle_1.localScale = new Vector3(s_1, s_1, 1.0f);
        Color c_1 = Color.white;
        // Only alpha comes from the curve; the colour stays white.
        c_1.a = m_alpha.Evaluate(p_1);
        m_circle_1_renderer.color = c_1;

        // circle 2.
        float p_2 = m_ripple_2.getPercentage();
        float s_2 = m_startSize + p_2 * (m_endSize - m_startSize);
        m_circle_2.localScale = new Vector3(s_2, s_2, 1.0f);
        Color c_2 = Color.white;
        c_2.a = m_alpha.Evaluate(p_2);
        m_circle_2_renderer.color = c_2;

        // circle 3.
        float p_3 = m_ripple_3.getPercentage();
        float s_3 = m_startSize + p_3 * (m_endSize - m_startSize);
        m_circle_3.localScale = new Vector3(s_3, s_3, 1.0f);
        Color c_3 = Color.white;
        c_3.a = m_alpha.Evaluate(p_3);
        m_circle_3_renderer.color = c_3;

        // hasFinished leaves the alarm active, but start resets its age to zero, which begins the
        // next cycle.
        if (m_ripple_1.hasFinished())
        {
            m_ripple_1.start(m_duration);
        }

        if (m_ripple_2.hasFinished())
        {
            m_ripple_2.start(m_duration);
        }

        if (m_ripple_3.hasFinished())
        {
            m_ripple_3.start(m_duration);
        }
    }
}
