/// <summary>How an adjustment shows on the board: its cast tiles and what follows its animation.</summary>
public static class AdjustmentPresenter
{
    /// <summary>Paints the adjustment's cast tiles into tiles (only today's when todaysTilesOnly).</summary>
    public static void AddTileHighlights(TierOneAdjustment adjustment, TileHighlights tiles, bool todaysTilesOnly, float intensity)
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }

    public static void PostAdjustmentAnimate(TierOneAdjustment adjustment, EntityManager entity)
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }
}
