using System.Collections.Generic;

/// <summary>
/// The lobby as its server sends it to every player after each change: who is in it, on which
/// team, with which picked units.
/// </summary>
public class LobbyState : TyrantSerializable
{
    public List<Player> players = new List<Player>();

    public class Player
    {
        public int id;
        public string name;
        /// <summary>Null until the host puts the player on a team.</summary>
        public TeamUtility.TeamType? team;
        public List<LobbyUnit> units = new List<LobbyUnit>();
    }
}
