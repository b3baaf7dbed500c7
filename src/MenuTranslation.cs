/*
 * Fills menu labels with localized text: updateText looks up the line for a LineID in Localization
 * and writes it into each Text field below. The fields are references set from outside and are
 * written in one pass, grouped by screen. Most labels map one to one onto a LineID of the same
 * name. The exceptions, where several labels share one line or the text is changed after lookup,
 * are noted where they occur.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTranslation : MonoBehaviour {
    /// <summary>
    /// Every field here is dereferenced in updateText, so each must be assigned before it runs.
    /// </summary>
    public Text MainMenu_single_player;
    public Text MainMenu_multi_player;
    public Text MainMenu_credits;
    public Text OptionMenu_title;
    public Text OptionMenu_quality;
    public Text OptionMenu_low_quality;
    public Text OptionMenu_high_quality;
    public Text OptionMenu_language;
    public Text OptionMenu_delete_save;
    public Text OptionMenu_progress_will_be_lost;
    public Text OptionMenu_confirm;
    public Text OptionMenu_cancel;
    public Text OptionMenu_musicVolume;
    public Text OptionMenu_sfxVolume;
    public Text OptionMenu_ios_title;
    public Text OptionMenu_ios_delete_save;
    public Text OptionMenu_ios_musicVolume;
    public Text OptionMenu_ios_sfxVolume;
    public Text HeroMenu_title;
    public Text HeroMenu_warrior_name;
    public Text HeroMenu_warrior_description;
    public Text HeroMenu_warrior_skill_name;
    public Text HeroMenu_warrior_skill_description;
    public Text HeroMenu_warrior_choose;
    public Text HeroMenu_priest_name;
    public Text HeroMenu_priest_description;
    public Text HeroMenu_priest_skill_name;
    public Text HeroMenu_priest_skill_description;
    public Text HeroMenu_priest_choose;
    public Text HeroMenu_robot_name;
    public Text HeroMenu_robot_description;
    public Text HeroMenu_robot_skill_name;
    public Text HeroMenu_robot_skill_description;
    public Text HeroMenu_robot_choose;
    public Text HeroMenu_ninja_name;
    public Text HeroMenu_ninja_description;
    public Text HeroMenu_ninja_skill_name;
    public Text HeroMenu_ninja_skill_description;
    public Text HeroMenu_ninja_choose;
    public Text TutorialResult_continue;
    public Text TutorialResult_restart;
    public Text PauseMenu_title;
    public Text PauseMenu_resume;
    public Text PauseMenu_restart;
    public Text PauseMenu_level_select;
    public Text PauseMenu_iap;
    public Text MultiContinue_text;
    public Text MultiContinue_continue;
    public Text MultiContinue_new_game;
    public Text MultiConfig_number_of_matches;
    public Text MultiPauseMenu_title;
    public Text MultiPauseMenu_resume;
    public Text MultiPauseMenu_main_menu;
    public Text TutorialPauseMenu_title;
    public Text TutorialPauseMenu_resume;
    public Text TutorialPauseMenu_restart;
    public Text TutorialPauseMenu_change_hero;
    public Text TutorialPauseMenu_skip_tutorial;
    public Text ChangeHero_title;
    public Text ChangeHero_description;
    public Text ChangeHero_question;
    public Text ChangeHero_change;
    public Text ChangeHero_continue;
    public Text ResultMenu_next;
    public Text ResultMenu_level_select;
    public Text ResultMenu_restart;
    public Text ResultMenu_iap;
    public Text MultiResultMenu_player1;
    public Text MultiResultMenu_player2;
    public Text MultiResultMenu_next;
    public Text MultiResultMenu_main_menu;
    public Text ElementUnlocked_subtitle;
    public Text ElementUnlocked_ok;
    public Text Multi_hero_start;
    public Text Multi_hero_title;

    public Text Loading_loading;
    public Text Credits_title;
    public Text Credits_thanks_to;
    public Text IAP_show;
    public Text IAP_name_your_price;
    public Text IAP_restore;
    public Text Other_AppGratis_popup;
    public Text Other_AppGratis_continue;
	/// <summary>
	/// Each line is read again from Localization on every call, so running it again after
	/// Localization returns different lines overwrites all the old text.
	/// </summary>
	public void updateText() {
		MainMenu_single_player.text = Localization.getLine( LineID.MainMenu_single_player );
		MainMenu_multi_player.text = Localization.getLine( LineID.MainMenu_multi_player );
		MainMenu_credits.text = Localization.getLine( LineID.MainMenu_credits );


        // Options screen labels, including the delete-save confirmation and the volume labels.
        OptionMenu_title.text = Localization.getLine( LineID.OptionMenu_title );
		OptionMenu_quality.text = Localization.getLine( LineID.OptionMenu_quality );
		OptionMenu_low_quality.text = Localization.getLine( LineID.OptionMenu_low_quality );
		OptionMenu_high_quality.text = Localization.getLine( LineID.OptionMenu_high_quality );
		OptionMenu_language.text = Localization.getLine( LineID.OptionMenu_language );
        OptionMenu_delete_save.text = Localization.getLine(LineID.OptionMenu_delete_save);
		OptionMenu_progress_will_be_lost.text = Localization.getLine( LineID.OptionMenu_progress_will_be_lost );
		OptionMenu_confirm.text = Localization.getLine( LineID.OptionMenu_confirm );
		OptionMenu_cancel.text = Localization.getLine( LineID.OptionMenu_cancel );
        OptionMenu_musicVolume.text = Localization.getLine(LineID.OptionMenu_musicVolume);
        OptionMenu_sfxVolume.text = Localization.getLine(LineID.OptionMenu_sfxVolume);
        // The iOS variants reuse the general option LineIDs, so both copies of each label always
        // show the same text.
        OptionMenu_ios_title.text = Localization.getLine(LineID.OptionMenu_title);
        OptionMenu_ios_delete_save.text = Localization.getLine(LineID.OptionMenu_delete_save);
        OptionMenu_ios_musicVolume.text = Localization.getLine(LineID.OptionMenu_musicVolume);
        OptionMenu_ios_sfxVolume.text = Localization.getLine(LineID.OptionMenu_sfxVolume);
        HeroMenu_title.text = Localization.getLine( LineID.HeroMenu_title );
		// Hero names are upper-cased after lookup, so the shown name is in capitals whatever case
		// the stored line uses, following the current culture's casing rules.
		HeroMenu_warrior_name.text = Localization.getLine( LineID.HeroMenu_warrior_name ).ToUpper();
		HeroMenu_warrior_description.text = Localization.getLine( LineID.HeroMenu_warrior_description );
		// All four heroes share the HeroMenu_skill line for the skill heading and HeroMenu_choose
		// for the choose button.
		HeroMenu_warrior_skill_name.text = Localization.getLine( LineID.HeroMenu_skill );
		HeroMenu_warrior_skill_description.text = Localization.getLine( LineID.HeroMenu_warrior_skill_description );
		HeroMenu_warrior_choose.text = Localization.getLine( LineID.HeroMenu_choose );
		HeroMenu_priest_name.text = Localization.getLine( LineID.HeroMenu_priest_name ).ToUpper();
		HeroMenu_priest_description.text = Localization.getLine( LineID.HeroMenu_priest_description );
		HeroMenu_priest_skill_name.text = Localization.getLine( LineID.HeroMenu_skill );
		HeroMenu_priest_skill_description.text = Localization.getLine( LineID.HeroMenu_priest_skill_description );
		HeroMenu_priest_choose.text = Localization.getLine( LineID.HeroMenu_choose );
		HeroMenu_robot_name.text = Localization.getLine( LineID.HeroMenu_robot_name ).ToUpper();
		HeroMenu_robot_description.text = Localization.getLine( LineID.HeroMenu_robot_description );
		HeroMenu_robot_skill_name.text = Localization.getLine( LineID.HeroMenu_skill );
		HeroMenu_robot_skill_description.text = Localization.getLine( LineID.HeroMenu_robot_skill_description );
		HeroMenu_robot_choose.text = Localization.getLine( LineID.HeroMenu_choose );
		HeroMenu_ninja_name.text = Localization.getLine( LineID.HeroMenu_ninja_name ).ToUpper();
		HeroMenu_ninja_description.text = Localization.getLine( LineID.HeroMenu_ninja_description );
		HeroMenu_ninja_skill_name.text = Localization.getLine( LineID.HeroMenu_skill );
		HeroMenu_ninja_skill_description.text = Localization.getLine( LineID.HeroMenu_ninja_skill_description );
		HeroMenu_ninja_choose.text = Localization.getLine( LineID.HeroMenu_choose );

        // Tutorial result screen buttons.
        TutorialResult_continue.text = Localization.getLine(LineID.TutorialResult_continue);
        TutorialResult_restart.text = Localization.getLine(LineID.TutorialResult_restart);

        // Single-player pause menu labels.
        PauseMenu_title.text = Localization.getLine( LineID.PauseMenu_title );
		PauseMenu_resume.text = Localization.getLine( LineID.PauseMenu_resume );
		PauseMenu_restart.text = Localization.getLine( LineID.PauseMenu_restart );
		PauseMenu_level_select.text = Localization.getLine( LineID.PauseMenu_level_select );
		PauseMenu_iap.text = Localization.getLine( LineID.PauseMenu_iap );
        // Multiplayer continue prompt, match count setting and multiplayer pause menu.
        MultiContinue_text.text = Localization.getLine(LineID.MultiContinue_text);
        MultiContinue_continue.text = Localization.getLine(LineID.MultiContinue_continue);
        MultiContinue_new_game.text = Localization.getLine(LineID.MultiContinue_new_game);
        MultiConfig_number_of_matches.text = Localization.getLine(LineID.MultiConfig_number_of_matches);
        MultiPauseMenu_title.text = Localization.getLine(LineID.MultiPauseMenu_title);
        MultiPauseMenu_resume.text = Localization.getLine(LineID.MultiPauseMenu_resume);
        MultiPauseMenu_main_menu.text = Localization.getLine(LineID.MultiPauseMenu_main_menu);
        // Tutorial pause menu, including the change-hero and skip-tutorial buttons.
        TutorialPauseMenu_title.text = Localization.getLine(LineID.TutorialPauseMenu_title);
        TutorialPauseMenu_resume.text = Localization.getLine(LineID.TutorialPauseMenu_resume);
        TutorialPauseMenu_restart.text = Localization.getLine(LineID.TutorialPauseMenu_restart);
        TutorialPauseMenu_change_hero.text = Localization.getLine(LineID.TutorialPauseMenu_change_hero);
        TutorialPauseMenu_skip_tutorial.text = Localization.getLine(LineID.TutorialPauseMenu_skip_tutorial);
        // Change-hero dialog text and its two choices.
        ChangeHero_title.text = Localization.getLine(LineID.ChangeHero_title);
        ChangeHero_description.text = Localization.getLine(LineID.ChangeHero_description);
        ChangeHero_question.text = Localization.getLine(LineID.ChangeHero_question);
        ChangeHero_change.text = Localization.getLine(LineID.ChangeHero_change);
        ChangeHero_continue.text = Localization.getLine(LineID.ChangeHero_continue);

        // Single-player and multiplayer result screens.
        ResultMenu_next.text = Localization.getLine( LineID.ResultMenu_next );
		ResultMenu_level_select.text = Localization.getLine( LineID.ResultMenu_level_select );
		ResultMenu_restart.text = Localization.getLine( LineID.ResultMenu_restart );
		ResultMenu_iap.text = Localization.getLine( LineID.ResultMenu_iap );
        MultiResultMenu_player1.text = Localization.getLine(LineID.MultiResultMenu_player1);
        MultiResultMenu_player2.text = Localization.getLine(LineID.MultiResultMenu_player2);
        MultiResultMenu_next.text = Localization.getLine(LineID.MultiResultMenu_next);
        MultiResultMenu_main_menu.text = Localization.getLine(LineID.MultiResultMenu_main_menu);
        // Element-unlocked popup labels.
        ElementUnlocked_subtitle.text = Localization.getLine(LineID.ElementUnlocked_subtitle);
        ElementUnlocked_ok.text = Localization.getLine(LineID.ElementUnlocked_ok);

        // Loading, multiplayer hero selection, credits, purchase and other popup labels. These are
        // written in a different order from their declarations, which has no effect because each
        // assignment stands alone.
        Loading_loading.text = Localization.getLine(LineID.Loading_loading);
        Multi_hero_start.text = Localization.getLine(LineID.Multi_hero_start);
        Multi_hero_title.text = Localization.getLine(LineID.Multi_hero_title);
        Credits_title.text = Localization.getLine(LineID.Credits_title);
        Credits_thanks_to.text = Localization.getLine(LineID.Credits_thanks_to);
        IAP_show.text = Localization.getLine(LineID.IAP_show);
        IAP_name_your_price.text = Localization.getLine(LineID.IAP_name_your_price);
        IAP_restore.text = Localization.getLine(LineID.IAP_restore);
        Other_AppGratis_popup.text = Localization.getLine(LineID.Other_AppGratis_popup);
        Other_AppGratis_continue.text = Localization.getLine(LineID.Other_AppGratis_continue);
	}
}
