using UnityEditor;

/// <summary>
/// Game's inspector: the default fields, then the seven patterns (hidden from the default
/// inspector), each as PatternEditor's grid.
/// </summary>
[CustomEditor(typeof(Game))]
public class GameEditor : Editor
{
    public override void OnInspectorGUI()
    {
        DrawDefaultInspector();
        Game game = (Game)target;
        PatternEditor.drawPattern(game.m_move);
        PatternEditor.drawPattern(game.m_capture);
        PatternEditor.drawPattern(game.m_ninja);
        PatternEditor.drawPattern(game.m_cloneOnly);
        PatternEditor.drawPattern(game.m_fixing);
        PatternEditor.drawPattern(game.m_neutralMove);
        PatternEditor.drawPattern(game.m_priestCapture);
    }
}
