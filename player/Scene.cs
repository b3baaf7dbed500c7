// The game's one scene, built in code as the Unity player would load it: the objects, their
// components and wiring, the prefab templates (blank placeholder art) and the scene-held data.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Parent of every object the build creates; Look and Commands search under it for labels,
    /// buttons and components.
    /// </summary>
    public static GameObject root;
    public static ApplicationManager app;
    public static Map map;
    public static Animator menuAnimator;
    /// <summary>
    /// Filled by buildMenus with each window created from a null GameObject field of
    /// ApplicationManager; Look lists the active ones.
    /// </summary>
    public static Dictionary<string, GameObject> windows = new Dictionary<string, GameObject>();

    /// <summary>
    /// Collects every Button made through ui during one build; it is copied to app.m_buttons at the
    /// end.
    /// </summary>
    static List<Button> ms_buttons;

    /// <summary>
    /// Resets EngineHost and the static collections first, so each call starts from scratch. The
    /// root stays inactive while everything is wired and is activated only at the end, once all
    /// fields are set.
    /// </summary>
    public static ApplicationManager build()
    {
        EngineHost.Reset();
        windows.Clear();
        ms_buttons = new List<Button>();
        root = new GameObject("Scene");
        root.SetActive(false);

        var audio = add<Audio>(child(root, "Audio"));
        // One RaceClips per Skill value below Skill.count. Its clips are named from the enum name,
        // so a skill named X gets "X_track", "X_pawn_move_1" and so on.
        audio.m_raceClips = new RaceClips[(int)Skill.count];
        for (int i = 0; i < (int)Skill.count; ++i)
        {
            string race = ((Skill)i).ToString();
            audio.m_raceClips[i] = new RaceClips {
                name = (Skill)i, track = clip(race + "_track"), menu_select = clip(race + "_menu_select"),
                hero_power = clip(race + "_hero_power"), hero_activate = clip(race + "_hero_activate"),
                pawn_move = new[] { clip(race + "_pawn_move_1"), clip(race + "_pawn_move_2") },
                pawn_select = new[] { clip(race + "_pawn_select_1"), clip(race + "_pawn_select_2") } };
        }
        foreach (var field in typeof(Audio).GetFields())
        {
            // Every public AudioClip field of Audio gets a clip named after the field without its
            // first two characters, so a field m_foo gets the clip "foo".
            if (field.FieldType == typeof(AudioClip)) field.SetValue(audio, clip(field.Name.Substring(2)));
        }

        var cameraObject = child(root, "Main Camera");
        cameraObject.transform.position = new Vector3(0, 0, -10);
        var camera = add<Camera>(cameraObject);
        var cameraSlide = add<CameraSlide>(cameraObject);
        cameraSlide.m_velocityFade = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        cameraSlide.m_slideCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // Empty arrays, so CameraSlide has no petals or ripples to move.
        cameraSlide.m_petals = new RandomMovement[0];
        cameraSlide.m_simpleRipples = new SimpleRipple[0];
        cameraSlide.m_beamRipples = new BeamRipple[0];

        var appObject = child(root, "ApplicationManager");
        app = add<ApplicationManager>(appObject);
        var game = add<Game>(appObject);
        var board = add<Board>(appObject);
        var translation = add<MenuTranslation>(appObject);
        app.m_camera = camera;
        app.m_cameraSlide = cameraSlide;
        app.m_boardInfos = SceneData.boardInfos();
        app.m_okColor = Color.green;
        app.m_activatedColor = Color.yellow;

        // Order matters: buildMenus creates app.m_map and app.m_noRaycastCanvas, and buildMap and
        // buildGame use them.
        buildMenus(app, translation);
        buildMap(app, cameraSlide);
        buildBoard(board);
        buildGame(game);

        // Taken only after every ui call, so it includes every button created by the build.
        app.m_buttons = ms_buttons.ToArray();
        root.SetActive(true);
        return app;
    }

    // ---- Menus ------------------------------------------------------------------------------

    static void buildMenus(ApplicationManager app, MenuTranslation translation)
    {
        var canvas = child(root, "Canvas");
        // The canvas animator is menuAnimator, whose clips clipWindows and clipOffer fill in.
        menuAnimator = add<Animator>(canvas);
        app.m_menuAnimator = menuAnimator;
        app.m_mainCanvas = canvas;
        app.m_noRaycastCanvas = child(root, "NoRaycastCanvas");

        // Every GameObject field of ApplicationManager is a window or a scene object of its own.
        foreach (var field in typeof(ApplicationManager).GetFields())
        {
            // Only fields still null are filled, so m_mainCanvas and m_noRaycastCanvas, set just
            // above, keep their objects and are not added to windows. Each new window starts
            // inactive.
            if (field.FieldType == typeof(GameObject) && field.GetValue(app) == null)
            {
                var go = child(canvas, field.Name.Substring(2));
                go.SetActive(false);
                field.SetValue(app, go);
                windows[field.Name.Substring(2)] = go;
            }
        }
        // m_mainCanvas is the canvas itself, so after the build the whole menu canvas is inactive.
        app.m_mainCanvas.SetActive(false);
        add<Image>(app.m_endingScreen);

        // The menu animator's clips show and hide the windows: NAME_in shows, NAME_out hides.
        clipWindows("multi_config", app.m_multiConfig);
        clipWindows("multi_continue", app.m_multiContinue);
        clipWindows("multi_pause", app.m_multiPauseMenu);
        clipWindows("multi_result", app.m_multiResultMenu);
        clipWindows("single_pause", app.m_pauseMenu);
        // The _iap variants show and hide the same window as the plain ones; clipOffer below
        // decides whether the offer is shown.
        clipWindows("single_pause_iap", app.m_pauseMenu);
        clipWindows("single_result", app.m_resultMenu);
        clipWindows("single_result_iap", app.m_resultMenu);
        clipWindows("single_element_unlock", app.m_elementUnlockedWindow);
        clipWindows("single_element_unlock_iap", app.m_elementUnlockedWindow);
        clipWindows("tutorial_result", app.m_tutorialResult);
        clipWindows("tutorial_pause", app.m_tutorialPauseMenu);
        clipWindows("tutorial_hero_choise", app.m_changeHeroMenu);
        clipWindows("option_confirm_delete", app.m_deleteConfirm);
        clipWindows("map_element", app.m_boardTip);
        clipWindows("map_hero", app.m_mapHero);
        // A single clip that hides the tutorial result and shows the hero choice.
        menuAnimator.clips["tutorial_result_to_hero_choise"] = () => { app.m_tutorialResult.SetActive(false); app.m_changeHeroMenu.SetActive(true); };
        // Closing the unlocked element window leads on to the level result.
        menuAnimator.clips["single_element_unlock_out"] += () => app.m_resultMenu.SetActive(true);
        menuAnimator.clips["single_element_unlock_iap_out"] += () => app.m_resultMenu.SetActive(true);

        // Texts of ApplicationManager, each in the window it belongs to.
        var parents = new Dictionary<string, GameObject> {
            { "m_elementUnlocked", app.m_elementUnlockedWindow }, { "m_boardElement", app.m_boardTip },
            { "m_mapHero", app.m_mapHero }, { "m_nextLevel", app.m_resultMenu }, { "m_resultText", app.m_resultMenu },
            { "m_multiResult", app.m_multiResultMenu }, { "m_continueTutorial", app.m_tutorialResult },
            { "m_tutorialResult", app.m_tutorialResult }, { "m_IAPShowButton", app.m_mainMenu }, { "m_IAP", app.m_IAPWindow }, { "m_skillButton", app.m_gameMenu },
            { "m_multiNextLevel", app.m_multiResultMenu }, { "m_resultFrame", app.m_resultMenu },
            { "m_quality", app.m_optionMenu }, { "m_language", app.m_optionMenu }, { "m_musicVolumeSlider", app.m_optionMenu },
            { "m_sfxVolumeSlider", app.m_optionMenu }, { "m_muteButtonImage", app.m_muteButton } };
        // A field goes under the window of the first entry met in the loop whose key starts its
        // name. Names ending in _ios always go under m_optionMenu_ios. Fields with no match go
        // under the canvas.
        foreach (var field in typeof(ApplicationManager).GetFields())
        {
            GameObject parent = canvas;
            foreach (var entry in parents)
            {
                if (field.Name.StartsWith(entry.Key) && !field.Name.EndsWith("_ios")) { parent = entry.Value; break; }
            }
            if (field.Name.EndsWith("_ios")) parent = app.m_optionMenu_ios;
            if (field.FieldType.IsArray && typeof(Component).IsAssignableFrom(field.FieldType.GetElementType()))
            {
                var elementType = field.FieldType.GetElementType();
                // Button arrays are created empty. Arrays of any other component get four
                // elements, named NAME_0 to NAME_3.
                var array = Array.CreateInstance(elementType, elementType == typeof(Button) ? 0 : 4);
                for (int i = 0; i < array.Length; ++i) array.SetValue(ui(parent, field.Name.Substring(2) + "_" + i, elementType), i);
                field.SetValue(app, array);
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.GetValue(app) == null && field.FieldType != typeof(Camera)
                && field.FieldType != typeof(Audio) && field.FieldType != typeof(Map) && field.FieldType != typeof(Animator))
            {
                field.SetValue(app, ui(parent, field.Name.Substring(2), field.FieldType));
            }
        }
        app.m_nextLevelText.resizeTextMaxSize = 40;
        app.m_mutedSprite = new Sprite("muted");
        app.m_nonMutedSprite = new Sprite("sound_on");
        app.m_multiResultPawns = new Sprite[(int)Skill.count];
        for (int i = 0; i < app.m_multiResultPawns.Length; ++i) app.m_multiResultPawns[i] = new Sprite(((Skill)i) + "_pawn");
        // The volume sliders start at Audio's own starting volume, as set in the scene.
        app.m_musicVolumeSlider.value = app.m_sfxVolumeSlider.value = 1f;
        // The listeners are added after the sliders are set to 1, so that assignment does not call
        // the Options setters.
        app.m_musicVolumeSlider.onValueChanged.AddListener(v => app.Options_setMusicVolume());
        app.m_sfxVolumeSlider.onValueChanged.AddListener(v => app.Options_setSfxVolume());

        // Created inactive under the canvas; other_AppGratis_popup_in shows it and
        // other_AppGratis_popup_out hides it.
        var appGratisPopup = child(canvas, "AppGratis_popup");
        appGratisPopup.SetActive(false);
        clipWindows("other_AppGratis_popup", appGratisPopup);

        // MenuTranslation's texts, in the window their prefix names.
        var prefixes = new Dictionary<string, GameObject> {
            { "MainMenu", app.m_mainMenu }, { "OptionMenu_ios", app.m_optionMenu_ios }, { "OptionMenu_progress", app.m_deleteConfirm },
            { "OptionMenu_confirm", app.m_deleteConfirm }, { "OptionMenu_cancel", app.m_deleteConfirm },
            { "OptionMenu", app.m_optionMenu }, { "HeroMenu", app.m_heroMenu }, { "TutorialResult", app.m_tutorialResult },
            { "PauseMenu", app.m_pauseMenu }, { "MultiContinue", app.m_multiContinue }, { "MultiConfig", app.m_multiConfig },
            { "MultiPauseMenu", app.m_multiPauseMenu }, { "TutorialPauseMenu", app.m_tutorialPauseMenu },
            { "ChangeHero", app.m_changeHeroMenu }, { "ResultMenu", app.m_resultMenu }, { "MultiResultMenu_next", app.m_multiNextLevel.gameObject }, { "MultiResultMenu", app.m_multiResultMenu },
            { "ElementUnlocked", app.m_elementUnlockedWindow }, { "Multi_hero", app.m_heroMenuMultiplayer },
            { "Loading", app.m_loading }, { "Credits", app.m_creditsMenu }, { "IAP_show", app.m_IAPShowButton.gameObject },
            { "IAP", app.m_IAPWindow }, { "Other", appGratisPopup } };
        // Unlike ApplicationManager's fields, MenuTranslation's fields keep their full names as
        // object names. The IAP_show entry reads app.m_IAPShowButton, so this has to run after the
        // loop above created it.
        foreach (var field in typeof(MenuTranslation).GetFields())
        {
            if (field.FieldType != typeof(Text)) continue;
            GameObject parent = canvas;
            foreach (var entry in prefixes)
            {
                if (field.Name.StartsWith(entry.Key)) { parent = entry.Value; break; }
            }
            field.SetValue(translation, ui(parent, field.Name, typeof(Text)));
        }
        // The _iap states show the pause and result windows with their Remove-ads offer, the others without it.
        clipOffer("single_pause_in", "single_pause_iap_in", translation.PauseMenu_iap);
        clipOffer("single_result_in", "single_result_iap_in", translation.ResultMenu_iap);
        // When the unlock window closes, the result window appears with or without the offer,
        // depending on which state closed it.
        clipOffer("single_element_unlock_out", "single_element_unlock_iap_out", translation.ResultMenu_iap);

        buildHeroMenus(app);
    }

    static void clipWindows(string name, GameObject window)
    {
        // Plain assignment replaces any clip already stored under the same name, unlike the `+=`
        // used in clipOffer.
        menuAnimator.clips[name + "_in"] = () => window.SetActive(true);
        menuAnimator.clips[name + "_out"] = () => window.SetActive(false);
    }

    static void clipOffer(string state, string iapState, Text offer)
    {
        // Both states were registered by clipWindows above. The handler is appended, so the window
        // is shown first and the offer is set after.
        menuAnimator.clips[state] += () => offer.gameObject.SetActive(false);
        menuAnimator.clips[iapState] += () => offer.gameObject.SetActive(true);
    }

    static void buildHeroMenus(ApplicationManager app)
    {
        // The single-player carousel: four hero pages side by side, slid by DragSlide.
        var content = child(app.m_heroMenu, "content");
        var slide = add<DragSlide>(app.m_heroMenu);
        slide.m_content = content;
        slide.m_onlyX = true;
        // Pages are spaced m_dimension.x apart, one page per hero; the snap count is Skill.count -
        // 1.
        slide.m_snapCountX = (int)Skill.count - 1;
        slide.m_snapCountY = 1;
        slide.m_dimension = new Vector2(ApplicationManager.ms_widthInMeters, 1);
        var heroMenu = add<HeroMenu>(app.m_heroMenu);
        heroMenu.m_dragSlide = slide;
        // One animator per Skill value except the last, each named after its skill.
        heroMenu.m_heroes = new Animator[(int)Skill.count - 1];
        for (int i = 0; i < heroMenu.m_heroes.Length; ++i)
        {
            heroMenu.m_heroes[i] = add<Animator>(child(content, ((Skill)i) + "_hero"));
        }

        var multi = add<HeroMenuMultiplayer>(app.m_heroMenuMultiplayer);
        multi.m_player1Hero = ui(app.m_heroMenuMultiplayer, "player1_hero", typeof(Image)) as Image;
        multi.m_player2Hero = ui(app.m_heroMenuMultiplayer, "player2_hero", typeof(Image)) as Image;
        multi.m_startButton = ui(app.m_heroMenuMultiplayer, "start", typeof(Button)) as Button;
        multi.m_heroSprites = new Sprite[(int)Skill.count - 1];
        // Sprites named after the skill plus "_hero", for the same skills as the single-player
        // carousel.
        for (int i = 0; i < multi.m_heroSprites.Length; ++i) multi.m_heroSprites[i] = new Sprite(((Skill)i) + "_hero");
    }

    // ---- Map ----------------------------------------------------------------------------------

    public const float c_levelSpacing = 2.0f;

    static void buildMap(ApplicationManager app, CameraSlide cameraSlide)
    {
        var mapObject = app.m_map;
        map = add<Map>(mapObject);
        map.m_cs = cameraSlide;
        map.m_content = child(mapObject, "content").transform;
        map.m_height = 2 * 7.2f;
        map.m_linkPrefab = EngineHost.CreatePrefab("link");
        add<SpriteRenderer>(map.m_linkPrefab);
        map.m_levelButtonPrefab = EngineHost.CreatePrefab("level_button");
        map.m_wayPointPrefab = EngineHost.CreatePrefab("way_point");

        map.m_corner_1 = sprites("corner_1_", 4);
        map.m_corner_2 = sprites("corner_2_", 4);
        map.m_corner_3 = sprites("corner_3_", 4);
        // Twelve portal sprites. The two portals have seven parts each, filling the fourteen
        // renderers at index i * 7 + j; for example, portal 1, part 3 is index 10.
        map.m_transitionsSprites = sprites("portal_", 12);
        map.m_transitions = new GameObject[2];
        map.m_transitionsRenderer = new SpriteRenderer[14];
        for (int i = 0; i < 2; ++i)
        {
            map.m_transitions[i] = child(map.m_content.gameObject, "portal_" + i);
            add<Animator>(map.m_transitions[i]);
            map.m_transitions[i].SetActive(false);
            for (int j = 0; j < 7; ++j) map.m_transitionsRenderer[i * 7 + j] = add<SpriteRenderer>(child(map.m_transitions[i], "part_" + j));
        }

        // Four universes are created here; m_universes itself must already hold at least four
        // slots.
        for (int u = 0; u < 4; ++u)
        {
            var universe = new Universe();
            universe.m_gameObject = child(map.m_content.gameObject, "universe_" + u);
            universe.m_width = Map.c_levelCountPerUniverse * c_levelSpacing;
            universe.m_sky = child(universe.m_gameObject, "sky").transform;
            universe.m_land = child(universe.m_gameObject, "land").transform;
            universe.m_underground = child(universe.m_gameObject, "underground").transform;
            universe.m_levelButtons = new List<GameObject>();
            universe.m_wayPoints = new List<GameObject>();
            universe.m_links = new List<GameObject>();
            for (int i = 0; i < Map.c_levelCountPerUniverse; ++i)
            {
                // Levels are centred on x = 0, c_levelSpacing apart. With n levels per universe,
                // the first sits at x = -(n-1) and the last at n-1. y alternates between -0.75 and
                // 0.75 for even and odd i.
                var position = new Vector3((i - (Map.c_levelCountPerUniverse - 1) * 0.5f) * c_levelSpacing, (i % 2) * 1.5f - 0.75f, -1);
                var button = child(universe.m_gameObject, "level_" + (i + 1));
                button.transform.localPosition = position;
                var level = add<LevelButton>(button);
                level.m_animator = add<Animator>(button);
                level.m_textMesh = add<TextMesh>(button);
                universe.m_levelButtons.Add(button);
                var wayPoint = child(universe.m_gameObject, "way_point_" + i);
                wayPoint.transform.localPosition = position;
                universe.m_wayPoints.Add(wayPoint);
                // Links exist only between consecutive levels, so each universe gets one fewer
                // link than levels.
                if (i > 0)
                {
                    var link = child(universe.m_gameObject, "link_" + i);
                    add<SpriteRenderer>(link);
                    universe.m_links.Add(link);
                }
            }
            map.m_universes[u] = universe;
        }

        map.m_heroBubble = new HelpBubble[(int)Skill.count - 1];
        // One hero bubble per Skill value except the last, with no tip. Names are the enum name
        // plus "_bubble", as Commands.bubble expects.
        for (int i = 0; i < map.m_heroBubble.Length; ++i) map.m_heroBubble[i] = bubble(map.m_content.gameObject, ((Skill)i) + "_bubble", (Skill)i, BoardTip.none);
        map.m_tipBubble = new HelpBubble[3];
        // Three tip bubbles for consecutive BoardTip values starting at fixing, each with
        // Skill.count as its hero.
        for (int i = 0; i < map.m_tipBubble.Length; ++i) map.m_tipBubble[i] = bubble(map.m_content.gameObject, (BoardTip.fixing + i) + "_bubble", Skill.count, BoardTip.fixing + i);
    }

    /// <summary>
    /// The frame child serves as both the single sprite and the button transform that "tap bubble"
    /// projects to the screen. Each bubble starts inactive.
    /// </summary>
    static HelpBubble bubble(GameObject parent, string name, Skill hero, BoardTip tip)
    {
        var go = child(parent, name);
        var bubble = add<HelpBubble>(go);
        bubble.m_hero = hero;
        bubble.m_tip = tip;
        bubble.m_animator = add<Animator>(go);
        var frame = child(go, "frame");
        bubble.m_sprites = new[] { add<SpriteRenderer>(frame) };
        bubble.m_infos = add<SpriteRenderer>(child(go, "infos"));
        bubble.m_button = frame.transform;
        bubble.m_sortingOrder = 50;
        go.SetActive(false);
        return bubble;
    }

    // ---- Board and game ----------------------------------------------------------------------------

    static void buildBoard(Board board)
    {
        // All board prefabs come from Prefabs, which gives them blank sprites.
        board.m_groundPrefab = Prefabs.ground();
        board.m_obstaclePrefab = Prefabs.sprite("obstacle");
        board.m_fixingPrefab = Prefabs.fixing();
        board.m_teleporterPrefab = Prefabs.teleporter();
        board.m_characterPrefab = Prefabs.character();
        board.m_scoreBar = Prefabs.scoreBar();
        board.m_skillBarPlayer_1 = Prefabs.skillBar("skill_bar_1");
        board.m_skillBarPlayer_2 = Prefabs.skillBar("skill_bar_2");
        board.m_heroPlayer_1 = Prefabs.hero("hero_1");
        board.m_heroPlayer_2 = Prefabs.hero("hero_2");
    }

    static void buildGame(Game game)
    {
        game.m_clonePrefab = Prefabs.marker("clone");
        game.m_teleportPrefab = Prefabs.marker("teleport");
        // Sized by Skill.count, so unlike the hero menus these arrays include the last Skill
        // value.
        game.m_cloneSprites = sprites("clone_", (int)Skill.count);
        game.m_teleportSprites = sprites("teleport_", (int)Skill.count);
        game.m_specialClone = new Sprite("special_clone");
        game.m_specialTeleport = new Sprite("special_teleport");
        game.m_captureIndicatorPrefab = Prefabs.captureIndicator();
        game.m_selectedFeedback = EngineHost.CreatePrefab("selected");
        add<SpriteRenderer>(child(game.m_selectedFeedback, "sprite"));

        var turnFeedback = child(root, "turn_feedback");
        add<Animator>(turnFeedback);
        var turnText = child(turnFeedback, "text");
        add<MeshRenderer>(turnText);
        add<TurnFeedback>(turnFeedback).m_text = add<TextMesh>(turnText);
        game.m_turnFeedback = turnFeedback;

        var arrows = child(app.m_noRaycastCanvas, "tutorial_arrows");
        game.m_tutorialArrowBottom = new GameObject[4];
        // Four bottom arrows plus three named ones, all under the tutorial_arrows object of
        // m_noRaycastCanvas.
        for (int i = 0; i < game.m_tutorialArrowBottom.Length; ++i) game.m_tutorialArrowBottom[i] = tutorialArrow(arrows, "arrow_" + i);
        game.m_tutorialHeroArrow = tutorialArrow(arrows, "hero_arrow");
        game.m_tutorialSkillbarArrow = tutorialArrow(arrows, "skillbar_arrow");
        game.m_tutorialUnitArrow = tutorialArrow(arrows, "unit_arrow");

        game.m_victory = victoryDefeat("victory");
        game.m_defeat = victoryDefeat("defeat");

        // SceneData fills in the patterns, the fill order and the tutorials after all prefabs and
        // arrows are set.
        SceneData.patterns(game);
        game.m_fillOrder = SceneData.fillOrder();
        SceneData.tutorials(game);
    }

    static GameObject tutorialArrow(GameObject parent, string name)
    {
        var go = child(parent, name);
        var animator = add<Animator>(go);
        // After appear the animator moves on to idle, and after disappear to hidden; Look treats
        // hidden and disappear as not shown.
        animator.next["appear"] = "idle";
        animator.next["disappear"] = "hidden";
        var arrow = add<TutorialArrow>(go);
        // The label is named "text" for every arrow, which is why Look prints the arrow's name
        // instead.
        arrow.m_text = ui(go, "text", typeof(Text)) as Text;
        arrow.m_arrow = add<RectTransform>(child(go, "arrow"));
        arrow.m_content = add<RectTransform>(child(go, "content"));
        arrow.m_blackTop = add<RectTransform>(child(go, "black_top"));
        arrow.m_whiteTop = add<RectTransform>(child(go, "white_top"));
        arrow.m_image = add<RectTransform>(child(go, "image"));
        arrow.m_whiteBottom = add<RectTransform>(child(go, "white_bottom"));
        arrow.m_blackBottom = add<RectTransform>(child(go, "black_bottom"));
        go.SetActive(false);
        return go;
    }

    static VictoryDefeat victoryDefeat(string name)
    {
        // Banner placed under the root, inactive, with its Text named NAME_text.
        var go = child(root, name);
        var banner = add<VictoryDefeat>(go);
        banner.m_animator = add<Animator>(go);
        banner.m_topSphere = child(go, "top");
        add<MeshRenderer>(banner.m_topSphere);
        banner.m_bottomSphere = child(go, "bottom");
        add<MeshRenderer>(banner.m_bottomSphere);
        banner.m_text = ui(go, name + "_text", typeof(Text)) as Text;
        go.SetActive(false);
        return banner;
    }

    // ---- Helpers ---------------------------------------------------------------------------------

    public static GameObject child(GameObject parent, string name)
    {
        // The new object hangs under the parent's transform; nothing here changes its active flag.
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static T add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Every UI element gets a RectTransform. Buttons also get an Image and are recorded in
    /// ms_buttons, so only buttons made here reach app.m_buttons.
    /// </summary>
    static Component ui(GameObject parent, string name, Type type)
    {
        var go = child(parent, name);
        add<RectTransform>(go);
        var component = go.AddComponent(type);
        if (component is Button button)
        {
            add<Image>(go);
            ms_buttons.Add(button);
        }
        return component;
    }

    static AudioClip clip(string name)
    {
        return new AudioClip(name);
    }

    static Sprite[] sprites(string prefix, int count)
    {
        var result = new Sprite[count];
        // Names run from prefix + "0" to prefix + (count - 1).
        for (int i = 0; i < count; ++i) result[i] = new Sprite(prefix + i);
        return result;
    }
}
