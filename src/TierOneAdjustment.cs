using System;
using System.Collections.Generic;
using System.Xml.Serialization;

// What happens to an entity itself in a mini event: its move, its facing, the objects it makes.
public class TierOneAdjustment : Adjustment
{
    public TileAdjustment tileAdjustment = new TileAdjustment();
    public DirectionUtility.sideHexagonDirections? tileFacing;
    // Each new object with the tile it starts on. Serialized as createdObjects, each starting on its
    // own grid position.
    [XmlIgnore]
    public List<Tuple<HexCoordinates, AbilityObjectSerializable>> newObjects = new List<Tuple<HexCoordinates, AbilityObjectSerializable>>();
    public List<AbilityObjectSerializable> createdObjects = new List<AbilityObjectSerializable>();

    public override void RefreshMaps()
    {
        base.RefreshMaps();
        newObjects.Clear();
        foreach (AbilityObjectSerializable obj in createdObjects) newObjects.Add(Tuple.Create(new HexCoordinates(obj.gridX, obj.gridZ), obj));
    }
}
