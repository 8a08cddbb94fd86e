using System.IO;

/// <summary>The player's own game files on disk.</summary>
public static class GameTypeLibrary
{
    /// <summary>
    /// Whether the library touches the disk; the servers turn it off, as they run outside the
    /// data directory.
    /// </summary>
    public static bool UseDisk = true;

    /// <summary>Creates the folders the library's files go in.</summary>
    public static void MakeFolders()
    {
        if (UseDisk)
        {
            Directory.CreateDirectory(MapLibrary.OwnFolder);
        }
    }
}
