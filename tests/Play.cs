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
        if (freshInstall) PlayerPrefs.DeleteAll();
        File.Delete(SettingsFile);
        UnityEngine.Random.InitState(seed);
        Printed.GetStringBuilder().Clear();
        return Scene.Load();
    }

    public static void Frames(int n) => Engine.Frames(n);
}
