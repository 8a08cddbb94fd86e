using UnityEngine;

/// <summary>Shape of a hex tile of outer radius 1.</summary>
public static class HexMetrics
{
    /// <summary>
    /// The six corners relative to the centre, clockwise from +z. Corner k lies between the
    /// sides toward HexTerrain's directions k - 1 and k, as HexTerrain.KiteOf expects.
    /// </summary>
    public static readonly Vector3[] corners =
    {
        new Vector3(0f, 0f, 1f),
        new Vector3(HexCoordinates.INNERRADIUS, 0f, 0.5f),
        new Vector3(HexCoordinates.INNERRADIUS, 0f, -0.5f),
        new Vector3(0f, 0f, -1f),
        new Vector3(-HexCoordinates.INNERRADIUS, 0f, -0.5f),
        new Vector3(-HexCoordinates.INNERRADIUS, 0f, 0.5f)
    };

    public static HexEdgeType GetEdgeType(int height1, int height2)
    {
        if (height1 == height2)
        {
            return HexEdgeType.FLAT;
        }
        // Slopes are exactly the steps the terrain smooths.
        return HexTerrain.Smoothed(height1, height2) ? HexEdgeType.SLOPE : HexEdgeType.CLIFF;
    }
}
