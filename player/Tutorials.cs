// The five tutorials' steps, scene data on the tutorial boards of src/Resources (column, row; row 0
// at the bottom). Player steps end on the player's event and let the AI play freely (ActionType.none)
// if the player does something else; each scripted AI reply is a step of its own that ends on
// aiPlayed, so a reply is played once, on the board the arrows lead to. A player who follows the
// arrows takes the enemy's last pawn, which ends the match with a win.
public static class Tutorials
{
    static Move free() { return new Move(ActionType.none, false, -1, -1, -1, -1); }
    static Move jump(int fromX, int fromY, int toX, int toY) { return new Move(ActionType.teleport, false, fromX, fromY, toX, toY); }

    /// <summary>
    /// tutorial_basics (5x5, you 1,1, enemy 5,5): pick, clone to 2,2; the enemy jumps to 3,5; jump
    /// 2,2 -> 4,3; the enemy jumps back to 5,5; clone next to it (4,4) to take its last pawn.
    /// </summary>
    public static Tutorial basics()
    {
        return tutorial(
            player(TutorialEvent.anyCharacterSelected, arrow(1, 1, LineID.Tutorial_pick), arrow(5, 5, LineID.Tutorial_enemy), hero(LineID.Tutorial_your_hero)),
            player(TutorialEvent.clonedOrTeleported, arrow(2, 2, LineID.Tutorial_clone)),
            ai(jump(5, 5, 3, 5)),
            player(TutorialEvent.clonedOrTeleported, arrow(4, 3, LineID.Tutorial_jump)),
            ai(jump(3, 5, 5, 5)),
            player(TutorialEvent.captured, arrow(4, 4, LineID.Tutorial_capture_him), unitBar(LineID.Tutorial_win_condition)),
            end());
    }

    // Warrior: the enemy jumps 4,3 -> 6,3; cloning to 5,3 takes 6,3 and 5,4, the skill takes 6,5.
    public static Tutorial warrior()
    {
        return skill(jump(4, 3, 6, 3), TutorialEvent.skillUsed, arrow(5, 3, LineID.Tutorial_skill_effect));
    }

    // Priest: the enemy jumps 4,3 -> 6,4 into a 2x2 block; giving 3,2 converts one of the block,
    // which takes the other three. playPriest sends no skillUsed, so the step ends on the capture.
    public static Tutorial priest()
    {
        return skill(jump(4, 3, 6, 4), TutorialEvent.captured, arrow(3, 2, LineID.Tutorial_skill_effect));
    }

    // Robot: the enemy jumps 4,3 -> 6,2, away from 6,5; 5,4 clones to 5,3 and 6,4, one next to each.
    public static Tutorial robot()
    {
        return skill(jump(4, 3, 6, 2), TutorialEvent.skillUsed,
            arrow(5, 4, LineID.Tutorial_clone_ellipsis), arrow(5, 3, LineID.Tutorial_elipsis_here_elipsis), arrow(6, 4, LineID.Tutorial_and_here));
    }

    // Ninja: the enemy jumps 4,3 -> 6,3; 3,4 jumps three tiles to 6,4 and takes 6,3, 5,4 and 6,5.
    public static Tutorial ninja()
    {
        return skill(jump(4, 3, 6, 3), TutorialEvent.skillUsed, arrow(3, 4, LineID.Tutorial_skill_effect), arrow(6, 4, LineID.Tutorial_jump_here));
    }

    /// <summary>
    /// The skill tutorials share one board and opening (tutorial_&lt;hero&gt;, 6x6): jump 1,1 -> 3,3
    /// takes 6 pawns; the enemy jumps 6,6 -> 5,4 and takes 2 back; a move to 4,5 takes 4, which
    /// loads the skill bar (10); the enemy's second reply sets up the hero's skill; tap the hero; the
    /// skill move takes the enemy's last pawns.
    /// </summary>
    static Tutorial skill(Move setUp, TutorialEvent skillEvent, params Tutorial.Arrow[] skillArrows)
    {
        return tutorial(
            player(TutorialEvent.clonedOrTeleported, arrow(1, 1, LineID.Tutorial_jump_ellipsis), arrow(3, 3, LineID.Tutorial_here), skillbar(LineID.Tutorial_fill)),
            ai(jump(6, 6, 5, 4)),
            player(TutorialEvent.skillLoaded, arrow(4, 5, LineID.Tutorial_capture_to), skillbar(LineID.Tutorial_fill_power)),
            ai(setUp),
            player(TutorialEvent.skillActivated, skillbar(LineID.Tutorial_activate), hero(LineID.Tutorial_click_hero)),
            player(skillEvent, skillArrows),
            end());
    }

    /// <summary>
    /// A step the player ends; its arrows show on the player's turns, again after each AI move.
    /// </summary>
    static Tutorial.Step player(TutorialEvent endEvent, params Tutorial.Arrow[] arrows)
    {
        var result = step(endEvent, true, free(), arrows);
        result.playerTurnOnlyArrow = true;
        return result;
    }

    static Tutorial.Step ai(Move move)
    {
        return step(TutorialEvent.aiPlayed, true, move);
    }

    /// <summary>
    /// The last step, reached when the match ends; if it goes on, the next AI move ends the tutorial.
    /// </summary>
    static Tutorial.Step end()
    {
        return step(TutorialEvent.gameEnd, false, free(), unitBar(LineID.Tutorial_win_condition));
    }

    public static Tutorial tutorial(params Tutorial.Step[] steps)
    {
        var tutorial = new Tutorial();
        tutorial.m_steps = steps;
        return tutorial;
    }

    public static Tutorial.Step step(TutorialEvent endEvent, bool waitForEvent, Move aiMove, params Tutorial.Arrow[] arrows)
    {
        var step = new Tutorial.Step();
        step.endEvent = endEvent;
        step.waitForEvent = waitForEvent;
        step.aiMove = aiMove;
        step.arrows = arrows;
        return step;
    }

    static Tutorial.Arrow arrow(int x, int y, LineID text)
    {
        var arrow = new Tutorial.Arrow();
        arrow.position = new Position(x, y);
        arrow.text = text;
        return arrow;
    }

    static Tutorial.Arrow hero(LineID text)
    {
        var result = arrow(-1, -1, text);
        result.hero = true;
        return result;
    }

    static Tutorial.Arrow skillbar(LineID text)
    {
        var result = arrow(-1, -1, text);
        result.skillbar = true;
        return result;
    }

    static Tutorial.Arrow unitBar(LineID text)
    {
        var result = arrow(-1, -1, text);
        result.unitBar = true;
        return result;
    }
}
