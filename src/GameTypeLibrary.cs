using System.IO;
using UnityEngine;

/// <summary>The player's own game files on disk.</summary>
public static class GameTypeLibrary
{
    /// <summary>
    /// Whether the library touches the disk; the servers turn it off, as they run outside the
    /// data directory.
    /// </summary>
    public static bool UseDisk = true;

    // Statics outlive a play when Unity skips the domain reload (and between tests here), so the
    // client's default comes back before every first scene, whatever a server set before.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void UseDiskByDefault()
    {
        UseDisk = true;
    }

    /// <summary>Creates the folders the library's files go in.</summary>
    public static void MakeFolders()
    {
        if (UseDisk)
        {
            Directory.CreateDirectory(MapLibrary.OwnFolder);
        }
    }
}
