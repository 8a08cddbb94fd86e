using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The client's link to the matchmaking server (on "Clients"): lists the open games, and
/// creates and joins them. The talking itself comes with issue 9 (Lobby: browse, create and join
/// games from the client).
/// </summary>
public class TyrantMatchMakingClient : MonoBehaviour
{
    public static TyrantMatchMakingClient instance;

    /// <summary>The games list row the player clicked, if any.</summary>
    public LobbyGameDisplay selectedLobbyGame;
    /// <summary>The join panel's game name field; clicking a row fills it.</summary>
    public InputField joinGameName;

    public void Awake()
    {
        instance = this;
    }
}
