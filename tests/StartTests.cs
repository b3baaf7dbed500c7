/*
 * Launches a fresh game, checks the main menu, its music and the single-player button, then
 * relaunches to read the detected settings back from the save.
 */
namespace Tests;

using Xunit;
using Assert = Xunit.Assert;

public class StartTests
{
    [Fact]
    public void FirstLaunchShowsTheMainMenuAndSavesTheDetectedSettings()
    {
        var play = new Play();
        var screen = play.look();
        Assert.Contains("windows: mainMenu", screen);
        Assert.Contains("music: menu_track_1", screen);
        Assert.Contains("[MainMenu_single_player]", screen);
        var again = play.restart();
        Assert.Equal(Language.English, again.app.m_datas.m_language);
        Assert.NotEqual(-1, again.app.m_datas.m_quality);
    }
}
