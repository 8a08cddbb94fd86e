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
        BuildOptions();
    }

    /// <summary>
    /// Issue 7: the lobby manager with the player's name and the options button, the popup the
    /// options menu is built in, and the create panel's controls it clones.
    /// </summary>
    private static void BuildOptions()
    {
        const string create = "main canvas/main panel/right panel/game lobby panel/CreateCustomGameCanvas/CreateCustomGamePanel";
        Scenes.Make(create + "/SettingsHeader", typeof(Text));
        Scenes.Make(create + "/GameNameText", typeof(Text));
        Scenes.Make(create + "/FogOfWar", typeof(Toggle));
        Scenes.Make(create + "/FogOfWar/Background", typeof(Image));
        Scenes.Make(create + "/FogOfWar/Label", typeof(Text));
        Scenes.Make(create + "/MapSize", typeof(SliderPanel));
        Scenes.Make(create + "/MapSize/Text", typeof(Text));
        Scenes.Make(create + "/MapSize/Slider", typeof(Slider));
        Scenes.Make(create + "/MapSize/SliderText", typeof(Text));
        Scenes.Make(create + "/Changeable/GameNameInputField", typeof(InputField));

        GameObject popup = Scenes.Make("main canvas/options popup");
        Button("main canvas/options popup/close button", () => popup.SetActive(false));
        Button("main canvas/options popup/exit button", () => popup.SetActive(false));
        Scenes.Make("main canvas/options popup/exit button/Text", typeof(Text));
        popup.SetActive(false);

        MainLobbyManager lobby = Scenes.Make("LobbyManager", typeof(MainLobbyManager)).GetComponent<MainLobbyManager>();
        lobby.playerNameText = Scenes.Make("main canvas/main panel/player name", typeof(Text)).GetComponent<Text>();
        lobby.optionsPopup = (RectTransform)popup.transform;
        lobby.createPanel = GameObject.Find(create).transform;
        Button("main canvas/main panel/options button", lobby.ShowOptions);
    }

    private static void Button(string path, UnityAction click)
    {
        Scenes.Make(path, typeof(Button)).GetComponent<Button>().onClick.AddListener(click);
    }
}
