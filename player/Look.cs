// The renderer's stand-in, in text: what the screen shows at this frame.
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helper whose screen method turns the current scene state into text; Commands.run returns
/// that text for the look command.
/// </summary>
public static class Look
{
    /// <summary>
    /// Builds the snapshot one section at a time: active windows, the menu animator state, audio,
    /// settings, ad counters, the shown labels and disabled buttons. The multiplayer picks, board
    /// and map sections are added only when their objects are active in the hierarchy.
    /// </summary>
    public static string screen()
    {
        var app = ApplicationManager.get();
        var text = new StringBuilder();
        text.Append("windows:");
        // Scene.windows holds each window created in Scene.buildMenus, keyed by its field name
        // without the m_ prefix. Only windows active in the hierarchy are listed, so a window
        // whose parent canvas is inactive is not printed.
        foreach (var window in Scene.windows)
        {
            if (window.Value.activeInHierarchy) text.Append(' ').Append(window.Key);
        }
        text.Append("\nmenu animator: ").Append(Scene.menuAnimator.state);
        // Audio keeps its current track in a non-public instance field, so the field is read
        // through reflection. The `as` cast gives null if the value is not an AudioSource, and the
        // next line then prints "none".
        var track = typeof(Audio).GetField("m_currentTrack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Audio.get()) as AudioSource;
        text.Append("\nmusic: ").Append(track != null && track.isPlaying && track.clip != null ? track.clip.name + " at volume " + track.volume : "none");
        text.Append(" (music volume ").Append(app.m_datas.m_musicVolume).Append(", sfx volume ").Append(app.m_datas.m_sfxVolume).Append(app.m_datas.m_muted ? ", muted" : "").Append(')');
        text.Append("\nquality: ").Append(QualitySettings.names[QualitySettings.GetQualityLevel()]).Append(", language: ").Append(Localization.ms_language);
        text.Append("\nbanner: ").Append(AdCrap.bannerShown ? "shown" : "hidden").Append(", interstitials shown: ").Append(AdCrap.interstitialsShown);
        text.Append(", movies played: ").Append(EngineHost.moviesPlayed.Count == 0 ? "none" : string.Join(", ", EngineHost.moviesPlayed));
        text.Append('\n');
        // Passing false skips inactive objects, so only labels that are shown are listed. Empty
        // texts are skipped. Line breaks are folded into " / " so each label stays on one output
        // line.
        foreach (var label in Scene.root.GetComponentsInChildren<Text>(false))
        {
            // A tutorial arrow that is hidden or leaving shows nothing.
            var arrow = label.transform.parent.GetComponent<TutorialArrow>();
            // An empty animator state is handled like hidden, so an arrow whose animator has no
            // state yet is skipped as well.
            if (arrow != null && arrow.GetComponent<Animator>().state is "hidden" or "disappear" or "") continue;
            // Under an arrow, the arrow's name is printed instead of the label's own name, because
            // Scene.tutorialArrow names every arrow's label "text".
            if (!string.IsNullOrEmpty(label.text)) text.Append("  [").Append(arrow != null ? arrow.name : label.name).Append("] ").Append(label.text.Replace("\n", " / ")).Append('\n');
        }
        foreach (var button in Scene.root.GetComponentsInChildren<Button>(false))
        {
            // Only buttons that cannot be pressed are reported. Interactable buttons that are
            // shown are not listed.
            if (!button.interactable) text.Append("  (").Append(button.name).Append(" disabled)\n");
        }
        var multiHeroMenu = app.m_heroMenuMultiplayer.GetComponent<HeroMenuMultiplayer>();
        // When a pick has no sprite, `sprite?.name` is null and appending a null string adds
        // nothing, so the line ends after "player 1 ".
        if (app.m_heroMenuMultiplayer.activeInHierarchy) text.Append("picks: player 1 ").Append(multiHeroMenu.m_player1Hero.sprite?.name).Append(", player 2 ").Append(multiHeroMenu.m_player2Hero.sprite?.name).Append('\n');
        if (app.getBoard().m_scoreBar.activeInHierarchy) board(app, text);
        if (app.m_map.activeInHierarchy) map(app, text);
        return text.ToString();
    }

    /// <summary>
    /// Prints the board as a grid, with the top row first, followed by the score, the turn and the
    /// skill loading of both players.
    /// </summary>
    static void board(ApplicationManager app, StringBuilder text)
    {
        var game = app.getGame();
        var board = app.getBoard();
        text.Append("board (tile: _ ground, # obstacle, f fixing, F/G fixing of player 1/2, t teleporter; pawn: 1 2 player, n neutral, A/B fixed, p/q neutral of player 1/2, . none):\n");
        // Rows run from y = c_height - 1 down to 0, so row 0 is printed at the bottom. Each cell
        // takes three characters: the tile character, the pawn character and a space.
        for (int y = Board.c_height - 1; y >= 0; --y)
        {
            text.Append("  ").Append(y).Append(' ');
            for (int x = 0; x < Board.c_width; ++x)
            {
                Tile tile = board.getTile(x, y);
                // Any tile not named in this chain, ground included, prints '_'. Every tile from
                // tp_1 through tp_4 inclusive prints 't'.
                char tileChar = tile == Tile.obstacle ? '#' : tile == Tile.fixing ? 'f' : tile == Tile.fixing_p1 ? 'F' : tile == Tile.fixing_p2 ? 'G' : tile >= Tile.tp_1 && tile <= Tile.tp_4 ? 't' : '_';
                // getCharacter's result indexes the string "12nABpq.": 0 gives '1', 2 gives 'n'
                // and 7 gives '.'. Obstacle cells print a space instead of a pawn. For example, a
                // ground tile holding player 2's pawn prints "_2 ".
                text.Append(tileChar).Append(tile == Tile.obstacle ? ' ' : "12nABpq."[game.getCharacter(x, y)]).Append(' ');
            }
            text.Append('\n');
        }
        text.Append("    ");
        // Each column index is followed by two spaces, so the footer lines up with the
        // three-character cells while x has a single digit.
        for (int x = 0; x < Board.c_width; ++x) text.Append(x).Append("  ");
        var player1 = game.getPlayer(0);
        var player2 = game.getPlayer(1);
        text.Append("\nscore: player 1 (").Append(player1.m_hero).Append(") ").Append(game.getCharacterCount(0))
            .Append(" - player 2 (").Append(player2.m_hero).Append(player2.m_isAI ? ", AI" : "").Append(") ").Append(game.getCharacterCount(1));
        // m_ID is zero-based, so 1 is added to match the "player 1" and "player 2" wording used
        // elsewhere.
        text.Append("\nturn: player ").Append(game.getCurrentPlayer().m_ID + 1).Append(", state ").Append(game.m_state);
        // Loading is printed as current/Player.skillLoadedValue for each player, with " (skill
        // on)" when getUseSkill is true.
        text.Append("\nskill loading: player 1 ").Append(player1.getSkillLoading()).Append('/').Append(Player.skillLoadedValue)
            .Append(player1.getUseSkill() ? " (skill on)" : "").Append(", player 2 ").Append(player2.getSkillLoading()).Append('/').Append(Player.skillLoadedValue)
            .Append(player2.getUseSkill() ? " (skill on)" : "").Append('\n');
    }

    static void map(ApplicationManager app, StringBuilder text)
    {
        text.Append("map levels:");
        // Levels are numbered from 1. Each mark comes from the level button's animator state, and
        // any state other than level_finished or level_unlocked prints "-".
        for (int i = 0; i < Scene.map.getLevelCount(); ++i)
        {
            var state = Scene.map.getButton(i).GetComponent<Animator>().state;
            text.Append(' ').Append(i + 1).Append(state == "level_finished" ? "*" : state == "level_unlocked" ? "+" : "-");
        }
        text.Append("  (+ unlocked, * cleared, - locked)\nmap camera x: ").Append(app.getCamera().transform.position.x.ToString("0.0")).Append('\n');
        // These are the same bubbles, and the same names, that the "tap bubble" command looks up.
        // A bubble is listed only while it is active in the hierarchy.
        foreach (var bubble in Scene.map.m_heroBubble.Concat(Scene.map.m_tipBubble))
        {
            if (bubble.gameObject.activeInHierarchy) text.Append("  bubble ").Append(bubble.name).Append('\n');
        }
    }
}
