/*
 * Drives the game through Play's command lines and checks the text that look returns, plus a few
 * fields of the app, game and scene. onMap is the shared start for every test here. It sets the AI
 * speed option, picks hero 0 (shown as the warrior in these asserts) and continues to the campaign
 * map. From there the tests tap levels, drag the map, open a hero bubble and play a match against
 * the AI to its end. They also call winCurrentLevel and GameUI_showResult directly to reach the
 * results of particular levels.
 */
namespace Tests;

using Xunit;
using Assert = Xunit.Assert;
using UnityEngine;

/// <summary>
/// The campaign map and a match against the AI, from the map.
/// </summary>
public class MapTests
{
    static Play onMap()
    {
        var play = new Play();
        // Each call starts on a new save file of its own, so no progress carries over between
        // tests.
        play.run("press Options_setAiSpeed 0.2", "press setPlayer1Hero 0", "press continueWithHero", "wait 1");
        return play;
    }

    [Fact]
    public void TheMapShowsThreeUniversesScrollsAndStartsOnlyUnlockedLevels()
    {
        var play = onMap();
        var screen = play.look();
        Assert.Contains("windows: map", screen);
        Assert.Contains("map levels: 1+ 2- 3-", screen);
        Assert.Contains("banner: shown", screen);
        float x = play.app.getCamera().transform.position.x;
        // Dragging from x 900 to x 300 is a 600-pixel swipe to the left, and the camera is
        // expected to end at a larger x.
        play.run("drag 900 900 300 900", "wait 1");
        Assert.True(play.app.getCamera().transform.position.x > x);
        // Level 2 does not start on a tap: the map is still the open window afterwards.
        play.run("tap level 2", "wait 1");
        Assert.Contains("windows: map", play.look());
        play.run("press showMapMenu", "wait 1", "tap level 1", "wait 1");
        // Level 1 starts its intro board and the game window opens.
        Assert.Equal("level_01_intro", play.app.m_gameParameters.m_board);
        Assert.Contains("windows: gameMenu", play.look());
    }

    [Fact]
    public void HeroBubbleOpensItsWindowWhichClosesAgain()
    {
        var play = onMap();
        play.run("tap bubble warrior");
        Assert.Contains("[mapHeroName] Warrior", play.look());
        // With the hero window open, a tap on level 1 starts nothing, and both windows stay
        // listed.
        play.run("tap level 1");
        Assert.Contains("windows: mapHero map", play.look());
        play.run("press hideMapHero");
        // Only the first line of look's output is searched for mapHero, not the rest of the
        // screen.
        Assert.DoesNotContain("mapHero", play.look().Split('\n')[0]);
    }

    [Fact]
    public void WinningAMatchShowsVictoryUnlocksTheNextLevelAndPauseQuitsToTheMap()
    {
        var play = onMap();
        play.run("tap level 1", "wait 1", "press GameUI_pauseButtonClick");
        Assert.Contains("windows: pauseMenu", play.look());
        play.run("press GameUI_resumeButtonClick");
        Assert.Equal(Game.State.playing, play.game.m_state);
        play.playToEnd();
        // The AI draws among its moves at random, so a lost match is played again.
        for (int tries = 0; tries < 4 && !play.look().Contains("[resultText] You win!"); ++tries)
        {
            play.run("press GameUI_restartLevelButtonClick", "wait 2");
            play.playToEnd();
        }
        var screen = play.look();
        Assert.Contains("menu animator: single_result_iap_in", screen);
        Assert.Contains("[resultText] You win!", screen);
        play.run("press GameUI_nextLevelButtonClick", "wait 1");
        // Next level moves the board from level_01_intro to level_02.
        Assert.Equal("level_02", play.app.m_gameParameters.m_board);
        play.run("press GameUI_pauseButtonClick", "press GameUI_quitToMapButtonClick");
        Assert.Contains("map levels: 1* 2+ 3-", play.look());
        // A new run on the same save still has the second entry of m_unlockedLevels set, so the
        // unlock was saved.
        Assert.True(play.restart().app.m_datas.m_unlockedLevels[1]);
    }

    [Fact]
    public void ARestartAfterTheAIsSearchHasEndedStartsAFreshMatch()
    {
        var play = onMap();
        // Taps a pawn at (1,1) and then the tile at (2,2) as the human's move; only 0.1 s of game
        // time passes before the real-time sleep below.
        play.run("tap level 1", "wait 2", "tap tile 1 1", "tap tile 2 2", "wait 0.1");
        System.Threading.Thread.Sleep(1000);   // the search ends; its move waits for the AI's pace
        play.run("key escape", "press GameUI_restartButtonClick", "wait 1");
        var screen = play.look();
        // A fresh match: player 1 is back at a score of 1 and has the turn in the playing state,
        // so the AI's waiting move does not show after the restart.
        Assert.Contains("score: player 1 (warrior) 1 - player 2 ", screen);
        Assert.Contains("turn: player 1, state playing", screen);
    }

    [Fact]
    public void AWinBeforeANewElementShowsItsTipThenTheResult()
    {
        var play = onMap();
        play.run("press setLevel 3", "wait 1");
        // winCurrentLevel returns true for this level, while levels 14 and 44 in the next test
        // give false.
        Assert.True(play.app.winCurrentLevel());
        // Calls the result directly with scores 20 and 5; the element tip shows first, and the
        // result window opens only once the tip is hidden.
        play.app.GameUI_showResult(20, 5);
        Assert.Contains("[elementUnlockedTitle] Fixing tile", play.look());
        play.run("press Menu_hideElementUnlocked");
        Assert.Contains("windows: resultMenu", play.look());
        Assert.True(play.app.m_datas.m_unlockedLevels[4]);
    }

    [Fact]
    public void AWinAtTheEndOfAUniverseOpensThePortalAndTheLastLevelPlaysTheEnding()
    {
        var play = onMap();
        play.run("press setLevel 14", "wait 1");
        Assert.False(play.app.winCurrentLevel());
        // The first map transition's animator is in its activation state right after the win, read
        // from the Animator's state property.
        Assert.Equal("activation", Scene.map.m_transitions[0].GetComponent<Animator>().state);
        play.run("wait 10");
        Assert.Contains("16+", play.look());
        play.run("press setLevel 44", "wait 1");
        Assert.False(play.app.winCurrentLevel());
        // Two seconds later the ending movie has played and the credits window is open.
        play.run("wait 2");
        var screen = play.look();
        Assert.Contains("movies played: ending_warrior.mp4", screen);
        Assert.Contains("windows: creditsMenu", screen);
    }
}
