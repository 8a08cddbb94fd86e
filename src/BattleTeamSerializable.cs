/*
 * Holds one team of a battle as saved data: its team type and its players.
 */
using System.Collections.Generic;

public class BattleTeamSerializable
{
    public TeamUtility.TeamType teamType;
    public List<BattlePlayerSerializable> battlePlayers = new List<BattlePlayerSerializable>();
}
