namespace Tests;

using System.Linq;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

public class PatternEditorTests
{
    [Fact]
    public void GamesInspectorEditsAPatternWithItsButtons()
    {
        var play = new Play();
        var editor = new GameEditor { target = play.game };
        var move = play.game.m_move;
        ActionType[] cells() => move.m_actions.Select(a => a.m_type).ToArray();
        // One inspector pass, clicking button n (-1: none). m_move is drawn first: Clear, -Radius,
        // +Radius, then its cells, top row first.
        void click(int n)
        {
            EngineHost.BeginGuiPass();
            EngineHost.ClickGuiButton(n);
            editor.OnInspectorGUI();
        }

        click(-1);
        Assert.DoesNotContain("m_move", editor.defaultInspectorFields);
        Assert.Equal(new[] { "Clear", "-Radius", "+Radius", "t", "t" }, EngineHost.guiButtons.Take(5));
        Assert.Equal(7 * 3 + 6 * 25 + 49, EngineHost.guiButtons.Count);   // seven patterns, the ninja's of radius 3
        var before = cells();

        click(1);   // -Radius keeps the inner ring
        Assert.Equal(1, move.m_radius);
        Assert.Equal(new[] { 6, 7, 8, 11, 12, 13, 16, 17, 18 }.Select(i => before[i]), cells());

        click(2);   // +Radius adds a border of none
        Assert.Equal(2, move.m_radius);
        Assert.Equal(before.Select((t, i) => i % 5 == 0 || i % 5 == 4 || i < 5 || i >= 20 ? ActionType.none : t), cells());

        click(0);   // Clear
        Assert.All(cells(), t => Assert.Equal(ActionType.none, t));
        Assert.Equal(25, move.m_actions.Length);

        // Cell (row 3, column 1) is button 3 + (4 - 3) * 5 + 1.
        var cell = move.m_actions[3 * 5 + 1];
        Assert.Equal((-1, 1), (cell.m_xOffset, cell.m_yOffset));
        foreach (var next in new[] { ActionType.clone, ActionType.teleport, ActionType.capture, ActionType.fixing, ActionType.none })
        {
            click(9);
            Assert.Equal(next, cell.m_type);
        }
    }
}
