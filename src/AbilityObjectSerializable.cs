using System.Xml.Serialization;

// An object an ability leaves on the board.
public class AbilityObjectSerializable : EntitySerializable
{
    public AbilityUtility.AbilityEnum abilityType;
    // The unit that made it. Not serialized: after a load it is found again through the owner's
    // mapObjects (BattleSerializable.RefreshMaps).
    [XmlIgnore]
    public BattleUnitSerializable parent;
}
