using UnityEngine;

/// <summary>
/// The animation pending on one board cell. Board sets it, Ground reads it, and Character counts
/// its delay down and clears it once played. start is Skill.count when nothing is pending.
/// </summary>
public struct AnimationParam {
    public Skill start;             // Skin that plays the animation
    public AnimationID animation;
    public Skill other;             // Former skin of a capture, owner of a neutral move
    public float delay;             // Seconds before it starts
    public float duration;          // Seconds it lasts once started, 0 for a single play

    public void initialize() {
        initialize(Skill.count, AnimationID.none, Skill.count, 0.0f, 0.0f);
    }

    public void initialize(Skill start, AnimationID animation, Skill other, float delay, float duration) {
        this.start = start;
        this.animation = animation;
        this.other = other;
        this.delay = delay;
        this.duration = duration;
    }
}
