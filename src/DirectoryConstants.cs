using System.IO;
using UnityEngine;

/// <summary>
/// Where the settings, game data and logs live: the Settings folder beside the data folder.
/// Computed on each use, because Application.dataPath may change (tests point it elsewhere).
/// </summary>
public static class DirectoryConstants
{
    /// <summary>The Settings folder's full path, ending in a separator.</summary>
    public static string PUBLIC_SETTINGS_FULL_PATH =>
        Path.GetFullPath(Path.Combine(Application.dataPath, "..", "Settings")) + Path.DirectorySeparatorChar;

    public static string USER_SETTINGS_PATH => PUBLIC_SETTINGS_FULL_PATH + "UserSettings.xml";
    /// <summary>Copied to USER_SETTINGS_PATH on a first start.</summary>
    public static string DEFAULT_USER_SETTINGS_PATH => PUBLIC_SETTINGS_FULL_PATH + "DefaultUserSettings.xml";
    public static string INTERNAL_SETTINGS_PATH => PUBLIC_SETTINGS_FULL_PATH + "InternalSettings.xml";
    public static string CLIENT_SETTINGS_PATH => PUBLIC_SETTINGS_FULL_PATH + "ClientSettings.xml";
    public static string BAD_WORDS_SETTINGS_PATH => PUBLIC_SETTINGS_FULL_PATH + "BadWords.xml";
    public static string SERVER_SETTINGS_PATH => PUBLIC_SETTINGS_FULL_PATH + "ServerSettings.xml";

    /// <summary>Game settings files; a file name is appended straight on.</summary>
    public static string GAME_CONFIG_DIRECTORY => PUBLIC_SETTINGS_FULL_PATH + "GameConfig" + Path.DirectorySeparatorChar;
    /// <summary>The game settings loaded when no other is named.</summary>
    public static string DEFAULT_GAME_SETTINGS_PATH => GAME_CONFIG_DIRECTORY + "GameSettings.xml";

    /// <summary>One folder per game's logs goes in here.</summary>
    public static string GAMES_LOG_PATH => PUBLIC_SETTINGS_FULL_PATH + "game_logs";
}
