// The prefab templates that Board and Game instantiate, with blank placeholder art.
using UnityEngine;

public static class Prefabs
{
    /// <summary>
    /// Base for the single-sprite prefabs: an EngineHost prefab with one SpriteRenderer. The
    /// ground, fixing, teleporter, hero and marker prefabs all start from it.
    /// </summary>
    public static GameObject sprite(string name)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Board takes this prefab as m_characterPrefab in Scene.buildBoard. The Character component's
    /// m_front and m_back point to two child objects, and each child gets its own SpriteRenderer.
    /// </summary>
    public static GameObject character()
    {
        var go = EngineHost.CreatePrefab("character");
        go.AddComponent<Animator>();
        var character = go.AddComponent<Character>();
        character.m_front = Scene.child(go, "front");
        character.m_front.AddComponent<SpriteRenderer>();
        character.m_back = Scene.child(go, "back");
        character.m_back.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Besides its own sprite, the ground gets two child renderers, fixing_glow and fixing_mark,
    /// both created here.
    /// </summary>
    public static GameObject ground()
    {
        var go = sprite("ground");
        go.AddComponent<Ground>();
        Scene.child(go, "fixing_glow").AddComponent<SpriteRenderer>();
        Scene.child(go, "fixing_mark").AddComponent<SpriteRenderer>();
        return go;
    }

    public static GameObject fixing()
    {
        var go = sprite("fixing");
        go.AddComponent<Animator>();
        go.AddComponent<TileFixing>();
        return go;
    }

    public static GameObject teleporter()
    {
        var go = sprite("teleporter");
        go.AddComponent<Animator>();
        go.AddComponent<Teleporter>();
        return go;
    }

    /// <summary>
    /// Wires the two TextMesh counters and the two pawn renderers into the ScoreBar fields. Look
    /// prints the board section only while this bar is active.
    /// </summary>
    public static GameObject scoreBar()
    {
        var go = EngineHost.CreatePrefab("score_bar");
        var bar = go.AddComponent<ScoreBar>();
        bar.m_player1Text = Scene.child(go, "player1_count").AddComponent<TextMesh>();
        bar.m_player2Text = Scene.child(go, "player2_count").AddComponent<TextMesh>();
        bar.m_player1Pawn = Scene.child(go, "player1_pawn").AddComponent<SpriteRenderer>();
        bar.m_player2Pawn = Scene.child(go, "player2_pawn").AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// The name is passed in so that the two players' bars, skill_bar_1 and skill_bar_2, differ.
    /// m_fill stores the fill child's transform, not its renderer.
    /// </summary>
    public static GameObject skillBar(string name)
    {
        var go = EngineHost.CreatePrefab(name);
        var bar = go.AddComponent<SkillBar>();
        var fill = Scene.child(go, "fill");
        fill.AddComponent<SpriteRenderer>();
        bar.m_fill = fill.transform;
        bar.m_icon = Scene.child(go, "icon").AddComponent<SpriteRenderer>();
        return go;
    }

    public static GameObject hero(string name)
    {
        var go = sprite(name);
        go.AddComponent<Animator>();
        return go;
    }

    /// <summary>
    /// Built the same way as hero: a sprite prefab plus an Animator. Game uses it for its clone and
    /// teleport markers.
    /// </summary>
    public static GameObject marker(string name)
    {
        var go = sprite(name);
        go.AddComponent<Animator>();
        return go;
    }

    public static GameObject captureIndicator()
    {
        var go = EngineHost.CreatePrefab("capture_indicator");
        go.AddComponent<MeshRenderer>();
        go.AddComponent<TextMesh>();
        var indicator = go.AddComponent<CaptureIndicator>();
        // m_transition rises linearly from 0 to 1. m_scale reaches 1 at 0.2 and then holds at 1
        // until time 1.
        indicator.m_transition = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        indicator.m_scale = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(1, 1));
        return go;
    }
}
