using System.Collections.Generic;
using UnityEngine;

/// <summary>How an adjustment shows on the board: its cast tiles and what follows its animation.</summary>
public static class AdjustmentPresenter
{
    /// <summary>Paints the adjustment's cast tiles into tiles (only today's when todaysTilesOnly).</summary>
    public static void AddTileHighlights(TierOneAdjustment adjustment, TileHighlights tiles, bool todaysTilesOnly, float intensity)
    {
        foreach (KeyValuePair<TileIndicatorUtility.tileIndicatorType, List<HexCoordinates>> entry in adjustment.castTiles)
        {
            if (todaysTilesOnly && !todaysTiles.Contains(entry.Key)) continue;
            Color color = tileColors[entry.Key];
            color.a *= intensity;
            foreach (HexCoordinates tile in entry.Value) tiles.Add(tile, color);
        }
    }

    public static void PostAdjustmentAnimate(TierOneAdjustment adjustment, EntityManager entity)
    {
        // The entity turns to the side the adjustment faced it to.
        entity.FaceDisplay();
        // A unit's ability leaves its particle where the unit stands, if the player sees it; an
        // ability that makes an object shows its particle on the object instead.
        BattleUnitManager unit = entity as BattleUnitManager;
        AbilityAdjustment cast = adjustment as AbilityAdjustment;
        if (unit == null || cast == null || !unit.visible || cast.newObjects.Count > 0) return;
        GameObject particle = MasterSettings.instance.gameSettings.abilitiesMeta.abilityMap[cast.abilityType].Particle();
        if (particle != null) Object.Instantiate(particle, GameObject.Find("LingeringParticles").transform).transform.position = unit.transform.position;
    }

    // The colour each kind of cast tile is painted in.
    static readonly Dictionary<TileIndicatorUtility.tileIndicatorType, Color> tileColors = new Dictionary<TileIndicatorUtility.tileIndicatorType, Color>
    {
        { TileIndicatorUtility.tileIndicatorType.Move, new Color(1f, 1f, 1f, 0.5f) },
    };

    // The kinds of cast tile that belong to the turn they are cast in (a move's steps), as against
    // kinds that mark what lasts into later turns.
    static readonly HashSet<TileIndicatorUtility.tileIndicatorType> todaysTiles = new HashSet<TileIndicatorUtility.tileIndicatorType>
    {
        TileIndicatorUtility.tileIndicatorType.Move,
    };
}
