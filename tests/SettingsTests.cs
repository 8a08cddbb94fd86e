/*
 * Builds the client's settings object on a fresh world and checks what it loads, writes and makes
 * current. That covers user settings copied from the defaults, game settings chosen by file name
 * and the turn length they imply, plus the server and bad-word settings. Settings runs one frame
 * before building, then takes the MasterSettings component from the object that Scenes.Settings
 * returns.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Settings: load, save and become current.</summary>
public class SettingsTests
{
    /// <summary>The client's "Settings" object, made as a scene makes it, after the loop's start.</summary>
    static MasterSettings Settings(string gameSettingsName = null)
    {
        TestWorld.Frames(1);
        return Scenes.Settings(gameSettingsName).GetComponent<MasterSettings>();
    }

    [Fact]
    public void FirstStartCopiesTheDefaultsAndMakesTheLoadedDataCurrent()
    {
        TestWorld.Fresh();
        MasterSettings ms = Settings();

        // Fresh removed the user file, so its presence here shows that the defaults were copied on
        // first start.
        Assert.True(File.Exists(DirectoryConstants.USER_SETTINGS_PATH));
        Assert.Equal(KeyCode.W, ms.userSettings.keyMappings.moveNW);
        Assert.Same(ms.gameSettings.jobsMeta, JobsMeta.instance);
        Assert.Equal(5, JobsMeta.instance.archetypeMap.Count);
        Assert.Same(ms.internalSettings.teamsMeta, TeamsMeta.instance);
        Assert.Equal(Color.red, TeamsMeta.instance.teamMap[TeamUtility.TeamType.Red].color);
        // 405 is the turn length at the default gameSpeed of 5.
        Assert.Equal(405f, ms.minimumTurnLength);
    }

    [Fact]
    public void NamedGameSettingsBecomeCurrentAndScaleTheTurnLength()
    {
        TestWorld.Fresh();
        // Only gameSpeed changes, from 5 to 10, in a copy saved under the name that the settings
        // object is then given.
        string fast = File.ReadAllText(DirectoryConstants.DEFAULT_GAME_SETTINGS_PATH).Replace("<gameSpeed>5<", "<gameSpeed>10<");
        File.WriteAllText(DirectoryConstants.GAME_CONFIG_DIRECTORY + "Fast.xml", fast);
        MasterSettings ms = Settings("Fast.xml");

        Assert.Same(ms.gameSettings.jobsMeta, JobsMeta.instance);
        // Doubling gameSpeed halves the turn length: 405 at speed 5 becomes 202.5 at speed 10.
        Assert.Equal(202.5f, ms.minimumTurnLength);
    }

    [Theory]
    [InlineData(0.8f, "0.1")]
    [InlineData(0.5f, "0.5")]
    public void OnlyTheOldDefaultVolumeIsResetAndTheVersionIsWrittenBack(float saved, string kept)
    {
        TestWorld.Fresh();
        // The file is saved before Settings runs, so loading sees these values.
        new UserSettings { soundVolume = saved, keyMappings = new UserSettings.KeyMappings() }.Save();
        Settings();

        string written = File.ReadAllText(DirectoryConstants.USER_SETTINGS_PATH);
        Assert.Contains("<soundVolume>" + kept + "</soundVolume>", written);
        Assert.Contains("<soundDefaultsVersion>1</soundDefaultsVersion>", written);
    }

    [Fact]
    public void TheServerLoadsItsSettingsAndAMissingFileThrows()
    {
        TestWorld.Fresh();
        MasterServerSettings server = new GameObject("Settings").AddComponent<MasterServerSettings>();
        Assert.NotEqual(0, server.serverSettings.matchMakingServer.port);
        Assert.NotEmpty(server.badWordsSettings.badWordList);

        File.Delete(DirectoryConstants.SERVER_SETTINGS_PATH);
        // With the file gone, loading throws instead of returning settings.
        Assert.Throws<FileNotFoundException>(() => ServerSettings.Load());
    }

    [Fact]
    public void BadWordsSaveWithoutDeclarationOrNamespacesAndLoadBack()
    {
        TestWorld.Fresh();
        BadWordsSettings shipped = BadWordsSettings.Load();
        string copy = DirectoryConstants.PUBLIC_SETTINGS_FULL_PATH + "BadWordsCopy.xml";
        shipped.Save(copy);

        string written = File.ReadAllText(copy);
        // The written file carries neither an XML declaration nor namespace attributes.
        Assert.DoesNotContain("<?xml", written);
        Assert.DoesNotContain("xmlns", written);
        BadWordsSettings loaded = BadWordsSettings.Load(copy);
        Assert.Equal(shipped.badWordList.Count, loaded.badWordList.Count);
        for (int i = 0; i < loaded.badWordList.Count; i++)
        {
            // The round trip keeps each pattern and its replacement, in the same order.
            Assert.Equal(shipped.badWordList[i].regex, loaded.badWordList[i].regex);
            Assert.Equal(shipped.badWordList[i].replace, loaded.badWordList[i].replace);
        }
    }
}
