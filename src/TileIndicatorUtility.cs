public static class TileIndicatorUtility
{
    /// <summary>What an adjustment's cast tiles show.</summary>
    public enum tileIndicatorType
    {
        /// <summary>The tiles a move passes over, in order (PathArrow.MovePath).</summary>
        Move
    }
}
