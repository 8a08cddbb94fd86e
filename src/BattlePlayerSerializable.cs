/*
 * Holds one battle player's id, name and units, serialized within a team.
 */
using System.Collections.Generic;

public class BattlePlayerSerializable
{
    public int playerId;
    public string playerName;
    /// <summary>
    /// BattleSerializable.RefreshMaps rebuilds its unit-by-id map from these lists after a load.
    /// </summary>
    public List<BattleUnitSerializable> units = new List<BattleUnitSerializable>();
}
