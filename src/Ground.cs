using UnityEngine;

/// <summary>
/// A ground tile, tinted by the skin of the pawn that owns it. Child 0 is the fixing glow, child 1
/// the fixing mark; both stay hidden until the tile becomes a player's fixing tile.
/// </summary>
public class Ground : MonoBehaviour {
    public Color[] m_ownerColors = {                // Indexed by Skill
        new Color(0.9f, 0.35f, 0.3f, 1.0f),         // warrior
        new Color(0.95f, 0.85f, 0.4f, 1.0f),        // priest
        new Color(0.4f, 0.6f, 0.95f, 1.0f),         // robot
        new Color(0.45f, 0.8f, 0.45f, 1.0f),        // ninja
        new Color(0.7f, 0.7f, 0.7f, 1.0f)           // neutral
    };
    public Color m_freeColor = Color.white;

    public Skill m_owner = Skill.count;             // Skill.count when free
    public bool m_fixing = false;
    public bool m_fixingGlow = false;

    private Skill m_nextOwner = Skill.count;
    private Alarm m_ownerDelay = new Alarm();
    private SpriteRenderer m_renderer;
    private GameObject m_glow;
    private GameObject m_mark;

    void Awake() {
        m_renderer = GetComponent<SpriteRenderer>();
        m_ownerDelay = new Alarm();
        m_glow = transform.GetChild(0).gameObject;
        m_mark = transform.GetChild(1).gameObject;
        m_glow.SetActive(false);
        m_mark.SetActive(false);
    }

    /// <summary>
    /// The new owner shows once the delay is over, so a capture tints the tile when its pawn turns.
    /// </summary>
    public void setOwner(Skill owner, float delay) {
        m_nextOwner = owner;
        m_ownerDelay.start(delay);
    }

    /// <summary>
    /// Follows the pawn animation pending on the cell: a leaving pawn frees the tile.
    /// </summary>
    public void setOwner(AnimationParam animation) {
        Skill owner = animation.start;
        if (animation.animation == AnimationID.disappear || animation.animation == AnimationID.enterTp) {
            owner = Skill.count;
        }
        setOwner(owner, animation.delay);
    }

    public void update() {
        m_ownerDelay.step();
        if (m_ownerDelay.isFinished()) {
            m_owner = m_nextOwner;
        }
        m_renderer.color = (int)m_owner < m_ownerColors.Length ? m_ownerColors[(int)m_owner] : m_freeColor;
    }

    public void displayFixingFree() {
        m_fixing = true;
        m_mark.SetActive(true);
    }

    public void startFixingGlow() {
        if (!m_fixingGlow) {
            m_fixingGlow = true;
            m_glow.SetActive(true);
        }
    }
}
