/*
 * Tracks elapsed time against a duration: a caller starts it, advances its age with step each
 * frame, then polls it for completion, running state or a progress fraction.
 */
using UnityEngine;

public class Alarm
{
    public bool m_isActive = false;
    public float m_duration = 0.0f;
    public float m_age = 0.0f;

    public void start(float duration)
    {
        m_isActive = true;
        m_duration = duration;
        m_age = 0.0f;
    }

    public void step()
    {
        // Advances by the frame's delta time even when the alarm is not active.
        m_age += Time.deltaTime;
    }

    public void step(float time)
    {
        m_age += time;
    }

    public void stop()
    {
        m_isActive = false;
    }

    public bool hasFinished()
    {
        bool finished = false;
        if (m_isActive && (m_age >= m_duration))
        {
            finished = true;
        }

        return finished;
    }

    /// <summary>
    /// Unlike hasFinished, this clears the active flag, so it reports true only once per start.
    /// </summary>
    public bool isFinished()
    {
        bool finished = false;
        if (m_isActive && (m_age >= m_duration))
        {
            m_isActive = false;
            finished = true;
        }

        return finished;
    }

    public bool isRunning()
    {
        bool running = false;
        if (m_isActive && (m_age < m_duration))
        {
            running = true;
        }

        return running;
    }

    /// <summary>
    /// The result is not clamped: an age of 3 over a duration of 2 gives 1.5, and a zero duration
    /// gives 0.
    /// </summary>
    public float getPercentage()
    {
        float p = 0.0f;
        if (m_duration != 0.0f)
        {
            p = m_age / m_duration;
        }

        return p;
    }
}
