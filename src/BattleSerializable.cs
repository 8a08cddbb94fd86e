using System.Collections.Generic;
using System.Xml.Serialization;

// The whole state of a battle at one moment.
public class BattleSerializable
{
    public enum LevelPhaseType
    {
        PRE_BATTLE,
        TURN_SELECT,
        WAITING_ON_PLAYER,
        REPLAY
    }

    public LevelPhaseType levelPhase;
    public int turnCounter;
    public BattleRules rules = new BattleRules();
    // Teams hold players, players hold their units.
    public List<BattleTeamSerializable> battleTeams = new List<BattleTeamSerializable>();
    // Unit ids, the acting unit first.
    public List<int> unitTurnOrder = new List<int>();
    // Every unit by id: the same objects the players hold, rebuilt from them by RefreshMaps.
    [XmlIgnore]
    public Dictionary<int, BattleUnitSerializable> battleUnits = new Dictionary<int, BattleUnitSerializable>();
    [XmlIgnore]
    public Dictionary<int, AbilityObjectSerializable> battleObjects = new Dictionary<int, AbilityObjectSerializable>();
    // Objects that have left the board.
    [XmlIgnore]
    public Dictionary<int, AbilityObjectSerializable> removedObjects = new Dictionary<int, AbilityObjectSerializable>();
    // The serialized forms of battleObjects and removedObjects.
    public List<AbilityObjectSerializable> battleObjectList = new List<AbilityObjectSerializable>();
    public List<AbilityObjectSerializable> removedObjectList = new List<AbilityObjectSerializable>();

    public BattleTeamSerializable GetTeamFromUnit(BattleUnitSerializable unit)
    {
        foreach (BattleTeamSerializable team in battleTeams)
            foreach (BattlePlayerSerializable player in team.battlePlayers)
                if (player.units.Exists(u => u.unitId == unit.unitId)) return team;
        return null;
    }

    // Rebuilds the maps and object parents from the serialized lists, after a load.
    public void RefreshMaps()
    {
        battleUnits.Clear();
        foreach (BattleTeamSerializable team in battleTeams)
            foreach (BattlePlayerSerializable player in team.battlePlayers)
                foreach (BattleUnitSerializable unit in player.units) battleUnits[unit.unitId] = unit;
        battleObjects.Clear();
        foreach (AbilityObjectSerializable obj in battleObjectList)
        {
            battleObjects[obj.entityId] = obj;
            foreach (BattleUnitSerializable unit in battleUnits.Values)
                if (unit.mapObjects.Contains(obj.entityId)) obj.parent = unit;
        }
        removedObjects.Clear();
        foreach (AbilityObjectSerializable obj in removedObjectList) removedObjects[obj.entityId] = obj;
    }
}
