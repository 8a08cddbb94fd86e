using UnityEngine;

public static class GameRunnerScene
{
    public static void Build()
    {
        throw new System.NotImplementedException(); // issue 6: Client start and moving between scenes
    }
}
