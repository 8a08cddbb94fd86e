using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// The client's link to the lobby server of the game it joined (on "Clients"): keeps the lobby
/// state the server sends and sends the player's moves and picks.
/// </summary>
public class TyrantGameAndLobbyClient : MonoBehaviour
{
    public static TyrantGameAndLobbyClient instance;

    public GameSettings gameSettings;
    /// <summary>Whether this player hosts the game (only the host moves players between teams).</summary>
    public bool isHost;
    /// <summary>This player's own team, with its picked units.</summary>
    public LobbyTeam lobbyTeam;
    /// <summary>The unassigned-player row being dragged, if any.</summary>
    public GameObject draggablePlayer;
    public bool isDraggingPlayer;
    /// <summary>The game's host id as the matchmaking server told it; only the creator is told (0 for the others).</summary>
    public int hostId;
    /// <summary>The connection to the lobby server of the game created or joined; null before.</summary>
    public TcpClient lobbyServer;

    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Connects to the game's lobby server on port, at the matchmaking server's address (the lobby
    /// servers run beside it), and keeps the connection.
    /// </summary>
    public void Connect(int port, GameSettings settings, int hostId)
    {
        gameSettings = settings;
        this.hostId = hostId;
        lobbyServer = new TcpClient(MasterSettings.instance.clientSettings.matchMakingClient.ip, port);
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
        throw new System.NotImplementedException(); // issue 10: Lobby: the host assigns teams; every player picks units
    }

    /// <summary>Asks the lobby server to pick a unit of job and gender for this player.</summary>
    public void ClickPickUnit(JobUtility.JobEnum job, GenderUtility.GenderEnum gender)
    {
        throw new System.NotImplementedException(); // issue 10: Lobby: the host assigns teams; every player picks units
    }
}
