/*
 * Checks the main menu shown at launch, once on a fresh install and once after prefs have been
 * saved. The second launch passes freshInstall: false so that the saved high score and coin count
 * reach the labels, and the tutorial, which is shown on the first launch, stays hidden.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchShowsMainMenuWithSavedLabelsAndTheTutorialOnce()
    {
        var s = Play.Launch();
        Assert.True(s.Menu.ui_main.activeInHierarchy);
        Assert.False(s.Menu.ui_ingame.activeSelf);
        Assert.True(GameObject.Find("btn_start") && GameObject.Find("btn_skins") && GameObject.Find("btn_settings"));
        Assert.True(s.Menu.wrapperTutorial.activeInHierarchy);
        Assert.Contains("labelHighScore: 0", s.Show());

        PlayerPrefs.SetInt("highScore", 12);
        PlayerPrefs.SetInt(GameController.PREFS_COINS_COUNT, 34);
        // The values set just above must show up as labels, and the tutorial is not shown again.
        s = Play.Launch(freshInstall: false);
        Assert.Equal("12", s.Menu.labelHighScore.text);
        Assert.Equal("34", s.Menu.labelCoinsCount.text);
        Assert.False(s.Menu.wrapperTutorial.activeInHierarchy);
    }
}
