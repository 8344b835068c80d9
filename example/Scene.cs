/*
 * Builds the game's scene in code and gives the driver two operations on it. Load hands Build to
 * Engine.LoadScene and runs one frame before returning the scene. Build makes the prefabs, then
 * the world objects, then the UI tree, then the controllers, and last fills in their inspector
 * fields, all on the same shared objects. Click hands a button's handler to Engine.Frame, and Show
 * reads the live objects back as text lines.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The game's scene, as Unity would load it: the objects, components and inspector values that the
/// scripts expect, the prefabs, and each button wired to its handler as the scene's OnClick would.
/// Art is blank: a sprite is a sized box.
/// </summary>
public class Scene
{
    /// <summary>
    /// Set in Build; Click and Show read Skins, Game and Camera, and the button lambdas read Game,
    /// Menu, Ads, Native and Skins at the moment of the tap.
    /// </summary>
    public GameController Game;
    public MenuController Menu;
    public AdsController Ads;
    public NativeStuffController Native;
    public SkinsManager Skins;
    public Spawner Spawner;
    public Camera Camera;

    /// <summary>
    /// The tag is set before parenting; with no parent the object stays at the root of the scene.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, string tag = null)
    {
        var g = new GameObject(name);
        if (tag != null) g.tag = tag;
        if (parent != null) g.transform.parent = parent;
        return g;
    }

    /// <summary>
    /// Position is set as anchoredPosition on the new RectTransform, so x and y default to 0
    /// relative to the parent.
    /// </summary>
    static RectTransform Ui(string name, Transform parent, float x = 0, float y = 0)
    {
        var r = Obj(name, parent).AddComponent<RectTransform>();
        r.anchoredPosition = new Vector2(x, y);
        return r;
    }

    static Text Label(string name, Transform parent, string text, bool colored = false)
    {
        var t = Ui(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        if (colored) t.gameObject.AddComponent<ColoredUI>();
        return t;
    }

    /// <summary>
    /// The handler is stored directly as onClick; each button also gets an Image, and colored
    /// defaults to true here, unlike Label.
    /// </summary>
    static GameObject Btn(string name, Transform parent, Action onClick, bool colored = true)
    {
        var g = Ui(name, parent).gameObject;
        g.AddComponent<Image>();
        g.AddComponent<Button>().onClick = onClick;
        if (colored) g.AddComponent<ColoredUI>();
        return g;
    }

    /// <summary>
    /// Used with both SpriteRenderer and plain Renderer; in every call below the same width and
    /// height also go to Collider where the object has one.
    /// </summary>
    static T Box<T>(GameObject g, float w, float h) where T : Renderer, new()
    {
        var r = g.AddComponent<T>();
        r.size = new Vector2(w, h);
        return r;
    }

    static Collider2D Collider(GameObject g, float w, float h)
    {
        var c = g.AddComponent<Collider2D>();
        c.size = new Vector2(w, h);
        return c;
    }

    /// <summary>
    /// The clip is only assigned; of all the sources made in Build, only the camera's music is
    /// started.
    /// </summary>
    static AudioSource Audio(GameObject g, string clip)
    {
        var a = g.AddComponent<AudioSource>();
        a.clip = new AudioClip(clip);
        return a;
    }

    /// <summary>
    /// Defaults of 10 per second and 0.5 lifetime; Smash, Shatters and the reward burst pass higher
    /// rates.
    /// </summary>
    static ParticleSystem Particles(string name, Transform parent, float rate = 10, float lifetime = 0.5f)
    {
        var p = Obj(name, parent).AddComponent<ParticleSystem>();
        p.emissionRate = rate;
        p.startLifetime = lifetime;
        return p;
    }

    /// <summary>
    /// A 3 by 1 box with a matching collider, turned into a prefab; Engine.Prefab's result is what
    /// the spawner gets. Show finds spines by the LeftSpine and RightSpine tags, so the symmetric
    /// spines are listed with the left ones.
    /// </summary>
    static GameObject Spine(string name, string tag)
    {
        var g = Obj(name, null, tag);
        Box<SpriteRenderer>(g, 3, 1);
        Collider(g, 3, 1);
        return Engine.Prefab(g);
    }

    /// <summary>
    /// Each skin prefab is a full player: Player with speed 3 and turbo 6, physics, collider,
    /// audio, three particle children and a scrolling background child. Its material is named after
    /// the skin, which is how SkinName recovers "Robot" from an instance; in the array below only
    /// Robot has the animated trail.
    /// </summary>
    static GameObject Skin(string name, string animation, bool animatedTrail)
    {
        var g = Obj(name);
        var p = g.AddComponent<Player>();
        p.speed = 3;
        p.turboSpeed = 6;
        p.hasAnimatedTrail = animatedTrail;
        g.AddComponent<Rigidbody2D>();
        Collider(g, 1, 1);
        g.AddComponent<SkeletonAnimation>().AnimationName = animation;
        Box<Renderer>(g, 1, 1).sharedMaterial = new Material(name);
        Audio(g, "flight");
        p.trail = Particles("Trail", g.transform);
        p.trail2 = Particles("Trail2", g.transform);
        p.shatters = Particles("Shatters", g.transform, 50);
        p.flightSnapshot = new AudioMixerSnapshot("Flight");
        p.silentSnapshot = new AudioMixerSnapshot("Silent");
        p.flightTurboSound = new[] { new AudioClip("turbo1"), new AudioClip("turbo2") };
        p.deathSound = new AudioClip("death");
        var bg = Obj("ScrollingBG", g.transform);
        // z of 4 puts the scrolling background further from the camera (z -10) than the player at
        // z 0.
        bg.transform.localPosition = new Vector3(0, 0, 4);
        Box<Renderer>(bg, 12, 24);
        bg.AddComponent<ScrollingBG>().player = p;
        return Engine.Prefab(g);
    }

    /// <summary>
    /// Build runs inside Engine.LoadScene, and one frame is stepped before the scene is returned,
    /// so the driver's first command comes after that frame.
    /// </summary>
    public static Scene Load()
    {
        var s = new Scene();
        Engine.LoadScene(() => s.Build());
        Engine.Frame();
        return s;
    }

    void Build()
    {
        Obj("SwipeManager").AddComponent<SwipeManager>();

        // Prefabs
        var skins = new[] { Skin("Hero", "Fly", false), Skin("Ninja", "Fly", false), Skin("Robot", "Hover", true), Skin("Ghost", "Float", false) };
        // Tagged Gem, which is the tag Show lists as coins.
        var coin = Obj("Coin", null, "Gem");
        coin.AddComponent<SkeletonAnimation>().AnimationName = "Idle";
        Box<Renderer>(coin, 0.8f, 0.8f);
        Collider(coin, 0.8f, 0.8f);
        Audio(coin, "coin");
        Engine.Prefab(coin);
        // Collider only, no renderer, so it is invisible and Show can never mark a checkpoint as
        // smashed.
        var checkPoint = Obj("CheckPoint", null, "CheckPoints");
        Collider(checkPoint, 12, 0.2f);
        Engine.Prefab(checkPoint);
        // Show marks a Barrier-tagged object smashed once its renderer is disabled; the Smash
        // particles are a child of the barrier.
        var barrier = Obj("Barrier", null, "Barrier");
        Box<SpriteRenderer>(barrier, 12, 0.5f);
        Collider(barrier, 12, 0.5f);
        Particles("Smash", barrier.transform, 40);
        Audio(barrier, "smash");
        Engine.Prefab(barrier);
        // Shares the Barrier tag, so Show lists moving and fixed barriers together; it is a third
        // as wide, 4 against 12.
        var moving = Obj("BarrierMoving", null, "Barrier");
        Box<SpriteRenderer>(moving, 4, 0.5f);
        Collider(moving, 4, 0.5f);
        moving.AddComponent<Rigidbody2D>();
        moving.AddComponent<MovingBarrier>().speed = 2;
        Particles("Smash", moving.transform, 40);
        Audio(moving, "smash");
        Engine.Prefab(moving);
        var background = Obj("Background", null, "Background");
        // A 1 by 1 box scaled by 12 by 10 covers a 12 by 10 area.
        background.transform.localScale = new Vector3(12, 10, 1);
        Box<SpriteRenderer>(background, 1, 1);
        Collider(background, 1, 1);
        Engine.Prefab(background);

        // World
        var wallMaterial = new Material("Walls");
        // Both walls share wallMaterial, the same object Game receives as WallMaterial and Show
        // prints the color of.
        GameObject Wall(string name, float x)
        {
            var w = Obj(name);
            w.transform.position = new Vector3(x, 13, 1);
            Box<SpriteRenderer>(w, 2.6f, 40).sharedMaterial = wallMaterial;
            var f = w.AddComponent<Follower>();
            f.offset = new Vector2(0, -3.67f);
            return w;
        }
        var leftWall = Wall("LeftWall", -8.63f);
        // Only the left wall carries the slam audio source.
        Audio(leftWall, "slam");
        var rightWall = Wall("RightWall", 8.63f);

        var camObj = Obj("Main Camera");
        // With orthographicSize 10 the view at start spans y 3.67 to 23.67, the band Show uses as
        // on screen.
        camObj.transform.position = new Vector3(0, 13.67f, -10);
        Camera = camObj.AddComponent<Camera>();
        Camera.orthographicSize = 10;
        camObj.AddComponent<Follower>().offset = new Vector2(0, -3);
        var shake = camObj.AddComponent<CameraShake>();
        shake.Duration = 0.5f;
        Audio(camObj, "music").Play();

        // y 20 is inside that starting view; Game also keeps this position as playerPosition.
        var playerPosition = new Vector3(0, 20, 0);
        var player = UnityEngine.Object.Instantiate(skins[0], playerPosition, Quaternion.identity);
        // Renamed so it can be found and shown as Player.
        player.name = "Player";

        // The spawner starts at y 3, the bottom edge of the starting view.
        var spawnerObj = Obj("Spawner");
        spawnerObj.transform.position = new Vector3(0, 3, 0);
        spawnerObj.AddComponent<Follower>().offset = new Vector2(0, -16);
        Spawner = spawnerObj.AddComponent<Spawner>();
        Spawner.SymSpines = new[] { Spine("Spine", "LeftSpine"), Spine("SpineRound", "LeftSpine") };
        Spawner.LeftSpines = new[] { Spine("Spine-L", "LeftSpine") };
        Spawner.RightSpines = new[] { Spine("Spine-R", "RightSpine") };
        Spawner.CoinSpawnProbability = 0.5f;
        Spawner.LeftWall = leftWall;
        Spawner.RightWall = rightWall;
        Spawner.Coin = coin;
        Spawner.CheckPoint = checkPoint;
        Spawner.Barrier = barrier;
        Spawner.MovingBarrier = moving;
        Spawner.Background = background;

        // A 40 by 1 collider at y 24, just above the top of the starting view at 23.67, with a
        // reference to the spawner.
        var destroyer = Obj("Destroyer");
        destroyer.transform.position = new Vector3(-6, 24, 0);
        Collider(destroyer, 40, 1);
        destroyer.AddComponent<Rigidbody2D>();
        destroyer.AddComponent<Follower>().offset = new Vector2(0, 19);
        destroyer.AddComponent<Destroyer>().spawner = Spawner;

        // Three backgrounds stacked 10 apart, at y 15.18, 5.18 and -4.82, each 10 high after
        // scaling, so they meet edge to edge; z 3 keeps them behind the player.
        string[] bgNames = { "Background", "Background (1)", "Background (2)" };
        for (int i = 0; i < 3; i++)
        {
            var bg = Obj(bgNames[i], null, "Background");
            bg.transform.position = new Vector3(0, 15.18f - 10 * i, 3);
            bg.transform.localScale = new Vector3(12, 10, 1);
            Box<SpriteRenderer>(bg, 1, 1);
            Collider(bg, 1, 1);
        }

        // UI
        var canvas = Ui("Canvas", null);
        var wrapper = Ui("wrapper_menu", canvas);
        var uiMain = Ui("ui_main", wrapper);
        var mainPanel = Ui("MainPanel", uiMain);
        // The two titles sit on MainPanel together at y -183 and -211, one per menu state.
        var titleMain = Ui("titleMain", mainPanel, 0, -183);
        titleMain.gameObject.AddComponent<Text>().text = "MAIN MENU";
        var titleGameover = Ui("titleGameover", mainPanel, 0, -211);
        titleGameover.gameObject.AddComponent<Text>().text = "GAME OVER";
        var labelScore = Label("labelScore", mainPanel, "0", true);
        var labelHighScore = Label("labelHighScore", mainPanel, "0", true);
        var labelCoins = Label("labelCoinsCount", mainPanel, "0", true);

        var buttonsMain = Ui("panelButtonsMain", mainPanel);
        // Menu is still null here; the lambda reads the field when tapped, so it works once the
        // controllers are assigned below. The same holds for every button in Build.
        Btn("btn_start", buttonsMain, () => Menu.OnStartGame());
        var btnSkins = Btn("btn_skins", buttonsMain, () => Menu.ShowSkinsMenu());
        Btn("btn_settings", buttonsMain, () => Menu.OnShowSettings());
        Btn("btn_tutorial", buttonsMain, () => Menu.OnTutorialShow());
        Btn("btn_leaderboard", buttonsMain, () => Native.OnGamecenterClick());
        Btn("btn_rate", buttonsMain, () => Native.OnRateClick());
        Btn("btn_facebook", buttonsMain, () => Native.OnFacebookClick());
        Btn("btn_share", buttonsMain, () => Native.OnShareClick());
        Btn("btn_noads", buttonsMain, () => Native.OnBuyNoadsClick());
        Btn("btn_tuning", buttonsMain, () => Game.showSettings());

        // Start and restart call the same Menu.OnStartGame, as do the skins panel's play button
        // and the in-game restart button.
        var buttonsGameover = Ui("panelButtonsGameover", mainPanel, 0, -262);
        Btn("btn_restart", buttonsGameover, () => Menu.OnStartGame());
        Btn("btn_home", buttonsGameover, () => Menu.ReturnToMainFromGameoverMenu());
        Btn("btn_share_score", buttonsGameover, () => Native.OnShareClick());
        Btn("btn_leaderboard_gameover", buttonsGameover, () => Native.OnGamecenterClick());
        // Placed on MainPanel itself, outside both button panels; Menu receives it as
        // btnRevardedVideo.
        var btnRewarded = Btn("btn_rewarded_video", mainPanel, () => Ads.OnShowRewardedVideo());

        // SkinsPanel starts at y 800 under ui_main, and Show lists the carousel only while its
        // object is active in the hierarchy.
        var skinsPanel = Ui("SkinsPanel", uiMain, 0, 800);
        var carousel = Ui("carousel", skinsPanel);
        Skins = carousel.gameObject.AddComponent<SkinsManager>();
        var btnUnlock = Btn("btn_unlock", skinsPanel, () => Skins.OnUnlock());
        var progress = Label("progressLabel", skinsPanel, "", true);
        Btn("btn_skins_back", skinsPanel, () => Menu.BackToMainMenuFromSkins());
        Btn("btn_skins_play", skinsPanel, () => Menu.OnStartGame());
        Btn("btn_dev_reset", skinsPanel, () => Skins.OnDevReset());
        Btn("btn_dev_unlock_all", skinsPanel, () => Skins.OnDevUnlockAll());
        var effect = Obj("unlockEffect", skinsPanel.transform);
        effect.AddComponent<SkeletonAnimation>().AnimationName = "Effect";
        // Made inactive before SkinsManager is given it as unlockEffect.
        effect.SetActive(false);

        var tutorial = Ui("wrapperTutorial", uiMain);
        Label("labelTutorial", tutorial, "Hold to fall faster and smash barriers. Slip between the spines before the walls slam.");
        Btn("btn_tutorial_close", tutorial, () => Menu.OnTutorialClose());

        var reward = Ui("panelReward", uiMain);
        reward.gameObject.AddComponent<Image>();
        reward.gameObject.AddComponent<ColoredUI>();
        Label("labelReward", reward, "+25");
        var rewardParticles = Particles("rewardParticles", reward, 60);

        var ingame = Ui("ui_ingame", canvas);
        var labelIngameScore = Label("ui_labelScore", ingame, "0");
        // Passing false leaves this button without ColoredUI, as with the four tuning buttons.
        var btnPause = Btn("btn_pause", ingame, () => Menu.OnPause(), false);
        var btnRestart = Btn("btn_restart_round", ingame, () => Menu.OnStartGame());

        var pause = Ui("PausePanel", canvas);
        // The pause walls sit at -450 and 450 and the title and buttons at -520 and 520; the
        // settings panel below uses -225, 225, -340 and 340.
        var pauseLeft = Ui("PauseLeftWall", pause, -450);
        pauseLeft.gameObject.AddComponent<Image>();
        var pauseRight = Ui("PauseRightWall", pause, 450);
        pauseRight.gameObject.AddComponent<Image>();
        var pauseTitle = Ui("PausePanelTitle", pause, -520, -90);
        pauseTitle.gameObject.AddComponent<Text>().text = "PAUSE";
        var pauseButtons = Ui("PausePanelButtons", pause, 520);
        Btn("btn_resume", pauseButtons, () => Menu.OnResume());
        Btn("btn_pause_home", pauseButtons, () => Menu.ShowMainMenu());

        var settings = Ui("SettingsPanel", canvas);
        var settingsLeft = Ui("SettingsLeftWall", settings, -225);
        settingsLeft.gameObject.AddComponent<Image>();
        var settingsRight = Ui("SettingsRightWall", settings, 225);
        settingsRight.gameObject.AddComponent<Image>();
        var settingsTitle = Ui("SettingsPanelTitle", settings, -340, -120);
        settingsTitle.gameObject.AddComponent<Text>().text = "SETTINGS";
        var settingsButtons = Ui("SettingsPanelButtons", settings, 340, -5);
        Btn("btn_sound", settingsButtons, () => Menu.OnSettingsSound());
        Btn("btn_music", settingsButtons, () => Menu.OnSettingsMusic());
        Btn("btn_settings_close", settingsButtons, () => Menu.OnCloseSettings());
        Btn("btn_heyzap_test", settingsButtons, () => Menu.OnNoads());
        Btn("btn_restore", settingsButtons, () => Native.OnRestorePurchasesClick());

        var tuning = Ui("TuningPanel", canvas);
        // Each field is named "ed_" plus its key, so the driver's "type ed_speed 4" finds it by
        // that name.
        foreach (var field in new[] { "speed", "turbo", "spine_prob", "barrier_prob", "coin_prob", "start_distance",
            "spines_in_row", "slide_speed", "slide_delay", "diff_inc_delay", "diff_dec_dist", "diff_dec_dist_min",
            "diff_dec_slide_delay", "diff_dec_slide_delay_min", "moving_barrier_prob", "moving_barrier_speed" })
            Ui("ed_" + field, tuning).gameObject.AddComponent<InputField>();
        Btn("btn_tuning_apply", tuning, () => Game.applySettings(), false);
        Btn("btn_tuning_save", tuning, () => Game.saveSettings(), false);
        Btn("btn_tuning_load", tuning, () => Game.loadSettings(), false);
        Btn("btn_tuning_close", tuning, () => Game.closeSettingsPanel(), false);

        // Controllers, after the UI: the carousel starts before the menu hides its panel.
        Game = Obj("GameController").AddComponent<GameController>();
        Menu = Obj("MenuController").AddComponent<MenuController>();
        // The click sound source goes on the MenuController's own object.
        Audio(Menu.gameObject, "click");
        Ads = Obj("AdsController").AddComponent<AdsController>();
        Native = Obj("NativeStuffController").AddComponent<NativeStuffController>();

        // Inspector values
        Game.menuController = Menu;
        Game.adsController = Ads;
        Game.nativeController = Native;
        Game.WallMaterial = wallMaterial;
        Game.LeftWall = leftWall;
        Game.RightWall = rightWall;
        // Game.Player is the placed instance's Player, while PlayerPrefab below is the Hero prefab
        // itself.
        Game.Player = player.GetComponent<Player>();
        Game.Spawner = Spawner;
        Game.ui_labelScore = labelIngameScore;
        Game.WallsSlideDelay = 3;
        Game.WallsSlideSpeed = 0.5f;
        Game.moveLength = 3;
        Game.preSlideMoveLength = 0.5f;
        Game.WallsCollapsedTime = 0.5f;
        // Game's settings panel is the tuning panel; the sound and music panel goes to
        // Menu.SettingsPanel instead.
        Game.ui_settingPanel = tuning.gameObject;
        Game.ui_restartButton = btnRestart;
        // Game gets the pause button's Button component, Menu the same button's GameObject as
        // BtnPause.
        Game.ui_pauseButton = btnPause.GetComponent<Button>();
        Game.DifficultyIncDelay = 10;
        Game.DecSlideDelay = 0.25f;
        Game.DecSpinesDistance = 0.25f;
        Game.MinSlideDelay = 2;
        Game.MinSpinesDistance = 4;
        Game.mainCamera = Camera;
        Game.wallIdlePosX = 7.2f;
        Game.skinsManager = Skins;
        Game.PlayerPrefab = skins[0];
        Game.playerPosition = playerPosition;
        Game.CollapseSounds = new[] { new AudioClip("slam1"), new AudioClip("slam2") };

        Menu.gameController = Game;
        Menu.adsController = Ads;
        Menu.ui_ingame = ingame.gameObject;
        Menu.ui_main = uiMain.gameObject;
        Menu.wrapperTutorial = tutorial.gameObject;
        Menu.panelButtonsMain = buttonsMain.gameObject;
        Menu.panelButtonsGameover = buttonsGameover.gameObject;
        Menu.panelReward = reward.gameObject;
        Menu.titleMain = titleMain;
        Menu.titleGameover = titleGameover;
        Menu.PausePanel = pause.gameObject;
        Menu.PausePanelButtons = pauseButtons;
        Menu.PausePanelTitle = pauseTitle;
        Menu.PauseLeftWall = pauseLeft;
        Menu.PauseRightWall = pauseRight;
        Menu.BtnPause = btnPause;
        Menu.SettingsPanel = settings.gameObject;
        Menu.SettingsPanelButtons = settingsButtons;
        Menu.SettingsPanelTitle = settingsTitle;
        Menu.SettingsLeftWall = settingsLeft;
        Menu.SettingsRightWall = settingsRight;
        Menu.wrapper_menu = wrapper;
        Menu.spriteSoundOn = new Sprite("sound_on");
        Menu.spriteSoundOff = new Sprite("sound_off");
        Menu.spriteMusicOn = new Sprite("music_on");
        Menu.spriteMusicOff = new Sprite("music_off");
        Menu.MainPanel = mainPanel;
        Menu.SkinsPanel = skinsPanel;
        Menu.skinsCarousel = Skins;
        Menu.labelScore = labelScore;
        Menu.labelHighScore = labelHighScore;
        Menu.labelCoinsCount = labelCoins;
        // Menu and Ads are both given 2 games and a reward of 25 coins.
        Menu.GameToRevardedVideoCount = 2;
        Menu.btnRevardedVideo = btnRewarded;
        Menu.btnSkins = btnSkins;
        Menu.CoinsRevard = 25;
        Menu.maxSkinButtonRotateAngle = 10;
        Menu.skinsButtonRotationSpeed = 60;
        Menu.reward = rewardParticles;

        Ads.Hayzap_key = "publisher-id";
        Ads.isAdsOn = true;
        Ads.enabledTapdaq = true;
        Ads.GamesToRewardedVideo = 2;
        Ads.GameoversToAds = 3;
        Ads.CoinsReward = 25;
        Ads.menuController = Menu;
        Ads.gameController = Game;

        Native.LeaderboardIDAndroid = "leaderboard_best";
        Native.PurcahseNoadsIDAndroid = "noads";
        Native.AndroidBase64Key = "";
        Native.menuController = Menu;
        Native.adsController = Ads;
        Native.StoreURL = "https://play.google.com/store/apps/details?id=com.example.game";

        // The same prefab array the scene was built from, so the carousel shows Hero, Ninja, Robot
        // and Ghost in that order.
        Skins.skinsPrefabs = skins;
        Skins.distance = 3;
        Skins.slideSpeed = 10;
        Skins.unlockCost = 50;
        Skins.mc = Menu;
        Skins.btnUnlock = btnUnlock;
        Skins.progressLabel = progress;
        Skins.unlockEffect = effect.GetComponent<SkeletonAnimation>();
        Skins.defaultScale = Vector3.one;
        Skins.selectedScale = Vector3.one * 1.5f;
    }

    /// <summary>Taps the button if it is on screen, in the next frame; false when it is not.</summary>
    public bool Click(string name)
    {
        // A name with no object, or an object without a Button, gives false.
        var button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null) return false;
        // Handing onClick to Engine.Frame runs the tap inside that frame step, which is why the
        // driver's click command steps no further frame.
        Engine.Frame(button.onClick);
        return true;
    }

    /// <summary>
    /// Each active text and input field, each active button (with its sprite), the skins carousel
    /// while on screen, the player, and the world in the camera's view.
    /// </summary>
    public string Show()
    {
        var sb = new StringBuilder();
        // One "name: text" line per object found, labels first and then input fields.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>()) sb.AppendLine(t.name + ": " + t.text);
        foreach (var f in UnityEngine.Object.FindObjectsOfType<InputField>()) sb.AppendLine(f.name + ": " + f.text);
        // A button whose image has a sprite gets its sprite name in brackets, e.g.
        // btn_sound(sound_on) when it shows the sprite named sound_on.
        sb.AppendLine("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Button>()
            .Select(b => b.image?.sprite is { } sprite ? b.name + "(" + sprite.name + ")" : b.name)));
        // Lists each Player under the carousel in child order; the one at SelectedIndex is
        // bracketed and a positive _TextureFade adds (greyed), e.g. "[Hero] Ninja(greyed)".
        if (Skins.gameObject.activeInHierarchy)
            sb.AppendLine("skins: " + string.Join(" ", Skins.GetComponentsInChildren<Player>().Select((s, i) =>
                (i == Skins.SelectedIndex ? "[" + SkinName(s) + "]" : SkinName(s))
                + (s.GetComponent<Renderer>().material.GetFloat("_TextureFade") > 0 ? "(greyed)" : ""))));
        var p = Game.Player;
        // Unity's bool conversion of an object is false once it is destroyed, so a destroyed
        // player prints "player: none".
        sb.AppendLine(p ? "player: " + SkinName(p) + " " + p.transform.position + (p.isAlive ? " alive" : " dead") : "player: none");

        // Wall x positions to two decimals, e.g. "-8.63 8.63", then the shared wall material's
        // color.
        sb.AppendLine("walls: " + Game.LeftWall.transform.position.x.ToString("0.00") + " " + Game.RightWall.transform.position.x.ToString("0.00")
            + " " + Game.LeftWall.GetComponent<Renderer>().sharedMaterial.color);
        var view = Camera.transform.position.y;
        foreach (var (kind, tags) in new[] { ("spines", new[] { "LeftSpine", "RightSpine" }), ("checkpoints", new[] { "CheckPoints" }),
            ("coins", new[] { "Gem" }), ("barriers", new[] { "Barrier" }) })
            sb.AppendLine(kind + ": " + string.Join(" ", tags.SelectMany(GameObject.FindGameObjectsWithTag)
                .Where(g => Math.Abs(g.transform.position.y - view) <= Camera.orthographicSize)
                .Select(g => (Vector2)g.transform.position + (g.GetComponent<Renderer>() is { enabled: false } ? " smashed" : ""))));
        return sb.ToString();
    }

    /// <summary>A skin's name: its material is named after its prefab.</summary>
    static string SkinName(Player p) => p.GetComponent<Renderer>().sharedMaterial.name;
}
