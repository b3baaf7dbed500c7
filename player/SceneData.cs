// The data the scene holds in Unity's inspector: the level list, Game's patterns, the fill order of
// a finished board and the five tutorials.
using System.Collections.Generic;

public static class SceneData
{
    /// <summary>
    /// 45 levels, 15 per universe; the first level of each universe sets its enemy, and the levels
    /// that first show fixing tiles (5), teleporters (20) and neutral pawns (35) carry their tip.
    /// </summary>
    public static List<BoardInfo> boardInfos()
    {
        var infos = new List<BoardInfo>();
        for (int i = 0; i < 45; ++i)
        {
            int level = i + 1;
            bool intro = level == 1 || level == 5 || level == 16 || level == 20 || level == 31 || level == 35;
            var info = new BoardInfo();
            info.name = "level_" + level.ToString("00") + (intro ? "_intro" : "");
            info.startEnemy = i % 15 == 0 ? Enemy.enemy_1 + i / 15 : Enemy.none;
            info.boardTip = level == 5 ? BoardTip.fixing : level == 20 ? BoardTip.teleporter : level == 35 ? BoardTip.neutral : BoardTip.none;
            info.difficulty = 1 + i * 8 / 44;
            info.startingPlayer = intro ? StartingPlayer.player_1 : StartingPlayer.random;
            infos.Add(info);
        }
        return infos;
    }

    /// <summary>
    /// Patterns in PatternEditor's letters (_ none, c clone, t teleport, a capture, f fixing), top
    /// row first, the pawn in the centre.
    /// </summary>
    public static void patterns(Game game)
    {
        game.m_move = pattern("ttttt", "tccct", "tc_ct", "tccct", "ttttt");
        game.m_capture = pattern("_____", "_aaa_", "_a_a_", "_aaa_", "_____");
        game.m_ninja = pattern("ttttttt", "t_____t", "t_____t", "t_____t", "t_____t", "t_____t", "ttttttt");
        game.m_cloneOnly = pattern("_____", "_ccc_", "_c_c_", "_ccc_", "_____");
        game.m_fixing = pattern("_____", "_fff_", "_f_f_", "_fff_", "_____");
        game.m_neutralMove = pattern("ttttt", "t___t", "t___t", "t___t", "ttttt");
        game.m_priestCapture = pattern("_____", "_aaa_", "_a_a_", "_aaa_", "_____");
    }

    public static Pattern pattern(params string[] rows)
    {
        var p = new Pattern();
        p.m_radius = rows.Length / 2;
        int size = rows.Length;
        p.m_actions = new Action[size * size];
        for (int i = 0; i < size; ++i)
        {
            for (int j = 0; j < size; ++j)
            {
                var action = new Action();
                action.m_xOffset = j - p.m_radius;
                action.m_yOffset = i - p.m_radius;
                action.m_type = "_ctaf".IndexOf(rows[size - 1 - i][j]) switch {
                    1 => ActionType.clone, 2 => ActionType.teleport, 3 => ActionType.capture, 4 => ActionType.fixing, _ => ActionType.none };
                p.m_actions[i * size + j] = action;
            }
        }
        return p;
    }

    /// <summary>
    /// The board fills row by row, four cells a wave, in 16 waves.
    /// </summary>
    public static int[] fillOrder()
    {
        var order = new int[64];
        for (int i = 0; i < order.Length; ++i) order[i] = i / 4;
        return order;
    }

    public static void tutorials(Game game)
    {
        game.m_basicsTutorial = Tutorials.basics();
        game.m_warriorTutorial = Tutorials.warrior();
        game.m_priestTutorial = Tutorials.priest();
        game.m_robotTutorial = Tutorials.robot();
        game.m_ninjaTutorial = Tutorials.ninja();
    }
}
