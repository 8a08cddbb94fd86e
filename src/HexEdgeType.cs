/// <summary>How two neighbouring cells meet, by the difference of their heights.</summary>
public enum HexEdgeType
{
    FLAT,
    /// <summary>A step the ground smooths into a slope (see HexTerrain.maxSmoothedStep).</summary>
    SLOPE,
    /// <summary>A larger step, left as a cliff.</summary>
    CLIFF
}
