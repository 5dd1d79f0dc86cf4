// The host's part of the engine: HomeScene and PlayScene with their prefabs, built in code exactly as
// shared/SCENES.md lays them out (the engine's scene files are not written). Sprites and clips that
// the Inspector would assign are blank placeholders.
using System;
using UnityEngine;

/// <summary>
/// Each scene's objects are built in code when the engine loads that scene. Program sets
/// LeaderboardAddress from its options, then calls Register, and only then makes the first
/// LoadScene.
/// </summary>
public static class Scenes
{
    /// <summary>The leaderboard server address given to LeaderboardPopup; null keeps the code's own.</summary>
    public static string LeaderboardAddress;

    public static void Register()
    {
        // These names are the ones given to Engine.LoadScene, as Program does with HomeScene.
        Engine.RegisterScene("HomeScene", BuildHome);
        Engine.RegisterScene("PlayScene", BuildPlay);
    }

    #region HomeScene

    private static void BuildHome()
    {
        Camera();
        Make("Home").AddComponent<MainSceneController>();

        // This popup is made before HomeLayer so PlayNowButton can be handed it. Its PopupLayer
        // tag on a root object is what Commands.Show lists as a popup.
        var loadSavedPopup = Prefab("LoadSavedPopup", "PopupLayer");
        loadSavedPopup.AddComponent<LoadSavedGameController>();
        Make("Text", loadSavedPopup).AddComponent<TextMesh>();
        // YesButton carries the same controller as the home screen's PracticeButton.
        Make("YesButton", loadSavedPopup).AddComponent<PracticeButtonController>();
        Make("NoButton", loadSavedPopup).AddComponent<ConfirmNoLoadSavedGameButtonController>();

        var homeLayer = Make("HomeLayer");
        var playNow = Button<PlayNowButtonController>("PlayNowButton", homeLayer);
        playNow.LoadSavedPopup = loadSavedPopup;
        Label(playNow.gameObject, "PlayNow");
        Label(Button<PracticeButtonController>("PracticeButton", homeLayer).gameObject, "Practice");
        // A fresh leaderboard layer is built on every load of HomeScene, and it reads
        // LeaderboardAddress at that moment.
        Button<LeaderboardButtonController>("LeaderboardButton", homeLayer).LeaderboardLayer = LeaderboardLayer();
        Button<RateButtonController>("RateButton", homeLayer);
        // False leaves out the game-mode toggle that the pause menu's settings popup carries.
        Button<SettingButtonController>("SettingButton", homeLayer).SettingLayer = SettingLayer(false);
        var logo = Make("Logo", homeLayer);
        Sprite(logo);
        logo.AddComponent<TextureLocalizationManager>().Key = "Logo";
    }

    private static GameObject LeaderboardLayer()
    {
        // This layer is Untagged, unlike the popups, so Commands.Show does not list it.
        var layer = Prefab("LeaderboardLayer");
        var controller = Make("LeaderboardPopup", layer).AddComponent<LeaderboardSceneController>();
        if (LeaderboardAddress != null) controller.ServerAddress = LeaderboardAddress;
        for (int i = 1; i <= 10; i++)
        {
            var user = Make("User" + i, layer);
            // Ten rows are stepped 0.66 apart downward: User1 sits at y 2.34 and User10 at y -3.6.
            user.transform.localPosition = new Vector3(0, 3 - 0.66f * i, 0);
            user.AddComponent<RankingUserController>();
            Make("Rank", user).AddComponent<TextMesh>();
            // The avatar sprite sits under a Frame child, as User<n>/Frame/Avatar.
            Sprite(Make("Avatar", Make("Frame", user)));
            Make("Name", user).AddComponent<TextMesh>();
            Make("Score", user).AddComponent<TextMesh>();
        }
        Make("BreakLine", layer);
        Make("LoadingIndicator", layer).AddComponent<LoadingIndicatorController>();
        Make("CloseButton", layer).AddComponent<CloseLeaderboardScenceButtonController>();
        return layer;
    }

    /// <summary>The settings popup; the play scene's one also holds the game-mode toggle.</summary>
    private static GameObject SettingLayer(bool withGameMode)
    {
        var layer = Prefab("SettingLayer", "PopupLayer");
        // Both sound toggles share one controller type, and IsMusic marks the music one. Each knob
        // starts on the on side.
        Toggle<SoundButtonController>("MusicToggle", layer, true).IsMusic = true;
        Toggle<SoundButtonController>("SoundToggle", layer, true);
        Make("CloseButton", layer).AddComponent<ConfirmExitNoButtonController>();
        if (withGameMode)
        {
            var gameMode = Make("GameMode", layer);
            gameMode.AddComponent<GameModeController>();
            Sprite(Make("NormalMode", gameMode));
            Sprite(Make("HardMode", gameMode));
            // The game-mode toggle starts with its knob on the off side. Unlike the sound toggles,
            // it gets its own sprite.
            var toggle = Toggle<GameModeButtonController>("ToggleButton", gameMode, false);
            Sprite(toggle.gameObject);
            toggle.UpdateGameModeNow = true;
        }
        return layer;
    }

    #endregion

    #region PlayScene

    /// <summary>
    /// Every PlaySceneController field that the Inspector would set is filled in here. The objects
    /// it holds as prefabs are made and marked through Prefab.
    /// </summary>
    private static void BuildPlay()
    {
        Camera();
        var play = Make("PlayScene");
        play.tag = "GameController";
        var controller = play.AddComponent<PlaySceneController>();
        play.AddComponent<AudioSource>();
        Sprite(Make("Background", play));

        var timeBar = Make("TimeBar");
        timeBar.AddComponent<TimeBarController>();
        foreach (var part in new[] { "Frame", "Background", "Border", "Foreground" }) Sprite(Make(part, timeBar));

        var scoreArea = Make("ScoreArea");
        scoreArea.AddComponent<ScoreAreaController>();
        scoreArea.AddComponent<Animator>();
        Sprite(Make("Icon", scoreArea));
        SortedText(Make("ScoreText", scoreArea), "0");

        var reborn = Make("Reborn");
        reborn.AddComponent<RebornController>();
        Make("Count", reborn).AddComponent<TextMesh>();

        var level = Make("Level");
        SortedText(level, "Level 1");
        level.AddComponent<LevelAreaController>();

        // A null parent puts both buttons at the scene root.
        Button<PauseButtonController>("PauseButton", null);
        var soundEffect = Button<SoundEffectButtonController>("SoundEffectButton", null);
        soundEffect.SoundOnSprite = Blank("SoundOn");
        soundEffect.SoundOffSprite = Blank("SoundOff");

        var help = Make("HelpButton");
        Sprite(help);
        help.AddComponent<Animator>();
        help.AddComponent<HelpButtonController>();
        var inactive = Make("Inactive", help);
        Sprite(inactive);
        Make("Count", inactive).AddComponent<TextMesh>();

        controller.BlockPressedClip = new AudioClip { name = "BlockPressed" };
        controller.SuccessfullMatchClip = new AudioClip { name = "SuccessfullMatch" };
        controller.FailMatchClip = new AudioClip { name = "FailMatch" };
        // This makes forty blank sprites named Pokemon0 to Pokemon39. Commands.Show prints a
        // tile's index in this array, so a tile shows 0 to 39.
        controller.ListBackgrounds = new Sprite[40];
        for (int i = 0; i < 40; i++) controller.ListBackgrounds[i] = Blank("Pokemon" + i);

        // This is the tile prefab. Commands.Show finds its children Pokemon and Background by
        // name, so renaming them breaks the board printout. Background also holds Bottom and
        // Right.
        controller.Pokemon = Prefab("Pokemon");
        controller.Pokemon.AddComponent<PokemonBlockController>();
        var background = Make("Background", controller.Pokemon);
        Sprite(background);
        Sprite(Make("Bottom", background));
        Sprite(Make("Right", background));
        Sprite(Make("Pokemon", controller.Pokemon));

        controller.ConnectedLine = Prefab("ConnectedLine");
        Sprite(controller.ConnectedLine);

        controller.FirstStartLayer = Prefab("FirstStartLayer", "PopupLayer");
        var helpText = Make("Help", controller.FirstStartLayer);
        helpText.AddComponent<TextMesh>();
        helpText.AddComponent<MeshRenderer>();
        helpText.AddComponent<StringLocalizationManager>().Key = "HowToPlay";
        Make("DismissButton", controller.FirstStartLayer).AddComponent<DismissStartLayerButtonController>();

        controller.StartLayer = Prefab("StartLayer", "PopupLayer");
        Make("NormalButton", controller.StartLayer).AddComponent<NormalButtonConroller>();
        Make("HardButton", controller.StartLayer).AddComponent<HardButtonConroller>();

        controller.StartLayerWithContinue = Prefab("StartLayerWithContinue", "PopupLayer");
        // ContinueButton gets the same controller as the settings popup's CloseButton and the exit
        // popup's NoButton.
        Make("ContinueButton", controller.StartLayerWithContinue).AddComponent<ConfirmExitNoButtonController>();
        // NewGameButton is given StartLayer, the Normal and Hard choice, as its GameModeLayer.
        Make("NewGameButton", controller.StartLayerWithContinue).AddComponent<NewGameButtonController>().GameModeLayer = controller.StartLayer;

        // No controller field holds this popup. Only BackButton below reaches it, through
        // ConfirmExitPopup.
        var confirmExit = Prefab("ConfirmExitPopup", "PopupLayer");
        confirmExit.AddComponent<ConfirmExitController>();
        Make("Text", confirmExit).AddComponent<TextMesh>();
        Make("YesButton", confirmExit).AddComponent<ConfirmExitYesButtonController>();
        Make("NoButton", confirmExit).AddComponent<ConfirmExitNoButtonController>();

        controller.PauseLayer = Prefab("PauseLayer", "PopupLayer");
        Make("ResumeButton", controller.PauseLayer).AddComponent<ResumeButtonController>();
        Make("ReplayButton", controller.PauseLayer).AddComponent<ReplayButtonController>();
        // The pause menu gets its own settings popup, built with the game-mode toggle and separate
        // from the home one.
        Make("SettingButton", controller.PauseLayer).AddComponent<SettingButtonController>().SettingLayer = SettingLayer(true);
        Make("BackButton", controller.PauseLayer).AddComponent<BackButtonController>().ConfirmExitPopup = confirmExit;

        // Text children are made in the order named. Only VictoryLayer adds BestScore and
        // BestScoreTitle, and GameOverLayer has Score alone.
        controller.CompleteLayer = ScoreLayer<CompletedLevelLayerController>("CompleteLayer", "Score", "BonusScore", "TotalScore");
        LevelText(controller.CompleteLayer);
        Make("NextLevelButton", controller.CompleteLayer).AddComponent<NextLevelButtonController>();

        controller.VictoryLayer = ScoreLayer<VictoryLayerController>("VictoryLayer", "Score", "BonusScore", "TotalScore", "BestScore", "BestScoreTitle");
        Make("ReplayButton", controller.VictoryLayer).AddComponent<ReplayButtonController>();

        controller.GameOverLayer = ScoreLayer<GameOverLayerController>("GameOverLayer", "Score");
        LevelText(controller.GameOverLayer);
        Make("ReplayButton", controller.GameOverLayer).AddComponent<ReplayButtonController>();
    }

    /// <summary>
    /// This tags the layer PopupLayer, adds controller T to its root and makes one TextMesh child
    /// per name. No names gives a layer with no texts.
    /// </summary>
    private static GameObject ScoreLayer<T>(string name, params string[] texts) where T : MonoBehaviour, new()
    {
        var layer = Prefab(name, "PopupLayer");
        layer.AddComponent<T>();
        foreach (var text in texts) Make(text, layer).AddComponent<TextMesh>();
        return layer;
    }

    private static void LevelText(GameObject layer)
    {
        // This makes a Level text with a Shadow text under it; both CompleteLayer and
        // GameOverLayer get one.
        var level = Make("Level", layer);
        level.AddComponent<TextMesh>();
        Make("Shadow", level).AddComponent<TextMesh>();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Prefabs not given a tag get Untagged, Unity's default tag. Each is marked for the engine
    /// with MarkPrefab.
    /// </summary>
    private static GameObject Prefab(string name, string tag = "Untagged")
    {
        var go = Make(name);
        go.tag = tag;
        Engine.MarkPrefab(go);
        return go;
    }

    private static void Camera()
    {
        var camera = Make("Main Camera");
        // The camera is tagged MainCamera, the tag that Unity's Camera.main looks for.
        camera.tag = "MainCamera";
        camera.AddComponent<UnityEngine.Camera>().orthographicSize = 5;
    }

    private static Sprite Blank(string name)
    {
        // The whole 100 by 100 texture is used, with the pivot at its centre. Only the name tells
        // one blank sprite from another.
        var sprite = UnityEngine.Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    private static void Sprite(GameObject go)
    {
        // Each sprite takes its object's name, so a Background child's sprite is called
        // Background.
        go.AddComponent<SpriteRenderer>().sprite = Blank(go.name);
    }

    /// <summary>
    /// This makes a sprite object under parent (the root if null) and returns the controller added
    /// to it, so callers can set its fields in one expression.
    /// </summary>
    private static T Button<T>(string name, GameObject parent) where T : MonoBehaviour, new()
    {
        var go = Make(name, parent);
        Sprite(go);
        return go.AddComponent<T>();
    }

    private static T Toggle<T>(string name, GameObject parent, bool on) where T : MonoBehaviour, new()
    {
        var go = Make(name, parent);
        var toggle = go.AddComponent<T>();
        // The knob's x position marks the state: 0.38 for on, -0.39 for off. The toggle object
        // itself gets no sprite here.
        Make("Knob", go).transform.localPosition = on ? new Vector3(0.38f, -0.011f, -0.1f) : new Vector3(-0.39f, -0.011f, -0.1f);
        return toggle;
    }

    private static void Label(GameObject button, string key)
    {
        // Each button caption is a Label child carrying a TextMesh, a MeshRenderer and a
        // StringLocalizationManager with the given key.
        var label = Make("Label", button);
        label.AddComponent<TextMesh>();
        label.AddComponent<MeshRenderer>();
        label.AddComponent<StringLocalizationManager>().Key = key;
    }

    private static void SortedText(GameObject go, string text)
    {
        // The starting text is "0" for the score and "Level 1" for the level.
        go.AddComponent<TextMesh>().text = text;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<SortingLayerMeshRender>();
    }

    #endregion
}
