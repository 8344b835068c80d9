/*
 * Drives the menus by clicking buttons through Scene.Click, pressing Escape with Engine.KeyUp and
 * swiping with Engine.SetPointer, then waiting with Engine.Frames for panels to slide. Shown finds
 * objects by name to tell which buttons are on screen. Carousel seeds the coins, the unlocked skin
 * list and the current skin in PlayerPrefs before a launch that keeps them, so each skin test
 * starts from known values. Settings, skins and tuning values are checked for surviving a relaunch
 * with freshInstall: false.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// GameObject.Find only finds active objects, so a button that is switched off counts as not
    /// shown.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    [Fact]
    public void GameOverMenuGoesHomeOrStartsAgainAndOffersTheVideoWhenDue()
    {
        var s = Play.Round(seed: 2);
        Play.UntilGameOver(s);
        // A game-over menu that has slid fully in sits at anchored position zero.
        Assert.Equal(Vector2.zero.ToString(), s.Menu.wrapper_menu.anchoredPosition.ToString());
        Assert.Equal(PlayerPrefs.GetInt("highScore").ToString(), s.Menu.labelHighScore.text);
        // The first game over does not offer the rewarded video; the second one in the same
        // session does.
        Assert.False(Shown("btn_rewarded_video"));

        s.Click("btn_home");
        Engine.Frames(30);
        Assert.True(Shown("btn_start") && Shown("titleMain"));
        Assert.False(Shown("btn_home") || Shown("titleGameover"));

        s.Click("btn_start");
        Play.UntilGameOver(s);
        Assert.True(Shown("btn_rewarded_video"));
        s.Click("btn_restart");
        Assert.True(s.Game.Player.isAlive);
        Engine.Frames(40);
        Assert.True(Shown("btn_pause") && !Shown("btn_restart"));
    }

    [Fact]
    public void RestartWhileTheGameOverMenuSlidesInHidesItAndTheNextDeathBringsItBack()
    {
        var s = Play.Round(seed: 2);
        Assert.True(Play.Until(() => Shown("btn_restart")));
        // The restart is clicked 5 frames after the button appears, while the game-over menu is
        // still sliding in.
        Engine.Frames(5);
        s.Click("btn_restart");
        Engine.Frames(40);
        Assert.True(Shown("btn_pause") && Shown("ui_labelScore") && !Shown("titleGameover"));
        Play.UntilGameOver(s);
        Assert.Equal(Vector2.zero.ToString(), s.Menu.wrapper_menu.anchoredPosition.ToString());

        // Dying one frame after a restart must still bring back the game-over menu and hide the
        // pause button.
        s.Click("btn_restart");
        Engine.Frame();
        s.Game.Player.Die();
        Play.UntilGameOver(s);
        Assert.True(Shown("titleGameover") && !Shown("btn_pause"));
    }

    [Fact]
    public void PauseStopsTheGameAndResumeOrBackGoesOnOnlyOnceTheWallsAreOut()
    {
        var s = Play.Round(Play.Empty);
        var p = s.Game.Player;
        Engine.Frames(50);
        s.Click("btn_pause");
        // Pausing sets timeScale to 0, and after 30 frames the player must not have moved while
        // the pause walls reach x 0.
        Assert.Equal(0, Time.timeScale);
        Engine.Frames(30);
        float y = p.transform.position.y;
        Assert.Equal(0, s.Menu.PauseLeftWall.anchoredPosition.x);
        Assert.Equal(y, p.transform.position.y);

        s.Click("btn_resume");
        // After resume, time stays stopped for at least 20 frames and runs again by 30, once the
        // walls are out.
        Engine.Frames(20);
        Assert.Equal(0, Time.timeScale);
        Engine.Frames(10);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("btn_pause") && !s.Menu.PausePanel.activeSelf);

        s.Click("btn_pause");
        Engine.Frames(30);
        // Escape acts as resume, and the player has fallen further by the end.
        Engine.KeyUp(KeyCode.Escape);
        Engine.Frames(30);
        Assert.Equal(1, Time.timeScale);
        Assert.True(p.transform.position.y < y);

        s.Click("btn_pause");
        Engine.Frames(30);
        // Home from pause kills the player and brings the main menu back within 40 frames.
        s.Click("btn_pause_home");
        Assert.False(p.isAlive);
        Engine.Frames(40);
        Assert.True(Shown("btn_start") && !Shown("btn_home"));
    }

    [Fact]
    public void SettingsToggleSoundAndMusicAndTheNextLaunchRestoresThem()
    {
        var s = Play.Launch();
        s.Click("btn_settings");
        Engine.Frames(30);
        Assert.True(Shown("btn_sound"));
        s.Click("btn_sound");
        s.Click("btn_music");
        // These five objects' audio sources must all be muted by the sound button, while the music
        // button stops the camera's source.
        var sources = new[] { s.Spawner.Coin, s.Spawner.Barrier, s.Game.PlayerPrefab, s.Game.LeftWall, s.Menu.gameObject }
            .Select(g => g.GetComponent<AudioSource>()).ToList();
        Assert.All(sources, a => Assert.True(a.mute));
        Assert.False(s.Camera.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("sound_off", GameObject.Find("btn_sound").GetComponent<Button>().image.sprite.name);
        s.Click("btn_settings");
        Engine.Frames(40);
        Assert.False(s.Menu.SettingsPanel.activeSelf);

        // The relaunch keeps PlayerPrefs, so both settings must come back: sound muted and music
        // off.
        s = Play.Launch(freshInstall: false);
        Assert.True(s.Spawner.Coin.GetComponent<AudioSource>().mute);
        Assert.False(s.Camera.GetComponent<AudioSource>().isPlaying);
        s.Click("btn_settings");
        Engine.Frames(30);
        Assert.Equal("music_off", GameObject.Find("btn_music").GetComponent<Button>().image.sprite.name);
        s.Click("btn_music");
        Assert.True(s.Camera.GetComponent<AudioSource>().isPlaying);
        // Escape closes the settings panel just as the settings button does.
        Engine.KeyUp(KeyCode.Escape);
        Engine.Frames(40);
        Assert.False(s.Menu.SettingsPanel.activeSelf);
    }

    [Fact]
    public void TheTutorialOpensAndClosesAndAStartClosesIt()
    {
        var s = Play.Launch();
        Assert.True(Shown("btn_tutorial_close"));
        s.Click("btn_tutorial_close");
        Assert.False(Shown("btn_tutorial_close"));
        s.Click("btn_tutorial");
        Assert.True(Shown("btn_tutorial_close"));
        s.Click("btn_start");
        Assert.False(s.Menu.wrapperTutorial.activeSelf);
    }

    /// <summary>
    /// Presses at (360, 640) and moves in 20 equal steps of dx / 20, one per frame, then releases.
    /// For dx = -720 each step is -36, ending at x = 0.
    /// </summary>
    static void Drag(float dx)
    {
        Engine.SetPointer(true, 360, 640);
        Engine.Frame();
        for (int i = 1; i <= 20; i++)
        {
            Engine.SetPointer(true, 360 + dx * i / 20, 640);
            Engine.Frame();
        }
        Engine.SetPointer(false);
        Engine.Frame();
    }

    static Scene Carousel(int coins, string unlocked = "0", int skin = 0)
    {
        // Prefs are wiped first, so only these three keys shape the launch.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt(GameController.PREFS_COINS_COUNT, coins);
        PlayerPrefs.SetString(SkinsManager.PREFS_UNLOCKED_SKINS_KEY, unlocked);
        PlayerPrefs.SetInt(SkinsManager.PREFS_CURRENT_SKIN_KEY, skin);
        var s = Play.Launch(freshInstall: false);
        s.Click("btn_skins");
        // 60 frames give the carousel time to slide in.
        Engine.Frames(60);
        return s;
    }

    [Fact]
    public void TheCarouselOpensOnTheSavedSkinBrowsesBySwipeAndSnaps()
    {
        var s = Carousel(10, "0;1;", 1);
        var rect = s.Skins.GetComponent<RectTransform>();
        Assert.Equal(1, s.Skins.SelectedIndex);
        // Each skin is 192 wide in the carousel, so index 1 sits at -192 and index 2 at -384.
        Assert.Equal(-192, rect.anchoredPosition.x, 1);
        Assert.False(Shown("btn_start"));
        // The label shows coins against 50, the cost of an unlock; with 10 coins the unlock button
        // is hidden.
        Assert.Equal("10 / 50", s.Skins.progressLabel.text);
        Assert.False(Shown("btn_unlock"));

        Drag(-720);
        Engine.Frames(60);
        Assert.Equal(2, s.Skins.SelectedIndex);
        Assert.Equal(-384, rect.anchoredPosition.x, 1);
        var locked = s.Skins.transform.GetComponentsInChildren<Player>()[2].GetComponent<Renderer>().material;
        Assert.Equal(ColorSchema.currentSchema.walls.ToString(), ((Color32)locked.color).ToString());
        // A locked skin is drawn in the theme's wall colour with _TextureFade at 1.
        Assert.Equal(1, locked.GetFloat("_TextureFade"));

        // Play while a locked skin is selected starts with the saved skin 1 and leaves the saved
        // choice at 1.
        s.Click("btn_skins_play");
        Assert.Same(s.Skins.skinsPrefabs[1], s.Game.PlayerPrefab);
        Assert.Equal(1, PlayerPrefs.GetInt(SkinsManager.PREFS_CURRENT_SKIN_KEY));
    }

    [Fact]
    public void UnlockingSlidesToARandomLockedSkinTakesTheCoinsAndStartsWithIt()
    {
        var s = Carousel(70);
        Assert.True(Shown("btn_unlock"));
        s.Click("btn_unlock");
        // Up to 1000 frames are allowed for the carousel to settle on a random locked skin and
        // save it as unlocked.
        Assert.True(Play.Until(() => PlayerPrefs.GetString(SkinsManager.PREFS_UNLOCKED_SKINS_KEY) != "0", 1000));
        int won = s.Skins.SelectedIndex;
        Assert.NotEqual(0, won);
        Assert.Equal("0;" + won + ";", PlayerPrefs.GetString(SkinsManager.PREFS_UNLOCKED_SKINS_KEY));
        // The unlock costs 50 of the 70 coins, leaving 20.
        Assert.Equal(20, PlayerPrefs.GetInt(GameController.PREFS_COINS_COUNT));
        Assert.Equal("20 / 50", s.Skins.progressLabel.text);
        Engine.Frames(60);

        s.Click("btn_skins_play");
        Assert.Same(s.Skins.skinsPrefabs[won], s.Game.PlayerPrefab);
        Assert.Equal(won, PlayerPrefs.GetInt(SkinsManager.PREFS_CURRENT_SKIN_KEY));
    }

    [Fact]
    public void BackClosesTheCarouselAndTheDevButtonsResetOrUnlockAll()
    {
        var s = Carousel(70);
        Engine.KeyUp(KeyCode.Escape);
        Engine.Frames(60);
        Assert.False(s.Menu.SkinsPanel.gameObject.activeSelf);
        Assert.True(Shown("btn_start"));
        // The start button must come back at its normal scale after the carousel closes.
        Assert.Equal(Vector3.one.ToString(), GameObject.Find("btn_start").transform.localScale.ToString());

        s.Click("btn_skins");
        Engine.Frames(60);
        s.Click("btn_dev_unlock_all");
        // Unlock-all lists four skins and closes the carousel.
        Assert.Equal("0;1;2;3;", PlayerPrefs.GetString(SkinsManager.PREFS_UNLOCKED_SKINS_KEY));
        Engine.Frames(60);
        Assert.True(Shown("btn_start"));

        s.Click("btn_skins");
        Engine.Frames(60);
        // With every skin unlocked, neither the unlock button nor the progress label is shown.
        Assert.False(Shown("btn_unlock") || Shown("progressLabel"));
        // Reset returns the list to skin 0 and the coins to 0, and closes the carousel.
        s.Click("btn_dev_reset");
        Assert.Equal("0", PlayerPrefs.GetString(SkinsManager.PREFS_UNLOCKED_SKINS_KEY));
        Assert.Equal("0", s.Menu.labelCoinsCount.text);
        Engine.Frames(60);
        Assert.False(s.Menu.SkinsPanel.gameObject.activeSelf);
    }

    [Fact]
    public void AButtonSwitchedOnAfterAThemeChangeTakesTheNewColour()
    {
        var s = Play.Launch();
        s.Click("btn_skins");
        Engine.Frames(60);
        Assert.False(Shown("btn_start"));
        // Picks any theme whose UI colour differs and sets it while the start button is hidden;
        // the button must take the new colour when it is shown again.
        var theme = ColorSchema.schemas.First(c => c.ui.ToString() != ColorSchema.currentSchema.ui.ToString());
        ColorSchema.currentSchema = theme;
        s.Click("btn_skins_back");
        Assert.Equal(theme.ui.ToString(), ((Color32)GameObject.Find("btn_start").GetComponent<Image>().color).ToString());
    }

    static InputField Field(string name) => GameObject.Find(name).GetComponent<InputField>();

    [Fact]
    public void TheTuningPanelShowsAppliesSavesAndLoadsTheValues()
    {
        var s = Play.Launch();
        s.Click("btn_tuning");
        // Opening the tuning panel stops time, and the fields show the current values.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("3", Field("ed_speed").text);
        Assert.Equal("3", Field("ed_slide_delay").text);
        Assert.Equal("2", Field("ed_moving_barrier_speed").text);
        Field("ed_speed").text = "4.5";
        // A value that is not a number results in a turbo speed of 0 once applied.
        Field("ed_turbo").text = "fast";
        Field("ed_spines_in_row").text = "3";
        s.Click("btn_tuning_apply");
        // Apply restarts time, closes the panel and writes the values into the player prefab and
        // the spawner.
        Assert.Equal(1, Time.timeScale);
        Assert.False(s.Game.ui_settingPanel.activeSelf);
        var prefab = s.Game.PlayerPrefab.GetComponent<Player>();
        Assert.Equal(4.5f, prefab.speed);
        Assert.Equal(0, prefab.turboSpeed);
        Assert.Equal(3, s.Spawner.MaxSpinesInARow);

        s.Click("btn_tuning");
        Field("ed_slide_speed").text = "0.75";
        s.Click("btn_tuning_save");
        Assert.True(File.Exists(Play.SettingsFile));

        s = Play.Launch(freshInstall: false);
        // A relaunch does not load the saved file by itself; speed is back to 3 until Load is
        // clicked.
        Assert.Equal(3, s.Game.PlayerPrefab.GetComponent<Player>().speed);
        s.Click("btn_tuning");
        s.Click("btn_tuning_load");
        // Load applies to the running player as well as to the prefab.
        Assert.Equal(4.5f, s.Game.Player.speed);
        Assert.Equal(4.5f, s.Game.PlayerPrefab.GetComponent<Player>().speed);
        Assert.Equal(3, s.Spawner.MaxSpinesInARow);
        Assert.Equal(0.75f, s.Game.WallsSlideSpeed);

        s = Play.Launch();
        s.Click("btn_tuning");
        s.Click("btn_tuning_load");
        // After a fresh launch, load still reports success while the speed is the default 3.
        Assert.True(GameSettings._.load());
        Assert.Equal(3, GameSettings._.speed);
    }
}
