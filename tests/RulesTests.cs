/*
 * Plays short matches on drawn 8x8 boards and checks the board rules by reading pawns, tiles,
 * counts and the current player back after scripted taps and waits. Each row string draws one
 * board row, top row first, so y counts up from the bottom: as the seventh row, "x_1_2__x" puts
 * player 1's pawn at 2,1. match prepares the heroes and whether player 2 is the AI before the
 * board starts. move is then used for each human turn. Skills are loaded only after the match has
 * started.
 */
namespace Tests;

using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// The board rules, on small boards started through ApplicationManager as a level is.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// Player 1 gets hero 0 and player 2 hero 1. againstAI hands player 2 to the computer, and
    /// difficulty is passed on unchanged.
    /// </summary>
    static Play match(bool againstAI, int difficulty, params string[] rows)
    {
        var play = Play.onBoard(p =>
        {
            p.app.setPlayer1Hero(0);
            p.app.setPlayer2Hero(1);
            p.app.m_gameParameters.m_singlePlayer = againstAI;
            p.app.m_gameParameters.m_difficulty = difficulty;
        }, rows);
        play.run("wait 2");
        return play;
    }

    /// <summary>
    /// The first tap selects the pawn and the second picks its target. The three-second wait lets
    /// the move and its captures finish before anything is read.
    /// </summary>
    static void move(Play play, int x, int y, int toX, int toY)
    {
        play.run($"tap tile {x} {y}", $"tap tile {toX} {toY}", "wait 3");
    }

    [Fact]
    public void ACloneCapturesTheEnemyPawnsAroundIt()
    {
        var play = match(false, 1, "xxxxxxxx", "x_____2x", "x______x", "x______x", "x______x", "x___2__x", "x_1_2__x", "xxxxxxxx");
        // One tile away is a clone, so 2,1 keeps its pawn and 3,1 gets a new one. The enemies at
        // 4,1 and 4,2 touch 3,1, which gives 1 + 1 + 2 = 4 pawns, and the turn passes to player 2.
        move(play, 2, 1, 3, 1);
        Assert.Equal(Player.player_1, play.game.getCharacter(4, 1));
        Assert.Equal(Player.player_1, play.game.getCharacter(4, 2));
        Assert.Equal(4, play.game.getCharacterCount(0));
        Assert.Equal(2, play.game.getCurrentPlayer().m_ID + 1);
    }

    [Fact]
    public void AJumpLeavesItsTileAndAPawnEnteringATeleporterComesOutOfItsPair()
    {
        var play = match(false, 1, "xxxxxxxx", "x_____tx", "x______x", "x______x", "x______x", "x______x", "x1_t__2x", "xxxxxxxx");
        // Two tiles away is a jump, so 1,1 empties. The target 3,1 is a teleporter, so the pawn
        // lands on its pair at 6,6 and 3,1 stays empty.
        move(play, 1, 1, 3, 1);
        Assert.Equal(Player.none, play.game.getCharacter(1, 1));
        Assert.Equal(Player.none, play.game.getCharacter(3, 1));
        Assert.Equal(Player.player_1, play.game.getCharacter(6, 6));
        // A third teleporter is left unpaired.
        play = match(false, 1, "xxxxxxxx", "x_____tx", "x______x", "x__t___x", "x______x", "x______x", "x1_t__2x", "xxxxxxxx");
        Assert.Equal(Game.State.playing, play.game.m_state);
    }

    [Fact]
    public void APawnOnAFixingTileIsFixedAndClaimsTheTilesAround()
    {
        var play = match(false, 1, "xxxxxxxx", "x______x", "x______x", "x______x", "x______x", "x_____2x", "x1f____x", "xxxxxxxx");
        // 2,1 is the fixing tile. The pawn cloned onto it becomes fixed, and its neighbour 3,1
        // turns into player 1's fixing tile.
        move(play, 1, 1, 2, 1);
        Assert.Equal(Player.player_1_fixed, play.game.getCharacter(2, 1));
        Assert.Equal(Tile.fixing_p1, play.board.getTile(3, 1));
    }

    [Fact]
    public void ACapturedNeutralPawnJumpsOnItsOwnAfterItsOwnersTurn()
    {
        var play = match(false, 1, "xxxxxxxx", "x______x", "x______x", "x______x", "x______x", "x__n__2x", "x1_____x", "xxxxxxxx");
        // The clone at 2,1 touches the neutral pawn at 3,2 diagonally and captures it. After
        // player 1's turn that pawn has left 3,2, and the board-wide count checks that it exists
        // exactly once.
        move(play, 1, 1, 2, 1);
        Assert.NotEqual(Player.player_1_neutral, play.game.getCharacter(3, 2));
        int owned = 0;
        for (int y = 0; y < 8; ++y)
            for (int x = 0; x < 8; ++x)
                if (play.game.getCharacter(x, y) == Player.player_1_neutral) owned++;
        Assert.Equal(1, owned);
    }

    [Fact]
    public void ASideThatCannotMoveEndsTheMatchAndTheEmptyTilesAreFilled()
    {
        var play = match(false, 1, "xxxxxxxx", "xxxxxxxx", "xxxxxxxx", "xxxxxxxx", "x__xxxxx", "x__xxxxx", "x1_xx2xx", "xxxxxxxx");
        // After the clone, player 2's pawn at 5,1 is walled in, so the match ends. Player 1's two
        // pawns plus the empty 1,2, 2,2, 1,3 and 2,3 give 6.
        move(play, 1, 1, 2, 1);
        play.run("wait 10");
        Assert.Equal(Game.State.results, play.game.m_state);
        Assert.Equal(6, play.game.getCharacterCount(0));
        // Player 1 can still move, if only by the ninja's long jump to 6,1: the empty tiles are its.
        play = Play.onBoard(p =>
        {
            p.app.setPlayer1Hero(3);
            p.app.m_gameParameters.m_singlePlayer = false;
        }, "nxxxxxxn", "xxxxxxxx", "xxxxxxxx", "x2xxxxxx", "xxxxxxxx", "xxxxxxxx", "x1_2xx__", "nxxxxxxx");
        play.run("wait 2");
        // The clone to 2,1 captures 3,1. From there only the loaded skill's three-tile jump
        // reaches 6,1.
        play.game.getPlayer(0).setSkillLoading(Player.skillLoadedValue);
        move(play, 1, 1, 2, 1);
        play.run("wait 10");
        Assert.Equal(Player.player_1, play.game.getCharacter(6, 1));
    }

    [Theory]
    [InlineData(1, AI.Difficulty.easy)]
    [InlineData(9, AI.Difficulty.hard)]
    [InlineData(1, AI.Difficulty.medium)]
    [InlineData(20, AI.Difficulty.easy)]    // a capture target past the AI's last bucket
    public void TheAIAnswersWithALegalMove(int difficulty, AI.Difficulty level)
    {
        var play = match(true, difficulty, "xxxxxxxx", "x______x", "x______x", "x______x", "x____2_x", "x______x", "x1_____x", "xxxxxxxx");
        play.game.setDifficulty(level);
        // The board is copied before the turn so the AI's new pawn can be told apart from pawns it
        // only captured.
        var before = new int[8, 8];
        for (int y = 0; y < 8; ++y)
            for (int x = 0; x < 8; ++x) before[y, x] = play.game.getCharacter(x, y);
        move(play, 1, 1, 2, 2);
        play.run("wait 6");
        Assert.Equal(1, play.game.getCurrentPlayer().m_ID + 1);
        var destination = new Position(-1, -1);
        for (int y = 0; y < 8; ++y)
            for (int x = 0; x < 8; ++x)
                if (before[y, x] == Player.none && play.game.getCharacter(x, y) == Player.player_2 && (x, y) != (2, 2)) { Assert.True(destination.isNone()); destination = new Position(x, y); }
        // The Chebyshev distance from the AI's pawn at 5,3 decides the kind of move. At 1 it is a
        // clone and 5,3 stays occupied; at 2 it is a jump and 5,3 empties. For example, 3,1 gives
        // max(2, 2) = 2.
        int distance = System.Math.Max(System.Math.Abs(destination.x - 5), System.Math.Abs(destination.y - 3));
        Assert.InRange(distance, 1, 2);
        Assert.Equal(distance == 1 ? Player.player_2 : Player.none, play.game.getCharacter(5, 3));
    }

    [Fact]
    public void TheHardAIPlaysItsHighestScoringMoveAPriestsSkillIncluded()
    {
        // The jump to 3,6 takes two pawns, though the reply from 6,6 takes all three back; the
        // jump to 1,4 takes none and is safe.
        var play = match(true, 9, "xxxx1__x", "x2x___1x", "xxxx1__x", "x_xxxxxx", "xxxxxxxx", "xxxxxxxx", "xxxxxxxx", "x1_xxxxx");
        move(play, 1, 0, 2, 0);
        play.run("wait 6");
        // Taking 3,6 shows that the AI ranks moves by what they take at once, not by the reply
        // they allow.
        Assert.Equal(Player.player_2, play.game.getCharacter(3, 6));
        // The loaded priest converts one of the three pawns at the right, which takes the other
        // two (3 pawns), rather than cloning (2).
        play = match(true, 9, "xxxxxxxx", "x2_xx11x", "x__xx_1x", "x__xx__x", "xxxxxxxx", "xxxxxxxx", "x1__xxxx", "xxxxxxxx");
        play.game.getPlayer(1).setSkillLoading(Player.skillLoadedValue);
        move(play, 1, 1, 2, 1);
        play.run("wait 6");
        Assert.False(play.game.getPlayer(1).isSkillLoaded());
        // A clone onto the teleporter comes out on the fixing tile 6,5 (a clone and a fix: 1 + 4),
        // rather than taking 3,3 (2).
        play = match(true, 9, "xxxxxxxx", "x______x", "x____tfx", "x______x", "x__1___x", "x______x", "x2t____x", "xxxxxxxx");
        move(play, 3, 3, 3, 4);
        play.run("wait 6");
        Assert.Equal(Player.player_2_fixed, play.game.getCharacter(6, 5));
    }

    [Fact]
    public void AWarriorAIWhoseGuessedTeleporterExitTakesNothingStillEndsItsTurn()
    {
        // Not knowing the pairs, the AI hopes that 2,2 leads next to player 1's pawns at the top;
        // it leads to 5,2.
        var play = Play.onBoard(p =>
        {
            p.app.setPlayer1Hero(3);
            p.app.setPlayer2Hero(0);
            p.app.m_gameParameters.m_difficulty = 9;
        }, "xxxxxxxx", "x___11_x", "x_t_1t_x", "x______x", "x______x", "x_t__t_x", "x2____1x", "xxxxxxxx");
        play.run("wait 2");
        play.game.getPlayer(1).setSkillLoading(Player.skillLoadedValue);
        // The ninja clones from 6,1 to 5,1, and the warrior AI answers with its skill loaded. No
        // recorded engine exceptions and the turn back at player 1 show that the wasted guess
        // still closes the AI's turn.
        move(play, 6, 1, 5, 1);
        play.run("wait 6");
        Assert.Empty(UnityEngine.EngineHost.exceptions);
        Assert.Equal(1, play.game.getCurrentPlayer().m_ID + 1);
    }

    [Fact]
    public void TheAISpeedSettingScalesTheAIsWait()
    {
        // move already waits three seconds. With the setting at 3, player 2 still holds the turn;
        // at 0.2 the AI has played and player 1 has it back.
        foreach (var (speed, turnAfter) in new[] { (3f, 2), (0.2f, 1) })
        {
            var play = match(true, 1, "xxxxxxxx", "x______x", "x______x", "x______x", "x____2_x", "x______x", "x1_____x", "xxxxxxxx");
            play.run($"press Options_setAiSpeed {speed}");
            move(play, 1, 1, 2, 2);
            Assert.Equal(turnAfter, play.game.getCurrentPlayer().m_ID + 1);
        }
    }
}
