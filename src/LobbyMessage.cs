using System.Xml.Serialization;

/// <summary>
/// A message of the lobby protocol between clients, the matchmaking server and lobby servers.
/// What name, message and secret hold depends on networkingFunction.
/// </summary>
// The contents are declared as the base type, so the serializer has to be told which types
// they may be.
[XmlInclude(typeof(GameSettings))]
[XmlInclude(typeof(LobbyGamesContainer))]
[XmlInclude(typeof(HexCellDataList))]
[XmlInclude(typeof(LobbyState))]
public class LobbyMessage : TyrantMessage
{
    public NetworkingConstants.NETWORK_FUNCTIONS networkingFunction;
    public string name;
    public string message;
    public string secret;
    public TyrantSerializable contents;
    public TyrantSerializable contents2;
}
