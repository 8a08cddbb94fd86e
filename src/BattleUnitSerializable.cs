using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class BattleUnitSerializable : EntitySerializable
{
    // An action a unit has chosen: an ability aimed at a tile.
    public class UnitAction
    {
        public AbilityUtility.AbilityEnum abilityType;
        public int targetX;
        public int targetZ;
    }

    // A unit's id is its entity id.
    [XmlIgnore]
    public int unitId { get => entityId; set => entityId = value; }
    public JobUtility.JobEnum job;
    public GenderUtility.GenderEnum gender;
    public float health;
    public DirectionUtility.sideHexagonDirections hexDirection;
    public List<AbilityInstance> abilities = new List<AbilityInstance>();
    public List<Effect> effects = new List<Effect>();
    // Ids of the ability objects this unit made that are still on the board.
    public List<int> mapObjects = new List<int>();
    // The action planned for the unit's next turn, null when none.
    public UnitAction premove;
    // The action the unit is channeling, null when none.
    public UnitAction channeledAction;

    // A dead unit keeps the tile it fell on, so its body lies on its own tile.
    public HexCoordinates BodyTile()
    {
        return new HexCoordinates(gridX, gridZ);
    }

    // The ability used and not yet animated, else null.
    public AbilityInstance AbilityToAnimate()
    {
        return abilities.Find(a => a.animateMe);
    }

    public AbilityInstance Ability(AbilityUtility.AbilityEnum abilityType)
    {
        return abilities.Find(a => a.abilityType.Equals(abilityType));
    }

    public Tuple<UnitAction, AbilityInstance> currentlyChanneledAbility()
    {
        if (channeledAction == null) return null;
        return Tuple.Create(channeledAction, Ability(channeledAction.abilityType));
    }

    // The view that shows this unit in the battle.
    public BattleUnitManager GetBattleUnitManager()
    {
        return BattleManager._instance.getBattleUnitManager(unitId);
    }
}
