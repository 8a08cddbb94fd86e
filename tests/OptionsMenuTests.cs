/*
 * Opens the lobby's options popup on a fresh world and drives its slider, toggle, key-binding
 * buttons and name field. Each check looks at both the text shown and what UserSettings.Load reads
 * back from disk. Open deletes the settings file before the menu opens, so a file that exists
 * later proves a change was written, and a missing file proves nothing was. Click here runs no
 * frame, while Press holds a key for exactly one engine frame.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The options menu: opens from the lobby and saves each change.</summary>
public class OptionsMenuTests
{
    const string Popup = "main canvas/options popup/";

    static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Frame();
        Input.SetKey(key, false);
    }

    static string Shown(string path) => GameObject.Find(path).GetComponentInChildren<Text>().text;

    static GameObject Menu() => GameObject.Find("main canvas/options popup");

    static UserSettings Saved() => UserSettings.Load();

    /// <summary>The lobby with the volume at 0.7, its options opened; opening wrote no settings.</summary>
    static UserSettings Open()
    {
        TestWorld.Fresh();
        TestWorld.Load("SALTMasterRoom");
        UserSettings user = MasterSettings.instance.userSettings;
        user.soundVolume = 0.7f;
        File.Delete(DirectoryConstants.USER_SETTINGS_PATH);
        Click("main canvas/main panel/options button");
        // Opening the menu alone must not write the settings.
        Assert.False(File.Exists(DirectoryConstants.USER_SETTINGS_PATH));
        return user;
    }

    [Fact]
    public void TheLobbysOptionsButtonBuildsTheMenuOnceAndEachChangeIsSavedAtOnce()
    {
        UserSettings user = Open();
        Assert.Null(GameObject.Find("SoundPlayer"));
        Assert.Equal("70%", Shown(Popup + "Sound Volume/SliderText"));

        // The slider works in tenths: value 5 is saved as volume 0.5, and the change plays the
        // "hit" clip at that volume through a SoundPlayer that did not exist before.
        GameObject.Find(Popup + "Sound Volume/Slider").GetComponent<Slider>().value = 5;
        Assert.Equal(0.5f, Saved().soundVolume);
        AudioSource source = GameObject.Find("SoundPlayer").GetComponent<AudioSource>();
        Assert.Equal("hit", source.lastPlayed.name);
        Assert.Equal(0.5f, source.lastPlayedVolume);

        GameObject.Find(Popup + "Debug Log").GetComponent<Toggle>().isOn = false;
        Assert.False(Saved().debugLogEnabled);

        Click(Popup + "abilityOne key");
        Assert.Equal("Press a key...", Shown(Popup + "abilityOne key"));
        Press(KeyCode.W);
        Assert.Equal(KeyCode.W, Saved().keyMappings.abilityOne);
        Assert.Equal("W", Shown(Popup + "abilityOne key"));

        // This is changed only in memory; after the default-keys click, abilityOne is back to
        // Alpha1 while this moveNW and the earlier debug-log choice are saved as they are.
        user.keyMappings.moveNW = KeyCode.Q;
        Click(Popup + "default keys button");
        UserSettings saved = Saved();
        Assert.Equal(KeyCode.Alpha1, saved.keyMappings.abilityOne);
        Assert.Equal(KeyCode.Q, saved.keyMappings.moveNW);
        Assert.False(saved.debugLogEnabled);

        Click(Popup + "close button");
        Assert.Null(GameObject.Find(Popup + "default keys button"));
        Click("main canvas/main panel/options button");
        // Reopening after close must leave a single OptionsMenu component, not add another.
        Assert.Single(Menu().GetComponents<OptionsMenu>());
    }

    [Fact]
    public void BindingAHeldKeySwapsTheTwoAndEscOrAMouseButtonCancels()
    {
        Open();
        Click(Popup + "abilityOne key");
        // Alpha2 belongs to abilityTwo here, so binding it to abilityOne swaps them: abilityOne
        // gets Alpha2 and abilityTwo gets Alpha1.
        Press(KeyCode.Alpha2);
        Assert.Equal(KeyCode.Alpha2, Saved().keyMappings.abilityOne);
        Assert.Equal(KeyCode.Alpha1, Saved().keyMappings.abilityTwo);
        Assert.Equal("1", Shown(Popup + "abilityTwo key"));

        // The file is deleted so that the test can show that neither cancel below writes anything.
        File.Delete(DirectoryConstants.USER_SETTINGS_PATH);
        Click(Popup + "abilityTwo key");
        Press(KeyCode.Escape);
        // Right after Esc cancels the binding, the menu still reports taking Escape; after the
        // mouse cancel it no longer does.
        Assert.True(OptionsMenu.TakesEscape);
        Assert.Equal("1", Shown(Popup + "abilityTwo key"));
        Click(Popup + "abilityTwo key");
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Assert.Equal("1", Shown(Popup + "abilityTwo key"));
        Assert.False(OptionsMenu.TakesEscape);
        Assert.False(File.Exists(DirectoryConstants.USER_SETTINGS_PATH));
    }

    [Fact]
    public void AShortNameIsRefusedABadWordIsCleanedAndTheSameNameIsNotSaved()
    {
        Open();
        InputField field = Menu().GetComponentInChildren<InputField>();
        Text message = Menu().transform.Find("").GetComponent<Text>();
        // Four characters with the spaces but two without: the test expects the spaces not to
        // count toward the minimum of 3.
        field.text = " ab ";
        Click(Popup + "change name button");
        Assert.Equal("Please enter at least 3 characters.", message.text);

        field.text = "damn good";
        Click(Popup + "change name button");
        // The bad word is masked with asterisks in the field, in the lobby's name label and in the
        // saved file.
        Assert.Equal("**** good", field.text);
        Assert.Equal("**** good", GameObject.Find("main canvas/main panel/player name").GetComponent<Text>().text);
        Assert.Equal("**** good", Saved().playerName);

        File.Delete(DirectoryConstants.USER_SETTINGS_PATH);
        field.text = "damn good";
        Click(Popup + "change name button");
        // Submitting the name already in use clears the message and writes no file.
        Assert.Equal("", message.text);
        Assert.False(File.Exists(DirectoryConstants.USER_SETTINGS_PATH));
    }
}
