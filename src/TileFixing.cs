using UnityEngine;

/// <summary>
/// A fixing tile. It plays "activate" when a pawn enters it, then stays "activated"; until then it
/// is "idle".
/// </summary>
public class TileFixing : MonoBehaviour {
    public float m_activateDuration = 1.0f;

    public bool m_activated = false;

    private Animator m_animator;
    private Alarm m_activation = new Alarm();

    public void initialize(int order) {
        GetComponent<SpriteRenderer>().sortingOrder = order;
        m_animator = GetComponent<Animator>();
        m_activation = new Alarm();
        m_activated = false;
        m_animator.Play("idle");
    }

    public void update() {
        m_activation.step();
        if (m_activation.isFinished()) {
            m_animator.Play("activated");
        }
    }

    public void activate() {
        m_activated = true;
        m_animator.Play("activate");
        m_activation.start(m_activateDuration);
    }
}
