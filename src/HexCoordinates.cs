using System;
using UnityEngine;

/// <summary>
/// Axial coordinates of a hex tile, with the tile's height in steps.
///
/// Hexes are pointy-topped with an outer radius of 1. X counts tiles along +x; Z counts rows
/// along +z, each row shifted half a tile towards +x, so (0, 1) is the north-east neighbour of
/// (0, 0) and (-1, 1) its north-west one (see HexTerrain.neighborX/neighborZ).
/// </summary>
[Serializable]
public class HexCoordinates
{
    /// <summary>Centre to edge-midpoint distance of a hex whose outer radius is 1 (√3 / 2).</summary>
    public const float INNERRADIUS = 0.8660254f;

    // Settable and with a public parameterless constructor so that XmlSerializer can write them
    // inside HexCellData.
    public int X { get; set; }
    public int Z { get; set; }
    public int Height { get; set; }

    public HexCoordinates()
    {
    }

    public HexCoordinates(int x, int z) : this(x, z, 0)
    {
    }

    public HexCoordinates(int x, int z, int height)
    {
        X = x;
        Z = z;
        Height = height;
    }

    /// <summary>The centre of the hex, at half a unit per height step.</summary>
    public static Vector3 ToWorldPosition(HexCoordinates coordinates)
    {
        return new Vector3(
            (coordinates.X + coordinates.Z * 0.5f) * INNERRADIUS * 2f,
            coordinates.Height * 0.5f,
            coordinates.Z * 1.5f);
    }

    /// <summary>The hex holding a position over the XZ plane; y is ignored and Height is 0.</summary>
    public static HexCoordinates FromPosition(Vector3 position)
    {
        // Fractional cube coordinates (x + y + z = 0), each rounded; the one that moved furthest
        // in rounding is rebuilt from the other two so the sum stays 0.
        float z = position.z / 1.5f;
        float x = position.x / (INNERRADIUS * 2f) - z * 0.5f;
        float y = -x - z;
        int roundX = Mathf.RoundToInt(x);
        int roundY = Mathf.RoundToInt(y);
        int roundZ = Mathf.RoundToInt(z);
        float deltaX = Math.Abs(x - roundX);
        float deltaY = Math.Abs(y - roundY);
        float deltaZ = Math.Abs(z - roundZ);
        if (deltaX > deltaY && deltaX > deltaZ)
        {
            roundX = -roundY - roundZ;
        }
        else if (deltaZ > deltaY)
        {
            roundZ = -roundX - roundY;
        }
        return new HexCoordinates(roundX, roundZ);
    }

    // A tile is the same tile whatever its height: the map editor's once-per-press list must still
    // hold a hex after raising it.
    public override bool Equals(object obj)
    {
        HexCoordinates other = obj as HexCoordinates;
        return other != null && other.X == X && other.Z == Z;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(X, Z);
    }

    public override string ToString()
    {
        return "(" + X + ", " + Z + ", " + Height + ")";
    }
}
