using UnityEngine;

public static class MasterRoomScene
{
    public static void Build()
    {
        throw new System.NotImplementedException(); // issue 6: Client start and moving between scenes
    }
}
