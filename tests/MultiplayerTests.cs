/*
 * Plays two-player series through Play's command lines. nextMove finds a legal move for whoever
 * has the turn and turns it into tile taps. playMatch repeats it, with a second of game time after
 * each step, until the result window appears. startSeries opens the two-player setup with a match
 * count and two heroes. The tests check the pause windows, the alternating starter, the scores and
 * boards saved with an unfinished series, the board draw and the leader text of the result.
 */
namespace Tests;

using System.Collections.Generic;
using System.Linq;
using Xunit;
using Assert = Xunit.Assert;

public class MultiplayerTests
{
    /// <summary>
    /// The taps of a legal move for the player whose turn it is, by the game's own patterns: a
    /// clone if there is one, else a jump, else a ninja's long jump with the skill button; none
    /// while the turn is not open to touches.
    /// </summary>
    public static string[] nextMove(Play play)
    {
        var game = play.game;
        // Outside the playing state no taps are made, and playMatch then only waits.
        if (game.m_state != Game.State.playing) return new string[0];
        var player = game.getCurrentPlayer();
        // The ninja pattern is used only when the player's skill is ninja and the skill is loaded.
        var ninja = player.m_skill == Skill.ninja && player.isSkillLoaded();
        // Three passes in order: kind 0 takes the clone actions of m_move, kind 1 its other moves,
        // and kind 2 any move of m_ninja, or of m_move again without the ninja. The first fitting
        // target is returned, so a clone comes before any jump.
        foreach (var (pattern, kind) in new[] { (game.m_move, 0), (game.m_move, 1), (ninja ? game.m_ninja : game.m_move, 2) })
        {
            foreach (var pawn in game.getPlayableCharacters(player.m_ID))
            {
                foreach (var action in pattern.m_actions.Where(a => a.isAMove() && (kind == 2 || (a.m_type == ActionType.clone) == (kind == 0))))
                {
                    // Targets are the pawn's position plus the action's offsets; a pawn at (3,4)
                    // with offset (1,-1) gives the taps tile 3 4 then tile 4 3.
                    int x = pawn.x + action.m_xOffset, y = pawn.y + action.m_yOffset;
                    if (!play.board.isFreeTile(x, y) || game.getCharacter(x, y) != 7) continue;
                    var taps = new[] { $"tap tile {pawn.x} {pawn.y}", $"tap tile {x} {y}" };
                    // A kind 2 move presses the skill button first unless the skill is already in
                    // use.
                    return kind == 2 && !player.getUseSkill() ? taps.Prepend("press GameUI_skillButtonClick").ToArray() : taps;
                }
            }
        }
        return new string[0];
    }

    [Fact]
    public void EscapeOnATwoPlayerOrTutorialPauseResumesThroughItsOwnWindow()
    {
        var play = new Play();
        play.run("press Main_multiPlayer", "press MultiUI_configLevelCountButtonClick 2", "press setPlayer1Hero 0", "press setPlayer2Hero 1",
            "press HeroMenuMultiplayer.startButtonClick", "wait 2", "press GameUI_pauseButtonClick", "key escape");
        Assert.DoesNotContain("multiPauseMenu", play.look());
        Assert.Equal(Game.State.playing, play.game.m_state);

        play = new Play();
        play.run("press Main_singlePlayer", "press setPlayer1HeroAndStartTutorial 0", "wait 3", "press GameUI_pauseButtonClick", "key escape");
        Assert.DoesNotContain("tutorialPauseMenu", play.look());
        Assert.Equal(Game.State.playing, play.game.m_state);
    }

    /// <summary>
    /// Both players tap their moves until the result window comes; returns the lines played.
    /// </summary>
    public static List<string> playMatch(Play play)
    {
        var lines = new List<string>();
        // Capped at 400 steps; each step is the move's taps, or none, followed by wait 1, and
        // every line is added to the returned list.
        for (int i = 0; i < 400 && !play.app.m_multiResultMenu.activeInHierarchy; ++i)
        {
            var step = nextMove(play).Append("wait 1").ToArray();
            play.run(step);
            lines.AddRange(step);
        }
        // A series that never reaches the result window fails here, with the screen text in the
        // message.
        Assert.True(play.app.m_multiResultMenu.activeInHierarchy, "the match did not end: " + play.look());
        return lines;
    }

    /// <summary>
    /// By the heroes asserted in this file, index 0 is the warrior, 1 the priest, 2 the robot and 3
    /// the ninja; the tests expect the game window once the two seconds have passed.
    /// </summary>
    static Play startSeries(int matches, int hero1 = 1, int hero2 = 2)
    {
        var play = new Play();
        play.run("press Main_multiPlayer", $"press MultiUI_configLevelCountButtonClick {matches}",
            $"press setPlayer1Hero {hero1}", $"press setPlayer2Hero {hero2}", "press HeroMenuMultiplayer.startButtonClick", "wait 2");
        return play;
    }

    [Fact]
    public void ATwoMatchSeriesIsPlayedByTapsToItsResult()
    {
        var play = startSeries(2);
        Assert.Contains("windows: gameMenu", play.look());
        Assert.Equal(new[] { Skill.priest, Skill.robot }, play.game.getPlayers().Select(p => p.m_hero));
        Assert.DoesNotContain(play.game.getPlayers(), p => p.m_isAI);
        // Kept to check that the second match starts with the other player.
        var firstStarter = play.game.getCurrentPlayer().m_ID;

        play.run("press GameUI_pauseButtonClick");
        Assert.Contains("[MultiPauseMenu_resume] Resume", play.look());
        play.run("press MultiUI_pauseResumeButtonClick");
        Assert.Contains("windows: gameMenu", play.look());

        playMatch(play);
        var screen = play.look();
        Assert.Contains("Match /  - 1/2 -", screen);
        // After match 1 of 2 the next-match button is active; after match 2 it is not.
        Assert.True(play.app.m_multiNextLevel.gameObject.activeInHierarchy);
        Assert.Matches("Player [12] leads by \\d+!|It's a tie so far!", screen);

        play.run("press MultiUI_resultNextButtonClick", "wait 2");
        Assert.Equal(1 - firstStarter, play.game.getCurrentPlayer().m_ID);
        playMatch(play);
        screen = play.look();
        Assert.Contains("Match /  - 2/2 -", screen);
        Assert.Matches("Player [12] wins the series!|The series ends in a draw!", screen);
        Assert.False(play.app.m_multiNextLevel.gameObject.activeSelf);
        // EngineHost recorded no exception during the whole series.
        Assert.Empty(UnityEngine.EngineHost.exceptions);

        play.run("press MultiUI_resultMainMenuButtonClick");
        Assert.Contains("windows: mainMenu", play.look());
        play.run("press Main_multiPlayer");
        Assert.Contains("windows: multiConfig", play.look());
        // A match count chosen and backed out of is not saved with the next save.
        play.run("press MultiUI_configLevelCountButtonClick 3", "press back", "press back", "slide music 0.5", "press Main_multiPlayer");
        // The config window opens again rather than the unfinished-series prompt.
        Assert.Contains("windows: multiConfig", play.look());
    }

    [Fact]
    public void AnUnfinishedSeriesContinuesAfterARestart()
    {
        // Ninja against warrior over three matches.
        var play = startSeries(3, 3, 0);
        playMatch(play);
        var datas = play.app.m_datas;
        // Totals, starter and the first three drawn boards are kept from the saved data after
        // match 1, to compare after the restart.
        int total1 = datas.m_multiPlayer1Score, total2 = datas.m_multiPlayer2Score, starter = datas.m_multiStartingPlayer;
        var boards = datas.m_multiLevels.Take(3).ToArray();
        // Goes on to match 2, then leaves it from the pause menu, so the series stays unfinished.
        play.run("press MultiUI_resultNextButtonClick", "wait 1", "press GameUI_pauseButtonClick", "press MultiUI_pauseMainMenuClick");
        Assert.Contains("windows: mainMenu", play.look());

        play = play.restart();
        play.run("press Main_multiPlayer");
        Assert.Contains("A series of matches is not finished", play.look());
        // Continuing rebuilds the series from the save: the same heroes and boards, match 2 on the
        // second board, and the starter switched from match 1's.
        play.run("press MultiUI_continueContinueButtonClick", "wait 2");
        Assert.Equal(new[] { Skill.ninja, Skill.warrior }, play.game.getPlayers().Select(p => p.m_hero));
        Assert.Equal(boards, play.app.m_datas.m_multiLevels.Take(3));
        Assert.Equal(boards[1], play.app.m_gameParameters.m_boardIndex);
        Assert.Equal((starter + 1) % 2, play.game.getCurrentPlayer().m_ID);

        playMatch(play);
        Assert.Contains("Match /  - 2/3 -", play.look());
        // Each player's total grows by that player's character count on the board at the end of
        // match 2.
        Assert.Equal(total1 + play.game.getCharacterCount(0), play.app.m_datas.m_multiPlayer1Score);
        Assert.Equal(total2 + play.game.getCharacterCount(1), play.app.m_datas.m_multiPlayer2Score);
        // Makes sure match 1 added to the totals, so the sums above test more than zero.
        Assert.True(total1 + total2 > 0);

        // Choosing a new series from the prompt goes to the config window.
        play.run("press MultiUI_resultMainMenuButtonClick", "press Main_multiPlayer", "press MultiUI_continueNewButtonClick");
        Assert.Contains("windows: multiConfig", play.look());
    }

    [Fact]
    public void TheBoardDrawIsDistinctAndHasNoIntroBoardAndTheHeroesDiffer()
    {
        var play = startSeries(39, 1, 1);
        // Both sides picked hero 1, but player 1 is saved with hero 2, so the two heroes differ.
        Assert.Equal((2, 1), (play.app.m_datas.m_multiPlayer1Hero, play.app.m_datas.m_multiPlayer2Hero));
        var boards = play.app.m_datas.m_multiLevels.Take(39).ToArray();
        // All 39 boards drawn are distinct, and no board's name ends in _intro.
        Assert.Equal(39, boards.Distinct().Count());
        Assert.DoesNotContain(boards, b => play.app.m_boardInfos[b].name.EndsWith("_intro"));
        // A robot player back from the campaign does not meet robot, player 2's first pick.
        play = new Play();
        // Hero 2, the robot, is chosen for the campaign before the restart.
        play.run("press setPlayer1Hero 2", "press continueWithHero", "wait 1");
        play = play.restart();
        play.run("press Main_singlePlayer", "press back", "press Main_multiPlayer", "press MultiUI_configLevelCountButtonClick 1");
        Assert.Contains("picks: player 1 robot_hero, player 2 ninja_hero", play.look());
    }

    [Theory]
    [InlineData(0, 1, 1)]
    [InlineData(1, 1, 0)]
    [InlineData(1, 2, 1)]
    public void AResumedMatchStartsWithTheAlternatingPlayer(int firstStarter, int played, int starter)
    {
        // The starter follows (firstStarter + played) % 2: 0 + 1 gives 1, 1 + 1 gives 0 and 1 + 2
        // gives 1, matching the three cases.
        var play = startSeries(3);
        var datas = play.app.m_datas;
        datas.m_multiStartingPlayer = firstStarter;
        datas.m_multiCurrentLevel = played;
        // Saved so that the continue below reads the changed starter and match count.
        datas.save();
        // Leaves to the main menu and continues the series from the save.
        play.run("press GameUI_pauseButtonClick", "press MultiUI_pauseMainMenuClick", "press Main_multiPlayer",
            "press MultiUI_continueContinueButtonClick", "wait 2");
        Assert.Equal(starter, play.game.getCurrentPlayer().m_ID);
    }

    [Theory]
    [InlineData(30, 20, 1, "Player 1 leads by 10!")]
    [InlineData(20, 30, 1, "Player 2 leads by 10!")]
    [InlineData(25, 25, 1, "It's a tie so far!")]
    [InlineData(20, 30, 2, "Le joueur 2 mène de 10 !")]
    public void TheLeaderTextNamesTheLeaderByAPositiveMargin(int p1, int p2, int language, string text)
    {
        var play = startSeries(2);
        play.run($"press setLanguage {language}");
        // The scores go straight to the result; the margin is their difference, 30 - 20 = 10, and
        // equal scores read as a tie.
        play.app.GameUI_showResult(p1, p2);
        Assert.Contains(text, play.look());
    }
}
