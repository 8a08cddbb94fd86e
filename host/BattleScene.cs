using UnityEngine;

public static class BattleScene
{
    public static void BuildExample()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays
    }

    public static void Build()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays
    }
}
