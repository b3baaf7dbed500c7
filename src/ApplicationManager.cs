/*
 * Runs the app's screens and match flow from a single scene component. It records the screen it
 * considers active in a private State, switches menu objects and Animator clips, and starts
 * single-player levels, tutorials and multiplayer series by filling one shared GameParameters.
 * Every start path ends in startCommon, which initializes Game and Board and shows the in-game UI.
 * Progress and settings live in a PersistentData object that is loaded and saved around most
 * transitions, so menus that read it reload it first. Each frame, Update keeps the camera size, ad
 * banner, purchase button, mute icon and skill button in step with that state, sends Escape to
 * back or pause, and steps the two alarms that drive the world-unlock sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;

public class ApplicationManager : MonoBehaviour {
  /// <summary>
  /// Screen the manager treats as active; back() and Update branch on it. The credits screen also
  /// uses main, so back() treats credits as the main screen with the main menu hidden.
  /// </summary>
  private enum State {
    main = 0,
    level,
    hero,
    start,
    playing,
    options,
    multiConfig,
    multiHero,
    count
  };

  public GameObject                   m_mainCanvas;
  public GameObject                   m_noRaycastCanvas;
  public GameObject                   m_mainMenu;
  public GameObject                   m_optionMenu;
  public GameObject                   m_optionMenu_ios;
  public GameObject                   m_heroMenu;
  public GameObject                   m_heroMenuMultiplayer;
  public GameObject                   m_multiConfig;
  public GameObject                   m_tutorialResult;
  public GameObject                   m_changeHeroMenu;
  public GameObject                   m_gameMenu;
  public GameObject                   m_pauseMenu;
  public GameObject                   m_multiPauseMenu;
  public GameObject                   m_tutorialPauseMenu;
  public GameObject                   m_resultMenu;
  public GameObject                   m_multiResultMenu;
  public GameObject                   m_elementUnlockedWindow;
  public GameObject                   m_endingScreen;
  public Text                         m_elementUnlockedTitle;
  public Text                         m_elementUnlockedDescription;
  public GameObject                   m_elementFixing;
  public GameObject                   m_elementTeleporter;
  public GameObject                   m_elementNeutral;
  public GameObject                   m_boardTip;
  public Text                         m_boardElementTitle;
  public Text                         m_boardElementDescription;
  public GameObject                   m_mapHero;
  public GameObject                   m_loading;
  public GameObject                   m_deleteConfirm;
  public GameObject                   m_multiContinue;
  public GameObject                   m_creditsMenu;
  public Text                         m_mapHeroName;
  public Text                         m_mapHeroDescription;
  public Text                         m_mapHeroSkillName;
  public Text                         m_mapHeroSkill;
  public GameObject                   m_map;
  public GameObject                   m_backButton;
  public GameObject                   m_title_background;
  public GameObject                   m_title_hands;
  public GameObject                   m_title_logo;
  public GameObject                   m_warrior_background;
  public GameObject                   m_ninja_background;
  public GameObject                   m_priest_background;
  public GameObject                   m_robot_background;

  /// <summary>
  /// Per-level data indexed by board index: name, difficulty, starting player, start enemy and tip.
  /// setLevel, Multi_start, winCurrentLevel and GameUI_showResult index it directly, and
  /// Multi_start draws indices up to the map's level count, so the list must hold at least that
  /// many entries.
  /// </summary>
  public List<BoardInfo>              m_boardInfos = new List<BoardInfo>();
  /// <summary>
  /// Screen conversion values that setupOrthographicSize recomputes every frame and exposes
  /// statically. ms_ratio is height over width, so a portrait screen gives a value above 1.
  /// </summary>
  public static float                 ms_pixelsToMeters;
  public static float                 ms_metersToPixels;
  public static float                 ms_heightInMeters;
  public static float                 ms_widthInMeters;
  public static float                 ms_ratio = 0;

  /// <summary>
  /// Set by winTutorial for the tutorial just won and read by isTutorialCompleted. They are fields
  /// of this component, not of m_datas, and Main_singlePlayer clears both when the tutorial path
  /// starts again.
  /// </summary>
  bool                                m_tutorialSkill = false;
  bool                                m_tutorialBasics = false;

  public Color                        m_okColor = Color.white;

  public Camera                       m_camera;
  private Game                        m_game;
  private Board                       m_board;
  private State                       m_state;
  /// <summary>
  /// Hero picked in the hero menus; -1 means none yet, and showHeroMenu turns -1 into 0.
  /// continueWithHero copies this value into m_datas, which ends tutorial mode.
  /// </summary>
  private int                         m_selectedHero = -1;
  /// <summary>
  /// Holds the next-level label's largest font size, read from m_nextLevelText in Start. When the
  /// next level is locked the result panel shrinks that size by 10.
  /// </summary>
  private int                         m_resultFontSize = 30;
  private MenuTranslation             m_menuTranslation;
  public Map                          m_mapComponent;
  private HeroMenuMultiplayer         m_multi_heroMenuComponent;
  /// <summary>
  /// Set in Awake and returned by get(). If several instances wake, the last one to run is kept.
  /// </summary>
  static ApplicationManager           ms_instance;

  public Image                        m_quality_low;
  public Image                        m_quality_high;
  public Image                        m_language_english;
  public Image                        m_language_french;
  public Slider                       m_musicVolumeSlider;
  public Slider                       m_sfxVolumeSlider;
  public Slider                       m_musicVolumeSlider_ios;
  public Slider                       m_sfxVolumeSlider_ios;

  public Button                       m_nextLevel;
  public Text                         m_nextLevelText;
  public Image[]                      m_resultFrame;
  public Button                       m_multiNextLevel;
  public Button                       m_continueTutorial;
  public Text                         m_continueTutorialText;
  public Button                       m_skillButton;
  public Text                         m_resultText;
  public Text                         m_multiResultText;
  public Text                         m_multiResultMatch;
  public Image                        m_multiResultPlayer1Pawn;
  public Image                        m_multiResultPlayer2Pawn;
  public Sprite[]                     m_multiResultPawns;
  public Image[]                      m_multiResultFrameP1;
  public Image[]                      m_multiResultFrameP2;
  public Text                         m_multiResultPlayer1Score;
  public Text                         m_multiResultPlayer1ScoreTotal;
  public Text                         m_multiResultPlayer2Score;
  public Text                         m_multiResultPlayer2ScoreTotal;
  public Text                         m_tutorialResultText;
  public Image[]                      m_tutorialResultFrame;

  public GameObject                   m_muteButton;
  public Image                        m_muteButtonImage;
  public Sprite                       m_mutedSprite;
  public Sprite                       m_nonMutedSprite;

  public Button[]                     m_buttons;
  public Audio                        m_audio;

  /// <summary>
  /// m_showTip is set when a win unlocks a level inside the same world, and GameUI_showResult
  /// consumes it to show that level's element tip. m_showResultAfter marks a result panel held back
  /// until restoreWindow closes the tip.
  /// </summary>
  bool                                m_showTip = false;
  bool                                m_showResultAfter = false;

  /// <summary>
  /// Starts counted for interstitial timing by Single_start. startTutorial and continueWithHero
  /// reset it to 0, and a shown interstitial resets it to 1.
  /// </summary>
  public int                          m_currentStartCount = 0;

  private IAP                         m_iap;

  /// <summary>
  /// Settings handed to Game.initialize on every start. Each start path overwrites only the fields
  /// it needs, so any other field keeps its value from the previous match.
  /// </summary>
  public GameParameters               m_gameParameters = new GameParameters();
  public GameObject                   m_IAPWindow;
  public Button                       m_IAPCloseButton;
  public Button                       m_IAPShowButton;
  public Text                         m_IAPTitle;
  public Text                         m_IAPDescription;
  public Text                         m_IAPPrice_0;
  public Button                       m_IAPButton_0;
  public Text                         m_IAPPrice_1;
  public Button                       m_IAPButton_1;
  public Text                         m_IAPPrice_2;
  public Button                       m_IAPButton_2;
  public Text                         m_IAPPrice_3;
  public Button                       m_IAPButton_3;
  public Text                         m_IAPPrice_4;
  public Button                       m_IAPButton_4;
  // End of IAP window

  public bool                         m_bannerDisplayed = false;

  /// <summary>
  /// Saved progress and settings. Many handlers call load before reading it, so changes held only
  /// in memory can be replaced by the stored copy.
  /// </summary>
  public PersistentData               m_datas = new PersistentData();

  public Color                        m_activatedColor;

  public int                          m_showAdAfterXStarts = 3;       // To edit to change the number of play before an ad

  public CameraSlide                  m_cameraSlide;
  /// <summary>
  /// Both alarms are started in winCurrentLevel when a new world opens. Update steps them each
  /// frame and acts on the frame they finish.
  /// </summary>
  public Alarm                        m_slideToLevelAlarm         = new Alarm();
  public Alarm                        m_unlockWorldSoundAlarm     = new Alarm();
  public Animator                     m_menuAnimator;

  public static ApplicationManager get() {
    return (ms_instance);
  }

  void Awake() {
    // Registered first so that code reached from the calls below can already use get().
    ms_instance = this;

    // IAP
    AdCrap.init();
    m_iap = new IAP();
    // End of IAP

    m_mainCanvas.SetActive(true);
    m_noRaycastCanvas.SetActive(true);
    m_game                = GetComponent<Game>();
    m_board               = GetComponent<Board>();
    m_menuTranslation     = GetComponent<MenuTranslation>();
    m_mapComponent        = m_map.GetComponent<Map>();
    m_multi_heroMenuComponent = m_heroMenuMultiplayer.GetComponent<HeroMenuMultiplayer>();

    setupOrthographicSize();

    // The level count is passed in before load so that loading sees how many levels the map has.
    m_datas.setLevelCount(m_mapComponent.getLevelCount());
    m_datas.load();

    m_audio = Audio.get();
    Audio_setup();

    // Every listed button gets the click sound through the same listener, in addition to its own
    // handlers.
    for (int i = 0; i < m_buttons.Length; i++) {
      m_buttons[i].onClick.AddListener(Audio_buttonSound);
    }

    // An unset language is Language.none. The system language is used then, and anything
    // other than French falls back to English.
    if (m_datas.m_language == Language.none) {
      switch (Application.systemLanguage) {
      case SystemLanguage.French:
        m_datas.m_language = Language.French;
        break;
      case SystemLanguage.English:
      default:
        m_datas.m_language = Language.English;
        break;
      }
    }
    Localization.setLocale(m_datas.m_language);

    m_menuTranslation.updateText();

    // -1 marks a quality never chosen. Unity reports both memory sizes in megabytes, so a device
    // with about 1 GB of RAM or 256 MB of video memory starts on high.
    if (m_datas.m_quality == -1) {
      // First launch, do default setting
      if (SystemInfo.systemMemorySize >= 1000 || SystemInfo.graphicsMemorySize >= 256) {
        // High settings
        m_datas.m_quality = 1;
      } else {
        // Low settings
        m_datas.m_quality = 0;
      }
    }

    // Runs on every launch, even when a choice was loaded, so the stored choice is applied to
    // Unity's quality level each time.
    setQuality(m_datas.m_quality);

    m_datas.save();
  }

  void Start() {
    // The map is initialized up front only when all three enemy slots are filled and differ, which
    // is what continueWithHero writes. Otherwise showMapMenu initializes it when the map is first
    // opened.
    if (m_datas.m_enemies[0] != -1
        && m_datas.m_enemies[1] != -1
        && m_datas.m_enemies[2] != -1
        && m_datas.m_enemies[0] != m_datas.m_enemies[1]
        && m_datas.m_enemies[0] != m_datas.m_enemies[2]
        && m_datas.m_enemies[1] != m_datas.m_enemies[2]) {
      m_mapComponent.initialize(-1);
    }
    // Applying both saved heroes runs the clash rule in setPlayer1Hero and setPlayer2Hero, so the
    // two heroes end up different even if the saved parameters match.
    setPlayer1Hero((int)m_gameParameters.m_player_1_hero);
    setPlayer2Hero((int)m_gameParameters.m_player_2_hero);
    m_heroMenu.GetComponent<HeroMenu>().initialize();
    m_multi_heroMenuComponent.initialize();
    showMainMenu();
    // Read after the menus are set up, so it captures the font size the label was authored with
    // before any result screen changes it.
    m_resultFontSize = m_nextLevelText.resizeTextMaxSize;
  }

  void Update() {
    // IAP
    if (m_datas.m_removeAdPurchased) {
      m_IAPShowButton.gameObject.SetActive(false);
    } else {
      if (!m_iap.m_initialized) {
        m_IAPShowButton.gameObject.SetActive(false);
      } else {
        m_IAPShowButton.gameObject.SetActive(true);
      }
    }
    // End of IAP

    setupOrthographicSize();

    // Escape steps back when a back button is on screen or the state is main. On the main menu,
    // back() closes an open purchase window or quits the app.
    if (InputManager.isJustPressed(KeyCode.Escape)) {
      if (m_backButton.activeInHierarchy || m_state == State.main) {
        back();
      }
    }

    // During play Escape toggles pause. Resuming goes through the handler for the current mode,
    // multiplayer, single-player level or tutorial, so the matching pause clip closes.
    if (isPlaying()) {
      if (InputManager.isJustPressed(KeyCode.Escape)) {
        if (m_game.isPaused()) {
          if (!m_gameParameters.m_singlePlayer) {
            MultiUI_pauseResumeButtonClick();
          } else if (!isTutorial()) {
            GameUI_resumeButtonClick();
          } else {
            TutorialUI_pauseResumeMenuButtonClick();
          }
        } else {
          GameUI_pauseButtonClick();
        }
      }
    }

    // IAP
    if (!m_datas.m_removeAdPurchased) {
      // The banner is wanted on the level map, during multiplayer setup and while a match is
      // paused. m_bannerDisplayed makes showBanner run once per appearance, while hideBanner runs
      // on every frame the banner is not wanted.
      bool displayBanner = false;
      if (m_state == State.playing) {
        displayBanner = m_game.isPaused();
      } else if (m_state == State.multiConfig) {
        displayBanner = true;
      } else if (m_state == State.level) {
        displayBanner = true;
      }
      if (displayBanner) {
        if (!m_bannerDisplayed) {
          AdCrap.showBanner();
          m_bannerDisplayed = true;
        }
      } else {
        AdCrap.hideBanner();
        m_bannerDisplayed = false;
      }
    } else {
      AdCrap.hideBanner();
      m_bannerDisplayed = false;
    }
    // End of IAP

    if (m_state != State.options) {
      m_loading.SetActive(false);
    }

    if (m_datas.m_muted) {
      m_muteButtonImage.sprite = m_mutedSprite;
    } else {
      m_muteButtonImage.sprite = m_nonMutedSprite;
    }

    // The skill button is enabled only for a human player whose skill is loaded, and only in the
    // playing, neutral-play and wait-results states. In other game states it keeps whatever
    // setting it had last.
    switch(m_game.m_state) {
    case Game.State.playing:
    case Game.State.neutralPlay:
    case Game.State.waitResults:
    {
      Player player = m_game.getCurrentPlayer();
      if (player.m_isAI || !player.isSkillLoaded()) {
        m_skillButton.interactable = false;
      } else {
        m_skillButton.interactable = true;
      }
    }
    break;
    default:
    break;
    }

    // Color buttons
    if (Main_optionMenuActiveInHierarchy()) {
      if (m_datas.m_quality == 0) {
        m_quality_low.color = m_activatedColor;
        m_quality_high.color = Color.white;
      } else if (m_datas.m_quality == 1) {
        m_quality_low.color = Color.white;
        m_quality_high.color = m_activatedColor;
      }

      if (Localization.ms_language == Language.English) {
        m_language_english.color = m_activatedColor;
        m_language_french.color = Color.white;
      } else if (Localization.ms_language == Language.French) {
        m_language_english.color = Color.white;
        m_language_french.color = m_activatedColor;
      }
    }
    // End of color buttons

    // Opening new level window
    m_slideToLevelAlarm.step();
    if (m_slideToLevelAlarm.isFinished()) {
      m_mapComponent.slideToLevel(m_gameParameters.m_boardIndex + 1, 2.25f);
      Audio.playMusic(m_audio.m_map_track_1, 1.5f);
    }
    // This alarm runs for the same 2.25 seconds passed to showPortal, and the unlock sound plays
    // when it runs out.
    m_unlockWorldSoundAlarm.step();
    if(m_unlockWorldSoundAlarm.isFinished()){
      Audio.play(m_audio.m_worldUnlock, 1f);
    }
    // End of map slide

  }

  public bool Main_optionMenuActiveInHierarchy() {
    bool retValue = m_optionMenu.activeInHierarchy;

    return (retValue);
  }
  public Game getGame() {
    return (m_game);
  }

  public Board getBoard() {
    return (m_board);
  }

  public Camera getCamera() {
    return (m_camera);
  }

  /// <summary>
  /// Clears the screen before another one is shown: every menu, the map, the back and mute buttons,
  /// the purchase window, the title art and the loading overlay are turned off. Hero backgrounds
  /// are kept while the game is playing or paused, so they stay behind the in-game UI and pause
  /// panels.
  /// </summary>
  public void hideMenu() {
    m_backButton.SetActive(false);
    m_mainMenu.SetActive(false);
    m_optionMenu.SetActive(false);
    m_optionMenu_ios.SetActive(false);
    m_heroMenu.SetActive(false);
    m_changeHeroMenu.SetActive(false);
    m_heroMenuMultiplayer.SetActive(false);
    m_gameMenu.SetActive(false);
    m_mapComponent.hide();
    m_map.SetActive(false);
    m_creditsMenu.SetActive(false);
    m_muteButton.SetActive(false);
    m_IAPWindow.SetActive(false);

    Game.State gameState = m_game.m_state;
    if (gameState != Game.State.playing && gameState != Game.State.paused) {
        hideBackgrounds();
    }

    hideTitleScreen();
    hideTitleBackground();
    m_loading.SetActive(false);
  }

  public void hideBackgrounds() {
    m_warrior_background.SetActive(false);
    m_ninja_background.SetActive(false);
    m_priest_background.SetActive(false);
    m_robot_background.SetActive(false);
  }

  /// <summary>
  /// Goes back one screen based on m_state, after re-centring the camera. For example, credits use
  /// State.main, so with the main menu hidden back() reopens it. With the main menu shown, it
  /// closes the purchase window if one is open and quits otherwise. In play it does nothing,
  /// because Escape pauses there.
  /// </summary>
  public void back() {
    bool playSound = false;
    m_camera.transform.position = new Vector3(0f, 0f, m_camera.transform.position.z);

    switch (m_state) {
    case State.main:
      if(!m_mainMenu.activeInHierarchy) {
        showMainMenu();
        playSound = true;
      }else if(m_IAPWindow.activeInHierarchy){ //IAP
        IAP_close();
      }else{
        Application.Quit();
      }
      break;
    case State.options:
      // Closes the delete confirmation if it is open, so it does not stay on top of the main menu.
      if (m_deleteConfirm.activeInHierarchy) {
        m_menuAnimator.Play("option_confirm_delete_out");
      }
      showMainMenu();
      playSound = true;
      break;
    case State.hero:
      showMainMenu();
      playSound = true;
      break;
    case State.level:
      showMainMenu();
      playSound = true;
      break;
    case State.playing:
      break;
    case State.multiConfig:
      m_menuAnimator.Play("multi_config_out");
      m_datas.load();   // drops a match count chosen for a series that was not started
      showMainMenu();
      playSound = true;
      break;
    case State.multiHero:
      Multi_showConfig();
      playSound = true;
      break;
    }

    if (playSound) {
      Audio.play(m_audio.m_button, 1f);
    }
  }

  public void showMainMenu() {
    hideMenu();
    m_muteButton.SetActive(true);

    showTitleBackground();
    showTitleScreen();
    Audio.playMusic(m_audio.m_menu_track_1, 1.5f);
    m_mainMenu.SetActive(true);
    m_state = State.main;
  }

  /// <summary>
  /// Sets State.main so that back() from credits takes the not-active-main-menu branch and returns
  /// to the main menu.
  /// </summary>
  public void showCreditsMenu() {
    hideMenu();
    showTitleBackground();
    hideTitleScreen();
    m_backButton.SetActive(true);
    m_creditsMenu.SetActive(true);
    m_state = State.main;
  }

  public void showOptionMenu() {
    hideMenu();
    showTitleBackground();
    m_backButton.SetActive(true);
    m_optionMenu.SetActive(true);
    m_state = State.options;
  }

  /// <summary>
  /// Maps the menu choice to a Unity quality level by finding the level named "Normal". If "Normal"
  /// is at index 1, low uses level 0 and high uses level 1; if it is at index 0, the two are
  /// swapped. Any other value does nothing. If neither name matches, only the stored choice
  /// changes, and the overlay stays up until Update clears it outside the options state.
  /// </summary>
  public void setQuality(int quality) {
    var names = QualitySettings.names;
    //0 equals low quality and 1 equals high quality
    if (quality == 0) {
      m_loading.SetActive(true);
      if (names[1] == "Normal") {
        StartCoroutine(changeQuality(0));
      } else if (names[0] == "Normal") {
        StartCoroutine(changeQuality(1));
      }
      m_datas.m_quality = 0;
    } else if (quality == 1) {
      m_loading.SetActive(true);
      if (names[1] == "Normal") {
        StartCoroutine(changeQuality(1));
      } else if (names[0] == "Normal") {
        StartCoroutine(changeQuality(0));
      }
      m_datas.m_quality = 1;
    }
  }

  /// <summary>
  /// Waits 0.1 seconds before switching levels, then hides the overlay and saves the choice that
  /// setQuality stored.
  /// </summary>
  public IEnumerator changeQuality(int quality) {
    yield return new WaitForSeconds(.1f);
    QualitySettings.SetQualityLevel(quality );
    m_loading.SetActive(false);
    m_datas.save();
  }

  /// <summary>
  /// The int is cast directly to Language, so callers must pass that enum's values. Menu text is
  /// refreshed only after the new locale is set and saved.
  /// </summary>
  public void setLanguage(int language) {
    m_datas.m_language = (Language)language;
    Localization.setLocale(m_datas.m_language);
    m_datas.save();

    m_menuTranslation.updateText();
  }

  /// <summary>
  /// Clears any running game and hides the board, reloads saved data so the hero menu sees current
  /// progress, and selects hero 0 when none has been chosen.
  /// </summary>
  public void showHeroMenu() {
    m_game.clear();
    m_board.hide();
    hideMenu();
    showTitleBackground();
    m_datas.load();
    if (m_selectedHero == -1) {
      m_selectedHero = 0;
    }
    m_backButton.SetActive(true);
    m_heroMenu.SetActive(true);
    m_heroMenu.GetComponent<HeroMenu>().playAnimations();
    m_state = State.hero;
  }

  public void Multi_showConfig() {
    hideMenu();
    showTitleBackground();
    m_backButton.SetActive(true);
    m_menuAnimator.Play("multi_config_in");
    m_state = State.multiConfig;
  }

  /// <summary>
  /// The multiplayer hero menu is re-initialized on every visit after it is activated.
  /// </summary>
  public void showMultiPlayerHeroMenu() {
    hideMenu();
    showTitleBackground();
    m_game.clear();
    m_board.hide();
    m_backButton.SetActive(true);
    m_heroMenuMultiplayer.SetActive(true);
    m_multi_heroMenuComponent.initialize();
    m_state = State.multiHero;
  }

  /// <summary>
  /// Resets the held-back tip and result flags, clears the game, always unlocks level 0 and
  /// rebuilds the map. showLastLevel picks showLevel(-1), while false centres on m_boardIndex, the
  /// level just played, as used after pause or result.
  /// </summary>
  public void showMapMenu(bool showLastLevel = true) {
    m_showResultAfter = false;
    m_showTip = false;
    hideMenu();
    m_game.clear();
    m_board.hide();
    m_backButton.SetActive(true);
    m_map.SetActive(true);
    m_muteButton.SetActive(true);
    m_datas.m_unlockedLevels[0] = true;
    m_mapComponent.initialize(-1);

    m_mapComponent.update();
    if (showLastLevel) {
      m_mapComponent.showLevel(-1);
    } else {
      m_mapComponent.showLevel(m_gameParameters.m_boardIndex);
    }

    Audio.playMusic(m_audio.m_map_track_1, 1.5f);
    m_state = State.level;
  }

  public void showTitleBackground() {
    m_camera.transform.position = new Vector3(0f, 0f, m_camera.transform.position.z);
    m_title_background.SetActive(true);
  }

  public void hideTitleBackground() {
    m_title_background.SetActive(false);
  }

  public void showTitleScreen() {
    m_title_hands.SetActive(true);
    m_title_logo.SetActive(true);
  }

  public void hideTitleScreen() {
    m_title_hands.SetActive(false);
    m_title_logo.SetActive(false);
  }

  /// <summary>
  /// Chooses the background and music: in single player from player 2's hero, in multiplayer from a
  /// random hero in 0 to Skill.count - 1, since the int version of Random.Range excludes its upper
  /// bound. Any other value falls back to the warrior background.
  /// </summary>
  public void showGameMenu() {
    hideMenu();

    Skill skill = m_gameParameters.m_player_2_hero;
    if (!m_gameParameters.m_singlePlayer) {
      skill = (Skill)Random.Range(0, (int)Skill.count);
    }

    switch(skill) {
    case Skill.warrior:
      m_warrior_background.SetActive(true);
      m_ninja_background.SetActive(false);
      m_priest_background.SetActive(false);
      m_robot_background.SetActive(false);
      break;
    case Skill.ninja:
      m_warrior_background.SetActive(false);
      m_ninja_background.SetActive(true);
      m_priest_background.SetActive(false);
      m_robot_background.SetActive(false);
      break;
    case Skill.priest:
      m_warrior_background.SetActive(false);
      m_ninja_background.SetActive(false);
      m_priest_background.SetActive(true);
      m_robot_background.SetActive(false);
      break;
    case Skill.robot:
      m_warrior_background.SetActive(false);
      m_ninja_background.SetActive(false);
      m_priest_background.SetActive(false);
      m_robot_background.SetActive(true);
      break;
    default:
      m_warrior_background.SetActive(true);
      m_ninja_background.SetActive(false);
      m_priest_background.SetActive(false);
      m_robot_background.SetActive(false);
      break;
    }

    Audio.playMusic(Audio.getClips(skill).track, 1.5f);
    GameUI_show();
    m_state = State.playing;
  }

  // Main menu
  public void Main_singlePlayer() {
    m_gameParameters.m_singlePlayer = true;   //single player game
    m_datas.load();
    if (m_datas.m_selectedHero != -1) {       // player already played the tutorial
      m_gameParameters.m_player_1_hero = (Skill)m_datas.m_selectedHero;
      m_gameParameters.m_player_1_skill = (Skill)m_datas.m_selectedHero;
      showMapMenu();                          // directly go to level selection
    } else {
      m_selectedHero = -1;
      m_tutorialBasics = false;
      m_tutorialSkill = false;
      showHeroMenu();                         // go to hero choice of tutorial
    }
  }

  /// <summary>
  /// Offers to continue a series only when the saved one has matches left and its two heroes
  /// differ. Equal heroes are treated as no usable series, and setup opens instead.
  /// </summary>
  public void Main_multiPlayer() {
    m_gameParameters.m_singlePlayer = false;  //multi player game
    m_datas.load();
    if (m_datas.m_multiCurrentLevel < m_datas.m_multiLevelCount) {
      if (m_datas.m_multiPlayer1Hero != m_datas.m_multiPlayer2Hero) {
        Multi_showContinue();
      } else {
        Multi_showConfig();
      }
    } else {
      Multi_showConfig();
    }
  }

  public void Multi_showContinue() {
    m_menuAnimator.Play("multi_continue_in");
  }

  public void MultiUI_continueContinueButtonClick() {
    hideMenu();
    m_menuAnimator.Play("multi_continue_out");
    Multi_continue();
  }

  public void MultiUI_continueNewButtonClick() {
    hideMenu();
    m_menuAnimator.Play("multi_continue_out");
    Multi_showConfig();
  }

  /// <summary>
  /// count is the number of matches chosen. It is stored in m_datas but not saved here, so back()
  /// from the hero menu's setup step can drop it by reloading.
  /// </summary>
  public void MultiUI_configLevelCountButtonClick(int count) {
    m_menuAnimator.Play("multi_config_out");
    Multi_setLevelCount(count);
  }

  public void MultiUI_pauseResumeButtonClick() {
    m_game.unpause();
    m_menuAnimator.Play("multi_pause_out");
    GameUI_show();
  }

  public void MultiUI_pauseMainMenuClick() {
    m_menuAnimator.Play("multi_pause_out");
    quitToMainMenu();
  }

  public void MultiUI_resultNextButtonClick() {
    m_menuAnimator.Play("multi_result_out");
    Multi_nextLevel();
  }

  public void MultiUI_resultMainMenuButtonClick() {
    m_menuAnimator.Play("multi_result_out");
    quitToMainMenu();
  }

  /// <summary>
  /// m_state is set by showMultiPlayerHeroMenu and again here, to the same value.
  /// </summary>
  public void Multi_setLevelCount(int levelCount) {
    m_datas.m_multiLevelCount = levelCount;
    showMultiPlayerHeroMenu();     // go to hero selection
    m_state = State.multiHero;     // go to hero selection
  }

  /// <summary>
  /// Skill.count means no opponent was chosen yet. A random pick can still equal player 1, so the
  /// second check moves it to the next hero. Example: both are 2, so the opponent becomes 3.
  /// </summary>
  public void startTutorial() {
    if (m_gameParameters.m_player_2_hero == Skill.count
        || m_gameParameters.m_player_2_hero == m_gameParameters.m_player_1_hero)
    {
      m_gameParameters.m_player_2_hero = (Skill)Random.Range(0, (int)Skill.count);
    }

    if (m_gameParameters.m_player_1_hero == m_gameParameters.m_player_2_hero) {
      m_gameParameters.m_player_2_hero = (Skill)(((int)(m_gameParameters.m_player_2_hero + 1)) % (int)Skill.count);
    }

    // The basics board always comes first. Once it has been won, the skill board for player 1's
    // hero follows, named from the enum value, so warrior loads "tutorial_warrior".
    if (!m_tutorialBasics) {
      m_gameParameters.m_board = "tutorial_basics";
      m_gameParameters.m_isBasicsTutorial = true;   //equal to tutorial basic board
      m_gameParameters.m_isSkillTutorial = false;
    } else {
      m_gameParameters.m_board = "tutorial_" + m_gameParameters.m_player_1_hero.ToString();
      m_gameParameters.m_isBasicsTutorial = false;
      m_gameParameters.m_isSkillTutorial = true;   //equal to tutorial skill board
    }
    m_gameParameters.m_startingPlayer = StartingPlayer.player_1;
    // Board index -1 lies outside m_boardInfos, so tutorial starts never touch level progress.
    // Resetting the start count makes Single_start begin interstitial counting at 1.
    m_gameParameters.m_boardIndex = -1;
    m_gameParameters.m_difficulty = 0;
    m_gameParameters.m_singlePlayer = true;

    m_currentStartCount = 0;
    Single_start();
  }

  /// <summary>
  /// Loads the board for the current match of the series: m_multiCurrentLevel selects an entry of
  /// m_multiLevels, which selects a board name. Callers set the starting player and heroes first,
  /// and must call startCommon afterwards.
  /// </summary>
  public void Multi_common() {
    m_gameParameters.m_singlePlayer = false;
    m_gameParameters.m_isBasicsTutorial = false;
    m_gameParameters.m_isSkillTutorial = false;
    m_gameParameters.m_difficulty = 1;         //easy ai
    m_gameParameters.m_boardIndex = m_datas.m_multiLevels[m_datas.m_multiCurrentLevel];
    m_gameParameters.m_board = m_boardInfos[m_gameParameters.m_boardIndex].name;
    m_gameParameters.m_boardFile = Board.loadBoard(m_gameParameters.m_board, null);
  }

  /// <summary>
  /// Begins a new series: stores the heroes, resets scores and match index, draws distinct random
  /// boards, and saves everything before the first match so Multi_continue can resume it.
  /// </summary>
  public void Multi_start(int hero_1, int hero_2) {
    m_datas.m_multiPlayer1Hero = hero_1;
    m_datas.m_multiPlayer2Hero = hero_2;
    m_datas.m_multiPlayer1Score = 0;
    m_datas.m_multiPlayer2Score = 0;
    m_datas.m_multiCurrentLevel = 0;

    // i advances only when the draw is new and is not a board whose name ends in "_intro";
    // otherwise the loop draws again. Example: with boards 4 and 9 already chosen, a draw of 9
    // stops j at 1, j is not 2, so another draw follows.
    for (int i = 0; i < m_datas.m_multiLevelCount;) {
      int boardIndex = Random.Range(0, m_mapComponent.getLevelCount());
      int j = 0;
      for (; j < i && m_datas.m_multiLevels[j] != boardIndex; ++j) {}

      if (j == i) {
        string boardName = m_boardInfos[boardIndex].name;
        // A name must be longer than six characters before its last six are compared, which also
        // keeps Substring in range.
        if (boardName.Length > 6 && boardName.Substring(boardName.Length - 6) == "_intro") {
          // We are not supposed to select board models.
        } else {
          m_datas.m_multiLevels[i] = boardIndex;
          i++;
        }
      }
    }
    // Random.Range(0, 2) yields 0 or 1, so either player may open the series. The value is saved
    // so Multi_continue can rebuild the alternation.
    m_gameParameters.m_startingPlayer = (StartingPlayer)Random.Range(0, 2);
    m_gameParameters.m_player_1_hero = (Skill)hero_1;
    m_gameParameters.m_player_1_skill = m_gameParameters.m_player_1_hero;
    m_gameParameters.m_player_2_hero = (Skill)hero_2;
    Multi_common();
    m_datas.m_multiStartingPlayer = (int)m_gameParameters.m_startingPlayer;
    m_datas.save();

    startCommon();
  }

  public void Multi_continue() {
    m_datas.load();
    // Players alternate who starts each match of a series. If the series started with player 2
    // (value 1) and this is match index 2, then (1 + 2) % 2 = 1, the same as the first match;
    // match index 1 gives 0.
    m_gameParameters.m_startingPlayer = (StartingPlayer)((m_datas.m_multiStartingPlayer + m_datas.m_multiCurrentLevel) % 2);
    m_gameParameters.m_player_1_hero = (Skill)m_datas.m_multiPlayer1Hero;
    m_gameParameters.m_player_1_skill = m_gameParameters.m_player_1_hero;
    m_gameParameters.m_player_2_hero = (Skill)m_datas.m_multiPlayer2Hero;
    Multi_common();
    startCommon();
  }

  /// <summary>
  /// Swaps the last match's starting player: 0 becomes 1 and 1 becomes 0.
  /// </summary>
  public void Multi_nextLevel() {
    m_gameParameters.m_startingPlayer = (StartingPlayer)(((int)m_gameParameters.m_startingPlayer + 1) % 2);
    Multi_common();
    startCommon();
  }

  /// <summary>
  /// Marks whichever tutorial board was just won. The flag lives on this component and is not
  /// written into m_datas.
  /// </summary>
  public void winTutorial() {
    if (m_gameParameters.m_isBasicsTutorial) {
      m_tutorialBasics = true;
    } else {
      m_tutorialSkill = true;
    }

    m_datas.save();
  }

  /// <summary>
  /// True only when the tutorial board being played has been won since the flags were last cleared.
  /// GameUI_showResult uses it to enable the continue button.
  /// </summary>
  public bool isTutorialCompleted() {
    bool completed = false;
    if (m_gameParameters.m_isBasicsTutorial && m_tutorialBasics) {
      completed = true;
    }
    if (m_gameParameters.m_isSkillTutorial && m_tutorialSkill) {
      completed = true;
    }
    return (completed);
  }

  /// <summary>
  /// Decided by the stored hero: -1 until continueWithHero stores one, after which every
  /// single-player start counts as a normal level.
  /// </summary>
  public bool isTutorial() {
    bool tutorial = (m_datas.m_selectedHero == -1);
    return (tutorial);
  }

  /// <summary>
  /// Walks back from the chosen level to the nearest one with a start enemy, subtracting 1 to get
  /// an index into m_datas.m_enemies. Example: if levels 5 and 4 have a startEnemy with integer
  /// value 0 and level 3 has 2, the walk gives -1, -1, then 1. Single_start reads the opponent from
  /// that slot.
  /// </summary>
  public void setLevel(int index) {
    int enemyIndex = -1;
    for (int i = index; i >= 0 && enemyIndex == -1; --i) {
      BoardInfo boardInfo = m_boardInfos[i];
      enemyIndex = ((int)(boardInfo.startEnemy)) - 1;

    }
    m_gameParameters.m_enemyIndex = enemyIndex;
    m_gameParameters.m_board = m_boardInfos[index].name;
    m_gameParameters.m_boardIndex = index;                    //for map to know wich is the last level played and 
    m_gameParameters.m_isBasicsTutorial = false;
    m_gameParameters.m_isSkillTutorial = false;
    m_gameParameters.m_difficulty = m_boardInfos[index].difficulty;
    m_gameParameters.m_startingPlayer = m_boardInfos[index].startingPlayer;//who begins the first turn
    m_camera.transform.position = new Vector3(0f, 0f, m_camera.transform.position.z);
    Single_start();
  }

  /// <summary>
  /// The two setters keep the heroes apart by moving the other player to the next hero, wrapping at
  /// Skill.neutral. Example: with player 2 on hero 1, setPlayer1Hero(1) calls setPlayer2Hero(2); 2
  /// differs from 1, so the calls stop there.
  /// </summary>
  public void setPlayer1Hero(int heroIndex) {
    m_selectedHero = heroIndex;
    m_gameParameters.m_player_1_hero = (Skill)heroIndex;
    m_gameParameters.m_player_1_skill = (Skill)heroIndex;
    if (m_gameParameters.m_player_1_hero == m_gameParameters.m_player_2_hero) {
      setPlayer2Hero((heroIndex + 1) % (int)Skill.neutral);
    }
  }

  public void setPlayer1HeroAndStartTutorial(int heroIndex) {
    setPlayer1Hero(heroIndex);
    startTutorial();
  }

  /// <summary>
  /// Mirror of setPlayer1Hero: a clash moves player 1, which also changes m_selectedHero.
  /// </summary>
  public void setPlayer2Hero(int heroIndex) {
    m_gameParameters.m_player_2_hero = (Skill)heroIndex;
    if (m_gameParameters.m_player_2_hero == m_gameParameters.m_player_1_hero) {
      setPlayer1Hero((heroIndex + 1) % (int)Skill.neutral);
    }
  }

  /// <summary>
  /// Last step of every start path. Game is initialized from the parameters before Board loads the
  /// board file, and startGame runs before the in-game UI and background are shown.
  /// </summary>
  public void startCommon() {
    m_game.initialize(m_gameParameters);
    m_board.initialize(m_gameParameters.m_boardFile);
    m_game.startGame();
    showGameMenu();
    m_state = State.playing;
  }

  // IAP
  public void IAP_show() {
    if (!m_datas.m_removeAdPurchased) {
      ProductMetadata metaData = m_iap.getProductMetadata(0);
      m_IAPTitle.text = metaData.localizedTitle;
      m_IAPDescription.text = metaData.localizedDescription;
      m_IAPPrice_0.text = metaData.localizedPriceString;
      m_IAPButton_0.interactable = true;
      metaData = m_iap.getProductMetadata(1);
      m_IAPPrice_1.text = metaData.localizedPriceString;
      m_IAPButton_1.interactable = true;
      metaData = m_iap.getProductMetadata(2);
      m_IAPPrice_2.text = metaData.localizedPriceString;
      m_IAPButton_2.interactable = true;
      metaData = m_iap.getProductMetadata(3);
      m_IAPPrice_3.text = metaData.localizedPriceString;
      m_IAPButton_3.interactable = true;
      metaData = m_iap.getProductMetadata(4);
      m_IAPPrice_4.text = metaData.localizedPriceString;
      m_IAPButton_4.interactable = true;
      m_IAPCloseButton.interactable = true;
      m_IAPWindow.SetActive(true);
    }
  }

  public void IAP_close() {
    m_IAPWindow.SetActive(false);
  }

  /// <summary>
  /// Every button is disabled before the purchase call, so a second tap cannot start another one;
  /// IAP_show enables them again next time.
  /// </summary>
  public void IAP_buy(int index) {
    m_IAPButton_0.interactable = false;
    m_IAPButton_1.interactable = false;
    m_IAPButton_2.interactable = false;
    m_IAPButton_3.interactable = false;
    m_IAPButton_4.interactable = false;
    m_IAPCloseButton.interactable = false;
    m_iap.purchase(index);
    m_IAPWindow.SetActive(false);
  }

  public void IAP_restore() {
    m_iap.restore();
  }

  /// <summary>
  /// Counts starts for interstitials unless ads are removed. With m_showAdAfterXStarts at 3, starts
  /// 1 to 3 show nothing. From the 4th start on, each start tries an interstitial, and a shown one
  /// resets the count to 1, so the next try comes three starts later.
  /// </summary>
  public void Single_start() {
    if (!m_datas.m_removeAdPurchased) {
      m_currentStartCount++;
      if (m_currentStartCount == m_showAdAfterXStarts) {
        // Do nothing so that a regular ad is shown every m_showAdAfterXStarts starts without checking for interstitials
      } else if (m_currentStartCount > m_showAdAfterXStarts) {
        if(AdCrap.showInterstitial()){
          m_currentStartCount = 1;
        }
      }
    }
    // The board file is reloaded on every start, so a restart begins from a fresh board.
    BoardFile boardFile = Board.loadBoard(m_gameParameters.m_board, null);

    // Outside the tutorials, the opponent is the stored enemy at the index setLevel chose.
    // Tutorials keep the opponent picked in startTutorial.
    if (!m_gameParameters.m_isBasicsTutorial && !m_gameParameters.m_isSkillTutorial) {
      m_gameParameters.m_player_2_hero = (Skill)m_datas.m_enemies[m_gameParameters.m_enemyIndex];
    }
    m_gameParameters.m_boardFile = boardFile;
    startCommon();
  }

  /// <summary>
  /// Goes to the map instead when the level just played was the last one or the next level is still
  /// locked.
  /// </summary>
  public void nextLevel() {
    int boardIndex = m_gameParameters.m_boardIndex + 1;
    if (boardIndex < m_boardInfos.Count && m_datas.m_unlockedLevels[boardIndex]) {
      setLevel(boardIndex);
    } else {
      showMapMenu();
    }
  }

  /// <summary>
  /// The three map element tips share one panel and one opening clip; only the localized title and
  /// text differ.
  /// </summary>
  public void showFixingBoardTip() {
    m_boardElementTitle.text          = Localization.getLine(LineID.BoardElement_fixing_title);
    m_boardElementDescription.text    = Localization.getLine(LineID.BoardElement_fixing_description);
    m_menuAnimator.Play("map_element_in");
  }

  public void showNeutralBoardTip() {
    m_boardElementTitle.text          = Localization.getLine(LineID.BoardElement_neutral_title);
    m_boardElementDescription.text    = Localization.getLine(LineID.BoardElement_neutral_description);
    m_menuAnimator.Play("map_element_in");
  }

  public void showTeleporterBoardTip() {
    m_boardElementTitle.text          = Localization.getLine(LineID.BoardElement_teleporter_title);
    m_boardElementDescription.text    = Localization.getLine(LineID.BoardElement_teleporter_description);
    m_menuAnimator.Play("map_element_in");
  }

  public void hideBoardTip() {
    m_menuAnimator.Play("map_element_out");
    restoreWindow();
  }

  /// <summary>
  /// Hides every element image. If a win's result panel was held back for an unlock tip, it plays
  /// the closing clip matching the ad state and clears the flag.
  /// </summary>
  public void restoreWindow() {
    m_elementFixing.SetActive(false);
    m_elementTeleporter.SetActive(false);
    m_elementNeutral.SetActive(false);

    if (m_showResultAfter) {
      if (m_datas.m_removeAdPurchased) {
        m_menuAnimator.Play("single_element_unlock_out");
      } else {
        m_menuAnimator.Play("single_element_unlock_iap_out");
      }
      m_showResultAfter = false;
    }
  }

  public void hideMapHero() {
    m_menuAnimator.Play("map_hero_out");
  }

  /// <summary>
  /// Fills the map hero window from localization, using a shared heading for the skill label.
  /// </summary>
  public void translateMapHeroWindow(LineID name, LineID description, LineID skillDescription) {
    m_mapHeroName.text        = Localization.getLine(name);
    m_mapHeroDescription.text = Localization.getLine(description);
    m_mapHeroSkillName.text   = Localization.getLine(LineID.HeroMenu_skill);
    m_mapHeroSkill.text       = Localization.getLine(skillDescription);
  }

  public void showMapHeroWarrior() {
    translateMapHeroWindow(LineID.HeroMenu_warrior_name, LineID.HeroMenu_warrior_description, LineID.HeroMenu_warrior_skill_description);
    m_menuAnimator.Play("map_hero_in");
  }

  public void showMapHeroPriest() {
    translateMapHeroWindow(LineID.HeroMenu_priest_name, LineID.HeroMenu_priest_description, LineID.HeroMenu_priest_skill_description);
    m_menuAnimator.Play("map_hero_in");
  }

  public void showMapHeroNinja() {
    translateMapHeroWindow(LineID.HeroMenu_ninja_name, LineID.HeroMenu_ninja_description, LineID.HeroMenu_ninja_skill_description);
    m_menuAnimator.Play("map_hero_in");
  }

  public void showMapHeroRobot() {
    translateMapHeroWindow(LineID.HeroMenu_robot_name, LineID.HeroMenu_robot_description, LineID.HeroMenu_robot_skill_description);
    m_menuAnimator.Play("map_hero_in");
  }

  /// <summary>
  /// Reuses the board tip panel to show a hero's skill. A value outside the four heroes leaves the
  /// previous text in place, but the panel is still shown.
  /// </summary>
  public void showMapSkillInfo(Skill skill) {
    switch(skill) {
    case Skill.warrior:
      m_boardElementTitle.text = Localization.getLine(LineID.HeroMenu_warrior_name);
      m_boardElementDescription.text = Localization.getLine(LineID.HeroMenu_warrior_skill_description);
    break;
    case Skill.priest:
      m_boardElementTitle.text = Localization.getLine(LineID.HeroMenu_priest_name);
      m_boardElementDescription.text = Localization.getLine(LineID.HeroMenu_priest_skill_description);
    break;
    case Skill.robot:
      m_boardElementTitle.text = Localization.getLine(LineID.HeroMenu_robot_name);
      m_boardElementDescription.text = Localization.getLine(LineID.HeroMenu_robot_skill_description);
    break;
    case Skill.ninja:
      m_boardElementTitle.text = Localization.getLine(LineID.HeroMenu_ninja_name);
      m_boardElementDescription.text = Localization.getLine(LineID.HeroMenu_ninja_skill_description);
     break;
    }
    m_boardTip.SetActive(true);
  }

  /// <summary>
  /// Stores the chosen hero and draws one distinct enemy per universe, never the player's own,
  /// redrawing until an unused index appears. Example: with hero 2 taken among 0 to 3, a draw of 2
  /// is rejected and each accepted hero is marked taken. The start count is reset after the map
  /// opens.
  /// </summary>
  public void continueWithHero() {
    m_datas.m_selectedHero = m_selectedHero;
    bool[] takenHeroes = new bool[(int)Skill.neutral];
    takenHeroes[m_datas.m_selectedHero] = true;
    for (int i = 0; i < Map.c_universeCount; ++i) {
      int index = Random.Range(0, takenHeroes.Length);
      while (takenHeroes[index]) {
        index = Random.Range(0, takenHeroes.Length);
      }
      m_datas.m_enemies[i] = index;
      takenHeroes[index] = true;
    }
    m_gameParameters.m_isBasicsTutorial = false;
    m_gameParameters.m_isSkillTutorial = false;
    m_datas.save();
    hideBackgrounds();
    showMapMenu();
    m_currentStartCount = 0;
  }

  public void setPlayer1Skill(int skill) {
    m_gameParameters.m_player_1_skill = (Skill)skill;
  }

  /// <summary>
  /// Saves first, so multiplayer totals and other progress are kept, then clears the game and
  /// returns to the main menu.
  /// </summary>
  public void quitToMainMenu() {
    m_datas.save();
    m_game.clear();
    m_board.hide();
    showMainMenu();
    m_state = State.main;
  }

  /// <summary>
  /// False when the level played was the last one. With the tutorial's board index -1, it reads
  /// slot 0.
  /// </summary>
  public bool isNextLevelUnlocked() {
    int levelIndex = m_gameParameters.m_boardIndex + 1;
    bool retValue = false;
    if (levelIndex < m_datas.m_unlockedLevels.Length) {
      retValue = m_datas.m_unlockedLevels[levelIndex];
    }
    return (retValue);
  }

  /// <summary>
  /// Fits the board to the screen and derives the unit conversions. For example, with an 8 by 10
  /// board on a 1080 by 1920 screen: ratio 1.778, height fit (10 + 5 + 1) / 2 = 8, width fit 8 *
  /// 1.778 / 2 = 7.11, so the size is 8. That gives y offset -8 + 1 + 5 = -2, pixels to meters 8 /
  /// 960, height 16 and width 9.
  /// </summary>
  public void setupOrthographicSize() {
    int boardWidth = Board.c_width;
    int boardHeight = Board.c_height;
    float tileHeight = 1f;
    float heroBarBottom = 5.0f;

    // Screen sizes are ints, so the cast avoids integer division.
    ms_ratio = Screen.height / (float)Screen.width;
    float heightCamera = (boardHeight + heroBarBottom + tileHeight) / 2.0f;
    float widthCamera = ((boardWidth * ms_ratio) / 2.0f);

    // The larger half-height wins, so the board with its bars fits vertically and the board also
    // fits horizontally.
    float fitBoardOrthoSize = heightCamera > widthCamera ? heightCamera : widthCamera;

    m_camera.orthographicSize = fitBoardOrthoSize;
    m_board.m_yOffset = -fitBoardOrthoSize + tileHeight + boardHeight * 0.5f;
    ms_pixelsToMeters = m_camera.orthographicSize / (Screen.height * 0.5f);
    ms_metersToPixels = 1.0f / ms_pixelsToMeters;
    ms_heightInMeters = m_camera.orthographicSize * 2;
    ms_widthInMeters = ms_heightInMeters / ms_ratio;
  }

  public float getOrthographicSize() {
    return (m_camera.orthographicSize);
  }

  public bool isPlaying() {
     return (m_state == State.playing);
  }

  /// <summary>
  /// Copies stored volumes onto the main option sliders; the iOS sliders are not set here.
  /// </summary>
  public void Audio_setup() {
    m_musicVolumeSlider.value = m_datas.m_musicVolume;
    m_sfxVolumeSlider.value = m_datas.m_sfxVolume;
  }

  public void Audio_buttonSound() {
    Audio.play(m_audio.m_button, 1f);
  }

  public void Main_showDeleteConfirm() {
    m_menuAnimator.Play("option_confirm_delete_in");
  }

  /// <summary>
  /// Wipes saved progress while keeping purchase, language, quality, AI speed and sound settings,
  /// which are copied out before clear and written back after. A match paused at that moment is
  /// closed and the main menu shown.
  /// </summary>
  public void Main_confirmDelete() {
    bool removeAdPurchased = m_datas.m_removeAdPurchased;
    Language language = m_datas.m_language;
    int quality = m_datas.m_quality;
    float aiSpeed = m_datas.m_aiSpeed;
    float musicVolume = m_datas.m_musicVolume;
    float previousMusicVolume = m_datas.m_previousMusicVolume;
    float sfxVolume = m_datas.m_sfxVolume;
    float previousSfxVolume = m_datas.m_previousSfxVolume;
    bool muted = m_datas.m_muted;

    m_datas.clear();

    m_datas.m_removeAdPurchased = removeAdPurchased;
    m_datas.m_language = language;
    m_datas.m_quality = quality;
    m_datas.m_aiSpeed = aiSpeed;
    m_datas.m_musicVolume = musicVolume;
    m_datas.m_previousMusicVolume = previousMusicVolume;
    m_datas.m_sfxVolume = sfxVolume;
    m_datas.m_previousSfxVolume = previousSfxVolume;
    m_datas.m_muted = muted;

    m_datas.save();
    if (m_game.m_state == Game.State.paused) {
      quitToMainMenu();
    }
    m_menuAnimator.Play("option_confirm_delete_out");
  }

  public void Main_cancelDelete() {
    m_menuAnimator.Play("option_confirm_delete_out");
  }

  /// <summary>
  /// Saves on every call. While the option menu is open, both volumes at zero turn the mute flag on
  /// and any other combination turns it off, so the mute icon follows the sliders.
  /// </summary>
  public void Options_setMusicVolume() {
    m_datas.m_musicVolume = m_musicVolumeSlider.value;
    Audio.setMusicVolume(m_datas.m_musicVolume);

    if (Main_optionMenuActiveInHierarchy()) {
      // Toggle mute button
      if (m_datas.m_musicVolume == 0 && m_datas.m_sfxVolume == 0) {
        m_datas.m_previousMusicVolume = m_datas.m_musicVolume;
        m_datas.m_previousSfxVolume = m_datas.m_sfxVolume;
        m_datas.m_musicVolume = 0;
        m_datas.m_sfxVolume = 0;
        m_datas.m_muted = true;
      } else {
        m_datas.m_muted = false;
      }
    }
    m_datas.save();
  }

  /// <summary>
  /// Same rule as the music setter, driven by the effects slider.
  /// </summary>
  public void Options_setSfxVolume() {
    m_datas.m_sfxVolume = m_sfxVolumeSlider.value;
    Audio.setSfxVolume(m_datas.m_sfxVolume);

    if (Main_optionMenuActiveInHierarchy()) {
      // Toggle mute button
      if (m_datas.m_musicVolume == 0 && m_datas.m_sfxVolume == 0) {
        m_datas.m_previousMusicVolume = m_datas.m_musicVolume;
        m_datas.m_previousSfxVolume = m_datas.m_sfxVolume;
        m_datas.m_musicVolume = 0;
        m_datas.m_sfxVolume = 0;
        m_datas.m_muted = true;
      } else {
        m_datas.m_muted = false;
      }
    }
    m_datas.save();
  }

  /// <summary>
  /// Unlocks the next level on its first win and returns whether the normal result panel should
  /// follow. It returns false when the next level opens a new world, which starts the portal
  /// sequence on the map, and when the level won was the last one, which starts the ending.
  /// </summary>
  public bool winCurrentLevel() {
    bool completed = true;
    int levelIndex = m_gameParameters.m_boardIndex;

    if (levelIndex + 1 < m_datas.m_unlockedLevels.Length) {
      if (!m_datas.m_unlockedLevels[levelIndex + 1]) {
        m_datas.m_unlockedLevels[levelIndex + 1] = true;
        m_showTip = true;
        m_datas.save();

        // A next level that names a start enemy is treated as the start of a new world, so the tip
        // is dropped in favour of the portal sequence.
        if (m_boardInfos[levelIndex + 1].startEnemy != Enemy.none) {
          // World index assumes three equal-sized worlds. With 45 levels, each world holds 15, so
          // winning level 17 gives 17 / 15 = 1.
          int worldIndex = levelIndex / (m_datas.m_unlockedLevels.Length / Map.c_universeCount);
          m_showTip = false;

          // The map opens on the level just won and the portal appears. The alarms handle the
          // rest: the unlock sound at 2.25 s and the slide to the new level at 9 s, while dragging
          // is paused for 11.5 s.
          showMapMenu(false);
          m_mapComponent.showPortal(worldIndex, 2.25f);
          m_slideToLevelAlarm.start(9f);   //time before the portal disapear
          m_mapComponent.pauseDragSlide(11.5f);
          m_unlockWorldSoundAlarm.start(2.25f);

          Audio.playMusic(m_audio.m_blank_track_1, 1.5f);

          completed = false;
        }
      }
    } else {
      m_showResultAfter = false;
      m_showTip = false;
      completed = false;
      hideMenu();
      StartCoroutine(startEndingCinematic());
    }

    return (completed);
  }

  /// <summary>
  /// Fades a white screen in over 0.25 seconds, plays the ending movie for player 1's hero, then
  /// waits one second. It then switches to the credits behind the white screen and fades it out.
  /// Each fade ends by setting full or zero alpha, because the per-frame loop stops short of the
  /// exact value.
  /// </summary>
  private IEnumerator startEndingCinematic() {
    m_endingScreen.SetActive(true);
    Image endingImage = m_endingScreen.GetComponent<Image>();
    endingImage.color = new Color(1f, 1f, 1f, 0);
    float transitionDuration = 0.25f;
    Audio.playMusic(m_audio.m_blank_track_1, transitionDuration);
    for (float time = 0; time < transitionDuration; time += Time.deltaTime) {
      float alpha = Mathf.Clamp01(time / transitionDuration);
      endingImage.color = new Color(1f, 1f, 1f, alpha);
      yield return null;
    }

    endingImage.color = new Color(1f, 1f, 1f, 1f);
    switch(m_gameParameters.m_player_1_hero) {
    case Skill.warrior:
      Handheld.PlayFullScreenMovie( "ending_warrior.mp4", Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
    break;
    case Skill.priest:
      Handheld.PlayFullScreenMovie( "ending_priest.mp4", Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
    break;
    case Skill.robot:
      Handheld.PlayFullScreenMovie( "ending_robot.mp4", Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
    break;
    case Skill.ninja:
      Handheld.PlayFullScreenMovie( "ending_ninja.mp4", Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
    break;
    }

    yield return new WaitForSeconds(1);

    m_menuAnimator.Play("single_result_out");
    m_game.clear();
    m_board.hide();
    showCreditsMenu();
    Audio.playMusic(m_audio.m_menu_track_1, 1.5f);
    for (float time = 0; time < transitionDuration; time += Time.deltaTime) {
      float alpha = 1 - Mathf.Clamp01(time / transitionDuration);
      endingImage.color = new Color(1f, 1f, 1f, alpha);
      yield return null;
    }
    endingImage.color = new Color(1f, 1f, 1f, 0);
    m_endingScreen.SetActive(false);
  }

  // Tutorial result menu
  public void TutorialUI_continueButtonClick() {
    if (m_gameParameters.m_isBasicsTutorial) {
      m_menuAnimator.Play("tutorial_result_out");
      startTutorial();
    } else {
      m_menuAnimator.Play("tutorial_result_to_hero_choise");
    }
  }

  public void TutorialUI_restartButtonClick() {
    m_menuAnimator.Play("tutorial_result_out");
    Single_start();
  }

  // Tutorial hero choice menu
  public void TutorialUI_continueWithHeroButtonClick() {
    m_menuAnimator.Play("tutorial_hero_choise_out");
    continueWithHero();
  }

  public void TutorialUI_changeHeroButtonClick() {
    m_menuAnimator.Play("tutorial_hero_choise_out");
    showHeroMenu();
  }

  // Tutorial pause menu
  public void TutorialUI_pauseResumeMenuButtonClick() {
    m_game.unpause();
    m_menuAnimator.Play("tutorial_pause_out");
    GameUI_show();
  }

  public void TutorialUI_pauseRestartMenuButtonClick() {
    m_menuAnimator.Play("tutorial_pause_out");
    Single_start();
  }

  /// <summary>
  /// Skipping stores the current hero just as finishing would, so tutorial mode ends for good.
  /// </summary>
  public void TutorialUI_pauseSkipTutorialButtonClick() {
    m_menuAnimator.Play("tutorial_pause_out");
    continueWithHero();
  }

  public void TutorialUI_pauseChangeHeroButtonClick() {
    m_menuAnimator.Play("tutorial_pause_out");
    showHeroMenu();
  }

  public void GameUI_hide() {
    m_gameMenu.SetActive(false);
    m_muteButton.SetActive(false);
  }

  public void GameUI_show() {
    m_muteButton.SetActive(true);
    m_gameMenu.SetActive(true);
  }

  /// <summary>
  /// Opens the pause panel for the current mode. Single-player levels have two variants depending
  /// on whether ads are removed, and the resume, restart and quit handlers must close the same
  /// variant.
  /// </summary>
  public void GameUI_showPause() {
    GameUI_hide();
    if (!m_gameParameters.m_singlePlayer) {
      m_menuAnimator.Play("multi_pause_in");
    } else if(!isTutorial()) {
      if (m_datas.m_removeAdPurchased) {
        m_menuAnimator.Play("single_pause_in");
      } else {
        m_menuAnimator.Play("single_pause_iap_in");
      }
    } else {
      m_menuAnimator.Play("tutorial_pause_in");
    }
  }

  /// <summary>
  /// Shows the end-of-match panel for the current mode. In multiplayer it advances the match index,
  /// adds this match's scores to the saved totals and compares totals. Example: totals 12 to 9
  /// after match 2 of 3 show "2/3", a player-1-leads-by-3 line and the next button; after match 3
  /// the final wins line replaces it.
  /// </summary>
  public void GameUI_showResult(int p1_score, int p2_score) {
    GameUI_hide();
    if (!m_gameParameters.m_singlePlayer) {
      m_menuAnimator.Play("multi_result_in");
      // Incremented before display, so the label counts matches played, such as 1/3 after the
      // first.
      m_datas.m_multiCurrentLevel++;
      m_multiResultMatch.text = Localization.getLine(LineID.MultiResultMenu_game) + "\n - " + m_datas.m_multiCurrentLevel + "/" + m_datas.m_multiLevelCount + " -";
      m_datas.m_multiPlayer1Score += p1_score;
      m_datas.m_multiPlayer2Score += p2_score;
      m_multiResultPlayer1Score.text = p1_score.ToString();
      m_multiResultPlayer1ScoreTotal.text = m_datas.m_multiPlayer1Score.ToString();
      m_multiResultPlayer2Score.text = p2_score.ToString();
      m_multiResultPlayer2ScoreTotal.text = m_datas.m_multiPlayer2Score.ToString();
      m_multiResultPlayer1Pawn.sprite = m_multiResultPawns[(int)m_gameParameters.m_player_1_hero];
      m_multiResultPlayer2Pawn.sprite = m_multiResultPawns[(int)m_gameParameters.m_player_2_hero];
      int diff =  m_datas.m_multiPlayer1Score - m_datas.m_multiPlayer2Score;

      if (diff == 0) {
        GameUI_colorFrame(m_multiResultFrameP1, Color.red);
        GameUI_colorFrame(m_multiResultFrameP2, Color.red);
      } else if (diff > 0) {
        GameUI_colorFrame(m_multiResultFrameP1, m_okColor);
        GameUI_colorFrame(m_multiResultFrameP2, Color.red);
      } else {
        GameUI_colorFrame(m_multiResultFrameP1, Color.red);
        GameUI_colorFrame(m_multiResultFrameP2, m_okColor);
      }

      if (m_datas.m_multiCurrentLevel < m_datas.m_multiLevelCount) {
        m_multiNextLevel.gameObject.SetActive(true);
        if (diff == 0) {
          m_multiResultText.text = Localization.getLine(LineID.MultiResultMenu_draw);
        } else if (diff > 0) {
          m_multiResultText.text = Localization.getLine(LineID.MultiResultMenu_player1_leads, diff);
        } else {
          m_multiResultText.text = Localization.getLine(LineID.MultiResultMenu_player2_leads, -diff);
        }
      } else {
        m_multiNextLevel.gameObject.SetActive(false);
        if (diff == 0) {
          m_multiResultText.text = Localization.getLine(LineID.MultiResultMenu_end_draw);
        } else if (diff > 0) {
          m_multiResultText.text = Localization.getLine(LineID.MultiResultMenu_player1_wins);
        } else {
          m_multiResultText.text = Localization.getLine(LineID.MultiResultMenu_player2_wins);
        }
      }

      m_datas.save();
    } else if (!isTutorial()) {
      if (p1_score > p2_score) {
        m_resultText.text = Localization.getLine(LineID.ResultMenu_player1_wins);
        m_resultText.color = m_okColor;
        GameUI_colorFrame(m_resultFrame, m_okColor);
      } else if (p1_score < p2_score) {
        m_resultText.text = Localization.getLine(LineID.ResultMenu_player2_wins);
        m_resultText.color = Color.red;
        GameUI_colorFrame(m_resultFrame, Color.red);
      } else {
        m_resultText.text = Localization.getLine(LineID.ResultMenu_draw);
        m_resultText.color = Color.red;
        GameUI_colorFrame(m_resultFrame, Color.red);
      }

      if (isNextLevelUnlocked()) {
        m_nextLevel.interactable = true;
        m_nextLevelText.color = Color.white;
        m_nextLevelText.resizeTextMaxSize = m_resultFontSize;
      } else {
        m_nextLevel.interactable = false;
        m_nextLevelText.color = Color.red;
        m_nextLevelText.resizeTextMaxSize = m_resultFontSize - 10;
      }

      // After a win that unlocked a level in the same world, that level's element tip is shown
      // first and the result panel waits for restoreWindow.
      if (p1_score - p2_score > 0) {
        m_showResultAfter = false;

        int levelIndex = m_gameParameters.m_boardIndex;
        if (m_showTip) {
          m_showTip = false;
          BoardTip type = m_boardInfos[levelIndex + 1].boardTip;
          switch (type) {
          case BoardTip.fixing:
            m_showResultAfter = true;
            m_elementFixing.SetActive(true);
            m_elementUnlockedTitle.text       = Localization.getLine(LineID.BoardElement_fixing_title);
            m_elementUnlockedDescription.text = Localization.getLine(LineID.BoardElement_fixing_description);
            m_menuAnimator.Play("single_element_unlock_in");
            break;
          case BoardTip.teleporter:
            m_showResultAfter = true;
            m_elementTeleporter.SetActive(true);
            // Screens less tall than 1.65 times their width get a smaller unlock image. For
            // example, a 4:3 portrait screen at 1.33 is scaled down, while 16:9 at 1.78 is not.
            if (ms_ratio < 1.65f) {
              m_elementTeleporter.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
            }
            m_elementUnlockedTitle.text       = Localization.getLine(LineID.BoardElement_teleporter_title);
            m_elementUnlockedDescription.text = Localization.getLine(LineID.BoardElement_teleporter_description);
            m_menuAnimator.Play("single_element_unlock_in");
            break;
          case BoardTip.neutral:
            m_showResultAfter = true;
            m_elementNeutral.SetActive(true);
            if (ms_ratio < 1.65f) {
              m_elementNeutral.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }
            m_elementUnlockedTitle.text       = Localization.getLine(LineID.BoardElement_neutral_title);
            m_elementUnlockedDescription.text = Localization.getLine(LineID.BoardElement_neutral_description);
            m_menuAnimator.Play("single_element_unlock_in");
            break;
          }
          if (m_showResultAfter) {
            Audio.play(m_audio.m_featureUnlock, 1.0f);
          }
        }
      }
      if (!m_showResultAfter) {
        if (m_datas.m_removeAdPurchased) {
          m_menuAnimator.Play("single_result_in");
        } else {
          m_menuAnimator.Play("single_result_iap_in");
        }
      }
    } else {
      // A loss or draw turns the continue label red, but isTutorialCompleted then decides its
      // final colour and whether continue is clickable, so an earlier win still allows continuing.
      if (p1_score > p2_score) {
        m_tutorialResultText.text = Localization.getLine(LineID.TutorialResult_player1_wins);
        GameUI_colorFrame(m_tutorialResultFrame, m_okColor);
      } else if (p1_score < p2_score) {
        m_tutorialResultText.text = Localization.getLine(LineID.TutorialResult_player2_wins);
        m_continueTutorialText.color = Color.red;
        GameUI_colorFrame(m_tutorialResultFrame, Color.red);
      } else {
        m_tutorialResultText.text = Localization.getLine(LineID.TutorialResult_draw);
        m_continueTutorialText.color = Color.red;
        GameUI_colorFrame(m_tutorialResultFrame, Color.red);
      }
      m_menuAnimator.Play("tutorial_result_in");
      if (isTutorialCompleted()) {
        m_continueTutorialText.color = Color.white;
        m_continueTutorial.interactable = true;
      } else {
        m_continueTutorialText.color = Color.red;
        m_continueTutorial.interactable = false;
      }
    }
  }

  public void GameUI_colorFrame(Image[] frame, Color color) {
    for(int i = 0; i < frame.Length; i++) {
      frame[i].color = color;
    }
  }

  /// <summary>
  /// Toggles the current player's skill and tells the tutorial when it turns on. Priest deselects
  /// the selected character after the toggle.
  /// </summary>
  public void GameUI_skillButtonClick() {
    m_game.getCurrentPlayer().toggleSkill();
    if (m_game.getCurrentPlayer().getUseSkill()) {
      m_game.getTutorial().handleEvent(TutorialEvent.skillActivated);
    }
    if (m_game.getCurrentPlayer().m_skill == Skill.priest) {
      m_game.unselectCharacater();
    }
  }

  /// <summary>
  /// Pausing works only while a turn is in progress, in playing or neutral play.
  /// </summary>
  public void GameUI_pauseButtonClick() {
    if (m_game.m_state == Game.State.playing || m_game.m_state == Game.State.neutralPlay) {
      m_game.pause();
      GameUI_showPause();
    }
  }

  /// <summary>
  /// Each single-player handler closes the pause or result variant that GameUI_showPause or
  /// GameUI_showResult opened, chosen by the same ad flag.
  /// </summary>
  public void GameUI_resumeButtonClick() {
    m_game.unpause();
    if (m_datas.m_removeAdPurchased) {
        m_menuAnimator.Play("single_pause_out");
    } else {
      m_menuAnimator.Play("single_pause_iap_out");
    }
    GameUI_show();
  }

  public void GameUI_restartButtonClick() {
    if (m_datas.m_removeAdPurchased) {
      m_menuAnimator.Play("single_pause_out");
    } else {
      m_menuAnimator.Play("single_pause_iap_out");
    }
    Single_start();
  }

  public void GameUI_quitToMapButtonClick() {
    hideBackgrounds();
    if (m_datas.m_removeAdPurchased) {
      m_menuAnimator.Play("single_pause_out");
    } else {
      m_menuAnimator.Play("single_pause_iap_out");
    }
    showMapMenu(false);
  }

  public void GameUI_nextLevelButtonClick() {
    if (m_datas.m_removeAdPurchased) {
      m_menuAnimator.Play("single_result_out");
    } else {
      m_menuAnimator.Play("single_result_iap_out");
    }
    nextLevel();
  }

  public void GameUI_selectLevelButtonClick() {
    if (m_datas.m_removeAdPurchased) {
      m_menuAnimator.Play("single_result_out");
    } else {
      m_menuAnimator.Play("single_result_iap_out");
    }
    showMapMenu(false);
  }

  public void GameUI_restartLevelButtonClick() {
    if (m_datas.m_removeAdPurchased) {
      m_menuAnimator.Play("single_result_out");
    } else {
      m_menuAnimator.Play("single_result_iap_out");
    }
    Single_start();
  }

  /// <summary>
  /// Muting stores the current volumes and sets them to zero. Unmuting restores them, using 0.5 for
  /// both when both stored values are zero. Audio_setup then moves the sliders to match.
  /// </summary>
  public void GameUI_toggleSound() {
    if (!m_datas.m_muted) {
      m_datas.m_previousMusicVolume = m_datas.m_musicVolume;
      m_datas.m_previousSfxVolume = m_datas.m_sfxVolume;
      m_datas.m_musicVolume = 0;
      m_datas.m_sfxVolume = 0;
      m_datas.m_muted = true;
    } else {
      if (m_datas.m_previousMusicVolume == 0 && m_datas.m_previousSfxVolume == 0) {
        m_datas.m_previousMusicVolume = 0.5f;
        m_datas.m_previousSfxVolume = 0.5f;
      }
      m_datas.m_musicVolume = m_datas.m_previousMusicVolume;
      m_datas.m_sfxVolume = m_datas.m_previousSfxVolume;
      m_datas.m_previousMusicVolume = 0;
      m_datas.m_previousSfxVolume = 0;
      m_datas.m_muted = false;
    }

    m_datas.save();
    Audio_setup();
  }

  public void Menu_hideElementUnlocked() {
    restoreWindow();
  }

  public void Options_setAiSpeed(float speed) {
    m_datas.m_aiSpeed = speed;
    m_datas.save();
  }

  /// <summary>
  /// Entering a level is refused while a map window is open, while the map rejects input, or while
  /// the camera slide is still moving at a speed of 1.5 or more in either direction.
  /// </summary>
  public bool Map_canEnterLevel() {
    bool retValue = !Map_hasWindowOpened();
    retValue = retValue && m_mapComponent.acceptsInput();
    retValue = retValue && Mathf.Abs(m_cameraSlide.m_appliedVelocity) < 1.5f;
    return retValue;
  }

  public bool Map_hasWindowOpened() {
    bool retValue = m_boardTip.activeInHierarchy ||
                    m_mapHero.activeInHierarchy;
    return retValue;
  }

  public void Other_closeAppGratisPopup() {
    m_menuAnimator.Play("other_AppGratis_popup_out");
  }
}
