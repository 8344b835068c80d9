/*
 * Plays whole rounds frame by frame and checks the player, the walls, the spawner, the scoring and
 * death against the numbers they should reach. Play.Round and Play.Launch build a scene,
 * optionally through a setup hook, and Engine.Frame, Engine.Frames and SetPointer advance time and
 * press the screen. Every wait goes through Play.Until, whose false result fails the test. Shared
 * static state carries across a scene: GameSettings._, ColorSchema.currentSchema,
 * GameController.Score and PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, so a deactivated or destroyed object
    /// drops out of these counts.
    /// </summary>
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    static float Y(Component c) => c.transform.position.y;

    /// <summary>The player can't be hit: for watching the level and the walls.</summary>
    static void Untouchable(Scene s) => s.Game.Player.GetComponent<Collider2D>().enabled = false;

    [Fact]
    public void StartingARoundClearsTheLastOneAndPlacesSpinesOnceTheWallsAreIn()
    {
        // Seed 2 gives a round whose player dies by itself, so the restart button can be waited
        // for without steering.
        var s = Play.Round(seed: 2);
        var first = s.Game.Player;
        Assert.True(Play.Until(() => !first.isAlive));
        Assert.True(Play.Until(() => GameObject.Find("btn_restart") != null));
        // Kept so that, after the restart, each of them can be checked as destroyed; Unity's ==
        // reports a destroyed object as null.
        var oldSpines = Tagged("LeftSpine");
        Assert.NotEmpty(oldSpines);
        // Both are changed before the click so that the new round picks them up: the new player
        // must run at speed 4, and the spawner must follow 16 below the player.
        GameSettings._.speed = 4;
        s.Spawner.GetComponent<Follower>().offset = new Vector2(1, -16);

        s.Click("btn_restart");
        Assert.All(oldSpines, o => Assert.True(o == null));
        Assert.Equal("0", s.Game.ui_labelScore.text);
        var p = s.Game.Player;
        Assert.True(p != first && p.isAlive && p.speed == 4);
        // Right after the restart no spine row exists yet; rows appear only in later frames, once
        // the left wall is back at its open x of -7.2.
        Assert.Empty(Tagged("LeftSpine"));
        Assert.True(Play.Until(() => Tagged("LeftSpine").Length > 0));
        Assert.Equal(-7.2f, s.Game.LeftWall.transform.position.x);

        Assert.True(Play.Until(() => Y(p) < 10));
        // The camera trails the player by 3 and the left wall by 3.67, within two decimals.
        Assert.Equal(Y(p) - 3, Y(s.Camera), 2);
        Assert.Equal(Y(p) - 3.67f, Y(s.Game.LeftWall.transform), 2);
        // Just under 10, the offset of -16 would put the spawner near -6, yet it is still expected
        // at -11; only once the player is under 4 does it sit exactly 16 below.
        Assert.Equal(-11, Y(s.Spawner), 2);
        Assert.True(Play.Until(() => Y(p) < 4));
        Assert.Equal(Y(p) - 16, Y(s.Spawner), 2);
        // The offset's x is 1, but the spawner's x must not move over 10 frames while it follows
        // in y.
        float x = s.Spawner.transform.position.x;
        Engine.Frames(10);
        Assert.Equal(x, s.Spawner.transform.position.x);
        // Nothing may have been logged as an error during the whole round.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HoldingThePointerIsTurboAndReleaseReturnsToNormalSpeed()
    {
        var s = Play.Round(Play.Empty);
        var p = s.Game.Player;
        var body = p.GetComponent<Rigidbody2D>();
        var anim = p.GetComponent<SkeletonAnimation>();
        // Waits until the fall has slowed to the normal speed, so the turbo frame is measured from
        // cruising.
        Assert.True(Play.Until(() => body.velocity.y >= -p.speed));
        var bg = p.GetComponentInChildren<ScrollingBG>().GetComponent<Renderer>().material;
        float scrolled = bg.mainTextureOffset.y;

        Engine.SetPointer(true);
        Engine.Frame();
        Assert.Equal(-p.turboSpeed, body.velocity.y);
        Assert.Equal(p.turboSpeed, p.CurrentSpeed);
        Assert.Equal(30, p.trail.emissionRate);
        Assert.Equal(2, anim.timeScale);
        var audio = p.GetComponent<AudioSource>();
        Assert.True(audio.isPlaying && audio.clip.name.StartsWith("turbo"));
        // Each frame the background scrolls by deltaTime * turboSpeed / 12, wrapped into [0, 1) by
        // Mathf.Repeat. For example, an offset of 0.01 with deltaTime 1/60 and turbo speed 6 moves
        // by about 0.0083, to about 0.0017; a step below 0 wraps to just under 1.
        Assert.Equal(Mathf.Repeat(scrolled - Time.deltaTime * p.turboSpeed / 12f, 1), bg.mainTextureOffset.y, 4);

        // Releasing must restore the normal speed, a trail rate of 10 and animation speed 1 within
        // a single frame.
        Engine.SetPointer(false);
        Engine.Frame();
        Assert.Equal(-p.speed, body.velocity.y);
        Assert.Equal(10, p.trail.emissionRate);
        Assert.Equal(1, anim.timeScale);
    }

    [Fact]
    public void CheckpointsScoreAndEveryTwoPointsATheme()
    {
        var s = Play.Round();
        var p = s.Game.Player;
        Assert.True(Play.Until(() => Tagged("CheckPoints").Length > 0));
        // The highest checkpoint is the first one the falling player meets.
        float first = Tagged("CheckPoints").Max(c => c.transform.position.y);
        // At 0.7 above the checkpoint the score is still 0, and at 0.5 above it the label reads 1.
        // The point is therefore scored between those two heights.
        Assert.True(Play.Until(() => Y(p) < first + 0.7f));
        Assert.Equal(0, GameController.Score);
        Assert.True(Play.Until(() => Y(p) < first + 0.5f));
        Assert.Equal("1", s.Game.ui_labelScore.text);

        var theme = ColorSchema.currentSchema;
        Assert.True(Play.Until(() => GameController.Score == 2));
        // Reaching 2 points does not switch the theme at once; the switch comes later, while the
        // left wall has moved in from -7.2.
        Assert.Same(theme, ColorSchema.currentSchema);
        var wallX = s.Game.LeftWall.transform.position.x;
        Assert.True(Play.Until(() => ColorSchema.currentSchema != theme));
        Assert.True(s.Game.LeftWall.transform.position.x > -7.2f, "the theme fades in while the walls are shut");
        var now = ColorSchema.currentSchema;
        // Colours are compared as Color32 strings, so the float channels only have to agree to the
        // byte.
        Assert.Equal(now.walls.ToString(), ((Color32)s.Game.WallMaterial.color).ToString());
        Assert.Equal(now.ui.ToString(), ((Color32)s.Game.ui_labelScore.color).ToString());
        Assert.Equal(now.ui.ToString(), ((Color32)s.Game.ui_pauseButton.image.color).ToString());
    }

    [Fact]
    public void ATouchedCoinPlaysDiesAndCountsIntoTheSavedTotal()
    {
        var s = Play.Launch();
        PlayerPrefs.SetInt(GameController.PREFS_COINS_COUNT, 5);
        // A probability of 1 makes every spawn chance a coin, and the coin count is set to 5
        // before the start, so the saved total can be checked as 5 plus what was collected.
        s.Spawner.CoinSpawnProbability = 1;
        s.Click("btn_start");
        Assert.True(Play.Until(() => Tagged("Gem").Length > 0));
        // The highest coin is the first one the falling player reaches.
        var coin = Tagged("Gem").OrderByDescending(g => g.transform.position.y).First();
        Assert.True(Play.Until(() => s.Game.CoinCollectedLastSession == 1));
        Assert.True(coin.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Death", coin.GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation);
        // The collected coin must still exist after 45 frames and be destroyed by 55.
        Engine.Frames(45);
        Assert.True(coin != null);
        Engine.Frames(10);
        Assert.True(coin == null);

        var p = s.Game.Player;
        Assert.True(Play.Until(() => !p.isAlive));
        // At death the round's coins are added onto the saved 5.
        Assert.Equal(5 + s.Game.CoinCollectedLastSession, PlayerPrefs.GetInt(GameController.PREFS_COINS_COUNT));
    }

    /// <summary>
    /// Setup hook that starts from Play.Empty and then makes every spawn chance a static barrier.
    /// </summary>
    static void BarriersOnly(Scene s)
    {
        Play.Empty(s);
        s.Spawner.BarrierProbability = 1;
        s.Spawner.MovingBarrierProbability = 0;
    }

    [Fact]
    public void InTurboTheBarrierIsSmashedOtherwiseItKills()
    {
        var s = Play.Round(BarriersOnly);
        var p = s.Game.Player;
        // The pointer is held before any barrier exists, so the player is already in turbo when it
        // reaches one.
        Engine.SetPointer(true);
        Assert.True(Play.Until(() => Tagged("Barrier").Length > 0));
        var barrier = Tagged("Barrier")[0];
        // One unit below the barrier counts as past it; the barrier is then expected hidden, with
        // its particles and sound playing.
        Assert.True(Play.Until(() => Y(p) < barrier.transform.position.y - 1));
        Assert.True(p.isAlive);
        Assert.False(barrier.GetComponent<Renderer>().enabled);
        Assert.True(barrier.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(barrier.GetComponent<AudioSource>().isPlaying);

        // The pointer is released first, because it stays pressed across rounds and the second
        // round must be at normal speed.
        Engine.SetPointer(false);
        s = Play.Round(BarriersOnly);
        p = s.Game.Player;
        Assert.True(Play.Until(() => Tagged("Barrier").Length > 0));
        float top = Tagged("Barrier")[0].transform.position.y + 0.25f;
        Assert.True(Play.Until(() => !p.isAlive));
        // The player must die on touching the barrier and not pass through it. For a barrier at
        // -20, top is -19.75, so the player's y at death must lie between -19.35 and -19.25.
        Assert.InRange(Y(p) - 0.5f, top - 0.1f, top);
    }

    [Fact]
    public void AMovingBarrierSlidesOnceSeenAndGoesOnceUnseen()
    {
        var s = Play.Round(s =>
        {
            BarriersOnly(s);
            s.Spawner.MovingBarrierProbability = 1;
        });
        Assert.True(Play.Until(() => Tagged("Barrier").Length > 0));
        var barrier = Tagged("Barrier")[0];
        var body = barrier.GetComponent<Rigidbody2D>();
        // A barrier counts as in view when it is no more than 10.25 below the camera.
        var view = 10 + 0.25f;
        // When it spawns, the barrier lies out of view and stands still; it starts sliding at
        // speed 2 only once it is in view.
        Assert.True(Y(s.Camera) - barrier.transform.position.y > view);
        Assert.Equal(0, body.velocity.x);
        Assert.True(Play.Until(() => body.velocity.x != 0));
        Assert.Equal(2, Mathf.Abs(body.velocity.x));
        Assert.True(Y(s.Camera) - barrier.transform.position.y <= view);
        // Up to 400 frames are allowed for the barrier to be removed, and its last x must lie
        // beyond 7.6 on either side, past the open wall at -7.2.
        Assert.True(Play.Until(() => barrier == null, 400));
        Assert.True(Mathf.Abs(barrier.transform.position.x) > 7.6f);
    }

    [Fact]
    public void WallsCreepSlamStayShutAndOpenAgain()
    {
        var s = Play.Round();
        var p = s.Game.Player;
        // Spine contact is switched off, so the walls can be watched through a full cycle without
        // the player dying.
        Untouchable(s);
        var wall = s.Game.LeftWall.transform;
        var body = p.GetComponent<Rigidbody2D>();
        Assert.True(Play.Until(() => Y(p) < 5 && body.velocity.y >= -p.speed));
        // This takes a left spine whose name has no hyphen.
        var spine = Tagged("LeftSpine").First(o => !o.name.Contains("-")).transform;
        // The spine starts at -4.4 and creeps inward to somewhere in (-4.39, -3.9) within 60
        // frames, while the camera background leaves DefaultColor.
        Assert.Equal(-4.4f, spine.position.x, 3);
        Engine.Frames(60);
        Assert.InRange(spine.position.x, -4.39f, -3.9f);
        Assert.NotEqual(s.Game.DefaultColor.ToString(), ((Color32)s.Camera.backgroundColor).ToString());

        // At the slam, the wall moves from -7.2 to -4.2 and the spine moves to -0.9. The fall
        // slows to a third of the speed; for example, speed 3 gives -1.
        Assert.True(Play.Until(() => wall.position.x > -4.21f));
        Assert.Equal(-4.2f, wall.position.x, 3);
        Assert.Equal(-0.9f, spine.position.x, 3);
        Assert.Equal(-p.speed / 3, body.velocity.y, 3);
        Engine.Frames(20);
        Assert.Equal(-4.2f, wall.position.x, 3);
        // The walls stay shut for at least 20 frames, then reopen within 100 frames to exactly
        // -7.2, and the spine and the speed return to where they were.
        Assert.True(Play.Until(() => wall.position.x <= -7.2f, 100));
        Assert.Equal(-7.2f, wall.position.x);
        Assert.Equal(-4.4f, spine.position.x, 3);
        Assert.Equal(-p.speed, body.velocity.y);
    }

    [Fact]
    public void DifficultyShrinksToItsMinimumsThenTheDelaySpringsBackAfterASlam()
    {
        // Difficulty rises every second here. The slide delay starts at 3 and drops 0.4 per step
        // with a floor of 2.5; the spine distance drops 0.75 per step with a floor of 4.5.
        var s = Play.Round(s =>
        {
            Play.Empty(s);
            s.Game.DifficultyIncDelay = 1;
            s.Game.DecSlideDelay = 0.4f;
            s.Game.MinSlideDelay = 2.5f;
            s.Game.DecSpinesDistance = 0.75f;
            s.Game.MinSpinesDistance = 4.5f;
        });
        Assert.True(Play.Until(() => s.Game.WallsSlideDelay < 3));
        // After the first step: 3 - 0.4 = 2.6, and the spine distance is already at its 4.5 floor.
        Assert.Equal(2.6f, s.Game.WallsSlideDelay, 3);
        Assert.Equal(4.5f, s.Spawner.SpawnMinDistance, 3);
        Assert.True(Play.Until(() => s.Game.WallsSlideDelay < 2.6f));
        // The next step would give 2.2, so it is clamped to 2.5.
        Assert.Equal(2.5f, s.Game.WallsSlideDelay);
        // After a slam the delay springs back to 3 while the wall is still shut at -4.2.
        Assert.True(Play.Until(() => s.Game.WallsSlideDelay == 3));
        Assert.Equal(-4.2f, s.Game.LeftWall.transform.position.x, 3);
    }

    [Fact]
    public void TheLevelGoesOnBelowAndWhatIsPassedIsRemoved()
    {
        var s = Play.Round();
        var p = s.Game.Player;
        Untouchable(s);
        var barriers = new HashSet<GameObject>();
        var rows = new HashSet<GameObject>();
        // Gathers every barrier and left spine row seen over 1500 frames, including ones removed
        // in between.
        for (int i = 0; i < 1500; i++, Engine.Frame())
        {
            barriers.UnionWith(Tagged("Barrier"));
            rows.UnionWith(Tagged("LeftSpine"));
        }
        // At least one barrier must appear, and at most one for every two spine rows.
        Assert.InRange(barriers.Count, 1, rows.Count / 2);
        Assert.True(p != null && Y(p) < -60);
        var spines = Tagged("LeftSpine");
        // Rows already exist more than 5 units below the player, so the level is built ahead of
        // the fall.
        Assert.Contains(spines, o => o.transform.position.y < Y(p) - 5);
        var checkpoints = Tagged("CheckPoints").Select(c => c.transform.position.y).ToList();
        // Every left spine row has a checkpoint 1.25 below it, within 0.01, and a right spine row
        // to match.
        Assert.All(spines, o => Assert.Contains(checkpoints, y => Mathf.Abs(y - (o.transform.position.y - 1.25f)) < 0.01f));
        Assert.Equal(spines.Length, Tagged("RightSpine").Length);
        // Nothing level-related may remain more than 36 above the spawner, so whatever has been
        // passed is removed.
        float top = Y(s.Spawner) + 35 + 1;
        Assert.DoesNotContain(new[] { "LeftSpine", "RightSpine", "CheckPoints", "Gem", "Barrier" }.SelectMany(Tagged),
            o => o.transform.position.y > top);
        var tiles = Tagged("Background");
        // The background is exactly three tiles, one of them already more than 5 below the player.
        Assert.Equal(3, tiles.Length);
        Assert.Contains(tiles, t => t.transform.position.y < Y(p) - 5);
    }

    [Fact]
    public void DeathSavesTheScoreShakesTheCameraClearsAndShowsTheMenu()
    {
        var s = Play.Launch(seed: 2);
        PlayerPrefs.SetInt("highScore", 0);
        s.Spawner.CoinSpawnProbability = 1;
        s.Click("btn_start");
        var p = s.Game.Player;
        GameObject[] cleared = null, now = null;
        // Each frame, the previous frame's list moves into cleared, so cleared holds the barriers
        // and gems that existed the frame before death.
        Assert.True(Play.Until(() => { cleared = now; now = Tagged("Barrier").Concat(Tagged("Gem")).ToArray(); return !p.isAlive; }));
        // At least one of those lay below the player, so the clearing also removes what is still
        // ahead.
        Assert.Contains(cleared, o => o.transform.position.y < Y(p));
        Assert.Equal(GameController.Score, PlayerPrefs.GetInt("currentScore"));
        Assert.Equal(GameController.Score, PlayerPrefs.GetInt("highScore"));
        // The score report is expected in the printed output, naming the score and
        // leaderboard_best.
        Assert.Contains("Play Games: score " + GameController.Score + " reported to leaderboard_best", Play.Printed.ToString());
        var rest = s.Camera.transform.position;
        // On the next frame the camera has moved, which is the shake, and the objects collected
        // above have been destroyed.
        Engine.Frame();
        Assert.NotEqual(rest.ToString(), s.Camera.transform.position.ToString());
        Assert.All(cleared, o => Assert.True(o == null));
        Engine.Frames(30);
        // After 30 more frames the shake is over: x is back to 0 and z to -10; y is not checked.
        Assert.True(s.Camera.transform.position.x == 0 && s.Camera.transform.position.z == -10);
        Assert.True(Play.Until(() => s.Menu.titleGameover.gameObject.activeInHierarchy));
        Assert.Equal(GameController.Score.ToString(), s.Menu.labelScore.text);

        // A saved high score above this round's score must stay unchanged.
        PlayerPrefs.SetInt("highScore", 99);
        s.Click("btn_restart");
        p = s.Game.Player;
        Assert.True(Play.Until(() => !p.isAlive));
        Assert.Equal(99, PlayerPrefs.GetInt("highScore"));
    }

    [Fact]
    public void ADeathDuringASlamShowsTheMenuOnlyAfterIt()
    {
        var s = Play.Round(Play.Empty);
        var p = s.Game.Player;
        var wall = s.Game.LeftWall.transform;
        // The wall has begun to move, so the death below comes during a slam.
        Assert.True(Play.Until(() => wall.position.x > -7.1f));
        p.Die();
        int frames = 0;
        // frames counts the waited frames. The game-over menu must wait until the wall has shut at
        // -4.2, more than 50 frames after the death.
        Assert.True(Play.Until(() => ++frames > 0 && s.Menu.titleGameover.gameObject.activeInHierarchy, 200));
        Assert.Equal(-4.2f, wall.position.x, 3);
        Assert.True(frames > 50);
    }
}
