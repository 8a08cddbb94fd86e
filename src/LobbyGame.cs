using System;
using System.Security.Cryptography;
using System.Xml.Serialization;

/// <summary>
/// An open game as the matchmaking server keeps it, and as the game list sends it to clients.
/// </summary>
public class LobbyGame : TyrantSerializable
{
    /// <summary>The lobby server's port; also the game's key on the matchmaking server.</summary>
    public int port;
    public GameSettings gs;
    public HexCellDataList gridData;
    /// <summary>
    /// Given to the lobby server only, which proves with it that its messages are its own. Not
    /// serialized, like hostId: the open games list is made of byte-form copies, and neither may
    /// reach other players.
    /// </summary>
    [XmlIgnore]
    public string secret;
    /// <summary>
    /// Given to the creator only, who shows it to the lobby server to be taken as the host.
    /// </summary>
    [XmlIgnore]
    public int hostId;
    public string hostName;
    public int numPlayers;
    /// <summary>True until the lobby server has answered.</summary>
    public bool pending;
    public bool hasStarted;

    // Connections live on the server only.
    [XmlIgnore]
    public TyrantServerClient gameCreator;
    [XmlIgnore]
    public TyrantServerClient lobbyServer;

    public LobbyGame()
    {
    }

    public LobbyGame(int port, GameSettings gs, HexCellDataList gridData, TyrantServerClient gameCreator)
    {
        this.port = port;
        this.gs = gs;
        this.gridData = gridData;
        this.gameCreator = gameCreator;
        hostName = gameCreator.clientName;
        pending = true;
        // Both are passwords of a kind, so they come from a cryptographic source.
        secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        hostId = RandomNumberGenerator.GetInt32(int.MaxValue);
    }
}
