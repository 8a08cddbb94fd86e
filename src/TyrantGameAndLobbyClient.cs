using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NetworkingConstants;

/// <summary>
/// The client's link to the lobby server of the game it joined (on "Clients"): keeps the lobby
/// state the server sends and sends the player's moves and picks. Framed as the matchmaking
/// client's messages are.
/// </summary>
public class TyrantGameAndLobbyClient : MonoBehaviour
{
    public static TyrantGameAndLobbyClient instance;

    public GameSettings gameSettings;
    /// <summary>Whether this player hosts the game (only the host moves players between teams).</summary>
    public bool isHost;
    /// <summary>Everyone in the lobby, with their teams and picked units.</summary>
    public List<LobbyState.Player> players;
    /// <summary>This player's own team, with its picked units.</summary>
    public LobbyTeam lobbyTeam;
    /// <summary>The unassigned-player row being dragged, if any.</summary>
    public GameObject draggablePlayer;
    public bool isDraggingPlayer;
    /// <summary>The game's host id as the matchmaking server told it; only the creator is told (0 for the others).</summary>
    public int hostId;
    /// <summary>The connection to the lobby server of the game created or joined; null before.</summary>
    public LobbyConnection lobbyServer;

    // Set in the scene: the pick screen, shown once in a game, with its chooser, the list of
    // players on no team and the team containers (in TeamType order).
    public GameObject playerChooseCanvas;
    public PlayerChooseManager playerChooseManager;
    public Transform unassignedPlayers;
    public LobbyPlayerContainer[] teamContainers;

    private bool joined;
    // The rows and unit displays of the last lobby state shown.
    private readonly List<GameObject> shown = new List<GameObject>();

    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Connects to the game's lobby server on port, at the matchmaking server's address (the lobby
    /// servers run beside it), and keeps the connection; a game joined before is left.
    /// </summary>
    public void Connect(int port, GameSettings settings, int hostId)
    {
        lobbyServer?.Close();
        joined = false;
        gameSettings = settings;
        this.hostId = hostId;
        lobbyServer = new LobbyConnection(MasterSettings.instance.clientSettings.matchMakingClient.ip, port);
        playerChooseCanvas.SetActive(true);
    }

    void Update()
    {
        if (lobbyServer == null)
        {
            return;
        }
        if (!joined)
        {
            // Joining here rather than in Connect: the first lobby state is then read a frame
            // later at the earliest, after the pick screen's scripts have started.
            joined = true;
            lobbyServer.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.SEND_NAME_CODE, message = MasterSettings.instance.userSettings.playerName });
            return;
        }
        foreach (LobbyMessage input in lobbyServer.Receive())
        {
            if (input.networkingFunction == NETWORK_FUNCTIONS.LOBBY_STATE)
            {
                ShowLobby(input);
            }
        }
    }

    void OnDestroy()
    {
        if (lobbyServer != null)
        {
            lobbyServer.Close();
        }
    }

    /// <summary>Asks the lobby server to put playerId on team (host only).</summary>
    public void MovePlayerToTeam(int playerId, TeamUtility.TeamType team)
    {
        lobbyServer.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.MOVE_PLAYER, name = playerId + "", message = team.ToString() });
    }

    /// <summary>Asks the lobby server to pick a unit of job and gender for this player.</summary>
    public void ClickPickUnit(JobUtility.JobEnum job, GenderUtility.GenderEnum gender)
    {
        lobbyServer.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.PICK_UNIT, name = job.ToString(), message = gender.ToString() });
    }

    /// <summary>Keeps the lobby state (the message's name is this player's id) and shows it.</summary>
    private void ShowLobby(LobbyMessage input)
    {
        gameSettings = (GameSettings)input.contents;
        players = ((LobbyState)input.contents2).players;
        int playerId = int.Parse(input.name);
        isHost = playerId == hostId;
        LobbyState.Player me = players.Find(p => p.id == playerId);
        // A player on no team picks for a team of their own.
        lobbyTeam = new LobbyTeam();
        foreach (LobbyState.Player player in players)
        {
            if (player == me || (me.team != null && player.team == me.team))
            {
                lobbyTeam.units.AddRange(player.units);
            }
        }

        foreach (GameObject old in shown)
        {
            Destroy(old);
        }
        shown.Clear();
        GameObject rowPrefab = Resources.Load("Prefab/UnassignedPlayer") as GameObject;
        GameObject unitPrefab = Resources.Load("Prefab/LobbyUnitDisplay") as GameObject;
        foreach (LobbyState.Player player in players)
        {
            // Rows of players on a team sit in its container, where the host can drag them on.
            Transform list = player.team == null ? unassignedPlayers : teamContainers[(int)player.team].transform;
            GameObject row = Instantiate(rowPrefab, list);
            row.GetComponent<UnassignedLobbyPlayer>().playerId = player.id;
            row.GetComponentInChildren<Text>().text = player.name;
            shown.Add(row);
            foreach (LobbyUnit unit in player.units)
            {
                LobbyUnitDisplay display = Instantiate(unitPrefab, list).GetComponent<LobbyUnitDisplay>();
                display.lobbyUnit = unit;
                display.Refresh();
                shown.Add(display.gameObject);
            }
        }

        playerChooseManager.GreyOutDisabledChamps("FighterPanel", JobUtility.ArchetypeEnum.Fighter);
        playerChooseManager.GreyOutDisabledChamps("RoguePanel", JobUtility.ArchetypeEnum.Rogue);
        playerChooseManager.GreyOutDisabledChamps("RangerPanel", JobUtility.ArchetypeEnum.Ranger);
        playerChooseManager.GreyOutDisabledChamps("MagePanel", JobUtility.ArchetypeEnum.Mage);
        playerChooseManager.GreyOutDisabledChamps("ForbiddenPanel", JobUtility.ArchetypeEnum.Forbidden);
    }
}
