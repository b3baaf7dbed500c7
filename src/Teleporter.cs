using UnityEngine;

/// <summary>
/// A teleporter tile. It is "taken" while a pawn stands on its paired exit, since a pawn entering it
/// could not come out; otherwise "idle". A pawn passing through plays "disappear_appear" at both ends.
/// </summary>
public class Teleporter : MonoBehaviour {
    public float m_flashDuration = 0.5f;

    public bool m_taken = false;
    public bool m_occupied = false;             // A pawn stands on this teleporter

    private Animator m_animator;
    private Alarm m_flash = new Alarm();        // Runs from the animation's start to the end of the flash
    private float m_flashStart;

    public void initialize(int order) {
        GetComponent<SpriteRenderer>().sortingOrder = order;
        m_animator = GetComponent<Animator>();
        m_flash = new Alarm();
        m_taken = false;
        m_occupied = false;
        m_animator.Play("idle");
    }

    /// <summary>
    /// entrance and exit are the Game.getCharacter codes of this tile and of its paired exit.
    /// </summary>
    public void update(AnimationParam animation, int entrance, int exit) {
        m_occupied = entrance != Player.none;
        m_taken = exit != Player.none;

        // The pawn enters here at once; the exit flashes when the pawn comes out after its delay.
        if (animation.animation == AnimationID.enterTp || animation.animation == AnimationID.tpDisappearAppear) {
            m_flashStart = Mathf.Max(animation.delay, 0.0f);
            m_flash.start(m_flashStart + m_flashDuration);
        }
        m_flash.step();

        string state = m_taken ? "taken" : "idle";
        if (m_flash.isRunning() && m_flash.m_age >= m_flashStart) {
            state = "disappear_appear";
        }
        play(state);
    }

    /// <summary>
    /// Board calls this after update, for the exit of every teleporter a pawn stands on.
    /// </summary>
    public void setTaken() {
        m_taken = true;
        if (!m_flash.isRunning()) {
            play("taken");
        }
    }

    private void play(string state) {
        if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName(state)) {
            m_animator.Play(state);
        }
    }
}
