using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>SALTMasterRoom, the client's first scene: the lobby.</summary>
public static class MasterRoomScene
{
    public static void Build()
    {
        Scenes.Settings();
        // Kept across scene loads like Settings, so the lobby links reach the battle; SceneMaster
        // drops it on the way back here or to the demo, and this scene makes new ones.
        Scenes.Make("Clients", typeof(PersistentData), typeof(TyrantMatchMakingClient), typeof(TyrantGameAndLobbyClient));
        Button("main canvas/main panel/map editor button", SceneMaster.GoToMapEditor);
        Button("main canvas/main panel/demo button", SceneMaster.GoToDemo);
        Button("main canvas/main panel/exit button", SceneMaster.Exit);
    }

    private static void Button(string path, UnityAction click)
    {
        Scenes.Make(path, typeof(Button)).GetComponent<Button>().onClick.AddListener(click);
    }
}
