using UnityEngine;

public static class MatchMakingServerScene
{
    public static void Build()
    {
        throw new System.NotImplementedException(); // issue 4: Matchmaking server
    }
}
