using UnityEngine;

public static class MatchMakingServerScene
{
    /// <summary>
    /// The server program's scene: the server's Start finds its settings on "Settings".
    /// </summary>
    public static void Build()
    {
        Scenes.Make("Settings", typeof(MasterServerSettings));
        Scenes.Make("MatchMakingServer", typeof(TyrantMatchMakingServer));
    }
}
