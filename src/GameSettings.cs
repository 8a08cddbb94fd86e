using System;
using System.IO;
using System.Reflection;

/// <summary>
/// One game's settings and the game data it is played with. Saved as XML under
/// DirectoryConstants.GAME_CONFIG_DIRECTORY and sent between the client and the servers.
/// </summary>
public class GameSettings : TyrantSerializable
{
    /// <summary>
    /// Raised by every Load, so that whoever keeps the current settings can take the new ones.
    /// </summary>
    public static event Action<GameSettings> Loaded;

    public string gameName;
    /// <summary>Empty for an open game.</summary>
    public string gamePassword;
    public string gameTypeName;
    /// <summary>Empty unless the game is of a named game type.</summary>
    public string gameTypeHash;
    public int players;
    public int mapSize;
    /// <summary>5 plays turns at the internal length; higher is faster.</summary>
    public int gameSpeed;
    public bool fogOfWar;
    /// <summary>A team may field each archetype once.</summary>
    public bool archetypeUnique;
    /// <summary>A team may field each job once.</summary>
    public bool classUnique;

    public JobsMeta jobsMeta;
    public AbilitiesMeta abilitiesMeta;
    public EffectsMeta effectsMeta;
    /// <summary>Read by the passives' tooltips.</summary>
    public PassivesMeta passivesMeta;

    /// <summary>
    /// A new object holding the default game settings; this one is left as it was.
    /// </summary>
    public GameSettings Load()
    {
        GameSettings defaults = new GameSettings();
        defaults.Load(DirectoryConstants.DEFAULT_GAME_SETTINGS_PATH);
        return defaults;
    }

    /// <summary>
    /// Loads the file into this object, and returns it.
    /// </summary>
    public GameSettings Load(string path)
    {
        GameSettings loaded = (GameSettings)LoadFromXML(File.ReadAllText(path));
        // The serializer always makes a new object, so its fields are copied over to this one.
        foreach (FieldInfo field in typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            field.SetValue(this, field.GetValue(loaded));
        }
        Refreshmaps();
        Loaded?.Invoke(this);
        return this;
    }

    /// <summary>
    /// Makes these settings' game data the one the game reads through the metas' instances.
    /// </summary>
    public void MakeCurrent()
    {
        JobsMeta.instance = jobsMeta;
    }

    /// <summary>
    /// Rebuilds the metas' maps from their lists, which is all that a load or a message carries.
    /// </summary>
    public void Refreshmaps()
    {
        jobsMeta.RefreshMaps();
        abilitiesMeta.RefreshMap();
        effectsMeta.RefreshMap();
        passivesMeta.RefreshMap();
    }

    /// <summary>
    /// False when the map size, players or game speed is out of SettingsConstants' bounds;
    /// otherwise refreshes the maps and is true.
    /// </summary>
    public bool ValidateAgainstSettingsConstantsAndRefresh()
    {
        if (mapSize < SettingsConstants.MIN_MAP_SIZE || mapSize > SettingsConstants.MAX_MAP_SIZE)
        {
            return false;
        }
        if (players < SettingsConstants.MIN_PLAYERS || players > SettingsConstants.MAX_PLAYERS)
        {
            return false;
        }
        if (gameSpeed < SettingsConstants.MIN_GAME_SPEED || gameSpeed > SettingsConstants.MAX_GAME_SPEED)
        {
            return false;
        }
        Refreshmaps();
        return true;
    }

    /// <summary>
    /// The settings as the open games list shows them, one per line.
    /// </summary>
    public string ToCustomGameViewString()
    {
        return "Players: " + players + "\n" +
               "Map Size: " + mapSize + "\n" +
               "Game Speed: " + gameSpeed + "\n" +
               "Fog of War: " + (fogOfWar ? "On" : "Off") + "\n" +
               "Unique Archetypes: " + (archetypeUnique ? "Yes" : "No") + "\n" +
               "Unique Classes: " + (classUnique ? "Yes" : "No");
    }
}
