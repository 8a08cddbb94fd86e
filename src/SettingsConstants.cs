/// <summary>
/// The bounds that game settings and maps are held to, on the client and on the servers.
/// </summary>
public static class SettingsConstants
{
    /// <summary>mapSize is the hexagon's radius in cells, beside the centre cell.</summary>
    public const int MIN_MAP_SIZE = 3;
    public const int MAX_MAP_SIZE = 15;
    /// <summary>A full hexagon of MAX_MAP_SIZE: 3r(r + 1) + 1 cells.</summary>
    public const int MAX_MAP_CELLS = 3 * MAX_MAP_SIZE * (MAX_MAP_SIZE + 1) + 1;
    public const int MAX_MAP_HEIGHT = 10;

    public const int MIN_PLAYERS = 2;
    public const int MAX_PLAYERS = 8;

    /// <summary>Speed 5 plays turns at the internal length; 10 halves it.</summary>
    public const int MIN_GAME_SPEED = 1;
    public const int MAX_GAME_SPEED = 10;

    public const int MIN_NAME_LENGTH = 3;
}
