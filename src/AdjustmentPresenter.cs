using System.Collections.Generic;
using UnityEngine;

/// <summary>How an adjustment shows on the board: its cast tiles and what follows its animation.</summary>
public static class AdjustmentPresenter
{
    /// <summary>Paints the adjustment's cast tiles into tiles (only today's when todaysTilesOnly).</summary>
    public static void AddTileHighlights(TierOneAdjustment adjustment, TileHighlights tiles, bool todaysTilesOnly, float intensity)
    {
        // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects (which
        // tiles are today's)
        foreach (KeyValuePair<TileIndicatorUtility.tileIndicatorType, List<HexCoordinates>> entry in adjustment.castTiles)
        {
            Color color = tileColors[entry.Key];
            color.a *= intensity;
            foreach (HexCoordinates tile in entry.Value) tiles.Add(tile, color);
        }
    }

    public static void PostAdjustmentAnimate(TierOneAdjustment adjustment, EntityManager entity)
    {
        // The entity turns to the side the adjustment faced it to.
        if (entity.entityDisplay != null)
        {
            entity.entityDisplay.hexDirection = entity.hexDirection;
            entity.entityDisplay.faceHexDirection();
        }
        // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects (the
        // particles that follow an adjustment)
    }

    // The colour each kind of cast tile is painted in.
    static readonly Dictionary<TileIndicatorUtility.tileIndicatorType, Color> tileColors = new Dictionary<TileIndicatorUtility.tileIndicatorType, Color>
    {
        { TileIndicatorUtility.tileIndicatorType.Move, new Color(1f, 1f, 1f, 0.5f) },
    };
}
