/*
 * Each test but the last starts a new Play at the main menu on a save of its own and presses
 * through options, sound, delete and credits. The checks read look's text and the saved data.
 * restart opens a second run on the same save file, so its asserts show what was kept. The last
 * test calls Localization directly, with no Play.
 */
namespace Tests;

using Xunit;
using Assert = Xunit.Assert;
using UnityEngine;

/// <summary>
/// Options, mute, credits and the saves, played from the main menu.
/// </summary>
public class MenuTests
{
    [Fact]
    public void OptionsChangeQualityLanguageVolumesAndSpeedAndSurviveARestart()
    {
        var play = new Play();
        // Language 2 is French, as the asserts here and in the delete test show; quality level 0
        // is read back through QualitySettings.
        play.run("press showOptionMenu", "press setQuality 0", "wait 0.5", "press setLanguage 2", "slide music 0.3", "press Options_setAiSpeed 0.5");
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Contains("[OptionMenu_language] Langue", play.look());
        var again = play.restart();
        Assert.Contains("[MainMenu_single_player] Un joueur", again.look());
        Assert.Equal(0, again.app.m_datas.m_quality);
        // Compared to three decimal places, so a slider value that comes back from the save with a
        // small float error still passes.
        Assert.Equal(0.3f, again.app.m_datas.m_musicVolume, 3);
        Assert.Equal(0.5f, again.app.m_datas.m_aiSpeed);
    }

    [Fact]
    public void BothVolumesAtZeroCountAsMutedAndTheToggleRestoresThem()
    {
        var play = new Play();
        play.run("press showOptionMenu", "slide music 0", "slide sfx 0");
        Assert.True(play.app.m_datas.m_muted);
        play.run("key escape", "press GameUI_toggleSound");
        // With both volumes at zero, the toggle sets the music slider back to 0.5.
        Assert.Equal(0.5f, play.app.m_musicVolumeSlider.value);
        // Worked case: music is raised to 0.8, the toggle mutes both volumes to 0, and the next
        // toggle restores 0.8 and clears muted.
        play.run("slide music 0.8", "press GameUI_toggleSound");
        Assert.Contains("music volume 0, sfx volume 0, muted", play.look());
        play.run("press GameUI_toggleSound");
        Assert.Equal(0.8f, play.app.m_datas.m_musicVolume, 3);
        Assert.False(play.app.m_datas.m_muted);
    }

    [Fact]
    public void AMutedSaveStartsSilent()
    {
        var play = new Play();
        play.run("press GameUI_toggleSound");
        // One toggle on a fresh save, then a new run: the menu track starts at volume 0, muted.
        Assert.Contains("music: menu_track_1 at volume 0 (music volume 0, sfx volume 0, muted)", play.restart().look());
    }

    [Fact]
    public void DeletingProgressKeepsTheSettingsAndCancelKeepsEverything()
    {
        var play = new Play();
        play.run("press setPlayer1Hero 1", "press continueWithHero", "press showOptionMenu", "press setLanguage 2",
            "press Main_showDeleteConfirm", "press Main_cancelDelete");
        // Cancel leaves the chosen hero 1 in place.
        Assert.Equal(1, play.app.m_datas.m_selectedHero);
        play.run("press Main_showDeleteConfirm");
        Assert.Contains("deleteConfirm", play.look());
        play.run("press Main_confirmDelete");
        var again = play.restart();
        // After confirming, the hero and the first enemy slot read -1 in the new run, while the
        // language chosen before still reads French.
        Assert.Equal(-1, again.app.m_datas.m_selectedHero);
        Assert.Equal(-1, again.app.m_datas.m_enemies[0]);
        Assert.Equal(Language.French, again.app.m_datas.m_language);
    }

    [Fact]
    public void CreditsGoBackWithEscapeAndEscapeOnTheMainMenuQuits()
    {
        var play = new Play();
        play.run("press showCreditsMenu");
        Assert.Contains("windows: creditsMenu backButton", play.look());
        play.run("key escape");
        Assert.Contains("windows: mainMenu", play.look());
        Assert.False(EngineHost.quitRequested);
        play.run("key escape");
        // A second escape, now on the main menu, sets EngineHost.quitRequested.
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void LocalizationFillsTheFirstPlaceholderAndKeepsFileOrderKeys()
    {
        Localization.setLocale(Language.English);
        // The argument 4 fills the placeholder in this English line.
        Assert.Equal("Player 2 leads by 4!", Localization.getLine(LineID.MultiResultMenu_player2_leads, 4));
        Localization.setLocale(Language.French);
        Assert.Equal("Un joueur", Localization.getLine(LineID.MainMenu_single_player));
        // With the French locale set, no entry of ms_lines is null or empty.
        Assert.All(Localization.ms_lines, line => Assert.False(string.IsNullOrEmpty(line)));
    }
}
