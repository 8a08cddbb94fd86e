/// <summary>
/// The six sides of a hex, clockwise from north-east; side d lies between HexMetrics.corners
/// d and d + 1 and leads to the neighbour at HexTerrain.neighborX/neighborZ[d].
/// </summary>
public enum HexDirection
{
    NE,
    E,
    SE,
    SW,
    W,
    NW
}
