using System;

/// <summary>A move across the board, in HexCoordinates steps.</summary>
[Serializable]
public class HexOffset
{
    public int X;
    public int Z;

    /// <summary>The tile this offset leads to from <paramref name="from"/>.</summary>
    public HexCoordinates newHexCoordinates(HexCoordinates from)
    {
        // An offset knows nothing of the ground, so the result has no height, as FromPosition's.
        return new HexCoordinates(from.X + X, from.Z + Z);
    }
}
