public static class DirectionUtility
{
    /// <summary>The way a unit faces: one of the six sides of its hex, in HexDirection's order.</summary>
    public enum sideHexagonDirections
    {
        NE,
        E,
        SE,
        SW,
        W,
        NW
    }
}
