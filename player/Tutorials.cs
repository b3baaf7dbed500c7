// The five tutorials' steps, scene data on the tutorial boards of src/Resources.
public static class Tutorials
{
    static readonly Move ms_free = new Move(ActionType.none, false, -1, -1, -1, -1);

    public static Tutorial basics()
    {
        return tutorial(
            step(TutorialEvent.anyCharacterSelected, true, ms_free, arrow(1, 1, LineID.Tutorial_you), arrow(5, 5, LineID.Tutorial_enemy)),
            step(TutorialEvent.clonedOrTeleported, true, ms_free, arrow(2, 2, LineID.Tutorial_clone)),
            step(TutorialEvent.gameEnd, false, ms_free, arrow(4, 4, LineID.Tutorial_win_condition)));
    }

    public static Tutorial warrior() { return skill(); }
    public static Tutorial priest() { return skill(); }
    public static Tutorial robot() { return skill(); }
    public static Tutorial ninja() { return skill(); }

    static Tutorial skill()
    {
        return tutorial(
            step(TutorialEvent.skillLoaded, false, ms_free, skillbar(LineID.Tutorial_fill_power)),
            step(TutorialEvent.skillActivated, true, ms_free, hero(LineID.Tutorial_click_hero)),
            step(TutorialEvent.gameEnd, false, ms_free));
    }

    static Tutorial tutorial(params Tutorial.Step[] steps)
    {
        var tutorial = new Tutorial();
        tutorial.m_steps = steps;
        return tutorial;
    }

    static Tutorial.Step step(TutorialEvent endEvent, bool waitForEvent, Move aiMove, params Tutorial.Arrow[] arrows)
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
}
