/*
 * Wanders an object around its starting local position: each movement eases from where the object
 * is toward a random offset from that anchor over a random duration. The movement is driven by an
 * Alarm, and the owner must call update each frame.
 */
using UnityEngine;

public class RandomMovement : MonoBehaviour
{
    public float m_minX;
    public float m_maxX;
    public float m_minY;
    public float m_maxY;
    public float m_minDuration;
    public float m_maxDuration;

    public SpriteRenderer m_renderer = null;

    public Vector3 m_reference = Vector3.zero;
    public Vector3 m_origin = Vector3.zero;
    public Vector3 m_target = Vector3.zero;

    public Alarm m_timer = new Alarm();
    public AnimationCurve m_smoothing = new AnimationCurve();

	// Use this for initialization
	void Start () 
    {
        m_reference = transform.localPosition;

        startNewMovement();

        // Starts partway through the first movement so that several instances do not move in step.
        m_timer.m_age = Random.Range(0.0f, m_timer.m_duration);
	}

    public void setVisible(bool visible)
    {
        m_renderer.enabled = visible;
    }

    public void update()
    {
        m_timer.step();

        // isFinished reports true only once, so each completed movement starts exactly one new
        // one.
        if (m_timer.isFinished())
        {
            startNewMovement();
        }

        float p = m_timer.getPercentage();
        transform.localPosition = Vector3.Lerp(m_origin, m_target, m_smoothing.Evaluate(p));
    }

    private void startNewMovement()
    {
        m_origin = transform.localPosition;
        // The target is offset from the fixed reference rather than the current position, so the
        // object stays near its anchor.
        m_target = m_reference + new Vector3(Random.Range(m_minX, m_maxX), Random.Range(m_minY, m_maxY));
        m_timer.start(Random.Range(m_minDuration, m_maxDuration));
    }
}
