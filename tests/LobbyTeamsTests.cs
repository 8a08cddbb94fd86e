/*
 * Plays two lobby clients in one process against the matchmaking server and a lobby server: A
 * creates Alpha and B joins it. Client.Switch flips which client's canvas, Clients object and
 * static client instance are live, so each step acts through the intended client. The tests cover
 * unit picks and greying, hover information, the host-only team drag, a refused move, joining
 * another game, a player leaving, and the unique archetype and class rules. The last of these runs
 * with no server at all. Remote changes are awaited with FramesUntil, and Dispose stops the
 * servers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GenderUtility.GenderEnum;
using static JobUtility.JobEnum;

/// <summary>
/// The lobby's teams and unit picks: two clients in one game, against the matchmaking
/// server run in the same loop and the lobby server stand-in it starts. Each client has its own
/// scene objects; only the one being played is active, as if each ran on its own machine.
/// </summary>
public class LobbyTeamsTests : IDisposable
{
    const string Lobby = "main canvas/main panel/right panel/game lobby panel/";
    const string Canvas = Lobby + "PlayerChooseCanvas/";
    const string Chooser = Canvas + "PlayerChoosePanel/";
    /// <summary>
    /// The tooltip panel sits under the crossover panel, outside the lobby panel, so it has its own
    /// root path.
    /// </summary>
    const string Tips = "main canvas/crossover panel/tooltip canvas/TooltipPanel";

    /// <summary>
    /// Captures the canvas, the Clients object and the static client instance that are current when
    /// it is made. It must therefore be built right after its client's scene loads, before another
    /// load replaces them.
    /// </summary>
    class Client
    {
        public GameObject canvas = GameObject.Find("main canvas");
        public GameObject clients = GameObject.Find("Clients");
        public TyrantGameAndLobbyClient lobby = TyrantGameAndLobbyClient.instance;

        public void Leave()
        {
            // GameObject.Find only returns active objects, so deactivating both makes later
            // lookups reach the other client.
            canvas.SetActive(false);
            clients.SetActive(false);
        }

        /// <summary>
        /// The static instance must be pointed back as well, because it holds whichever client
        /// started last.
        /// </summary>
        public static void Switch(Client from, Client to)
        {
            from.Leave();
            to.canvas.SetActive(true);
            to.clients.SetActive(true);
            TyrantGameAndLobbyClient.instance = to.lobby;
        }
    }

    public void Dispose()
    {
        TestWorld.StopServers();
    }

    [Fact]
    public void TwoPlayersPickUnitsAndTheHostPutsTheOtherOnATeam()
    {
        (Client a, Client b) = TwoInALobby(archetypeUnique: true);
        // TwoInALobby leaves B active, so A is brought back to see both players.
        Client.Switch(b, a);
        TestWorld.FramesUntil(() => a.lobby.players.Count == 2);
        Assert.True(a.lobby.isHost);
        Assert.False(b.lobby.isHost);

        // The forbidden panel directly follows the mage panel among its siblings, and the
        // necromancer's buttons sit two levels below it.
        Assert.Equal(GameObject.Find("MagePanel").transform.GetSiblingIndex() + 1, GameObject.Find("ForbiddenPanel").transform.GetSiblingIndex());
        Assert.Equal("ForbiddenPanel", Button(Necromancer, Female).transform.parent.parent.name);
        PlayerSelectButton[] buttons = GameObject.Find(Chooser + "Archetypes").GetComponentsInChildren<PlayerSelectButton>();
        // Each job has one male and one female button, hence twice the job count.
        Assert.Equal(JobsMeta.instance.jobs.Count * 2, buttons.Length);
        Assert.All(buttons, button => Assert.Equal("5", button.transform.Find("Image").GetComponent<Image>().sprite.name));

        // Hovering fills the unit information and the tooltip slots for that job and gender. The
        // female knight shows no ultimate slot, and its gender passive differs from the male
        // wizard's.
        Button(Wizard, Male).OnPointerEnter(null);
        Assert.Equal("Wizard", GameObject.Find(Chooser + "UnitInformation/class name").GetComponent<Text>().text);
        Assert.Equal("A mage of fire and healing.", GameObject.Find(Chooser + "UnitInformation/class description").GetComponent<Text>().text);
        Assert.Equal(new[] { "Shoot", "Fireball", "Wise", "Swole" }, new[] { Tip("abilityOne"), Tip("ultimate"), Tip("classPassive"), Tip("genderPassive") });
        Button(Knight, Female).OnPointerEnter(null);
        Assert.False(GameObject.Find(Tips).transform.Find("ultimate").gameObject.activeSelf);
        Assert.Equal("Fancy", Tip("genderPassive"));

        // A picks a knight: in both lobbies, and for A's team the fighters are greyed out.
        Button(Knight, Male).GetComponent<Button>().onClick.Invoke();
        // The pick goes to the server and back, so it shows in A's team only after some frames.
        TestWorld.FramesUntil(() => a.lobby.lobbyTeam.ContainsJob(Knight));
        LobbyUnitDisplay shown = GameObject.Find(Canvas + "Unassigned").GetComponentInChildren<LobbyUnitDisplay>();
        Assert.Equal(Knight, shown.lobbyUnit.job);
        Assert.Equal("0", shown.transform.Find("Edit/Job Image").GetComponent<Image>().sprite.name);
        // With archetypeUnique set, taking a knight greys the other knight button too. A thief, of
        // another archetype, stays open.
        Assert.False(Button(Knight, Female).GetComponent<Button>().interactable);
        Assert.True(Button(Thief, Male).GetComponent<Button>().interactable);

        Client.Switch(a, b);
        // On B's side, A is players[0] and holds the knight A picked.
        TestWorld.FramesUntil(() => b.lobby.players[0].units.Count == 1);
        Assert.Equal(Knight, b.lobby.players[0].units[0].job);
        // Greying follows B's own team, which is still empty, so the knight stays open for B.
        Assert.True(Button(Knight, Male).GetComponent<Button>().interactable);
        // The random button picks some unit; only the count is checked.
        GameObject.Find(Chooser + "random button").GetComponent<Button>().onClick.Invoke();
        TestWorld.FramesUntil(() => b.lobby.lobbyTeam.units.Count == 1);

        // B can't drag anyone; the host drags B onto Blue, and both see it.
        Drag(Row(b.lobby.players[0].id), TeamUtility.TeamType.Red);
        // B is not the host, so the drag starts nothing: there is no drag flag and no draggable
        // player.
        Assert.False(b.lobby.isDraggingPlayer);
        Assert.Null(b.lobby.draggablePlayer);

        Client.Switch(b, a);
        // A first waits for B's random pick to arrive, so B's row is current before it is dragged.
        TestWorld.FramesUntil(() => a.lobby.players[1].units.Count == 1);
        // As host, A drags B's row onto Blue. After the server applies the move, both lobbies
        // report Blue and the row sits under the Blue container.
        Drag(Row(a.lobby.players[1].id), TeamUtility.TeamType.Blue);
        TestWorld.FramesUntil(() => a.lobby.players[1].team == TeamUtility.TeamType.Blue);
        Assert.Equal("Blue", Row(a.lobby.players[1].id).transform.parent.name);
        Client.Switch(a, b);
        TestWorld.FramesUntil(() => b.lobby.players[1].team == TeamUtility.TeamType.Blue);
    }

    [Fact]
    public void TheLobbyServerRefusesAMoveFromAPlayerNotHosting()
    {
        (Client _, Client b) = TwoInALobby(archetypeUnique: false);
        // B is not hosting and asks to move itself to Red; the server is expected to ignore the
        // request.
        b.lobby.MovePlayerToTeam(b.lobby.players[1].id, TeamUtility.TeamType.Red);
        // B's requests are dealt with in order, so once the pick shows, so would the move.
        b.lobby.ClickPickUnit(Thief, Female);
        TestWorld.FramesUntil(() => b.lobby.lobbyTeam.ContainsJob(Thief));
        // B's team stays null rather than Red.
        Assert.Null(b.lobby.players[1].team);
    }

    [Fact]
    public void ACreatorWhoJoinsAnotherGameIsInThatLobby()
    {
        (Client a, Client b) = TwoInALobby(archetypeUnique: false);
        // B, in Alpha, creates Beta; then A, Alpha's creator, joins Beta.
        GameObject.Find(Lobby + "CreateCustomGameCanvas/CreateCustomGamePanel/Changeable/GameNameInputField").GetComponent<InputField>().text = "Beta";
        // B creates Beta while still in Alpha, and becomes the only player and host of the new
        // game.
        GameObject.Find(Lobby + "CreateCustomGameCanvas/CreateCustomGamePanel/CreateButton").GetComponent<Button>().onClick.Invoke();
        TestWorld.FramesUntil(() => b.lobby.players.Count == 1 && b.lobby.isHost);
        Client.Switch(b, a);
        GameObject.Find(Lobby + "JoinCustomGameCanvas/JoinCustomGamePanel/JoinGameName").GetComponent<InputField>().text = "Beta";
        GameObject.Find(Lobby + "JoinCustomGameCanvas/JoinCustomGamePanel/JoinButton").GetComponent<Button>().onClick.Invoke();
        // A leaves Alpha for Beta. Beta's host, B, is listed first, and A is not host there even
        // though A created Alpha.
        TestWorld.FramesUntil(() => a.lobby.players.Count == 2 && a.lobby.players[0].id == b.lobby.hostId);
        Assert.False(a.lobby.isHost);
        // The matchmaking server also counts both players in Beta.
        TestWorld.FramesUntil(() => TestWorld.Listed("Beta").numPlayers == 2);
    }

    [Fact]
    public void APlayerWhoLeavesLeavesTheLobbyAndTheGamesList()
    {
        (Client a, Client b) = TwoInALobby(archetypeUnique: false);
        Client.Switch(b, a);
        TestWorld.FramesUntil(() => a.lobby.players.Count == 2);
        // B's client closes.
        UnityEngine.Object.DestroyImmediate(b.clients);
        TestWorld.FramesUntil(() => a.lobby.players.Count == 1);
        // Only one unassigned player row is left in A's canvas.
        Assert.Single(GameObject.Find(Canvas.TrimEnd('/')).GetComponentsInChildren<UnassignedLobbyPlayer>());
        // The games list count falls back to 1 as well.
        TestWorld.FramesUntil(() => TestWorld.Listed("Alpha").numPlayers == 1);
    }

    [Fact]
    public void UniqueArchetypesAndClassesGreyOutWhatTheTeamHolds()
    {
        // No server here; the lobby state is filled in by hand.
        TestWorld.Fresh();
        TestWorld.Load("SALTMasterRoom");
        TyrantGameAndLobbyClient client = TyrantGameAndLobbyClient.instance;
        GameSettings settings = MasterSettings.instance.gameSettings;
        // A second fighter job, drawn with the knight's sheets.
        settings.jobsMeta.jobs.Add(new UnitMeta { job = Berserker, archetype = JobUtility.ArchetypeEnum.Fighter, maleSpriteSheet = "Sprites/Units/Knight/Male", femaleSpriteSheet = "Sprites/Units/Knight/Female" });
        // The maps are rebuilt after the job list changes. The settings are then handed to the
        // client, so the client and this test share one object, and the flag flips below take
        // effect at the next greying.
        settings.Refreshmaps();
        client.gameSettings = settings;
        client.lobbyTeam = new LobbyTeam();
        client.lobbyTeam.units.Add(new LobbyUnit { job = Knight, gender = Male });
        client.playerChooseCanvas.SetActive(true);
        // Two frames let the chooser canvas build its buttons before they are read.
        TestWorld.Frames(2);

        settings.classUnique = true;
        // With classUnique set, only the knight's two buttons are greyed. With archetypeUnique
        // set, both fighter jobs are greyed, in button order. With neither flag set, nothing is
        // greyed.
        Assert.Equal(new[] { Knight, Knight }, Greyed(client));
        settings.classUnique = false;
        settings.archetypeUnique = true;
        Assert.Equal(new[] { Knight, Knight, Berserker, Berserker }, Greyed(client));
        settings.archetypeUnique = false;
        Assert.Empty(Greyed(client));
    }

    static JobUtility.JobEnum[] Greyed(TyrantGameAndLobbyClient client)
    {
        // The fighter and rogue panels are greyed against the current flags. The result lists the
        // job of every non-interactable button in hierarchy order, so a job appears once per
        // gender.
        client.playerChooseManager.GreyOutDisabledChamps("FighterPanel", JobUtility.ArchetypeEnum.Fighter);
        client.playerChooseManager.GreyOutDisabledChamps("RoguePanel", JobUtility.ArchetypeEnum.Rogue);
        return GameObject.Find(Chooser + "Archetypes").GetComponentsInChildren<PlayerSelectButton>()
            .Where(button => !button.GetComponent<Button>().interactable).Select(button => button.jobEnum).ToArray();
    }

    /// <summary>
    /// Single throws unless exactly one button matches, so a missing or duplicated button fails
    /// here.
    /// </summary>
    static PlayerSelectButton Button(JobUtility.JobEnum job, GenderUtility.GenderEnum gender) =>
        GameObject.Find(Chooser + "Archetypes").GetComponentsInChildren<PlayerSelectButton>().Single(b => b.jobEnum == job && b.gender == gender);

    static string Tip(string slot) => GameObject.Find(Tips + "/" + slot + "/Name").GetComponent<Text>().text;

    /// <summary>
    /// Rows are matched by player id; Single fails if the row is missing or doubled.
    /// </summary>
    static UnassignedLobbyPlayer Row(int playerId) =>
        GameObject.Find(Canvas.TrimEnd('/')).GetComponentsInChildren<UnassignedLobbyPlayer>().Single(row => row.playerId == playerId);

    /// <summary>A drag of the row onto the team's container, with the handlers called as the EventSystem would.</summary>
    static void Drag(UnassignedLobbyPlayer row, TeamUtility.TeamType team)
    {
        // The same empty pointer event is passed to every handler.
        PointerEventData pointer = new PointerEventData();
        // The row as shown a frame after it was made.
        EngineLoop.Frame();
        row.OnBeginDrag(pointer);
        row.OnDrag(pointer);
        // A frame passes between the drag and the drop, as it would under real input.
        EngineLoop.Frame();
        // The team enum's name selects the matching child of Teams, so Red and Blue find their
        // containers.
        GameObject.Find(Canvas + "Teams/" + team).GetComponent<LobbyPlayerContainer>().OnDrop(pointer);
        // Drop comes before end drag, the order Unity's event system uses.
        row.OnEndDrag(pointer);
    }

    /// <summary>A creates the game Alpha, then B joins it; B's scene is left active.</summary>
    static (Client, Client) TwoInALobby(bool archetypeUnique)
    {
        TestWorld.Fresh();
        TestWorld.Server();
        TestWorld.Load("SALTMasterRoom");
        // The unique flag goes into the master settings before Create is clicked, so the game is
        // made with it.
        MasterSettings.instance.gameSettings.archetypeUnique = archetypeUnique;
        GameObject.Find(Lobby + "CreateCustomGameCanvas/CreateCustomGamePanel/Changeable/GameNameInputField").GetComponent<InputField>().text = "Alpha";
        GameObject.Find(Lobby + "CreateCustomGameCanvas/CreateCustomGamePanel/CreateButton").GetComponent<Button>().onClick.Invoke();
        // A is captured right after its scene loaded, before the next Load replaces the static
        // client.
        Client a = new Client();
        TestWorld.FramesUntil(() => a.lobby.players != null);
        // A's canvas is kept across the next scene load, and A is then hidden.
        UnityEngine.Object.DontDestroyOnLoad(a.canvas);
        a.Leave();

        // B's scene loads with the name Bob and joins Alpha by name, with no password.
        MasterSettings.instance.userSettings.playerName = "Bob";
        TestWorld.Load("SALTMasterRoom");
        GameObject.Find(Lobby + "JoinCustomGameCanvas/JoinCustomGamePanel/JoinGameName").GetComponent<InputField>().text = "Alpha";
        GameObject.Find(Lobby + "JoinCustomGameCanvas/JoinCustomGamePanel/JoinButton").GetComponent<Button>().onClick.Invoke();
        Client b = new Client();
        // The wait needs both players listed, so A and B are both in Alpha when this returns.
        TestWorld.FramesUntil(() => b.lobby.players != null && b.lobby.players.Count == 2);
        return (a, b);
    }
}
