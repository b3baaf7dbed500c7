using UnityEngine;

/// <summary>
/// The pawn view of one board cell. Board owns one per cell and feeds it the cell's AnimationParam
/// every frame. The object is active only while a pawn is shown, so m_hero is Skill.count exactly
/// when it is hidden. Animator states are named after the skin and the animation, e.g. "ninja_appear".
/// </summary>
public class Character : MonoBehaviour {
    public GameObject m_front;                  // Pawn body, drawn above the next row's tiles
    public GameObject m_back;                   // Pawn base, drawn just under its own row
    public Sprite[] m_frontSprites = new Sprite[0];     // Indexed by Skill, optional
    public Sprite[] m_backSprites = new Sprite[0];
    public Color m_highlightColor = new Color(1.0f, 1.0f, 0.5f, 1.0f);  // Tint of a pawn using a skill or hinted
    public float m_hintDuration = 1.5f;

    public int m_x;
    public int m_y;
    public Skill m_hero = Skill.count;          // Skin shown, Skill.count when hidden
    public AnimationID m_animation = AnimationID.none;     // Last animation played
    public bool m_useSkill = false;
    public bool m_hint = false;

    private Animator m_animator;
    private SpriteRenderer m_frontRenderer;
    private SpriteRenderer m_backRenderer;
    private Alarm m_hintAlarm = new Alarm();

    public void initialize(int x, int y, int order) {
        m_x = x;
        m_y = y;
        m_animator = GetComponent<Animator>();
        m_frontRenderer = m_front.GetComponent<SpriteRenderer>();
        m_backRenderer = m_back.GetComponent<SpriteRenderer>();
        m_hintAlarm = new Alarm();
        m_frontRenderer.sortingOrder = order + 10;
        m_backRenderer.sortingOrder = order - 1;
        clear(true);
    }

    /// <summary>
    /// Drops the skill and hint marks. An immediate clear also hides the pawn; a soft one keeps it
    /// shown, since the animation set right after (appear, capture, disappear) decides what comes next.
    /// </summary>
    public void clear(bool immediate) {
        m_useSkill = false;
        m_hint = false;
        m_hintAlarm.stop();
        if (immediate) {
            hide();
        }
        updateColor();
    }

    public void startTurn() {
        playIdle();
    }

    public void endTurn() {
        m_useSkill = false;
        updateColor();
        playIdle();
    }

    public void setUseSkill(bool useSkill) {
        m_useSkill = useSkill;
        updateColor();
    }

    /// <summary>
    /// A hint lasts m_hintDuration; the priest hints are set again every frame and so stay on.
    /// </summary>
    public void setHint(bool hint) {
        m_hint = hint;
        if (hint) {
            m_hintAlarm.start(m_hintDuration);
        } else {
            m_hintAlarm.stop();
        }
        updateColor();
    }

    /// <summary>
    /// Waits out the delay, plays the animation once, then holds it for its duration (the playable
    /// bounce) before going back to idle. The parameter is reset to "nothing pending" when done.
    /// </summary>
    public void update(ref AnimationParam animation) {
        m_hintAlarm.step();
        if (m_hintAlarm.isFinished()) {
            m_hint = false;
            updateColor();
        }

        // The teleporter's own animation has no skin and is not the pawn's.
        if (animation.start == Skill.count) {
            return;
        }

        if (animation.delay > 0.0f) {
            animation.delay -= Time.deltaTime;
            return;
        }

        if (animation.animation != AnimationID.none) {
            play(animation.start, animation.animation);
            animation.animation = AnimationID.none;
        }

        if (animation.duration > 0.0f) {
            animation.duration -= Time.deltaTime;
            if (animation.duration <= 0.0f) {
                playIdle();
                animation.initialize();
            }
        } else {
            animation.initialize();
        }
    }

    private void play(Skill hero, AnimationID animation) {
        if (animation == AnimationID.disappear || animation == AnimationID.enterTp) {
            hide();
        } else {
            show(hero);
            m_animation = animation;
            m_animator.Play(hero.ToString() + "_" + animation.ToString());
        }
    }

    /// <summary>
    /// Only the turn looks (selected, playable) fall back to idle; a capture or appear is left to end.
    /// </summary>
    private void playIdle() {
        if (m_animation == AnimationID.select || m_animation == AnimationID.active) {
            play(m_hero, AnimationID.idle);
        }
    }

    private void show(Skill hero) {
        gameObject.SetActive(true);
        m_hero = hero;
        if ((int)hero < m_frontSprites.Length) {
            m_frontRenderer.sprite = m_frontSprites[(int)hero];
        }
        if ((int)hero < m_backSprites.Length) {
            m_backRenderer.sprite = m_backSprites[(int)hero];
        }
    }

    private void hide() {
        m_hero = Skill.count;
        m_animation = AnimationID.none;
        gameObject.SetActive(false);
    }

    private void updateColor() {
        m_frontRenderer.color = (m_useSkill || m_hint) ? m_highlightColor : Color.white;
    }
}
