using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using static NetworkingConstants;

/// <summary>
/// The client's link to the matchmaking server (on "Clients"): lists the open games, and
/// creates and joins them. Messages are framed as the server frames them: a 4-byte length, then
/// the LobbyMessage bytes.
/// </summary>
public class TyrantMatchMakingClient : MonoBehaviour
{
    public static TyrantMatchMakingClient instance;

    /// <summary>The games list row the player clicked, if any.</summary>
    public LobbyGameDisplay selectedLobbyGame;
    /// <summary>The join panel's game name field; clicking a row fills it.</summary>
    public InputField joinGameName;

    // Set in the scene: the join panel's
    public Transform gamesList;
    public InputField joinPassword;
    public Text errorText;
    // and the create panel's controls.
    public InputField gameName;
    public InputField gamePassword;
    public Toggle fogOfWar;
    public Slider mapSize;
    public Slider gameSpeed;

    private LobbyConnection tcp;

    public void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ClientSettings.MatchMakingClient server = MasterSettings.instance.clientSettings.matchMakingClient;
        try
        {
            tcp = new LobbyConnection(server.ip, server.port);
        }
        catch (SocketException)
        {
            errorText.text = "Could not reach the matchmaking server.";
            enabled = false;
            return;
        }
        SendName();
        tcp.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.SEND_LOBBY_GAMES });
    }

    void Update()
    {
        foreach (LobbyMessage input in tcp.Receive())
        {
            Receive(input);
        }
    }

    void OnDestroy()
    {
        if (tcp != null)
        {
            tcp.Close();
        }
    }

    /// <summary>The join button: asks to join the game named in the join name field.</summary>
    public void Join()
    {
        SendName();
        tcp.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.JOIN_GAME, message = joinGameName.text, secret = joinPassword.text });
    }

    /// <summary>The create button: the current game settings, as the create panel sets them, make a new game.</summary>
    public void Create()
    {
        GameSettings settings = MasterSettings.instance.gameSettings;
        settings.gameName = gameName.text;
        settings.gamePassword = gamePassword.text;
        settings.fogOfWar = fogOfWar.isOn;
        settings.mapSize = (int)mapSize.value;
        settings.gameSpeed = (int)gameSpeed.value;
        SendName();
        // The lobby has no map of its own to offer: an empty map is the plain hexagon of mapSize.
        tcp.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.SEND_GAME_CODE, contents = settings, contents2 = new HexCellDataList() });
    }

    /// <summary>The player's current name, which a rename in the options menu may have changed; the server lists a created game under it.</summary>
    private void SendName()
    {
        tcp.Send(new LobbyMessage { networkingFunction = NETWORK_FUNCTIONS.SEND_NAME_CODE, message = MasterSettings.instance.userSettings.playerName });
    }

    private void Receive(LobbyMessage input)
    {
        switch (input.networkingFunction)
        {
            case NETWORK_FUNCTIONS.SEND_LOBBY_GAMES:
                ShowGames(((LobbyGamesContainer)input.contents).lobbyGameList);
                break;
            case NETWORK_FUNCTIONS.ERROR:
                errorText.text = input.message;
                break;
            case NETWORK_FUNCTIONS.SEND_CONNECTION_INFO:
                errorText.text = "";
                // Only the game's creator is told the host id (in secret); a joiner gets 0.
                int hostId;
                int.TryParse(input.secret, out hostId);
                TyrantGameAndLobbyClient.instance.Connect(int.Parse(input.name), (GameSettings)input.contents, hostId);
                break;
        }
    }

    private void ShowGames(List<LobbyGame> games)
    {
        foreach (Transform row in gamesList)
        {
            Destroy(row.gameObject);
        }
        GameObject prefab = Resources.Load("Prefab/LobbyGameDisplay") as GameObject;
        foreach (LobbyGame game in games)
        {
            LobbyGameDisplay row = Instantiate(prefab, gamesList).GetComponent<LobbyGameDisplay>();
            row.lobbyGame = game;
            // The prefab's values in the editor; the text prefab form holds none. Unselected is the
            // row image's own colour.
            row.selectedColor = new Color(1f, 0.85f, 0.4f);
            row.unselectedColor = Color.white;
        }
    }
}
