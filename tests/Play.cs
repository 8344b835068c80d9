using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene as a fresh install, with the printed lines captured.</summary>
public static class Play
{
    public static readonly StringWriter Printed = new StringWriter();

    static Play()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
        Console.SetOut(Printed);
    }

    public static string SettingsFile => Path.Combine(Application.persistentDataPath, "gameplay.cfg");

    public static Scene Launch(int seed = 1, bool freshInstall = true)
    {
        if (freshInstall)
        {
            PlayerPrefs.DeleteAll();
            File.Delete(SettingsFile);
        }
        UnityEngine.Random.InitState(seed);
        Printed.GetStringBuilder().Clear();
        return Scene.Load();
    }

    /// <summary>Launches, lets setup set inspector values, then taps start.</summary>
    public static Scene Round(Action<Scene> setup = null, int seed = 1)
    {
        var s = Launch(seed);
        setup?.Invoke(s);
        s.Click("btn_start");
        return s;
    }

    /// <summary>Runs frames until the condition holds; false if it never did within max frames.</summary>
    public static bool Until(Func<bool> condition, int max = 3000)
    {
        for (int i = 0; i < max; i++)
        {
            if (condition()) return true;
            Engine.Frame();
        }
        return condition();
    }

    /// <summary>Runs until the player has died and the game over menu has slid in.</summary>
    public static void UntilGameOver(Scene s)
    {
        var p = s.Game.Player;
        Assert.True(Until(() => !p.isAlive));
        Assert.True(Until(() => s.Menu.titleGameover.gameObject.activeInHierarchy));
        Engine.Frames(40);
    }

    /// <summary>No spines, barriers or coins: a clear fall.</summary>
    public static void Empty(Scene s)
    {
        s.Spawner.SpineProbability = 0;
        s.Spawner.BarrierProbability = 0;
        s.Spawner.CoinSpawnProbability = 0;
    }
}
