/*
 * Drives the game as a player would, with taps, presses, drags and waits, and reads back boards,
 * screen text and saved data. The helpers build an AI match on a drawn board, optionally with the
 * skill already switched on, and turn coordinate pairs into tap commands. Some tutorials built
 * from steps are fed events directly, to check when each step ends and which AI move it offers.
 */
namespace Tests;

using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// The first single-player run (hero menu, basics and skill tutorials, to the map), the four hero
/// skills in a match, and the tutorial and skill rules they rest on.
/// </summary>
public class TutorialTests
{
    /// <summary>
    /// A match on a board given in text (top row first), the human player 1 with this hero against
    /// the AI, player 1 to start; a tutorial given here runs in it.
    /// </summary>
    static Play match(int hero, Tutorial tutorial, params string[] rows)
    {
        var play = Play.onBoard(p =>
        {
            p.app.setPlayer1Hero(hero);
            p.app.m_gameParameters.m_singlePlayer = true;
            p.app.m_gameParameters.m_difficulty = 1;
            p.app.m_gameParameters.m_isBasicsTutorial = tutorial != null;
            if (tutorial != null) p.game.m_basicsTutorial = tutorial;
        }, rows);
        play.run("wait 1");
        return play;
    }

    static Play loaded(int hero, params string[] rows)
    {
        // The skill is filled to its loaded value, and the button is pressed after a short wait.
        // The assert stops the test early if the press did not switch the skill on.
        var play = match(hero, null, rows);
        play.game.getPlayer(0).setSkillLoading(Player.skillLoadedValue);
        play.run("wait 0.1", "press GameUI_skillButtonClick");
        Assert.True(play.game.getPlayer(0).getUseSkill());
        return play;
    }

    /// <summary>
    /// A move with no action and -1 coordinates, used where a step's AI move only serves to show
    /// which step is current.
    /// </summary>
    static Move none() { return new Move(ActionType.none, false, -1, -1, -1, -1); }

    static string[] taps(params int[] tiles)
    {
        // Integer halving pairs the numbers as x, y. taps(1, 1, 2, 2) gives two tap lines, taps(1,
        // 2) gives one tap at 1,2, and an odd last number is dropped.
        var lines = new string[tiles.Length / 2];
        for (int i = 0; i < lines.Length; ++i) lines[i] = $"tap tile {tiles[2 * i]} {tiles[2 * i + 1]}";
        return lines;
    }

    int at(Play play, int x, int y) { return play.game.getCharacter(x, y); }

    [Fact]
    public void AFreshSaveGoesThroughTheHeroMenuBothTutorialsOfTheNinjaAndOntoTheMap()
    {
        var play = new Play();
        play.run("press Main_singlePlayer");
        var screen = play.look();
        Assert.Contains("windows: heroMenu", screen);
        Assert.Contains("[HeroMenu_robot_skill_description] Clone twice in the same turn.", screen);
        // A flick back past the first page stays on the first page.
        play.run("drag 600 900 400 900", "drag 400 900 700 900", "wait 2");
        var slide = play.app.m_heroMenu.GetComponent<DragSlide>();
        // The content's x must equal m_halfLimits.x to two decimals, so the backward flick did not
        // carry it past the first page.
        Assert.Equal(slide.m_halfLimits.x, slide.m_content.transform.localPosition.x, 2);

        play.run("press setPlayer1HeroAndStartTutorial 3", "wait 2");
        Assert.Equal("tutorial_basics", play.app.m_gameParameters.m_board);
        Assert.Contains("PICK ONE OF YOUR PAWNS.", play.look());
        // A lost tutorial keeps continue disabled; restart plays it again.
        play.game.removeCharacter(1, 1);
        play.run("wait 7");
        Assert.Contains("windows: tutorialResult", play.look());
        Assert.False(play.app.m_continueTutorial.interactable);
        play.run("press TutorialUI_restartButtonClick", "wait 2");

        play.run(taps(1, 1, 2, 2));
        play.run("wait 4");
        Assert.Equal(Player.player_2, at(play, 3, 5));
        play.run(taps(2, 2, 4, 3));
        play.run("wait 4");
        Assert.Contains("MOVE NEXT TO HIM TO CAPTURE HIM!", play.look());
        play.run(taps(4, 3, 4, 4));
        play.run("wait 7");
        Assert.Contains("[tutorialResultText] Well done, you won!", play.look());
        Assert.True(play.app.m_continueTutorial.interactable);

        play.run("press TutorialUI_continueButtonClick", "wait 2");
        Assert.Equal("tutorial_ninja", play.app.m_gameParameters.m_board);
        play.run(taps(1, 1, 3, 3));
        play.run("wait 4");
        play.run(taps(3, 4, 4, 5));
        play.run("wait 4");
        Assert.True(play.game.getPlayer(0).isSkillLoaded());
        Assert.Contains("TAP YOUR HERO TO ACTIVATE THE SKILL.", play.look());
        play.run("wait 0.1", "press GameUI_skillButtonClick");
        // With the skill on, the pawn at 3,4 jumps three tiles to 6,4, and the zero count shows
        // that player 2 has no pawns left.
        play.run(taps(3, 4, 6, 4));
        Assert.Equal(0, play.game.getCharacterCount(1));
        play.run("wait 7", "press TutorialUI_continueButtonClick");
        Assert.Contains("windows: changeHeroMenu", play.look());

        play.run("press TutorialUI_continueWithHeroButtonClick", "wait 1");
        Assert.Contains("windows: map", play.look());
        var saved = play.restart().app.m_datas;
        Assert.Equal(3, saved.m_selectedHero);
        // The enemies are sorted first so the check ignores the order in which they were saved.
        Assert.Equal(new[] { 0, 1, 2 }, System.Linq.Enumerable.OrderBy(saved.m_enemies, e => e));
    }

    [Fact]
    public void TheWarriorTakesOneMorePawnNextToTheCapturedOne()
    {
        var play = loaded(0, "xxxxxxxx", "x_____2x", "x______x", "x___2__x", "x__2___x", "x______x", "x1_____x", "xxxxxxxx");
        // Cloning 1,1 to 2,2 captures 3,3, and the skill adds 4,4 next to it. 6,6 touches neither
        // and stays, so 1,1, 2,2, 3,3 and 4,4 make the 4 in the score.
        play.run(taps(1, 1, 2, 2));
        Assert.Equal(Player.player_1, at(play, 3, 3));
        Assert.Equal(Player.player_1, at(play, 4, 4));
        Assert.Equal(Player.player_2, at(play, 6, 6));
        Assert.False(play.game.getPlayer(0).isSkillLoaded());
        Assert.Contains("score: player 1 (warrior) 4 - player 2", play.look());
    }

    [Fact]
    public void ThePriestGivesAPawnToConvertAnEnemyPawnOffTheFixingTiles()
    {
        var play = loaded(1, "xxxxxxxx", "x___222x", "x___222x", "x______x", "x______x", "x______x", "x1____2x", "xxxxxxxx");
        // The six top-right enemy tiles become fixing tiles after the match has started, which
        // leaves 6,1 the only enemy pawn off them.
        foreach (var (x, y) in new[] { (4, 6), (5, 6), (6, 6), (4, 5), (5, 5), (6, 5) }) play.board.setTile(x, y, Tile.fixing_p2);
        // One tap on the priest's own pawn spends it: 1,1 empties and 6,1 turns to player 1.
        // Player 2 keeps its other 6, and the turn passes to m_ID 1.
        play.run(taps(1, 1));
        Assert.Equal(Player.none, at(play, 1, 1));
        Assert.Equal(Player.player_1, at(play, 6, 1));
        Assert.Equal(6, play.game.getCharacterCount(1));
        Assert.Equal(1, play.game.getCurrentPlayer().m_ID);
    }

    [Fact]
    public void TheRobotClonesTwiceAndCapturesAfterTheSecondClone()
    {
        var play = loaded(2, "xxxxxxxx", "x_____2x", "x______x", "x______x", "x2_____x", "x______x", "x1_2___x", "xxxxxxxx");
        // The first clone takes nothing, although 3,1 touches 2,1, and the turn stays with m_ID 0.
        play.run(taps(1, 1, 2, 1));
        Assert.Equal(Player.player_1, at(play, 2, 1));
        Assert.Equal(Player.player_2, at(play, 3, 1));
        Assert.Equal(0, play.game.getCurrentPlayer().m_ID);
        // One tap at 1,2 makes the second clone, and only then are 3,1 and 1,3 taken. 1,1, 2,1,
        // 1,2, 3,1 and 1,3 make the 5 in the score.
        play.run(taps(1, 2));
        Assert.Equal(Player.player_1, at(play, 3, 1));
        Assert.Equal(Player.player_1, at(play, 1, 3));
        Assert.Equal(1, play.game.getCurrentPlayer().m_ID);
        Assert.Contains("score: player 1 (robot) 5 - player 2", play.look());
    }

    [Fact]
    public void TheNinjaJumpsThreeTilesOnlyWithTheSkill()
    {
        var play = match(3, null, "xxxxxxxx", "x_____2x", "x___2__x", "x______x", "x______x", "x______x", "x1_____x", "xxxxxxxx");
        // Without the skill, the three-tile move from 1,1 to 4,4 is refused and 4,4 stays empty.
        play.run(taps(1, 1, 4, 4));
        Assert.Equal(Player.none, at(play, 4, 4));
        play.game.getPlayer(0).setSkillLoading(Player.skillLoadedValue);
        play.run("wait 0.1", "press GameUI_skillButtonClick");
        // 1,1 is still selected, so one tap makes the jump. The pawn lands next to 4,5, takes it,
        // and the loading then reads 1/10.
        play.run(taps(4, 4));
        Assert.Equal(Player.none, at(play, 1, 1));
        Assert.Equal(Player.player_1, at(play, 4, 4));
        Assert.Equal(Player.player_1, at(play, 4, 5));
        Assert.Contains("skill loading: player 1 1/10", play.look());
    }

    [Fact]
    public void TheNinjaKeepsItsSkillWhenItClones()
    {
        var play = loaded(3, "xxxxxxxx", "x_____2x", "x______x", "x______x", "x______x", "x______x", "x1_____x", "xxxxxxxx");
        play.run(taps(1, 1, 2, 2));
        Assert.Equal(Player.player_1, at(play, 1, 1));
        Assert.Equal(Player.player_1, at(play, 2, 2));
        Assert.Contains("skill loading: player 1 10/10", play.look());
    }

    [Fact]
    public void TheSkillLoadedEventComesOnlyWhenTheLoadingCrossesTen()
    {
        var tutorial = Tutorials.tutorial(Tutorials.step(TutorialEvent.skillLoaded, true, none()), Tutorials.step(TutorialEvent.skillLoaded, true, none()));
        var play = match(0, tutorial, "xxxxxxxx", "x_____2x", "x______x", "x______x", "x______x", "x______x", "x1_____x", "xxxxxxxx");
        var player = play.game.getPlayer(0);
        // From 8, the captures bring the loading to 9 (no event) and then 12, which crosses ten
        // and ends the first step. 16 is already past ten, so there is no second event. After
        // useSkill, 10 more crosses ten again and ends the last step.
        player.setSkillLoading(8);
        player.addCapture(1);
        Assert.False(play.game.getTutorial().hasStepped());
        player.addCapture(3);
        Assert.True(play.game.getTutorial().hasStepped());
        player.addCapture(4);
        Assert.False(tutorial.isFinished());
        Assert.Equal(16, player.getSkillLoading());
        player.useSkill();
        player.addCapture(10);
        Assert.True(tutorial.isFinished());
    }

    [Fact]
    public void TutorialStepsEndOnTheirEventAndAnAIMoveEndsANonWaitingStep()
    {
        var play = new Play();
        Move first = none(), second = none(), third = none();
        var tutorial = Tutorials.tutorial(Tutorials.step(TutorialEvent.clonedOrTeleported, true, first),
            Tutorials.step(TutorialEvent.clonedOrTeleported, true, second), Tutorials.step(TutorialEvent.captured, false, third));
        tutorial.setActive(true);
        // captured does not match the first step, and an AI move at a waiting step leaves it in
        // place, so first is still the current AI move.
        tutorial.handleEvent(TutorialEvent.captured);
        tutorial.handleEvent(TutorialEvent.aiPlayed);
        Assert.Same(first, tutorial.getAiMove());
        Assert.True(tutorial.isActive());
        // cloned and teleported each count as clonedOrTeleported, so they end the first two steps
        // in turn.
        tutorial.handleEvent(TutorialEvent.cloned);
        tutorial.handleEvent(TutorialEvent.teleported);
        Assert.Same(third, tutorial.getAiMove());
        // The AI move ends the non-waiting third step. The tutorial goes inactive without counting
        // as finished.
        tutorial.handleEvent(TutorialEvent.aiPlayed);
        Assert.False(tutorial.isActive());
        Assert.False(tutorial.isFinished());

        var basics = Tutorials.basics();
        basics.setActive(true);
        // In the basics tutorial, selecting a pawn and cloning bring up a step whose AI move is a
        // teleport. Once the AI has played, no AI move is left.
        basics.handleEvent(TutorialEvent.anyCharacterSelected);
        basics.handleEvent(TutorialEvent.cloned);
        Assert.Equal(ActionType.teleport, basics.getAiMove().m_action);
        basics.handleEvent(TutorialEvent.aiPlayed);
        Assert.False(basics.hasAiMove());
    }
}
