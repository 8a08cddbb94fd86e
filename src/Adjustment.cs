using System.Collections.Generic;
using System.Xml.Serialization;

// One change a mini event makes to one entity. Every tier derives from it, so a mini event is
// serialized as one list of adjustments.
[XmlInclude(typeof(AbilityAdjustment)), XmlInclude(typeof(ObjectUpdateAdjustment)), XmlInclude(typeof(DissipateAdjustment))]
[XmlInclude(typeof(DamageAdjustment)), XmlInclude(typeof(EffectAdjustment)), XmlInclude(typeof(DeathAdjustment))]
[XmlInclude(typeof(TierOneAdjustment)), XmlInclude(typeof(TierTwoAdjustment)), XmlInclude(typeof(TierThreeAdjustment))]
public class Adjustment
{
    // Tiles of one indicator type, the serialized form of castTiles.
    public class TileSet
    {
        public TileIndicatorUtility.tileIndicatorType type;
        public List<HexCoordinates> tiles = new List<HexCoordinates>();
    }

    // The entity adjusted: its key in the mini event.
    public int entityId;
    [XmlIgnore]
    public Dictionary<TileIndicatorUtility.tileIndicatorType, List<HexCoordinates>> castTiles = new Dictionary<TileIndicatorUtility.tileIndicatorType, List<HexCoordinates>>();
    public List<TileSet> castTileSets = new List<TileSet>();

    // Rebuilds what is not serialized from what is, after a load.
    public virtual void RefreshMaps()
    {
        castTiles.Clear();
        foreach (TileSet set in castTileSets) castTiles[set.type] = set.tiles;
    }
}
