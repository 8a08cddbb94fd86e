using System.Collections.Generic;

/// <summary>
/// The open games list, as one message's contents.
/// </summary>
public class LobbyGamesContainer : TyrantSerializable
{
    public List<LobbyGame> lobbyGameList = new List<LobbyGame>();
}
