/*
 * Plays a single ripple at random intervals. Two alarms take turns: the interval alarm waits, and
 * when it ends the ripple alarm grows and fades the sprite. When the ripple alarm ends, a new
 * interval starts. The owner must call update each frame.
 */
using UnityEngine;

public class SimpleRipple : MonoBehaviour 
{
    public float m_minInterval;
    public float m_maxInterval;
    public float m_startSize;
    public float m_endSize = 1.0f;
    public float m_minDuration = 1.0f;
    public float m_maxDuration = 1.0f;

    public Transform m_ripple = null;
    public SpriteRenderer m_rippleRenderer = null;

    public AnimationCurve m_alpha = new AnimationCurve();

    public Alarm m_timer = new Alarm();
    public Alarm m_interval = new Alarm();

	// Use this for initialization
	void Start () 
    {
        m_interval.start(Random.Range(m_minInterval, m_maxInterval));

        m_color = m_rippleRenderer.color;
        // Keeps the renderer's own RGB for later ripples but starts fully transparent, so nothing
        // shows before the first ripple.
        m_color.a = 0.0f;
        m_rippleRenderer.color = m_color;
	}
	

    public void setVisible(bool visible)
    {
        m_rippleRenderer.enabled = visible;
    }

    public void update()
    {
        m_interval.step();
        m_timer.step();

        // Between ripples the timer is inactive, so the sprite keeps the last scale and alpha it
        // was given.
        if (m_timer.isRunning())
        {
            float p = m_timer.getPercentage();
            float s = m_startSize + p * (m_endSize - m_startSize);
            m_ripple.localScale = new Vector3(s, s, 1.0f);
            Color color = m_color;
            color.a = m_alpha.Evaluate(p);
            m_rippleRenderer.color = color;
        }
        
        // isFinished clears the active flag, so each finished interval starts the ripple only
        // once.
        if (m_interval.isFinished())
        {
            m_timer.start(Random.Range(m_minDuration, m_maxDuration));
        }

        if (m_timer.isFinished())
        {
            m_interval.start(Random.Range(m_minInterval, m_maxInterval));
        }
    }

    /// <summary>
    /// The renderer colour captured in Start; only its alpha is changed afterwards.
    /// </summary>
    private Color m_color = Color.white;
}
