using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>SALTMasterRoom, the client's first scene: the lobby.</summary>
public static class MasterRoomScene
{
    // The create panel: the options menu clones its controls, the lobby wires them to the client.
    private const string CreatePanel = "main canvas/main panel/right panel/game lobby panel/CreateCustomGameCanvas/CreateCustomGamePanel";

    public static void Build()
    {
        Scenes.Settings();
        // Kept across scene loads like Settings, so the lobby links reach the battle; SceneMaster
        // drops it on the way back here or to the demo, and this scene makes new ones.
        Scenes.Make("Clients", typeof(PersistentData), typeof(TyrantMatchMakingClient), typeof(TyrantGameAndLobbyClient));
        Scenes.Button("main canvas/main panel/map editor button", SceneMaster.GoToMapEditor);
        Scenes.Button("main canvas/main panel/demo button", SceneMaster.GoToDemo);
        Scenes.Button("main canvas/main panel/exit button", SceneMaster.Exit);
        BuildOptions();
        BuildLobby();
        BuildTeams();
    }

    /// <summary>
    /// The pick screen, shown once the player is in a game: the chooser with its
    /// archetype panels (each after its "Image" in a grid) and random button, the class info panel,
    /// the unassigned players and the team containers; and the tooltip panel its buttons fill.
    /// </summary>
    private static void BuildTeams()
    {
        const string canvas = "main canvas/main panel/right panel/game lobby panel/PlayerChooseCanvas";
        const string chooser = canvas + "/PlayerChoosePanel";
        TyrantGameAndLobbyClient client = GameObject.Find("Clients").GetComponent<TyrantGameAndLobbyClient>();
        client.playerChooseManager = Scenes.Make(chooser, typeof(PlayerChooseManager)).GetComponent<PlayerChooseManager>();
        Scenes.Make(chooser + "/random button", typeof(Button));
        Scenes.Make(chooser + "/Archetypes", typeof(GridLayoutGroup));
        string[] archetypes = { "Fighter", "Rogue", "Ranger", "Mage" };
        for (int i = 0; i < archetypes.Length; i++)
        {
            Scenes.Make(chooser + "/Archetypes/Image" + (i == 0 ? "" : " (" + i + ")"), typeof(Image));
            Scenes.Make(chooser + "/Archetypes/" + archetypes[i] + "Panel");
        }
        Scenes.Make(chooser + "/UnitInformation", typeof(PanelUIThing));
        Scenes.Make(chooser + "/UnitInformation/class name", typeof(Text));
        Scenes.Make(chooser + "/UnitInformation/class description", typeof(Text));
        client.unassignedPlayers = Scenes.Make(canvas + "/Unassigned").transform;
        client.teamContainers = new LobbyPlayerContainer[Enum.GetValues<TeamUtility.TeamType>().Length];
        foreach (TeamUtility.TeamType team in Enum.GetValues<TeamUtility.TeamType>())
        {
            client.teamContainers[(int)team] = Scenes.Make(canvas + "/Teams/" + team, typeof(LobbyPlayerContainer)).GetComponent<LobbyPlayerContainer>();
            client.teamContainers[(int)team].team = team;
        }
        client.playerChooseCanvas = GameObject.Find(canvas);
        client.playerChooseCanvas.SetActive(false);

        const string tooltips = "main canvas/crossover panel/tooltip canvas/TooltipPanel";
        Scenes.Make(tooltips, typeof(PanelUIThing), typeof(TooltipPanelManager));
        foreach (string slot in new[] { "abilityOne", "abilityTwo", "abilityThree", "abilityFour", "classPassive", "genderPassive" })
        {
            Scenes.Make(tooltips + "/" + slot, typeof(Tooltip)).GetComponent<Tooltip>().tooltipType =
                slot.EndsWith("Passive") ? Tooltip.typeOfTooltip.PASSIVE : Tooltip.typeOfTooltip.ABILITY;
            Scenes.Make(tooltips + "/" + slot + "/Name", typeof(Text));
            Scenes.Make(tooltips + "/" + slot + "/Description", typeof(Text));
            Scenes.Make(tooltips + "/" + slot + "/Icon", typeof(Image));
        }
    }

    /// <summary>
    /// The join panel (the open games list, the join fields and button, the error line and
    /// the game info panel a hovered row fills) and the create panel's create controls, wired to the
    /// matchmaking client. The create panel's name, fog of war and map size are the options' objects.
    /// </summary>
    private static void BuildLobby()
    {
        const string join = "main canvas/main panel/right panel/game lobby panel/JoinCustomGameCanvas/JoinCustomGamePanel";
        TyrantMatchMakingClient client = GameObject.Find("Clients").GetComponent<TyrantMatchMakingClient>();
        GameSettings settings = MasterSettings.instance.gameSettings;

        client.gamesList = Scenes.Make(join + "/GamesPanel/GamesList").transform;
        Scenes.Make(join + "/GamesPanel/Game Info Panel", typeof(PanelUIThing));
        Scenes.Make(join + "/GamesPanel/Game Info Panel/Text", typeof(Text));
        client.joinGameName = Scenes.Make(join + "/JoinGameName", typeof(InputField)).GetComponent<InputField>();
        client.joinPassword = Scenes.Make(join + "/JoinPassword", typeof(InputField)).GetComponent<InputField>();
        client.errorText = Scenes.Make(join + "/ErrorText", typeof(Text)).GetComponent<Text>();
        Scenes.Button(join + "/JoinButton", client.Join);

        client.gameName = GameObject.Find(CreatePanel + "/Changeable/GameNameInputField").GetComponent<InputField>();
        client.gamePassword = Scenes.Make(CreatePanel + "/Changeable/GamePasswordInputField", typeof(InputField)).GetComponent<InputField>();
        client.fogOfWar = GameObject.Find(CreatePanel + "/FogOfWar").GetComponent<Toggle>();
        client.fogOfWar.isOn = settings.fogOfWar;
        client.mapSize = Scenes.Range(GameObject.Find(CreatePanel + "/MapSize/Slider"), SettingsConstants.MIN_MAP_SIZE, SettingsConstants.MAX_MAP_SIZE, settings.mapSize);
        Scenes.Make(CreatePanel + "/GameSpeed", typeof(GameSpeedSlider));
        Scenes.Make(CreatePanel + "/GameSpeed/SliderText", typeof(Text));
        client.gameSpeed = Scenes.Range(Scenes.Make(CreatePanel + "/GameSpeed/Slider", typeof(Slider)), SettingsConstants.MIN_GAME_SPEED, SettingsConstants.MAX_GAME_SPEED, settings.gameSpeed);
        Scenes.Button(CreatePanel + "/CreateButton", client.Create);
    }

    /// <summary>
    /// The lobby manager with the player's name and the options button, the popup the
    /// options menu is built in, and the create panel's controls it clones.
    /// </summary>
    private static void BuildOptions()
    {
        Scenes.Make(CreatePanel + "/SettingsHeader", typeof(Text));
        Scenes.Make(CreatePanel + "/GameNameText", typeof(Text));
        Scenes.Make(CreatePanel + "/FogOfWar", typeof(Toggle));
        Scenes.Make(CreatePanel + "/FogOfWar/Background", typeof(Image));
        Scenes.Make(CreatePanel + "/FogOfWar/Label", typeof(Text));
        Scenes.Make(CreatePanel + "/MapSize", typeof(SliderPanel));
        Scenes.Make(CreatePanel + "/MapSize/Text", typeof(Text));
        Scenes.Make(CreatePanel + "/MapSize/Slider", typeof(Slider));
        Scenes.Make(CreatePanel + "/MapSize/SliderText", typeof(Text));
        Scenes.Make(CreatePanel + "/Changeable/GameNameInputField", typeof(InputField));

        GameObject popup = Scenes.Make("main canvas/options popup");
        Scenes.Button("main canvas/options popup/close button", () => popup.SetActive(false));
        Scenes.Button("main canvas/options popup/exit button", () => popup.SetActive(false));
        Scenes.Make("main canvas/options popup/exit button/Text", typeof(Text));
        popup.SetActive(false);

        MainLobbyManager lobby = Scenes.Make("LobbyManager", typeof(MainLobbyManager)).GetComponent<MainLobbyManager>();
        lobby.playerNameText = Scenes.Make("main canvas/main panel/player name", typeof(Text)).GetComponent<Text>();
        lobby.optionsPopup = (RectTransform)popup.transform;
        lobby.createPanel = GameObject.Find(CreatePanel).transform;
        Scenes.Button("main canvas/main panel/options button", lobby.ShowOptions);
    }
}
