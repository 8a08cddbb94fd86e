using UnityEngine;

public static class MapEditorScene
{
    public static void Build()
    {
        throw new System.NotImplementedException(); // issue 8: Map editor
    }
}
