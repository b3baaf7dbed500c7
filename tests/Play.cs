using System;
using System.IO;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a save file of its own, and plays command lines.
/// </summary>
public class Play
{
    public readonly string prefsPath;
    public ApplicationManager app;

    public Play(string prefsPath = null)
    {
        this.prefsPath = prefsPath ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".txt");
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", this.prefsPath);
        EngineHost.Seed(1);
        app = Scene.build();
        Commands.frames(2);
    }

    /// <summary>
    /// A new run of the player on the same save.
    /// </summary>
    public Play restart()
    {
        return new Play(prefsPath);
    }

    /// <summary>
    /// A match on a board given in text (top row first), player 1 to start, once setup has set the
    /// heroes and sides.
    /// </summary>
    public static Play onBoard(System.Action<Play> setup, params string[] rows)
    {
        var play = new Play();
        setup(play);
        play.app.m_gameParameters.m_startingPlayer = StartingPlayer.player_1;
        play.app.m_gameParameters.m_boardFile = Board.loadBoard("test", string.Join("\n", rows));
        play.app.startCommon();
        return play;
    }

    public string run(params string[] lines)
    {
        var output = new StringBuilder();
        foreach (var line in lines) output.Append(Commands.run(line));
        return output.ToString();
    }

    public string look()
    {
        return Commands.run("look");
    }

    /// <summary>
    /// The current human player taps its best-looking move: the free tile, next to a pawn of its
    /// own or two away, with the most enemy pawns around it (a clone before a jump on a tie).
    /// </summary>
    public bool humanMove()
    {
        int id = game.getCurrentPlayer().m_ID;
        int best = -1;
        string[] taps = null;
        for (int y = 0; y < 8; ++y)
            for (int x = 0; x < 8; ++x)
                for (int dy = -2; dy <= 2 && game.getCharacter(x, y) == id; ++dy)
                    for (int dx = -2; dx <= 2; ++dx)
                    {
                        int tx = x + dx, ty = y + dy;
                        if ((dx == 0 && dy == 0) || !board.isFreeTile(tx, ty) || game.getCharacter(tx, ty) != Player.none) continue;
                        int score = System.Math.Max(System.Math.Abs(dx), System.Math.Abs(dy)) == 1 ? 1 : 0;
                        for (int ey = ty - 1; ey <= ty + 1; ++ey)
                            for (int ex = tx - 1; ex <= tx + 1; ++ex)
                                if (board.isInBoard(ex, ey) && game.getCharacter(ex, ey) == 1 - id) score += 2;
                        if (score > best) { best = score; taps = new[] { $"tap tile {x} {y}", $"tap tile {tx} {ty}" }; }
                    }
        if (taps == null) return false;
        run(taps);
        return true;
    }

    /// <summary>
    /// Plays until the match ends: human turns by humanMove, the AI's waited out.
    /// </summary>
    public void playToEnd()
    {
        for (int turn = 0; turn < 400 && (game.m_state == Game.State.playing || game.m_state == Game.State.neutralPlay); ++turn)
        {
            if (game.m_state == Game.State.playing && !game.getCurrentPlayer().m_isAI) humanMove();
            run("wait 0.5");
        }
        run("wait 8");
    }

    public Game game => app.getGame();
    public Board board => app.getBoard();
}
