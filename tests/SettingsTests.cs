/*
 * Checks that saved gameplay settings load back from gameplay.cfg and that a file holding another
 * serialized type is refused, leaving the current values unchanged.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class SettingsTests
{
    [Serializable]
    class Impostor { public float speed = 99; }

    [Fact]
    public void SaveThenLoadReadsGameplayCfgBackAndRefusesAnotherType()
    {
        Play.Launch();
        GameSettings._.speed = 7.5f;
        GameSettings._.MaxSpinesInARow = 3;
        GameSettings._.save();
        GameSettings._.speed = 1;

        Assert.True(GameSettings._.load());
        Assert.Equal(7.5f, GameSettings._.speed);
        Assert.Equal(3, GameSettings._.MaxSpinesInARow);

        // Impostor serializes fine but is not the settings type, so load returns false and speed
        // keeps 7.5.
        using (var file = File.Create(Play.SettingsFile))
            new BinaryFormatter().Serialize(file, new Impostor());
        Assert.False(GameSettings._.load());
        Assert.Equal(7.5f, GameSettings._.speed);
    }
}
